/*
 * Full description of one stage as read from JSON: its type, its area and number counted from 1,
 * the mission, difficulty, cube and timing settings, and a list for each token kind. The copy
 * constructor makes a new stage that owns its own cube, time settings and lists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StageData {

    /// <summary>
    /// Chooses the list GameData searches: "multi", "tutorial", or anything else as single.
    /// GameData.isMosaicStage also checks it.
    /// </summary>
    public string type = string.Empty;
    public int areaNum;
    public int number;
    public string mission = string.Empty;
    /// <summary>
    /// Difficulty starts at 1 unless the JSON sets it.
    /// </summary>
    public int difficult = 1;
    public string message = string.Empty;
    public CubeData cube = new CubeData();
    public TimeData time = new TimeData();
    public List<EnemyData> enemies = new List<EnemyData>();
    public List<CharactorData> charactors = new List<CharactorData>();
    public List<ItemData> items = new List<ItemData>();
    public List<BallData> balls = new List<BallData>();
    public List<ContentData> contents = new List<ContentData>();
    public List<FloorData> floors = new List<FloorData>();
    public List<TargetData> targets = new List<TargetData>();
    public List<DemoData> demos = new List<DemoData>();
    public bool isTimeExtension;

    public StageData() { }

    /// <summary>
    /// The lists are new, but they hold the same element objects, so editing a token in the copy
    /// also changes it in the original.
    /// </summary>
    public StageData(StageData data) {

        type = data.type;
        areaNum = data.areaNum;
        number = data.number;
        mission = data.mission;
        difficult = data.difficult;
        message = data.message;
        // Cube and time are copied field by field, so the copy owns them.
        cube = new CubeData(data.cube);
        time = new TimeData(data.time);
        enemies = new List<EnemyData>(data.enemies);
        charactors = new List<CharactorData>(data.charactors);
        items = new List<ItemData>(data.items);
        balls = new List<BallData>(data.balls);
        contents = new List<ContentData>(data.contents);
        floors = new List<FloorData>(data.floors);
        targets = new List<TargetData>(data.targets);
        demos = new List<DemoData>(data.demos);
        isTimeExtension = data.isTimeExtension;
    }
}
