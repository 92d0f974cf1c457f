/*
 * Key names for PlayerPrefs, plus small helpers that store flags as ints and keep per-stage values
 * under keys built from area and stage numbers.
 */
using UnityEngine;

public class SaveData{
    //Save
    public const string ADD_CUBE_COUNT = "ADD_CUBE_COUNT";
    public const string STAGE_CLEAR = "STAGE_CLEAR";
    public const string STAGE_CONDITION_CLEAR = "STAGE_CONDITION_CLEAR";
    public const string STAGE_CLEAR_COUNT = "STAGE_CLEAR_COUNT";
    public const string AREA_RELEASE = "AREA_RELEASE";
    public const string AREA_COMPLETE = "AREA_COMPLETE";
    public const string USER = "USER";
    /// <summary>
    /// The same text that GameData.UserId uses as its literal key.
    /// </summary>
    public const string USER_ID = "USER_ID";
    public const string USER_LIFE = "USER_LIFE";
    public const string USER_DATA = "USER_DATA";
    public const string FIRST_GET_DRINK = "FIRST_GET_DRINK";
    public const string LOOK_TUTORIAL = "LOOK_TUTORIAL";
    public const string TUTORIAL_NOT_SHOW_AGAIN = "TUTORIAL_NOT_SHOW_AGAIN";
    public const string HAS_GOOGLE_LOGIN = "HAS_GOOGLE_LOGIN";
    public const string SECRET_RELEASE = "SECRET_RELEASE";
    public const string GRAVURE_RELEASE = "GRAVURE_RELEASE";
    public const string RELEASE = "RELEASE";
    public const string MAGIC_BALL = "MAGIC_BALL";
    public const string GET_ITEM = "GET_ITEM";
    public const string OPEN_PRESENT_BOX = "OPEN_PRESENT_BOX";
    public const string BGM = "BGM";
    public const string LOGIN_BONUS = "LOGIN_BONUS";
    public const string FIVE_STAR_BONUS = "FIVE_STAR_BONUS";
    public const string STAGE_COMPLETE_BONUS = "STAGE_COMPLETE_BONUS";
    public const string AREA_COMPLETE_BONUS = "AREA_COMPLETE_BONUS";
    public const string PICTURE_SHARE_BONUS_COUNT = "PICTURE_SHARE_BONUS_COUNT";
    public const string GAME_PLAY_COUNT = "GAME_PLAY_COUNT";
    public const string INTERSTITIAL_FREQUENCY = "INTERSTITIAL_FREQUENCY";
    public const string INTERSTITIAL_SHOW_COUNT = "INTERSTITIAL_SHOW_COUNT";

    //Setting
    public const string SETTING_USE_JAIRO = "SETTING_USE_JAIRO";
    public const string SETTING_USE_DURATION_ENCLOSE = "SETTING_USE_DURATION_ENCLOSE";
    public const string SETTING_USE_SINGLE_TOUCH_ROTATE = "SETTING_USE_SINGLE_TOUCH_ROTATE";
    public const string SETTING_USE_PAID_DEMO = "SETTING_USE_PAID_DEMO";
    public const string SETTING_SHOW_DEGUB = "SETTING_SHOW_DEGUB";

    /// <summary>
    /// Holds the JSON that GameData prefers over the bundled text.
    /// </summary>
    public const string APP_DATA = "APP_DATA";
    /// <summary>
    /// Last stage played, stored as comma-separated text whose first part GameData reads as an area
    /// number counted from 1.
    /// </summary>
    public const string Final_Playing_Area_Stage = "Final_Playing_Area_Stage";
    public const string PRESENT_BOX_OPEN_COUNT = "PRESENT_BOX_OPEN_COUNT";
    public const string MOVIE_WATCH_COUNT = "MOVIE_WATCH_COUNT";
    public const string IS_CLEAR_FINAL_AREA = "IS_CLEAR_FINAL_AREA";
    public const string IS_CLEAR_ALL_STAGE = "IS_CLEAR_ALL_STAGE";
    public const string IS_SHOW_FINAL_AREA_DIALOG = "IS_SHOW_FINAL_AREA_DIALOG";
    public const string IS_SHOW_Z_CLEAR_DIALOG = "IS_SHOW_Z_CLEAR_DIALOG";

    public const string SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT = "SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT";

    public const string LAST_AREA_NUMBER = "LAST_AREA_NUMBER";


    public const string FIRST_OPEN_ZOOMAP = "FIRST_OPEN_ZOOMAP";
    public const string ZOOMAP_RELEASE_TYPE = "ZOOMAP_RELEASE_TYPE";

    public const string VERSION = "VERSION";

    /// <summary>
    /// Builds a per-stage key, e.g. STAGE_CLEAR for area 2 stage 5 gives "STAGE_CLEAR_2_5".
    /// </summary>
    public static string SaveString(string st, StageData sd) {
        return st + "_" + sd.areaNum + "_" + sd.number;
    }

    /// <summary>
    /// Any non-zero stored int counts as set, and a missing key reads as 0, which is false.
    /// </summary>
    public static bool CheckFlag(string st) {
        return PlayerPrefs.GetInt(st, 0) != 0;
    }

    /// <summary>
    /// Stores true as 1 and false as 0, which is what CheckFlag reads back.
    /// </summary>
    public static void SetFlag(string st, bool flag) {
        PlayerPrefs.SetInt(st, flag ? 1 : 0);
    }

    /// <summary>
    /// Stores the raw int, so values other than 0 and 1 can be kept and still count as set.
    /// </summary>
    public static void SetFlag(string st, int flag) {
        PlayerPrefs.SetInt(st, flag);
    }

    /// <summary>
    /// Flips the flag and returns the new value: 1 if it was unset, 0 if it was set.
    /// </summary>
    public static int ChangeFlag(string st) {
        int flag = CheckFlag(st) ? 0 : 1;
        SetFlag(st, flag);
        return flag;
    }

    /// <summary>
    /// The count is kept under the per-stage STAGE_CLEAR key, not STAGE_CLEAR_COUNT, and is 0 for a
    /// stage never cleared.
    /// </summary>
    public static int GetClearCount(StageData sd) {
        return PlayerPrefs.GetInt(SaveString(SaveData.STAGE_CLEAR, sd), 0);
    }

    /// <summary>
    /// Overwrites the count under the same key that GetClearCount reads.
    /// </summary>
    public static void SetClearCount(StageData sd, int count) {
        PlayerPrefs.SetInt(SaveString(SaveData.STAGE_CLEAR, sd), count);
    }
}
