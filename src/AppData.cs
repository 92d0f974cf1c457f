/*
 * Root object that GameData builds from stage JSON; the flat stages list is later regrouped into
 * areas, while multi and tutorial stages stay in separate lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AppData {

    public List<PlayerData> players = new List<PlayerData>();
    public List<AreaData> areas = new List<AreaData>();
    public List<StageData> stages = new List<StageData>();
    public List<StageData> multiStages = new List<StageData>();
    public List<StageData> tutorialStages = new List<StageData>();
}
