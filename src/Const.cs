/*
 * Static app-wide constants: store identifiers and links, the capture file name, the version
 * string, and lookup tables from internal keys (mission keys, asset names, demo types) to display
 * labels, plus lists of stage types, model tags, cube sizes and difficulties. Any indexer lookup
 * with an unlisted key throws KeyNotFoundException.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public class Const {

	public const string BUNDLE_IDENTIFIER = "jp.co.example.Cubedrop";
    // App Store ID
    public const string IOS_APP_ID	 	= "id0000000000";

    // アプリのURL
    public const string APP_URL			= "https://play.google.com/store/apps/details?id=jp.co.example.Cubedrop";

    // ストアのURL
    public const string STORE_URL		= "market://details?id=jp.co.example.Cubedrop";

    // 撮影した写真のファイル名
    public const string IMAGE_FILE_NAME = "image.png";

    // アプリのバージョン
    public const string APPLI_VERSION = "1.0.0";

    #region Stage
    /// <summary>
    /// Three stage type keys.
    /// </summary>
    public static readonly List<string> STAGE_TYPES = 
        new List<string>() {"single", "multi", "tutorial" };

#region MissionName
	public static readonly Dictionary<string, string> MISSION_NAMES =
		new Dictionary<string, string>() { 
		{"in_ball", "タマイレ"}, 
		{"out_content", "トリダシ"}, 
		{"target", "レスキュー"}, 
		};
	#endregion

#region ModelTag
	public static readonly List<string> MODEL_TAG_NAMES = new List<string>(){ "Ball", "Content", "Charactor", "Target"};
	#endregion

#region CubeSize
	/// <summary>
	/// Sizes are strings, and 2 is absent, so the list jumps from 1 to 3.
	/// </summary>
	public static readonly List<string> CUBE_SIZES = new List<string>(){ "1", "3", "4", "5", "6", "7", "8", "9", "10" };
	#endregion

#region Difficult
	public static readonly List<string> STAGE_DIFFICULTS = new List<string>(){ "1", "2", "3", "4", "5" };
	#endregion

#region BallName
	/// <summary>
	/// Keys are asset names exactly as spelled, including BadShutle and CarlingStone, so lookups
	/// must match these spellings.
	/// </summary>
	public static readonly Dictionary<string, string> BALL_NAMES = 
		new Dictionary<string, string>() { 
			{"SoccerBall", "サッカーボール"}, 
			{"BadShutle", "バドミントンの羽根"}, 
			{"BaseBall", "野球のボール"}, 
			{"BasketBall", "バスケットボール"}, 
			{"BeachBall", "ビーチボール"}, 
			{"BeachBall2", "大きなビーチボール"}, 
			{"Billiard", "ビリヤードの玉"}, 
			{"Bowling", "ボーリングのボール"}, 
			{"BowlingPin", "ボーリングのピン"}, 
			{"GolfBall", "ゴルフボール"}, 
			{"RugbyBall", "ラグビーボール"}, 
			{"SepatakroBall", "セパタクローボール"},
		{"CarlingStone", "カーリングのストーン"}
		};
#endregion

#region AnimalName
	/// <summary>
	/// DogShiba and DogShibaBorn map to the same label.
	/// </summary>
	public static readonly Dictionary<string, string> ANIMAL_NAMES = 
		new Dictionary<string, string>() { 
			{"Dog", "ビーグル犬"}, 
			{"DogShiba", "柴犬"}, 
			{"DogShibaBorn", "柴犬"}, 
			{"Pig", "ブタ"}, 
			{"Elephant", "ゾウ"}, 
			{"Flamingo", "フラミンゴ"}, 
			{"Giraffe", "キリン"}, 
			{"Hedgehog", "ハリネズミ"}, 
			{"Lion", "ライオン"}, 
			{"Panda", "パンダ"}, 
			{"Penguin", "ペンギン"}, 
			{"Robot", "人型ロボット"}, 
			{"Rooster", "ニワトリ"}, 
			{"WhiteBear", "シロクマ"}
		};
#endregion

#region ContentName
	public static readonly Dictionary<string, string> CONTENT_NAMES = 
		new Dictionary<string, string>() { 
			{"Satomi", "JKフィギュア"}, 
			{"Taichi", "DKフィギュア"}
		};
#endregion

#region FigureName
	/// <summary>
	/// Holds the same two keys as CONTENT_NAMES.
	/// </summary>
	public static readonly List<string> FIGURE_NAMES = 
		new List<string>() {
		"Satomi", "Taichi"
	};
#endregion

#region TargetName
	public static readonly Dictionary<string, string> TARGET_NAMES = 
		new Dictionary<string, string>() { 
			{"Lawnandfence", "オリ"}, 
			{"Pighouse", "ブタ小屋"}, 
			{"Bamboodonut", "竹"}, 
			{"Grassland", "草原"}, 
			{"IceFloeTarget", "氷"}, 
			{"RoosterBasket", "鳥かご"}, 
			{"Swamp", "沼"}, 
			{"Truck", "トラック"}
		};
#endregion

#region UsabilityType
	public static readonly Dictionary<string, string> DEMO_TYPE_NAMES = 
		new Dictionary<string, string>() {
			{"enclose", "囲み"}, 
			{"rotate", "回転"}
		};
	#endregion

	#region ContentItemName	
	/// <summary>
	/// Keyed by int, unlike the other tables; 12 is its only entry.
	/// </summary>
	public static readonly Dictionary<int, string> CONTENT_ITEM_NAMES =
        new Dictionary<int, string>() {
            { 12, "TennisRacket"}
        };
    #endregion

    #endregion
}
