using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

// One class: the stand-ins hold static state, so these run one at a time, each with its own usernames.
public class SceneTests
{
    private static Scene SignedUp(string username, string password)
    {
        var scene = Scene.Build();
        scene.buttons["SignUpTab"]();
        scene.inputFields["signUpUsernameIF"].text = username;
        scene.inputFields["signUpUserEmailIF"].text = username + "@example.com";
        scene.inputFields["signUpUserPasswordIF"].text = password;
        scene.buttons["SignUp"]();
        return scene;
    }

    private static void LogIn(Scene scene, string username, string password)
    {
        scene.inputFields["usernameLoginIF"].text = username;
        scene.inputFields["userPasswordLoginIF"].text = password;
        scene.buttons["Login"]();
    }

    private static Scene LoggedIn(string username)
    {
        var scene = SignedUp(username, "secret");
        LogIn(scene, username, "secret");
        return scene;
    }

    private static Dictionary<string, UserDataRecord> Stored()
    {
        Dictionary<string, UserDataRecord> data = null;
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result => data = result.Data, error => throw new Exception(error.GenerateErrorReport()));
        return data;
    }

    /// <summary>
    /// Writes one key for the logged-in player; the tests use it to backdate "Time In".
    /// </summary>
    private static void Store(string key, string value)
    {
        var update = new UpdateUserDataRequest { Data = new Dictionary<string, string> { { key, value } } };
        PlayFabClientAPI.UpdateUserData(update, result => { }, error => throw new Exception(error.GenerateErrorReport()));
    }

    [Fact]
    public void TabsSwitchAndClearInputsAndErrors()
    {
        var scene = Scene.Build();
        foreach (var name in new[] { "signUpUsernameIF", "signUpUserEmailIF", "signUpUserPasswordIF", "usernameLoginIF", "userPasswordLoginIF" })
        {
            scene.inputFields[name].text = "typed";
        }
        scene.texts["errorSignUp"].text = scene.texts["errorLogin"].text = "error";

        scene.buttons["SignUpTab"]();

        Assert.True(scene.gameObjects["signUpTab"].activeSelf);
        Assert.False(scene.gameObjects["loginTab"].activeSelf);
        // Every text must be empty, which covers the input fields as well, since their components
        // live in the same table as the error texts.
        Assert.All(scene.texts.Values, text => Assert.Equal("", text.text));

        scene.buttons["LoginTab"]();

        Assert.False(scene.gameObjects["signUpTab"].activeSelf);
        Assert.True(scene.gameObjects["loginTab"].activeSelf);
    }

    [Fact]
    public void SignUpLandsOnLoginTabAndRefusesATakenUsername()
    {
        var scene = SignedUp("sam", "secret");

        Assert.True(scene.gameObjects["loginTab"].activeSelf);
        Assert.False(scene.gameObjects["signUpTab"].activeSelf);
        Assert.Equal("", scene.texts["errorSignUp"].text);

        // A fresh scene, but the static accounts still hold "sam", so this second sign-up is
        // refused.
        scene = SignedUp("sam", "other");

        Assert.Contains("taken", scene.texts["errorSignUp"].text);
    }

    [Fact]
    public void LoginNeedsTheRightPasswordAndStoresTheFirstRecord()
    {
        var scene = SignedUp("lou", "secret");

        LogIn(scene, "lou", "wrong");

        Assert.NotEqual("", scene.texts["errorLogin"].text);
        Assert.True(scene.gameObjects["startPanel"].activeSelf);
        Assert.False(scene.gameObjects["menuPanel"].activeSelf);

        LogIn(scene, "lou", "secret");

        Assert.Equal("", scene.texts["errorLogin"].text);
        Assert.False(scene.gameObjects["startPanel"].activeSelf);
        Assert.True(scene.gameObjects["menuPanel"].activeSelf);
        // The first successful login is expected to create the record with these two starting
        // values.
        Assert.Equal("False", Stored()["Clock In"].Value);
        Assert.Equal("0", Stored()["Total Minutes Work"].Value);
    }

    [Fact]
    public void ClockInStoresTheStateAndLabelsTheButton()
    {
        var scene = LoggedIn("cid");

        scene.buttons["OnClockClicked"]();
        // One frame of Update runs before the state, stored value and button label are checked.
        scene.Frame(0.01f);

        Assert.True(scene.timeTrackingManager.isClockIn);
        Assert.Equal("You are clocked in!", scene.texts["shiftMinutesWorkText"].text);
        Assert.Equal("True", Stored()["Clock In"].Value);
        Assert.Equal("Clock Out", scene.timeTrackingManager.clockButtonText.text);
    }

    [Fact]
    public void ClockOutAddsTheShiftToTheTotal()
    {
        var scene = LoggedIn("cody");
        scene.buttons["OnClockClicked"]();
        // Backdating "Time In" an hour after clocking in makes the clock-out below come to 60
        // minutes.
        Store("Time In", DateTime.Now.AddHours(-1).ToString());

        scene.buttons["OnClockClicked"]();
        scene.Frame(0.01f);

        Assert.Equal("Total Work Time: 60 minutes", scene.texts["totalMinutesWorkText"].text);
        Assert.Equal("60", Stored()["Total Minutes Work"].Value);
        Assert.Equal("Clock In", scene.timeTrackingManager.clockButtonText.text);

        scene.buttons["OnClockClicked"]();
        PlayFabClientAPI.ForgetAllCredentials();
        scene.buttons["OnClockClicked"]();

        Assert.True(scene.timeTrackingManager.isClockIn);
        Assert.Contains("nobody is logged in", scene.texts["shiftMinutesWorkText"].text);
    }

    [Fact]
    public void ShiftRefreshesEveryMinuteAndResumesOnLogin()
    {
        var scene = LoggedIn("shay");
        scene.buttons["OnClockClicked"]();
        Store("Time In", DateTime.Now.AddMinutes(-5).ToString());

        // 119 frames of 0.5 seconds make 59.5 seconds, still under a minute, so the text is
        // unchanged; the 120th frame reaches 60 seconds and must show the 5 minutes since the
        // backdated "Time In" and store a "Time Out".
        for (int frame = 0; frame < 119; frame++)
        {
            scene.Frame(0.5f);
        }
        Assert.Equal("You are clocked in!", scene.texts["shiftMinutesWorkText"].text);
        scene.Frame(0.5f);

        Assert.Equal("You worked 5 minutes this shift.", scene.texts["shiftMinutesWorkText"].text);
        Assert.NotEqual("", Stored()["Time Out"].Value);

        // A new scene logging into the same account must restore the clocked-in state and the
        // shift text from the stored record.
        scene = Scene.Build();
        LogIn(scene, "shay", "secret");

        Assert.True(scene.timeTrackingManager.isClockIn);
        Assert.Equal("You worked 5 minutes this shift.", scene.texts["shiftMinutesWorkText"].text);
    }

    [Fact]
    public void EscapeQuits()
    {
        var scene = Scene.Build();
        // quitRequested is static and Build does not reset it, so an earlier quit would otherwise
        // leak into this test.
        Application.quitRequested = false;

        scene.Frame(0.01f);
        Assert.False(Application.quitRequested);

        scene.Frame(0.01f, KeyCode.Escape);
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SetStatusParsesTheStoredStrings()
    {
        var manager = new TimeTrackingManager();
        // Both dates go through ToString, so SetStatus parses them in the same culture that wrote
        // them; the minutes come as a string and must parse to 480.
        var timeIn = new DateTime(2026, 12, 13, 8, 0, 0);

        manager.SetStatus("True", timeIn.ToString(), timeIn.AddHours(8).ToString(), "480");

        Assert.True(manager.isClockIn);
        Assert.Equal(timeIn, manager.timeClockIn);
        Assert.Equal(timeIn.AddHours(8), manager.timeClockOut);
        Assert.Equal(480, manager.minutesWork);
    }
}
