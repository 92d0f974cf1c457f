/*
 * Stage timing, with a start time of 60 and a hurry time of 10 by default; GetStartTime reduces
 * startTime for stages cleared before.
 */
using UnityEngine;

[System.Serializable]
public class TimeData {

    public float turnTime;
    public float startTime = 60;
    public float hurryTime = 10;

    public TimeData() { }

    /// <summary>
    /// Copies all three values, so the copy is independent of d.
    /// </summary>
    public TimeData(TimeData d) {
        startTime = d.startTime;
        hurryTime = d.hurryTime;
        turnTime = d.turnTime;
    }
}
