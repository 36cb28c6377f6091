/*
 * Holds the clock state and minute counts that PlayfabAuthorization sets, and shows the matching
 * clock button label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeTrackingManager : MonoBehaviour
{
    public bool isClockIn;
    public Text clockButtonText;
    public double minutesWork, totalMinutesWork;
    public DateTime timeClockIn, timeClockOut;

    public void SetStatus(string clockInState, string timeIn, string timeOut, string minutesWork)
    {
        isClockIn = bool.Parse(clockInState);
        timeClockIn = DateTime.Parse(timeIn);
        timeClockOut = DateTime.Parse(timeOut);
        this.minutesWork = double.Parse(minutesWork);
    }

    /// <summary>
    /// Relabels the button every frame, so it follows the flag however it changes.
    /// </summary>
    private void Update()
    {
        if (isClockIn)
        {
            clockButtonText.text = "Clock Out";
        }

        else if (!isClockIn)
        {
            clockButtonText.text = "Clock In";
        }
    }

}
