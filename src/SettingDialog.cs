/*
 * Builds the settings dialog: toggle buttons for three saved flags, an instruction panel, a
 * touch-sensitivity view and a close button. Start wires each button to OnClickButton by a string
 * key. Each toggle flips its SaveData flag and then repaints its button from the flag through the
 * matching Set…Button method. The device back button closes the instruction panel when it is open
 * and otherwise closes the whole dialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingDialog : DialogBase {

	[SerializeField] private GameObject mainObj;

	[SerializeField] private GameObject instObj;

	[SerializeField] private GameObject adjustViewObj;

	[SerializeField] private Button instButton;

	[SerializeField] private Button instCloseButton;

	[SerializeField] private Button jairoButton;

	[SerializeField] private Button durationEncloseButton;

	[SerializeField] private Button singleTouchRotateButton;

	[SerializeField] private Button singleTouchAdjustButton;

	[SerializeField] private Button closeButton;

	[SerializeField] private GameObject[] hideDevObj;

	/// <summary>
	/// Counts Debug presses toward turning the debug display on; it resets when the display turns
	/// on.
	/// </summary>
	private int debugPushCount = 0;

	public static SettingDialog Create() {

		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/SettingDialog") as GameObject);

		SettingDialog dialog = obj.GetComponent<SettingDialog>();

		return dialog;
	}

	protected override void Start() {
		base.Start();

		// Both sub-views start hidden, and the toggle buttons are then painted from the saved
		// flags.
		instObj.SetActive(false);
		adjustViewObj.SetActive(false);

		//ジャイロ機能
		SetJairoButton();

		//囲み線継続機能
		SetDurationEncloseButton();

		// シングルタッチ機能
		SetSingleTouchRotateButton();

		// 説明
		instButton.onClick.AddListener(() => {

			SoundMgr.playSE("SE_slct_btn");

			// The Inst case plays no sound itself, so each of the two instruction buttons plays
			// its own.
			OnClickButton("Inst");
		});
		instCloseButton.onClick.AddListener(() => {

			SoundMgr.playSE("SE_back_btn");

			OnClickButton("Inst");
		});

		// ジャイロボタン
		jairoButton.onClick.AddListener(() => {
			OnClickButton("Jairo");
		});

		// 囲み線継続ボタン
		durationEncloseButton.onClick.AddListener(() => {
			OnClickButton("DurationEnclose");
		});

		// シングルタッチ回転
		singleTouchRotateButton.onClick.AddListener(() => {
			OnClickButton("SingleTouchRotate");
		});

		// シングルタッチ感度調整
		singleTouchAdjustButton.onClick.AddListener(() => {
			OnClickButton("SingleTouchAdjust");
		});

		// 閉じる
		closeButton.onClick.AddListener(() => {

			SoundMgr.playSE("SE_back_btn");

			Destroy(gameObject);
			Destroy(this);
		});

		// デバッグ状態でなかったら要素削除
		if (!GameData.isDev && hideDevObj != null && hideDevObj.Length > 0) { 

			// Outside dev mode every object in hideDevObj is deactivated; a null or empty array is
			// skipped.
			foreach(GameObject obj in hideDevObj) {
				obj.SetActive(false);
			}
		}
	}

	protected override void Update() {

		// 説明
		if (instObj.activeSelf) {

			// 戻るボタン
			AppUtil.DeviceBackButton(() => {

				// While the instruction panel is open, back closes only that panel; otherwise it
				// closes the whole dialog.
				SoundMgr.playSE("SE_back_btn");

				OnClickButton("Inst");

			}, true);

		} else {
			// 戻るボタン
			AppUtil.DeviceBackButton(() => {

				SoundMgr.playSE("SE_back_btn");

				DestroySelf();

			}, true);
		}
	}

	public void OnClickButton(string type) {

		switch (type) {
			case "Inst":
				// Toggles the panel, so the same key both opens and closes it.
				instObj.SetActive(!instObj.GetActive());
				break;

			case "Jairo":

				SoundMgr.playSE("SE_slct_btn");

				SaveData.ChangeFlag("SETTING_USE_JAIRO");
				SetJairoButton();
				GameMgr.SetJairo();
				break;

			case "DurationEnclose":

				SoundMgr.playSE("SE_slct_btn");

				SaveData.ChangeFlag("SETTING_USE_DURATION_ENCLOSE");
				SetDurationEncloseButton();
				GameMgr.SetDurationEnclose();
				break;

			case "SingleTouchRotate":

				SoundMgr.playSE("SE_slct_btn");

				SaveData.ChangeFlag("SETTING_USE_SINGLE_TOUCH_ROTATE");
				SetSingleTouchRotateButton();
				// Unlike the other two toggles, this one calls no GameMgr method.
				break;

			case "SingleTouchAdjust":

				SoundMgr.playSE("SE_slct_btn");

				adjustViewObj.SetActive(true);
				break;

			case "Debug":

				// Works only in a debug build on the Title scene.
				if (Debug.isDebugBuild) {

					// タイトル
					if(SceneManager.GetActiveScene().name.Equals("Title")) {

						if (!SaveData.CheckFlag("SETTING_SHOW_DEGUB")) {

							debugPushCount += 1;

							// While the debug display is off, the fifth press turns it on and
							// resets the count; while it is on, a single press turns it off.
							if (debugPushCount > 4) {
								debugPushCount = 0;

								SoundMgr.playSE("SE_tap_to_start");

								SaveData.ChangeFlag("SETTING_SHOW_DEGUB");
								Toast.Create("デバッグ表示 ON", 1.5f).Show(false);
							}

						} else { 

							SoundMgr.playSE("SE_back_btn");

							SaveData.ChangeFlag("SETTING_SHOW_DEGUB");
							Toast.Create("デバッグ表示 OFF", 1.5f).Show(false);
						}
					}
				}
				break;

		}
	}

	/// <summary>
	///  ジャイロボタン
	/// </summary>
	private void SetJairoButton() {

		// A set flag paints the button in the highlight color with ON; an unset flag paints it
		// white with OFF.
		if (SaveData.CheckFlag("SETTING_USE_JAIRO")) {
			jairoButton.image.color = MyColor.Code("#FFA726");
			jairoButton.GetComponentInChildren<Text>().text = "ジャイロ機能\u3000ON " ;
		} else { 
			jairoButton.image.color = MyColor.White;
			jairoButton.GetComponentInChildren<Text>().text = "ジャイロ機能\u3000OFF";
		}
	}

	/// <summary>
	///  囲み性能継続
	/// </summary>
	private void SetDurationEncloseButton() {

		// Reads the flag inverted: ON is shown when SETTING_USE_DURATION_ENCLOSE is not set,
		// unlike the other two buttons.
		if (!SaveData.CheckFlag("SETTING_USE_DURATION_ENCLOSE")) {
			durationEncloseButton.image.color = MyColor.Code("#FFA726");
			durationEncloseButton.GetComponentInChildren<Text>().text = "囲み線継続機能\u3000ON ";
		} else { 
			durationEncloseButton.image.color = MyColor.White;
			durationEncloseButton.GetComponentInChildren<Text>().text = "囲み線継続機能\u3000OFF";
		}
	}

	private void SetSingleTouchRotateButton() {

		if (SaveData.CheckFlag("SETTING_USE_SINGLE_TOUCH_ROTATE")) {
			singleTouchRotateButton.image.color = MyColor.Code("#FFA726");
			singleTouchRotateButton.GetComponentInChildren<Text>().text = "電車モード\u3000ON ";
		} else {
			singleTouchRotateButton.image.color = MyColor.White;
			singleTouchRotateButton.GetComponentInChildren<Text>().text = "電車モード\u3000OFF";
		}
	}
}
