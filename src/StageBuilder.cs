/*
 * Editor scene for stage data. Awake fills the dropdowns from stage prefabs, area names and
 * constant lists, and Start loads the current stage into the form. Every navigation or list change
 * passes through UpdateStageData. That method checks whether another stage has the same area and
 * number and asks whether to swap, duplicate or cancel. Only after that does it copy the form into
 * the shared StageData and run the caller's action. Build sorts the stages, fills placeholder
 * words in each message with real names, saves the whole app data as JSON in PlayerPrefs and
 * reloads the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageBuilder : SceneBase 
{
	[SerializeField]
	private GameObject backAreaButtonObj;
	[SerializeField]
	private GameObject nextAreaButtonObj;
    [SerializeField]
    private Button backupButton;
    [SerializeField]
	private Dropdown typeDD;
	[SerializeField]
	private Dropdown areaNumDD;
	[SerializeField]
	private Dropdown numberDD;
	[SerializeField]
	private Dropdown difficultDD;
	[SerializeField]
	private Dropdown missionDD;
	[SerializeField]
	private InputField messageIF;
	[SerializeField]
	private Button defaultMessageButton;
	[SerializeField]
	private Dropdown cubePrefabDD;
	[SerializeField]
	private Dropdown cubeWidthDD;
	[SerializeField]
	private Dropdown cubeHeightDD;
	[SerializeField]
	private Dropdown cubeDipthDD;
    [SerializeField]
    private GameObject cubeSizeObj;
    [SerializeField]
    private InputField startTimeIF;
    [SerializeField]
    private InputField hurryTimeIF;
    [SerializeField]
    private InputField turnTimeIF;
    [SerializeField]
    private InputField IF;
    [SerializeField]
    private Dropdown DD;

    /// <summary>
    /// Holds the strings "1" up to PAGE_STAGE_SIZE; SetUI finds a stage's number option by looking
    /// up its string form.
    /// </summary>
    private List<string> numbers = new List<string>();
	/// <summary>
	/// Entry 0 is empty, so dropdown option 0 means no prefab; only that option shows the manual
	/// size dropdowns.
	/// </summary>
	private List<string> cubePrefabs = new List<string>();
	/// <summary>
	/// An option's index plus one is the stored area number.
	/// </summary>
	private List<string> areaNames    = new List<string>();

	/// <summary>
	/// The stage being edited; after SetStageData it is the same object as GameData.stage.
	/// </summary>
	private StageData stageData;

	private string stagesSt;

	/// <summary>
	/// These two lists pick the counter word used in plural target messages during ReplaceData.
	/// </summary>
	private List<string> birdName = new List<string>() { "Flamingo", "Penguin", "Rooster" };
	private List<string> bigAnimalName = new List<string>() { "Elephant", "Giraffe", "WhiteBear" };

	/// <summary>
	/// Prefabs whose cube does not fall; their in_ball messages get rotating wording in
	/// ReplaceData.
	/// </summary>
	private List<string> doNotDropPrefabNames = new List<string>(){
		"StageBilliards",
		"StageCubeGolf",
		"StageGolf_1",
		"StageGolf_2",
		"StageGolf_3"
	};

	protected override void Awake () {
		base.Awake();
		AdMgr.Banner(false);
		gameMgr.setPlayerSize(1);

		// 番号の表示設定
		for(int i = 1; i <= GameData.PAGE_STAGE_SIZE; i++) {
			numbers.Add(i.ToString());
		}

		cubePrefabs.Add(string.Empty);

		// キューブデータ
		GameObject[] objs= Resources.LoadAll<GameObject>("Prefabs/Stages");
		// Each prefab under Resources "Prefabs/Stages" becomes an option after the empty entry.
		foreach(GameObject obj in objs){
			cubePrefabs.Add(obj.name);
		}

		// エリア名の表示設定
		foreach(AreaData area in GameData.appData.areas) {
			areaNames.Add(area.name);
		}

		// 共通Dropdown設定
		SetDropDown(typeDD, Const.STAGE_TYPES);
		SetDropDown(areaNumDD, areaNames);
		SetDropDown(numberDD, numbers);
		SetDropDown(difficultDD, Const.STAGE_DIFFICULTS);
		SetDropDown(missionDD, new List<string>(Const.MISSION_NAMES.Values));
		SetDropDown(cubePrefabDD, cubePrefabs);
		SetDropDown(cubeWidthDD, Const.CUBE_SIZES);
		SetDropDown(cubeHeightDD, Const.CUBE_SIZES);
		SetDropDown(cubeDipthDD, Const.CUBE_SIZES);

		// Picking a prefab with a PREFAB_CUBE_SIZES entry splits that entry on commas into width,
		// height and depth and selects those options. Any other name, including the empty one,
		// falls back to 7 on each axis.
		cubePrefabDD.onValueChanged.AddListener((int id) => {
			for(int i=0; i<CubeCreator.PREFAB_CUBE_SIZES.Count; i++){
				if(CubeCreator.PREFAB_CUBE_SIZES.ContainsKey(cubePrefabs[id])){
					string[] sizeSt = CubeCreator.PREFAB_CUBE_SIZES[cubePrefabs[id]].Split(","[0]);
					cubeWidthDD.value = Const.CUBE_SIZES.IndexOf(sizeSt[0]);
					cubeHeightDD.value = Const.CUBE_SIZES.IndexOf(sizeSt[1]);
					cubeDipthDD.value = Const.CUBE_SIZES.IndexOf(sizeSt[2]);
				}else{
					cubeWidthDD.value = Const.CUBE_SIZES.IndexOf("7");
					cubeHeightDD.value = Const.CUBE_SIZES.IndexOf("7");
					cubeDipthDD.value = Const.CUBE_SIZES.IndexOf("7");
				}
			}

			// Manual size editing is shown only for option 0, the empty prefab.
			cubeSizeObj.SetActive(id == 0);
		});


        backupButton.GetComponentInChildren<Text>().text = "API\n送信";
	}

	protected override void Start () {
		base.Start();

		// With a stage already chosen, its type is selected and its index found in the current
		// list; otherwise the stored stageIndex is used.
		if (GameData.stage != null) {
			// ステージの場合
			typeDD.value = Const.STAGE_TYPES.IndexOf(GameData.stage.type);
			GameData.stageIndex = GameData.stages.IndexOf(GameData.stage);
		}

		SetStageData(GameData.stageIndex);
	}
	
	protected override void Update() {
		base.Update();
		AppUtil.DeviceBackButton("Title");
	}

	void OnDestroy () {
		AdMgr.Banner(true);
	}

	/// <summary>
	/// UIButtonがクリックされたとき
	/// </summary>
	public void OnClickButton(string type) {
		switch(type){
		case "StageMaker":
		case "Stage":
		case "Title":
			// These cases save the form first, then load the edited stage by number and area into
			// the scene named by type.
			UpdateStageData(() => {
				GameData.stage = stageData;
				gameMgr.loadStage(GameData.stage.number, GameData.stage.areaNum, type);
			});
			break;
		case "Build":
			// ステージデータ更新
			string message = "データを更新してもよろしいですか？\n\n" 
				+ "※更新したデータは元に戻せません。";

			message = "データを更新してもよろしいですか？\n\n※データリセットで元に戻ります。";

			Dialog dialog = Dialog.Create("データの更新", message, false);
			// Build runs only from the positive button; cancel closes the dialog with nothing
			// changed.
			dialog.SetPositiveButton("更新", () => Build());
			dialog.SetNegativeButton("キャンセル", () => { return; });
			dialog.Open(0.5f);
			break;
		case "Backup":
			gameMgr.SendData(true);
			break;
		case "StageCreate":
			UpdateStageData(() => {
				GameMgr.CreateStage();
				// The view then moves to the last entry of the list.
				SetStageData(GameData.stages.Count - 1);
			});
			break;
		case "StageCopy":
			UpdateStageData(() => {
				GameMgr.CreateStage(true);
				SetStageData(GameData.stages.Count - 1);
			});
			break;
		case "StageDelete":
			// Deletion skips UpdateStageData, so unsaved form edits are dropped. Deleting index 0
			// moves to -1, which SetStageData wraps to the last entry.
			bool isDelete = GameData.stages.Remove(stageData);
			SetStageData(GameData.stageIndex - 1);
			if(isDelete){
				Toast.Create("削除しました", 2.0f).Show();
			}else{
				Toast.Create("削除できませんでした", 2.0f).Show();
			}
			break;
		case "DefaultMessage":
			List<string> missionNameKeys = new List<string>(Const.MISSION_NAMES.Keys);
			// The mission options follow MISSION_NAMES in key order, so the selected index maps
			// back to its key. Any other key leaves the message unchanged.
			switch(missionNameKeys[missionDD.value]){
			case "in_ball":
				// These defaults contain the placeholder words ball, content, charactor and
				// target, which ReplaceData fills in during Build.
				messageIF.text = "キューブを崩して\nキューブの中に\nballを入れよう！";
				break;
			case "out_content":
				messageIF.text = "キューブを崩して\ncontentを取り出そう！";
				break;
			case "target":
				messageIF.text = "キューブで囲って\ncharactorを落とし\ntargetの上に乗せよう！";
				break;
			}
			break;
		}
	}

	/// <summary>
	/// ステージを変更するボタンが押されたとき
	/// </summary>
	/// <param name="moveType">移動タイプ</param>
	public void OnClickChangeStageBtn(string moveType) {
		// ステージデータを更新
		UpdateStageData(() => {
			// The move is one stage or one page, and SetStageData wraps it. For example, index 19
			// of 20 stages plus 1 gives 20, which is shown as 0.
			int moveValue = 0;
			switch(moveType) {
			case "NextStage":
				moveValue = 1;
				break;
			case "NextArea":
				moveValue = GameData.PAGE_STAGE_SIZE;
				break;
			case "BackStage":
				moveValue = -1;
				break;
			case "BackArea":
				moveValue = -GameData.PAGE_STAGE_SIZE;
				break;
			}
			SetStageData(GameData.stageIndex + moveValue);
		});
	}

	/// <summary>
	/// 参照するステージリストを変更する処理
	/// </summary>
	public void OnValueChanged(int ddId) {
		Debug.Log("OnValueChanged");
		// Only dropdown 0, the type, swaps lists: "multi" and "tutorial" choose their own lists
		// and any other caption the normal stages.
		switch(ddId) {
		case 0:
			switch(typeDD.captionText.text){
			case "multi":
				GameData.stages = GameData.appData.multiStages;
				break;
            case "tutorial":
                GameData.stages = GameData.appData.tutorialStages;
                break;
            default:
                GameData.stages = GameData.appData.stages;
                break;
			}
			break;
		}
		// Every call returns to index 0 of the current list.
		SetStageData();
	}

	public static void SetDropDown(Dropdown dd, List<string> list) {
		dd.AddOptions(list);
		// The list is 130 units high per option, capped at 1000. For example, 5 options give 650
		// and 10 options give 1000.
		dd.template.sizeDelta = new Vector2(0, Mathf.Min(dd.options.Count * 130.0f, 1000.0f));
	}

	/// <summary>
	/// ステージデータ関連の初期化
	/// </summary>
	private void SetStageData(int index = 0) {
		// Wraps by one list length: -1 becomes Count-1, and Count+2 becomes 2.
		if(index < 0) {
			GameData.stageIndex = GameData.stages.Count + index;
		} else if(index < GameData.stages.Count) {
			GameData.stageIndex = index;
		} else {
			GameData.stageIndex = index - GameData.stages.Count;
		}

		GameData.stage = GameData.stages[GameData.stageIndex];
		stageData = GameData.stage;
		SetUI();
	}

	/// <summary>
	/// UIの各種設定
	/// </summary>
	private void SetUI() {
		// The page-jump buttons are hidden when the list holds fewer stages than a page, and shown
		// again otherwise.
		if(GameData.stages.Count < GameData.PAGE_STAGE_SIZE) {
			this.backAreaButtonObj.SetActive(false);
			this.nextAreaButtonObj.SetActive(false);
		} else if(!this.backAreaButtonObj.GetActive()) {
			this.backAreaButtonObj.SetActive(true);
			this.nextAreaButtonObj.SetActive(true);
		}
		// Area and difficulty are 1-based, hence the minus one; the other dropdowns look up the
		// option whose text matches the stored value.
		areaNumDD.value = stageData.areaNum - 1;
		numberDD.value = numbers.IndexOf(stageData.number.ToString());
		missionDD.value = new List<string>(Const.MISSION_NAMES.Keys).IndexOf(stageData.mission);
		difficultDD.value = stageData.difficult - 1;
		messageIF.text = stageData.message;
		cubePrefabDD.value = cubePrefabs.IndexOf(stageData.cube.prefabName);
		cubeWidthDD.value = Const.CUBE_SIZES.IndexOf(stageData.cube.width.ToString());
		cubeHeightDD.value = Const.CUBE_SIZES.IndexOf(stageData.cube.height.ToString());
		cubeDipthDD.value = Const.CUBE_SIZES.IndexOf(stageData.cube.dipth.ToString());
        startTimeIF.text = stageData.time.startTime.ToString();
        hurryTimeIF.text = stageData.time.hurryTime.ToString();
        turnTimeIF.text = stageData.time.turnTime.ToString();
    }

	/// <summary>
	/// 重複するステージ情報が有るかチェック
	/// </summary>
	/// <returns>重複しているstageData</returns>
	private StageData CheckSameStageData() {
		// Reads the area and number from the dropdown captions. The search runs only when either
		// differs from the stage's stored pair, so an unchanged stage never reports a clash. It
		// returns the first other stage with the same pair.
		int areaNum = this.areaNames.IndexOf(areaNumDD.captionText.text) + 1;
		int number = int.Parse(numberDD.captionText.text);

		if(areaNum != stageData.areaNum || number != stageData.number) {
			foreach(StageData data in GameData.stages) {
				if(stageData != data 
					&& areaNum == data.areaNum
					&& number == data.number) {
					return data;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// ステージ情報更新
	/// </summary>
	private void UpdateStageData(UnityAction callback, bool useCheck = true) {
		if(useCheck) {
			StageData sd = CheckSameStageData();
			if(sd != null) {
				// Area names are indexed by areaNum - 1, so both stages need area numbers within
				// the area list.
				string message = "入れ替えますか？\n" 
					+ "エリア" + GameData.appData.areas[stageData.areaNum - 1].name + "-" + stageData.number.ToString()
					+ "\n↓↑\n"
					+ "エリア" + GameData.appData.areas[sd.areaNum - 1].name + "-" + sd.number.ToString();
				
				Dialog dialog = Dialog.Create("ステージが重複しています", message, false);
				// A swap gives the clashing stage the edited stage's old area and number, then
				// retries without the check. "重複" keeps both stages on the same pair. Cancel never
				// runs the callback.
				dialog.SetPositiveButton("入れ替え", () => {
					sd.areaNum = stageData.areaNum;
					sd.number = stageData.number;
					UpdateStageData(callback, false);
				});
				dialog.SetNeutralButton("重複", () => {
					UpdateStageData(callback, false);
				});
				dialog.SetNegativeButton("キャンセル");
				dialog.Open(0.5f);
				// Returning here makes the caller's action wait for the dialog choice.
				return;
			}
		}

		// int.Parse throws on text that is not a number. That stops the copy part way, with the
		// earlier fields already written and the callback not run.
		stageData.areaNum = areaNames.IndexOf(areaNumDD.captionText.text) + 1;
		stageData.number = int.Parse(numberDD.captionText.text);
		stageData.mission = new List<string>(Const.MISSION_NAMES.Keys)[missionDD.value];
		stageData.difficult = int.Parse(difficultDD.captionText.text);
		stageData.message = messageIF.text;
		// The empty prefab option stores an empty name.
		stageData.cube.prefabName = cubePrefabDD.captionText.text;
		stageData.cube.width = int.Parse(cubeWidthDD.captionText.text);
		stageData.cube.height = int.Parse(cubeHeightDD.captionText.text);
		stageData.cube.dipth = int.Parse(cubeDipthDD.captionText.text);
        stageData.time.startTime = int.Parse(startTimeIF.text);
        stageData.time.hurryTime = int.Parse(hurryTimeIF.text);
        stageData.time.turnTime = int.Parse(turnTimeIF.text);

        GameData.stage = stageData;
        // Writes back at the current index so the list entry matches the form even if it held
        // another object.
        GameData.stages[GameData.stageIndex] = stageData;
        callback();
	}

	private void Build() {
		// ステージデータ更新
		UpdateStageData(() => {
			// The order matters: sort, fill placeholders, save, then reset and reload so the
			// editor reopens from the saved JSON. Filled messages lose their placeholders, so a
			// later Build leaves them unchanged.
			Sort();
			ReplaceData();
			PlayerPrefs.SetString("APP_DATA", JsonUtility.ToJson(GameData.appData, true));
			Toast.Create("更新しました", 2.0f).Show();
			GameData.Reset();
			gameMgr.loadScene("StageBuilder");
		});
	}

	private void Backup() {
		Toast.Create("この環境では作成できません", 2.0f).Show();
	}

	private void Sort() {
		List<StageData> sortStage = new List<StageData>();
		List<AreaData> sortAreas = new List<AreaData>();
		// One bucket per area; a stage's areaNum - 1 picks its bucket, so area numbers must lie
		// within 1 to areas.Count.
		for(int i = 0; i < GameData.appData.areas.Count; i++) {
			sortAreas.Add(new AreaData());
		}
		
		// エリア番号でソートしたところでステージ番号でソートする
		foreach(StageData data in GameData.appData.stages) {
			sortAreas[data.areaNum - 1].stages.Add(data);
		}

		// The result is ordered by area, then by number. For example, (2,1), (1,3), (1,1) becomes
		// (1,1), (1,3), (2,1). List.Sort is unstable, so equal numbers may swap.
		foreach(AreaData areaData in sortAreas) {
			areaData.stages.Sort((data1, data2) => {
				return data1.number - data2.number;	
			});
			sortStage.AddRange(areaData.stages);
		}
		GameData.appData.stages = sortStage;
		
		// Multi and tutorial stages are ordered by number alone.
		GameData.appData.multiStages.Sort((data1, data2) => {
			return data1.number - data2.number;
		});
        GameData.appData.tutorialStages.Sort((data1, data2) => {
            return data1.number - data2.number;
        });
    }

	private void ReplaceData(){
		foreach (StageData stageData in GameData.appData.stages) {
			string plural = string.Empty;

			// "ball" becomes the first ball model's name, prefixed with the count and "個の" for two
			// or more balls (3 balls gives "3個の" plus the name). This applies only when that model
			// has a name entry.
			if(stageData.mission.Equals("in_ball") && stageData.balls.Count > 0){
				// in_ballのメッセージ文を差し替えます。
				if (Const.BALL_NAMES.ContainsKey(stageData.balls [0].model)) {
					if(stageData.balls.Count >= 2){
						plural = stageData.balls.Count.ToString() + "個の";
						stageData.message = stageData.message.Replace ("ball", plural + Const.BALL_NAMES[stageData.balls [0].model]);
					}else{
						stageData.message = stageData.message.Replace ("ball", Const.BALL_NAMES[stageData.balls [0].model]);
					}					

					// Prefabs that do not fall get turning wording: the billiards stage refers to
					// its table and pockets, the others to turning the cube and a cup.
					if(doNotDropPrefabNames.Contains(stageData.cube.prefabName)){
						// おちないギミックの場合
						if(stageData.cube.prefabName.Equals("StageBilliards")){
							stageData.message = stageData.message.Replace ("キューブを崩して", "ビリヤード台を回して");
							stageData.message = stageData.message.Replace ("キューブの中に", "ポケットの中に");
						}else{
							stageData.message = stageData.message.Replace ("キューブを崩して", "キューブを回して");
							stageData.message = stageData.message.Replace ("キューブの中に", "カップの中に");
						}
					}


				}
			}else if(stageData.mission.Equals("out_content") && stageData.contents.Count > 0){
				// The first key found in the first content model's name fills "content"; later
				// matches find nothing left, and any remaining placeholder becomes "アイテム".
				foreach(string key in Const.CONTENT_NAMES.Keys) {
					// 関連アイテムをリストから名前で検索
					if(stageData.contents[0].model.Contains(key)) {
						stageData.message = stageData.message.Replace("content", Const.CONTENT_NAMES[key]);
					}
				}
				stageData.message = stageData.message.Replace ("content", "アイテム");
			}else if(stageData.mission.Equals("target")) {
				if(stageData.charactors.Count > 0 ){
					// The part before the first underscore picks the animal; a model such as
					// "Penguin_2" gives "Penguin".
					string[] shortModel = stageData.charactors[0].model.Split("_"[0]);
					if(Const.ANIMAL_NAMES.ContainsKey(shortModel[0])){
						if(stageData.charactors.Count >= 2){
							plural = stageData.charactors.Count.ToString();
							
							// Birds count with "羽", big animals with "頭", others with "匹". For
							// example, 3 penguins give "3羽の" plus the name.
							if (birdName.Contains(shortModel[0])){
								plural += "羽の";
							} else if(bigAnimalName.Contains(shortModel[0])){
								plural += "頭の";
							}else{
								plural += "匹の";
							}

							stageData.message = stageData.message.Replace ("charactor", plural + Const.ANIMAL_NAMES[shortModel[0]]);
						}else{
							stageData.message = stageData.message.Replace ("charactor", Const.ANIMAL_NAMES[shortModel[0]]);
						}
					}

				}
				
				if(stageData.targets.Count > 0 ){
					if(Const.TARGET_NAMES.ContainsKey(stageData.targets[0].model)){
						stageData.message = stageData.message.Replace ("target", Const.TARGET_NAMES[stageData.targets[0].model]);
						// These targets change "place on top" wording to "put inside". The
						// Pighouse phrase matches only if its TARGET_NAMES entry produced "ブタ小屋".
						if(stageData.targets[0].model.Equals("Lawnandfence")){
							stageData.message = stageData.message.Replace ("の上に乗せよう！", "の中に入れよう！");
						}
						
						if(stageData.targets[0].model.Equals("Pighouse")){
							stageData.message = stageData.message.Replace ("ブタ小屋の上に乗せよう！", "ブタ小屋のある柵の中に入れよう！");
						}
					}			
				}
			}
		}
	}
}
