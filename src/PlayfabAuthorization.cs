/*
 * Runs a PlayFab-backed sign-up, login and work-time clock for one user, passing UI text to
 * PlayFab client calls. Each clock action first fetches the user's data record; the callback then
 * computes minutes from the stored Time In and writes all five keys back in one update. The shared
 * TimeTrackingManager holds the clocked-in flag and the minute totals that these callbacks set.
 * Update reads that flag to refresh the server record about once a minute while clocked in.
 * Sign-up and login errors go to their own labels, and time-tracking errors go to the shift text.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PlayfabAuthorization : MonoBehaviour
{

    [SerializeField] private GameObject signUpTab;
    [SerializeField] private GameObject loginTab;
    [SerializeField] private GameObject startPanel;
    [SerializeField] private GameObject menuPanel;

    public Text signUpUsername, signUpUserEmail, signUpUserPassword, usernameLogin, userPasswordLogin;
    public Text errorSignUp, errorLogin;
    public Text totalMinutesWorkText, shiftMinutesWorkText;
    public InputField signUpUsernameIF, signUpUserEmailIF, signUpUserPasswordIF, usernameLoginIF, userPasswordLoginIF;
    public TimeTrackingManager timeTrackingManager;

    /// <summary>
    /// Count of whole seconds elapsed while clocked in; reaching 60 triggers a status refresh.
    /// </summary>
    private int second = 0;
    /// <summary>
    /// Fractional seconds carried between frames, so whole seconds are counted from the accumulated
    /// deltaTime.
    /// </summary>
    private float tick = 0;

    private void Update()
    {

        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }

        // Timing only advances while the shared flag says clocked in; tick and second keep their
        // values while clocked out, so the next count resumes where it stopped.
        if (timeTrackingManager.isClockIn)
        {
            tick += Time.deltaTime;

            if (tick >= 1f)
            {
                // Subtracting rather than zeroing keeps the leftover fraction, e.g. a tick of 1.03
                // becomes 0.03, so frame lengths don't make the count drift.
                tick -= 1f;
                UpdateSecond();
            }
        }

    }

    private void UpdateSecond()
    {

        second += 1;

        // second runs from 1 through 60; on the sixtieth call it resets and reloads status, so the
        // server record is rewritten roughly once per clocked-in minute.
        if (second > 59)
        {
            second = 0;
            GetUserStatus();
        }

    }

    /// <summary>
    /// Clears both forms' inputs and error labels before switching, so stale text from the other
    /// form isn't shown.
    /// </summary>
    public void SignUpTab()
    {
        // clean up inputs and err messages
        signUpUsernameIF.text = "";
        signUpUserPasswordIF.text = "";
        signUpUserEmailIF.text = "";
        usernameLoginIF.text = "";
        userPasswordLoginIF.text = "";
        errorSignUp.text = "";
        errorLogin.text = "";

        signUpTab.SetActive(true);
        loginTab.SetActive(false);
    }

    public void LoginTab()
    {
        // clean up inputs and err messages
        signUpUsernameIF.text = "";
        signUpUserPasswordIF.text = "";
        signUpUserEmailIF.text = "";
        usernameLoginIF.text = "";
        userPasswordLoginIF.text = "";
        errorSignUp.text = "";
        errorLogin.text = "";

        signUpTab.SetActive(false);
        loginTab.SetActive(true);
    }

    /// <summary>
    /// Returns the MD5 digest of the UTF-8 bytes as lowercase hex, two characters per byte (0x0A
    /// gives "0a"), 32 characters in all; SignUp and Login both send this string as the password,
    /// so the two must stay identical for a registered user to log in.
    /// </summary>
    private string Encrypt(string pass)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] orgBytes = Encoding.UTF8.GetBytes(pass);
        byte[] encBytes = md5.ComputeHash(orgBytes);
        StringBuilder sb = new StringBuilder();

        foreach (var encByte in encBytes)
        {
            sb.Append(encByte.ToString("x2").ToLower());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Reads the Text components rather than the InputFields; the result arrives asynchronously in
    /// RegisterSuccess or RegisterError.
    /// </summary>
    public void SignUp()
    {
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest
        {
            Email = signUpUserEmail.text,
            Password = Encrypt(signUpUserPassword.text),
            Username = signUpUsername.text
        }, RegisterSuccess, RegisterError);
    }

    public void RegisterSuccess(RegisterPlayFabUserResult result)
    {
        errorSignUp.text = "";
        errorLogin.text = "";
        // Moves the new user to the login form, which also clears every input.
        LoginTab();
    }

    public void RegisterError(PlayFabError error)
    {
        errorSignUp.text = error.GenerateErrorReport();
    }

    public void LoginError(PlayFabError error)
    {
        errorLogin.text = error.GenerateErrorReport();
    }

    public void LoginSuccess(LoginResult result)
    {
        errorSignUp.text = "";
        errorLogin.text = "";

        startPanel.SetActive(false);
        menuPanel.SetActive(true);

        // Loads or creates the stored time record right after login, so the menu shows the current
        // clock state.
        GetUserStatus();

    }

    public void Login()
    {
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest
        {
            Username = usernameLogin.text,
            Password = Encrypt(userPasswordLogin.text)
        }, LoginSuccess, LoginError);
    }

    /// <summary>
    /// Decides from the local flag, which GetUserStatus sets from the server after login.
    /// </summary>
    public void OnClockClicked()
    {
        if (!timeTrackingManager.isClockIn)
        {
            ClockIn();
        }
        else if (timeTrackingManager.isClockIn)
        {
            ClockOut();
        }
    }

    public void ClockIn()
    {
        PlayFabClientAPI.GetUserData(
            new GetUserDataRequest(), OnClockIn, OnError
        );
    }

    /// <summary>
    /// Proceeds only when all five keys exist; otherwise nothing changes locally or on the server.
    /// </summary>
    public void OnClockIn(GetUserDataResult result)
    {
        if ((result.Data != null) &&
            (result.Data.ContainsKey("Clock In")) &&
            (result.Data.ContainsKey("Time In")) &&
            (result.Data.ContainsKey("Time Out")) &&
            (result.Data.ContainsKey("Minutes Work")) &&
            (result.Data.ContainsKey("Total Minutes Work")))
        {

            // Set Time Tracking Status
            timeTrackingManager.isClockIn = true;
            // The carried-over total is kept; only the shift start is reset. Time In is written
            // with DateTime.ToString in the current culture, and the later DateTime.Parse calls
            // read it back in that culture.
            timeTrackingManager.totalMinutesWork = double.Parse(result.Data["Total Minutes Work"].Value);

            // Set Texts
            shiftMinutesWorkText.text = "You are clocked in!";
            totalMinutesWorkText.text = "Total Work Time: " + timeTrackingManager.totalMinutesWork.ToString() + " minutes";


            var update = new UpdateUserDataRequest()
            {
                // Wie sieht der Eintrag auf dem Server aus?
                Data = new System.Collections.Generic.Dictionary<string, string>{ 
                    {"Clock In", timeTrackingManager.isClockIn.ToString()},
                    {"Time In", DateTime.Now.ToString()},
                    {"Time Out", ""},
                    {"Minutes Work", ""},
                    {"Total Minutes Work", timeTrackingManager.totalMinutesWork.ToString()}
                }
            };
            PlayFabClientAPI.UpdateUserData(update, OnDataSend, OnError);
        }
    }

    public void ClockOut()
    {
        PlayFabClientAPI.GetUserData(
            new GetUserDataRequest(), OnDataClockOut, OnError
        );
    }

    /// <summary>
    /// Measures the shift from the stored Time In to now and adds it to the stored total before
    /// writing the closed shift back.
    /// </summary>
    public void OnDataClockOut(GetUserDataResult result)
    {
        if ((result.Data != null) &&
            (result.Data.ContainsKey("Clock In")) &&
            (result.Data.ContainsKey("Time In")) &&
            (result.Data.ContainsKey("Time Out")) &&
            (result.Data.ContainsKey("Minutes Work")) &&
            (result.Data.ContainsKey("Total Minutes Work")))
        {

            timeTrackingManager.isClockIn = false;

            // Calculate minutes for work
            DateTime timeIn = DateTime.Parse(result.Data["Time In"].Value);
            DateTime timeOut = DateTime.Now;
            // Minutes are rounded to whole numbers: in at 09:00:00 and out at 09:44:40 is 44.67
            // minutes, stored as 45; Math.Round sends exact halves to even, so 44.5 gives 44.
            timeTrackingManager.minutesWork = Math.Round(timeOut.Subtract(timeIn).TotalMinutes);
            timeTrackingManager.totalMinutesWork = double.Parse(result.Data["Total Minutes Work"].Value);
            // Example: a stored total of 120 plus this shift's 45 gives 165, which is both
            // displayed and saved.
            timeTrackingManager.totalMinutesWork += timeTrackingManager.minutesWork;

            // Set Texts
            totalMinutesWorkText.text = "Total Work Time: " + timeTrackingManager.totalMinutesWork.ToString() + " minutes";
            shiftMinutesWorkText.text = "";

            var update = new UpdateUserDataRequest()
            {
                // Wie sieht der Eintrag auf dem Server aus?
                Data = new System.Collections.Generic.Dictionary<string, string>{
                    {"Clock In", timeTrackingManager.isClockIn.ToString()},
                    {"Time In", timeIn.ToString()},
                    {"Time Out", timeOut.ToString()},
                    {"Minutes Work", timeTrackingManager.minutesWork.ToString()},
                    {"Total Minutes Work", timeTrackingManager.totalMinutesWork.ToString()}
                }
            };
            PlayFabClientAPI.UpdateUserData(update, OnDataSend, OnError);
        }
    }

    public void OnDataSend(UpdateUserDataResult result)
    {
    }

    public void GetUserStatus()
    {
        PlayFabClientAPI.GetUserData(
            new GetUserDataRequest(), OnDataReceived, OnError
        );
    }

    /// <summary>
    /// Restores the clocked-in flag from the server and, when clocked in, recomputes the running
    /// shift and rewrites the record with Time Out set to now; when any of the four checked keys is
    /// missing, the user is treated as new.
    /// </summary>
    public void OnDataReceived(GetUserDataResult result)
    {
        if ((result.Data != null) &&
            (result.Data.ContainsKey("Clock In")) &&
            (result.Data.ContainsKey("Time In")) &&
            (result.Data.ContainsKey("Time Out")) &&
            (result.Data.ContainsKey("Minutes Work")))
        {
            bool clockIn = bool.Parse(result.Data["Clock In"].Value);
            timeTrackingManager.isClockIn = clockIn;

            // Zeit berechnen
            if (clockIn)
            {
                DateTime timeIn = DateTime.Parse(result.Data["Time In"].Value);
                DateTime timeOut = DateTime.Now;
                timeTrackingManager.timeClockIn = DateTime.Parse(result.Data["Time In"].Value);
                // Running minutes so far, rounded as at clock-out; the total is left unchanged
                // until clock-out adds the shift.
                timeTrackingManager.minutesWork = Math.Round(timeOut.Subtract(timeIn).TotalMinutes);
                timeTrackingManager.totalMinutesWork = double.Parse(result.Data["Total Minutes Work"].Value);

                // Set Texts
                shiftMinutesWorkText.text = "You worked " + timeTrackingManager.minutesWork.ToString() + " minutes this shift.";
                totalMinutesWorkText.text = "Total Work Time Will Be Calculated At The End Of The Shift.";

                var update = new UpdateUserDataRequest()
                {
                    // Wie sieht der Eintrag auf dem Server aus?
                    Data = new System.Collections.Generic.Dictionary<string, string>{
                        {"Clock In", clockIn.ToString()},
                        {"Time In", timeIn.ToString()},
                        {"Time Out", timeOut.ToString()},
                        {"Minutes Work", timeTrackingManager.minutesWork.ToString()},
                        {"Total Minutes Work", timeTrackingManager.totalMinutesWork.ToString()}
                    }
                };
                PlayFabClientAPI.UpdateUserData(update, OnDataSend, OnError);
            }

            else
            {
                // Get User Status
                timeTrackingManager.totalMinutesWork = double.Parse(result.Data["Total Minutes Work"].Value);

                // Set Texts
                totalMinutesWorkText.text = "Total Work Time: " + timeTrackingManager.totalMinutesWork.ToString() + " minutes";
                shiftMinutesWorkText.text = "";

            }
        }
        else
        {
            // First login seeds every key, with the total starting at "0" so later double.Parse
            // calls on it succeed and Clock In taken from the local flag.
            var update = new UpdateUserDataRequest()
            {
                // Wie sieht der Eintrag auf dem Server aus beim ersten Login?
                Data = new System.Collections.Generic.Dictionary<string, string>{
                    {"Clock In", timeTrackingManager.isClockIn.ToString()},
                    {"Time In", ""},
                    {"Time Out", ""},
                    {"Minutes Work", ""},
                    {"Total Minutes Work", "0"}
                }
            };

            // Texts
            shiftMinutesWorkText.text = "";

            PlayFabClientAPI.UpdateUserData(update, OnDataSend, OnError);
        }
    }


    public void OnError(PlayFabError error)
    {
        // Failures from any time-tracking call are reported in the shift label.
        shiftMinutesWorkText.text = error.GenerateErrorReport();
    }

}
