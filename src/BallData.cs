/*
 * Token data for a ball, adding a color string that defaults to black.
 */
using UnityEngine;

[System.Serializable]
public class BallData : TokenData {

    public string color = "#000000";
}
