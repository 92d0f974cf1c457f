/*
 * Static holder for the loaded app data and the current area and stage, shared across scenes.
 * CreateGameData loads JSON from PlayerPrefs or from a bundled Resources text, and SetData then
 * groups the stages by area and applies a saved player. GetStage and SetStage look up a stage in
 * the list that matches the current stage's type, and they update stages, area and stageIndex as
 * they go. Other helpers build a stage name, a persistent user id, the numbering for a new stage,
 * and a start time that shrinks as a stage is cleared more often.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData {

    /// <summary>
    /// Resources path of the bundled stage JSON, which is used when PlayerPrefs holds no saved
    /// copy.
    /// </summary>
    public const string STAGEDATA_TEXT_PATH = "Text/StageData/stageData";
    /// <summary>
    /// Number of single stages per area; CreateStage starts a new area once this count is passed.
    /// </summary>
    public const int PAGE_STAGE_SIZE = 9;
    public static AppData appData;
    public static List<StageData> stages;
    public static AreaData area;
    public static StageData stage;
    public static int stageIndex;
    public static bool isReload;
    public static bool isChaptureMode;
    public static int chaptureIndex;

    public static string userId = string.Empty;
    public static string preScene = "Title";
    /// <summary>
    /// Area number counted from 1, set by GetStage from the last area played.
    /// </summary>
    public static int selectAreaNumber = 1;
    public static bool isDev = true;

    /// <summary>
    /// The area name followed by the stage number, e.g. area "Forest" stage 3 gives "Forest3".
    /// areaNum counts from 1, so area 1 reads areas[0].
    /// </summary>
    public static string StageName {
        get {
            if (appData != null && stage != null) {
                return appData.areas[stage.areaNum - 1].name + string.Empty + stage.number;
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Reads the id from PlayerPrefs once and then caches it. If none is saved, it builds one and
    /// saves it: Year*10000 + Month*100 + Day packs today's date into an eight-digit number,
    /// followed by an underscore and 8 random characters.
    /// </summary>
    public static string UserId {
        get {
            if (userId.Length == 0) {
                userId = PlayerPrefs.GetString("USER_ID", string.Empty);
                if (userId.Length == 0) {
                    var d = System.DateTime.Today;
                    var key = d.Year * 10000 + d.Month * 100 + d.Day;
                    userId = key + "_" + Util.RandomString(8);
                    PlayerPrefs.SetString("USER_ID", userId);
                }
            }
            return userId;
        }
    }

    /// <summary>
    /// Clears the loaded data and the selection so the next CreateGameData reloads. stages,
    /// stageIndex, userId and the chapture fields are left as they are.
    /// </summary>
    public static void Reset() {
        appData = null;
        area = null;
        stage = null;
        preScene = "Title";
        selectAreaNumber = 1;
        isReload = false;
    }

    public static void CreateGameData() {
        // Skips reloading when data is loaded and area 1 already has stages; this check needs at
        // least one area to exist.
        if (appData != null && appData.areas[0].stages.Count > 0) {
            return;
        }
        string st = string.Empty;
        // Saved JSON in PlayerPrefs takes priority over the bundled Resources text.
        st = PlayerPrefs.GetString("APP_DATA", string.Empty);
        if (st.Length == 0) {
            TextAsset text = Resources.Load(STAGEDATA_TEXT_PATH) as TextAsset;
            st = text.text;
        }
        // Removes every space character from the whole JSON text before parsing, including spaces
        // inside string values.
        st = st.Replace(" ", string.Empty);
        appData = JsonUtility.FromJson<AppData>(st);
        SetData();
    }

    public static void SetData() {
        // Each area's list is emptied first, so repeated calls do not add duplicates.
        foreach (AreaData areaD in appData.areas) {
            areaD.stages = new List<StageData>();
        }
        foreach (StageData stageD in appData.stages) {
            // areaNum counts from 1, so a stage with areaNum 2 goes to areas[1]; a value outside 1
            // to areas.Count throws.
            appData.areas[stageD.areaNum - 1].stages.Add(stageD);
        }
        PlayerData pd = PlayerData.GetData();
        // A saved player replaces slot 0 only when it has a name, and this needs players to hold
        // an entry at index 0 already.
        if (pd != null && pd.name.Length > 0) {
            appData.players[0] = pd;
        }
    }

    /// <summary>
    /// Makes sure data is loaded and, when no stage has been chosen, selects stage 1 of the area
    /// that GetStage picks.
    /// </summary>
    public static void Init() {
        CreateGameData();
        if (stage == null) {
            SetStage(1);
        }
    }

    /// <summary>
    /// The list searched follows the current stage's type, not the requested one; with no current
    /// stage, the single list is used.
    /// </summary>
    public static StageData GetStage(int stageNum, int areaNum = 0) {
        CreateGameData();
        string type = "single";
        if (stage != null) {
            type = stage.type;
        }
        switch (type) {
            case "multi":
                stages = appData.multiStages;
                // Multi and tutorial stages are found by position, so stageNum 1 is element 0.
                return stages[stageNum - 1];
            case "tutorial":
                stages = appData.tutorialStages;
                return stages[stageNum - 1];
            default:
                stages = appData.stages;
                // An in-range areaNum wins. Otherwise a null area is set from the saved last area
                // played, or from area 1, and an area that is already set supplies its own number.
                if (areaNum > 0 && areaNum <= appData.areas.Count) {
                    area = appData.areas[areaNum - 1];
                } else if (area == null) {
                    if (PlayerPrefs.HasKey(SaveData.Final_Playing_Area_Stage)) {
                        string playingAreaStage = PlayerPrefs.GetString(SaveData.Final_Playing_Area_Stage);
                        string[] playingAreaStageArray = playingAreaStage.Split(',');
                        // Only the first comma-separated part, an area number counted from 1, is
                        // used here.
                        area = appData.areas[int.Parse(playingAreaStageArray[0]) - 1];
                        selectAreaNumber = areaNum = int.Parse(playingAreaStageArray[0]);
                    } else {
                        area = appData.areas[0];
                        areaNum = 1;
                    }
                } else {
                    // Takes the area number from the area's first stage, so an area with no stages
                    // throws here.
                    areaNum = area.stages[0].areaNum;
                }

                // Single stages are matched on both area and number, e.g. area 2 stage 4 returns
                // the first entry with areaNum 2 and number 4; no match returns null.
                if (area.stages != null) {
                    foreach (StageData sd in area.stages) {
                        if (sd.areaNum == areaNum && sd.number == stageNum) {
                            return sd;
                        }
                    }
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// With isCheckOnly the lookup still runs and still updates stages and area through GetStage,
    /// but the current stage is kept.
    /// </summary>
    public static bool SetStage(int stageNum, int areaNum = 0, bool isCheckOnly = false) {
        StageData sd = GetStage(stageNum, areaNum);

        if (sd != null) {
            if (!isCheckOnly) {
                stage = sd;
                // The position of the stage within the list that GetStage just chose.
                stageIndex = stages.IndexOf(stage);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Numbers a new stage after the last entry in stages by copying its type and area and adding 1
    /// to its number. Single stages roll over after PAGE_STAGE_SIZE, so area 3 stage 9 is followed
    /// by area 4 stage 1.
    /// </summary>
    public static StageData CreateStage(bool isCopy = false) {
        StageData sd = new StageData();
        if (isCopy) {
            // A copy of the current stage; this throws when no stage is set.
            sd = new StageData(stage);
        } else {
            sd.areaNum = 1;
            sd.number = 1;
        }

        // When stages has entries, these values replace the numbering of the copy or of the
        // defaults.
        if (stages != null && stages.Count > 0) {
            StageData st = stages[stages.Count - 1];
            sd.type = st.type;
            sd.areaNum = st.areaNum;
            sd.number = st.number + 1;
            if (st.type.Equals("single") && sd.number > PAGE_STAGE_SIZE) {
                sd.areaNum++;
                sd.number = 1;
            }
        }
        return sd;
    }

    /// <summary>
    /// Replaces the entry at index when it exists and is not null; otherwise the player is
    /// appended, which can place it at a different index than the one requested.
    /// </summary>
    public static void SetPlayer(PlayerData pd, int index = 0) {
        if (appData.players.Count > index && appData.players[index] != null) {
            appData.players[index] = pd;
        } else {
            appData.players.Add(pd);
        }
    }

    /// <summary>
    /// True for the stage types listed below, and false when no stage is set or for any other type.
    /// </summary>
    public static bool isMosaicStage() {

		if (GameData.stage != null) {
			switch (GameData.stage.type) {
				case "gravure":
				case "multi_gravure":
				case "secret":
				case "animal":
				case "cosplay":
					return true;
				default:
					return false;
			}
		}
		return false;
    }

    public static Color areaColor(AreaData ad) {
        return MyColor.Code(ad.color);        
    }

    public static Color areaSubColor(AreaData ad) {
        return MyColor.Code(ad.subColor);
    }

    /// <summary>
    /// Each clear after the first takes 2 off the time, any clear removes the part of a base above
    /// 30, and the result never goes below 10. For example, base 60 with 3 clears gives 60 - 4 - 30
    /// = 26, and base 20 with 8 clears gives 20 - 14 = 6, which is raised to 10.
    /// </summary>
    public static float GetStartTime(StageData sd) {
        int clear = SaveData.GetClearCount(sd);
        float startTime = sd.time.startTime;
        if (clear > 1) {
            startTime -= (clear - 1) * 2;
        }
        // The excess is measured from the base time, not from the value already reduced.
        if (sd.time.startTime > 30 && clear > 0) {
            startTime -= sd.time.startTime - 30;
        }
        if (startTime < 10) {
            startTime = 10;
        }
        return startTime;
    }
}
