// The Unity player's part for the two scripts in src/: builds the scene's objects, wires them, runs the
// frames, and turns typed lines into typing, clicks and keys.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the two behaviours and name-keyed tables of the objects wired into them, which is how Main
/// and the tests reach each object. The texts table holds both the Text fields and the text
/// components of the input fields.
/// </summary>
public class Scene
{
    public PlayfabAuthorization authorization = new PlayfabAuthorization();
    /// <summary>
    /// Build fills only PlayfabAuthorization's fields, so the manager's button label is given a
    /// Text here; Show reads its text after every line and would fail on null.
    /// </summary>
    public TimeTrackingManager timeTrackingManager = new TimeTrackingManager { clockButtonText = new Text() };
    public Dictionary<string, GameObject> gameObjects = new Dictionary<string, GameObject>();
    public Dictionary<string, Text> texts = new Dictionary<string, Text>();
    public Dictionary<string, InputField> inputFields = new Dictionary<string, InputField>();
    public Dictionary<string, Action> buttons = new Dictionary<string, Action>();

    // Builds the scene as the editor would: every field of PlayfabAuthorization holds an object, each
    // InputField shows in the Text of its name without "IF", and the buttons call their methods.
    public static Scene Build()
    {
        var scene = new Scene();
        // Public and non-public instance fields are both searched, so private serialized fields
        // get objects too; fields of any other type keep their default.
        foreach (var field in typeof(PlayfabAuthorization).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            object value = null;
            if (field.FieldType == typeof(GameObject))
            {
                value = scene.gameObjects[field.Name] = new GameObject();
            }
            else if (field.FieldType == typeof(Text))
            {
                value = scene.TextNamed(field.Name);
            }
            else if (field.FieldType == typeof(InputField))
            {
                // The text component is the field name without its last two characters:
                // signUpUsernameIF shows in texts["signUpUsername"]. A name under two characters
                // makes Remove throw.
                value = scene.inputFields[field.Name] = new InputField { textComponent = scene.TextNamed(field.Name.Remove(field.Name.Length - 2)) };
            }
            else if (field.FieldType == typeof(TimeTrackingManager))
            {
                // The same manager instance that Frame updates, so the authorization script and
                // the frame loop share one object.
                value = scene.timeTrackingManager;
            }
            if (value != null)
            {
                field.SetValue(scene.authorization, value);
            }
        }
        // Every GameObject starts active, so only these two are hidden at start. Either lookup
        // throws KeyNotFoundException if PlayfabAuthorization has no GameObject field of that
        // name.
        scene.gameObjects["menuPanel"].SetActive(false);
        scene.gameObjects["signUpTab"].SetActive(false);

        // These keys are the first words Main matches against a typed line.
        scene.buttons["SignUpTab"] = scene.authorization.SignUpTab;
        scene.buttons["LoginTab"] = scene.authorization.LoginTab;
        scene.buttons["SignUp"] = scene.authorization.SignUp;
        scene.buttons["Login"] = scene.authorization.Login;
        scene.buttons["OnClockClicked"] = scene.authorization.OnClockClicked;
        return scene;
    }

    /// <summary>
    /// Returns the recorded Text or creates and records one, so a Text field and an input field's
    /// component with the same base name share one object.
    /// </summary>
    private Text TextNamed(string name)
    {
        Text text;
        if (!texts.TryGetValue(name, out text))
        {
            text = texts[name] = new Text();
        }
        return text;
    }

    // One frame, as Unity runs it: the time since the last frame, the keys held, then each behaviour's Update().
    public void Frame(float deltaTime, params KeyCode[] keysHeld)
    {
        Time.deltaTime = deltaTime;
        // The set is replaced, not added to, so a key counts as held only during the frame it was
        // passed to.
        Input.keysHeld = new HashSet<KeyCode>(keysHeld);
        foreach (MonoBehaviour behaviour in new MonoBehaviour[] { authorization, timeTrackingManager })
        {
            // Only a non-public instance Update is found; a public or missing one gives null here
            // and the call throws. The authorization script updates before the manager.
            behaviour.GetType().GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(behaviour, null);
        }
    }
}

public static class Program
{
    /// <summary>
    /// About 0.0167 seconds, the deltaTime of the one frame run after each typed line.
    /// </summary>
    private const float frameTime = 1f / 60;

    public static void Main()
    {
        var scene = Scene.Build();
        scene.Frame(frameTime);
        Show(scene);
        string line;
        // Ends when a script calls Application.Quit or input runs out and ReadLine gives null.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Splits at the first space only: "usernameLoginIF sam smith" gives the name
            // "usernameLoginIF" and the text "sam smith"; a blank line gives "" and "".
            string[] words = line.Trim().Split(' ', 2);
            string text = words.Length > 1 ? words[1] : "";
            if (scene.inputFields.ContainsKey(words[0]))
            {
                scene.inputFields[words[0]].text = text;
            }
            else if (scene.buttons.ContainsKey(words[0]))
            {
                scene.buttons[words[0]]();
            }
            else if (words[0] == "wait")
            {
                // "wait" with no number, or one double.Parse rejects, throws and ends the program;
                // a zero or negative time runs no frames.
                Wait(scene, double.Parse(text));
            }
            else if (words[0] != "Escape" && words[0] != "")
            {
                Console.WriteLine("unknown line: " + line);
            }
            // Every line, known or not, runs exactly one frame, and Escape is held only in that
            // frame.
            scene.Frame(frameTime, words[0] == "Escape" ? new[] { KeyCode.Escape } : new KeyCode[0]);
            Show(scene);
        }
    }

    // Runs frames in real time for that many seconds.
    private static void Wait(Scene scene, double seconds)
    {
        // Each frame gets the real time since the previous one, at least 15 ms, so "wait 1" runs
        // at most about 67 frames, and the last frame can end past the time asked for.
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(15);
            double now = clock.Elapsed.TotalSeconds;
            scene.Frame((float)(now - last));
            last = now;
        }
    }

    private static void Show(Scene scene)
    {
        Console.Write("up:");
        foreach (var gameObject in scene.gameObjects)
        {
            if (gameObject.Value.activeSelf)
            {
                Console.Write(" " + gameObject.Key);
            }
        }
        Console.WriteLine();
        foreach (var text in scene.texts)
        {
            // Empty texts and any key containing "Password" are left out, so password fields are
            // never printed.
            if (text.Value.text != "" && !text.Key.Contains("Password"))
            {
                Console.WriteLine("  " + text.Key + ": " + text.Value.text);
            }
        }
        Console.WriteLine("  clock button: " + scene.timeTrackingManager.clockButtonText.text);
        Console.WriteLine();
    }
}
