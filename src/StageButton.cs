/*
 * A stage-select button that shows one stage's data in a small and a large layout and animates
 * between them. SetStageDataAndStatus loads the stage and calls SetStatus, which turns the saved
 * clear count into status and clearCount. Setting must run after SetStatus, because it reads both
 * values to fill the texts, ten clear marks, background, mission icon and model image. ChangeScale
 * scales circle and Move moves this object with iTween tweens. Both report completion through
 * CompleteHandler, which runs the callback stored by the latest call of each kind. Update forces
 * the world rotation to identity every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;

/*! \class StageButton
* \brief ステージボタン
*/
public class StageButton : MonoBehaviour {

	/*! \brief ステータスの種類*/
	public enum Status{
		clear,/**<クリアしている状態*/
		nomal,/**<データがない状態のボタン*/
	}

	/*! \brief ボタン*/
	public Button button;

	/*! \brief 円*/
	public GameObject circle;

	/*! \brief 小サイズ*/
	[SerializeField]
	GameObject smallLayout;

	/*! \brief 大サイズ*/
	[SerializeField]
	GameObject largeLayout;

	/*! \brief ステージ番号を表示するTextコンポーネント*/
	[SerializeField]
	Text stageNumText;

	/*! \brief ステージ番号を表示するTextコンポーネント（大サイズ）*/
	[SerializeField]
	Text stageNumTextLarge;

	/*! \brief ミッションタイトルを表示するTextコンポーネント*/
	[SerializeField]
	Text missionTitleText;

	/*! \brief ミッションタイトルを表示するTextコンポーネント（大サイズ）*/
	[SerializeField]
	Text missionTitleTextLarge;

	/*! \brief ミッションを表示するTextコンポーネント（大サイズ）*/
	[SerializeField]
	Text missionTextLarge;

	/*! \brief クリアメッセージを表示するTextコンポーネント（大サイズ）*/
	[SerializeField]
	Text clearTextLarge;

	/*! \brief 制限時間を表示するTextコンポーネント（大サイズ）*/
	[SerializeField]
	Text timeTextLarge;

	/*! \brief ミッションアイコンのImageコンポーネント（大サイズ）*/
	[SerializeField]
	Image missionIconLarge;

	/*! \brief ミッションに関連する3Dモデルの静止画像を表示するImageコンポーネント*/
	[SerializeField]
	Image modelImage;

	/*! \brief ミッションに関連する3Dモデルの静止画像を表示するImageコンポーネント（大サイズ）*/
	[SerializeField]
	Image modelImageLarge;

	/*! \brief 背景Imageコンポーネント*/
	[SerializeField]
	Image bgImage;

	/*! \brief 背景マスクImageコンポーネント*/
	[SerializeField]
	Image mask;

	/*! \brief クリア数を表すImageコンポーネント*/
	[SerializeField]
	Image[] clearCountImages;

	/*! \brief クリア数を表すImageコンポーネント（大サイズ）*/
	[SerializeField]
	Image[] clearCountImagesLarge;

	/*! \brief クリア数を表すSprite*/
	[SerializeField]
	Sprite[] clearCountSprites;

	/*! \brief 背景となるSprite集合*/
	[SerializeField]
	Sprite[] bgSprites;

	/*! \brief 難易度表示用テキスト*/
	[SerializeField]
	Text stageDifficultyText;

	/*! \brief 難易度表示用テキスト*/
	[SerializeField]
	Text stageDifficultyTextLarge;

	/*! \brief チュートリアルボタン*/
	[SerializeField]
	TutorialView tutorialView;

	/*! \brief ステージデータ本体*/
	public StageData stageData;

	/*! \brief ステージボタンのステータス*/
	public Status status = Status.nomal;

	/*! \brief RectTransformコンポーネント*/
	public RectTransform rectTF;

	/*! \brief 終了時に呼ばれるコールバック*/
	UnityAction moveCallback;

	/*! \brief 終了時に呼ばれるコールバック*/
	UnityAction scaleCallback;

	/// <summary>
	/// Saved clear count from the last SetStatus with stage data; Setting fills this many of the
	/// ten marks.
	/// </summary>
	int clearCount;

	/*! \brief 初期化時*/
	void Awake(){
		// Cached here so that ReSize and outside code can use rectTF.
		rectTF = gameObject.GetComponent<RectTransform>();
	}

	/*! \brief 起動時*/
	void Start(){
	}

	/*! \brief 更新処理*/
	void Update(){
		// Resetting every frame keeps the button upright even when a parent is rotated.
		transform.rotation = Quaternion.identity;
	}

	/*! \brief 縦横サイズを比に応じて変化させる */
	public void ReSize(Canvas canvas){
		rectTF.sizeDelta = UIUtil.SizeDeltaWithChangeAspect(canvas, rectTF.rect);
	}

	/*! \brief ステージデータとステータスをセット */
	public void SetStageDataAndStatus(int stageNum){
		this.stageData = GameData.GetStage(stageNum);
		SetStatus();
	}

	/// <summary>
	/// Resets status to nomal and removes all click listeners before the null check, so a button
	/// without stage data always ends up nomal and without listeners. The status is clear when the
	/// saved count is above zero or the stage type is "debug".
	/// </summary>
	public void SetStatus(){
		status = StageButton.Status.nomal;
		button.onClick.RemoveAllListeners();
		if(stageData == null){ return; }

		clearCount = SaveData.GetClearCount(stageData);
		if(clearCount > 0 || stageData.type == "debug"){
			status = StageButton.Status.clear;
		}
	}

	/*! \brief アレンジされたものをセットする */
	public void Setting(Color btnColor, Sprite[] missionSprites, Sprite[] missionLargeSprites, Dictionary<string, Sprite> modelSprites){
		this.stageNumText.text = string.Empty;
		this.stageNumTextLarge.text = string.Empty;
		this.missionTitleText.text = string.Empty;
		this.missionTitleTextLarge.text = string.Empty;
		this.missionTextLarge.text = string.Empty;
		this.clearTextLarge.text = string.Empty;
		this.timeTextLarge.text = string.Empty;
		this.button.image.color = MyColor.MainB;
		this.stageNumText.color = MyColor.Black;
		this.stageDifficultyText.text = string.Empty;
		this.stageDifficultyTextLarge.text = string.Empty;
		this.missionIconLarge.sprite = null;
		modelImage.sprite = null;
		this.modelImageLarge.sprite = null;
		this.modelImage.enabled = false;
		this.modelImageLarge.enabled = false;

		// Needs ten images in each array and two sprites. With clearCount 3, marks 0 to 2 take
		// sprite 0 and marks 3 to 9 take sprite 1. When the stage is not cleared, all marks are
		// hidden.
		for(int i = 0; i < 10; i++){
			if(this.status == Status.clear){
				this.clearCountImages[i].enabled = true;
				this.clearCountImagesLarge[i].enabled = true;
				if(i < clearCount){
					this.clearCountImages[i].sprite = clearCountSprites[0];
					this.clearCountImagesLarge[i].sprite = clearCountSprites[0];
				}else{
					this.clearCountImages[i].sprite = clearCountSprites[1];
					this.clearCountImagesLarge[i].sprite = clearCountSprites[1];
				}
			}else{
				this.clearCountImages[i].enabled = false;
				this.clearCountImagesLarge[i].enabled = false;
			}
		}

		// Without stage data the button keeps the emptied texts and hidden marks, and the large
		// mission icon is hidden.
		if(stageData == null){
			if(this.missionIconLarge.gameObject.GetActive()){
				this.missionIconLarge.gameObject.SetActive(false);
			}
			return;
		}

		// The label is the area name followed directly by the stage number.
		this.stageNumText.text = GameData.area.name + stageData.number.ToString("0");
		this.stageNumTextLarge.text = GameData.area.name + stageData.number.ToString("0");
		// The title texts get the message first; when a mission is set, they are overwritten by
		// its name below.
		this.missionTitleText.text = stageData.message;
		this.missionTitleTextLarge.text = stageData.message;
		this.missionTextLarge.text = stageData.message;
		this.missionTextLarge.color = MyColor.Code(GameData.area.complementaryColor);

		// A cleared stage uses btnColor, white number text and background sprite 1 at 320 units;
		// otherwise it uses sprite 0 at 288 units.
		if(this.status == Status.clear){
			this.button.image.color = btnColor;
			this.stageNumText.color = MyColor.White;
			clearTextLarge.text = "Cleared !!";
			this.bgImage.sprite = bgSprites[1];
			this.mask.sprite = bgSprites[1];
			bgImage.rectTransform.sizeDelta = new Vector2(320f, 320f);
			mask.rectTransform.sizeDelta = new Vector2(320f, 320f);
			this.modelImage.color = Color.white;
			this.modelImageLarge.color = Color.white;
		}else{
			clearTextLarge.text = "Not Clear";
			this.bgImage.sprite = bgSprites[0];
			this.mask.sprite = bgSprites[0];
			bgImage.rectTransform.sizeDelta = new Vector2(288f, 288f);
			mask.rectTransform.sizeDelta = new Vector2(288f, 288f);
			// An uncleared out_content stage whose first content model names a figure has its
			// model image tinted black; other uncleared stages show it untinted.
			this.modelImage.color = Color.white;
			this.modelImageLarge.color = Color.white;
			if(stageData.mission.Equals("out_content") && stageData.contents != null && stageData.contents.Count > 0){
				for (int i = 0; i < Const.FIGURE_NAMES.Count; i++) {
					if(stageData.contents[0].model.Contains(Const.FIGURE_NAMES[i])){
						this.modelImage.color = Color.black;
						this.modelImageLarge.color = Color.black;
						break;
					}
				}
			}
		}

		if(stageData.mission.Length > 0){
			// Looks up the display name in Const.MISSION_NAMES using the mission string as the
			// key.
			string missionTitle = Const.MISSION_NAMES[stageData.mission];
			this.missionTitleText.text = missionTitle;
			this.missionTitleTextLarge.text = missionTitle;
			if (!this.missionIconLarge.gameObject.GetActive()) {
				this.missionIconLarge.gameObject.SetActive(true);
			}
			this.missionIconLarge.sprite = getMissionIcon(stageData.mission, missionLargeSprites);

			// Key into modelSprites. For in_ball it is the first ball's type when its model is in
			// CHANGE_MATERIAL_MODELS, else its model. For out_content it is the first content's
			// model, with "_" and the pose appended when the model contains a figure name, so
			// model M with pose P gives "M_P". For target it is the first charactor's model.
			string jugdeData = null;
			switch(stageData.mission){
				case "in_ball":
					if(stageData.balls != null && stageData.balls.Count > 0){
						if(BallCreator.CHANGE_MATERIAL_MODELS.Contains(stageData.balls[0].model)){
							jugdeData = stageData.balls[0].type;
						}else{
							jugdeData = stageData.balls[0].model;
						}
					}
					break;
				case "out_content":
					if(stageData.contents != null && stageData.contents.Count > 0){
						jugdeData = stageData.contents[0].model;
						for (int i = 0; i < Const.FIGURE_NAMES.Count; i++) {
							if(stageData.contents[0].model.Contains(Const.FIGURE_NAMES[i])){
								jugdeData = jugdeData + "_" + stageData.contents[0].pose;
								break;
							}
						}
					}
					break;
				case "target":
					if(stageData.charactors != null && stageData.charactors.Count > 0){
						jugdeData = stageData.charactors[0].model;
					}
					break;
			}
			// When no sprite is found, both model images stay disabled from the reset at the top.
			if(jugdeData != null && modelSprites != null && modelSprites.ContainsKey(jugdeData)){
				this.modelImage.enabled = true;
				this.modelImageLarge.enabled = true;
				this.modelImage.sprite = modelSprites[jugdeData];
				this.modelImageLarge.sprite = modelSprites[jugdeData];
			}
		}else{
			if(this.missionIconLarge.gameObject.GetActive()){
				this.missionIconLarge.gameObject.SetActive(false);
			}
		}

		// The start time is shown with no decimals.
		this.timeTextLarge.text = GameData.GetStartTime(stageData).ToString("f0");
		this.tutorialView.Set(stageData);
	}

	/// <summary>
	/// Icons are sprites 0, 1 and 2 for in_ball, out_content and target; any other mission gets
	/// null.
	/// </summary>
	Sprite getMissionIcon(string mission, Sprite[] sprites){
		switch(mission){
			case "in_ball":
				return sprites[0];
			case "out_content":
				return sprites[1];
			case "target":
				return sprites[2];
			default:
				return null;
		}
	}

	/// <summary>
	/// iTween calls this by name on this gameObject with the oncompleteparams message; scale
	/// messages go to scaleCallback and move messages to moveCallback.
	/// </summary>
	void CompleteHandler(string message){
		switch(message){
			case "ScaleUp" :
			case "ScaleDown" :
				if(scaleCallback != null){
					scaleCallback();
				}
				break;
			case "MoveTo":
			case "MoveFrom":
				if(moveCallback != null){
					moveCallback();
				}
				break;
		}
	}

	/*! \brief サイズを変化させる*/
	public void ChangeScale(int type, float scale, float time = 0.5f, UnityAction callback = null){
		// A later call replaces this callback, so a tween that was cut short runs the newer
		// callback.
		scaleCallback = callback;

		// Type 0 shrinks the circle. It stops coroutines so that a layout waiting from an earlier
		// grow does not appear later, and it hides both layouts at once.
		if(type == 0){
			StopAllCoroutines();
			smallLayout.SetActive(false);
			largeLayout.SetActive(false);
			iTween.ScaleTo(circle, iTween.Hash("scale", new Vector3(scale, scale, 1f), "time", time, "easeType", iTween.EaseType.easeOutBack, "oncomplete", "CompleteHandler", "oncompleteparams", "ScaleDown", "oncompletetarget", gameObject));
		}else{
			// Growth bounces, but a scale of 3 or more eases out cubically instead.
			iTween.EaseType easeType = iTween.EaseType.easeOutBounce;
			if(scale >= 3f){
				easeType = iTween.EaseType.easeOutCubic;
			}
			iTween.ScaleTo(circle, iTween.Hash("scale", new Vector3(scale, scale, 1f), "time", time, "easeType", easeType, "oncomplete", "CompleteHandler", "oncompleteparams", "ScaleUp", "oncompletetarget", gameObject));
			StartCoroutine(ActiveLayoutWithWait(type, time));
		}
	}

	/// <summary>
	/// Waits half the tween time, 0.25 s for the default 0.5; type 1 shows the large layout and any
	/// other type shows the small one.
	/// </summary>
	IEnumerator ActiveLayoutWithWait(int type, float time){
		yield return new WaitForSeconds(time * 0.5f);
		if(type == 1){
			largeLayout.SetActive(true);
		}else{
			smallLayout.SetActive(true);
		}
	}

	/*! \brief 移動する */
	public void Move(bool go, Vector3 pos, float time = 0.5f, UnityAction callback = null){
		moveCallback = callback;
		// go picks the message; the position is local to the parent.
		string message = go ? "MoveTo" : "MoveFrom";
		iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", time, "isLocal", true, "easeType", iTween.EaseType.easeInOutQuad, "oncomplete", "CompleteHandler", "oncompleteparams", message, "oncompletetarget", gameObject));
	}
}
