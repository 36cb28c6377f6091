// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which is not rebuilt here: only what the
// scripts in src/ use, plus what the host in example/ sets to drive them (keys held, frame time, quitting).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class GameObject
    {
        public bool activeSelf = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        // The keys that the host holds down this frame.
        public static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return keysHeld.Contains(key);
        }
    }

    public static class Application
    {
        public static bool quitRequested;

        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }
}

namespace UnityEngine.UI
{
    public class Text
    {
        public string text = "";
    }

    public class InputField
    {
        // As in Unity, the field's value shows in its text component, which is where the scripts read it.
        public Text textComponent;

        public string text
        {
            get { return textComponent.text; }
            set { textComponent.text = value; }
        }
    }
}
