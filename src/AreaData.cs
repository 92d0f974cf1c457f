/*
 * Settings for one area as read from JSON; the color strings go through MyColor.Code, and
 * GameData.SetData rebuilds stages from the flat stage list.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AreaData{
    public string name = string.Empty;
    public string color = string.Empty;
    public string subColor = string.Empty;
    public string complementaryColor = string.Empty;
    public string androidAchievementId = string.Empty;
    public List<StageData> stages = new List<StageData>();
}
