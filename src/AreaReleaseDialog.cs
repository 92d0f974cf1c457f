/*
 * Shows the "next area" dialog after an area is released and turns the player's choice into one
 * boolean for the caller. Open derives the current and next area from a 1-based area number,
 * colours and animates the widgets, and picks one of three go-button modes: go straight on, go on
 * with the stay button hidden, or watch a reward movie. OnClickButton plays the close tweens or
 * starts the movie. When CompleteHandler receives "Close", it restores any layout Open changed and
 * invokes the stored callback with isSkip. A watched movie saves the release flag and then follows
 * the "Go" path.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AreaReleaseDialog : AdfurikunMovieRewardBehaviour
{
	// 拡大オブジェクト
	[SerializeField]
	private GameObject circleObj;

	// 次へボタンオブジェクト
	[SerializeField]
	private GameObject goButtonObj;

	// とどまるオブジェクト
	[SerializeField]
	private GameObject stayButtonObj;
	// シェアボタンオブジェクト
	[SerializeField]
	private GameObject shareButtonObj;

	// エリアのイメージ
	[SerializeField]
	private Image areaImage;

	// エリアの名前
	[SerializeField]
	private Text areaNameText;

	// 進むのテキスト
	[SerializeField]
	private Text goButtonText;

	// 次へボタン
	[SerializeField]
	private Button goButton;

	// とどまるボタン
	[SerializeField]
	private Button stayButton;

	// タイトルテキスト
	[SerializeField]
	private Text titleText;

	// メッセージテキスト
	[SerializeField]
	private Text messageText;

	// 実行時アクション
	private UnityAction<bool> callback;

	/// <summary>
	/// Set to true only by the "Stay" choice and false by "Go"; CompleteHandler passes it to the
	/// callback.
	/// </summary>
	private bool isSkip;

	private AreaData nextArea;
	private AreaData nowArea;

	/// <summary>
	/// The go button's original local position, saved before Open centres the button so
	/// CompleteHandler can put it back.
	/// </summary>
	private Vector3 goButtonPos = Vector3.zero;
	/// <summary>
	/// True after Open has centred the go button or hidden the stay button; CompleteHandler
	/// restores the texts, font and positions only while this is set, then clears it.
	/// </summary>
	private bool isResetDialog = false;

	/// <summary>
	/// Captured from the scene's text in Awake so later openings can restore it.
	/// </summary>
	private string defaultMessage;
	private string areaAMessage = "次のエリアが解放されました！\nここからが本番です。\n次のミッションに進みましょう。";
	private string rewardMessage = "動画広告を見ると\n次のエリアがプレイできます。";

	private string defaultBtnMes;
	private string areaABtnMes = "進む";

	private int goButtonFontSize;
	/// <summary>
	/// Font and text-offset scale chosen in Open from the length of the go-button label.
	/// </summary>
	private float btnTexMagnification = 2.0f;
	private Vector3 goButtonTextPos = Vector3.zero;

	private int releaseAreaNum;
	// 解放したエリアの番号を取得
	public int ReleaseAreaNum {
		get {
			return releaseAreaNum;
		}
	}

	/// <summary>
	/// Every tween target starts at zero scale so the "Open" tweens grow it from nothing. The
	/// default message, label, font size and text position are captured here, before any Open
	/// changes them.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		circleObj.transform.localScale = Vector3.zero;
		goButtonObj.transform.localScale = Vector3.zero;
		stayButtonObj.transform.localScale = Vector3.zero;
		shareButtonObj.transform.localScale = Vector3.zero;

		defaultMessage = messageText.text;
		defaultBtnMes = goButtonObj.GetComponentInChildren<Text>().text;
		goButtonFontSize = goButtonText.fontSize;
		RectTransform textRt = goButtonText.gameObject.GetComponent<RectTransform>();
		goButtonTextPos = textRt.localPosition;

		// This go listener only plays a sound. Open replaces it with RemoveAllListeners before
		// adding the real action.
		goButton.onClick.AddListener (() => {
			SoundMgr.playSE("SE_slct_btn");
		});

		stayButton.onClick.AddListener (() => {
			SoundMgr.playSE("SE_back_btn");
			OnClickButton("Stay");
		});
	}

	// 解放したエリアの番号から、次のエリアの色に変更する
	public void Open(int releaseAreaNum, UnityAction<bool> callback, bool isLookReward)
	{
		this.callback = callback;
		this.releaseAreaNum = releaseAreaNum;
		gameObject.SetActive(true);

		// releaseAreaNum is 1-based and must be at least 2. For example, 3 gives nowArea =
		// areas[1] (area 2) and nextArea = areas[2] (area 3).
		nowArea = GameData.appData.areas[releaseAreaNum - 2];
		nextArea = GameData.appData.areas[releaseAreaNum - 1];

		areaNameText.text = nextArea.name;

		areaImage.color = GameData.areaColor(nextArea);
		goButton.GetComponent<Image>().color = GameData.areaColor(nextArea);
		// The stay button takes the colour of the area currently being played, not the released
		// one.
		stayButton.image.color = GameData.areaColor(GameData.area);
		stayButton.GetComponentInChildren<Text>().text = GameData.area.name + "を\n続ける";

		iTweenEvent.GetEvent (circleObj, "CircleOpen").Play ();

		iTweenEvent.GetEvent (goButtonObj, "Open").Play ();

		iTweenEvent.GetEvent (stayButtonObj, "Open").Play ();

		if(shareButtonObj.activeSelf)
		{
			iTweenEvent.GetEvent (shareButtonObj, "Open").Play ();
		}

		titleText.text = "Let's play next Area!";

		// 次のエリアがとけたばあいのみ、進むボタンが有効になる
		// 解放したエリアが3面以降なら
		if (releaseAreaNum != 2) {
			//エリアを解除した場合
			if (PlayerPrefs.GetInt ("AREA_RELEASE_" + releaseAreaNum) > 1) {
				// Released path: the saved flag is above 1, for example the 2 written by Result
				// after a watched movie.
				messageText.text = defaultMessage;
				goButtonText.text = nextArea.name + "へ\n進む";

				goButton.onClick.RemoveAllListeners();
				goButton.onClick.AddListener (() => {
					SoundMgr.playSE("SE_slct_btn");
					OnClickButton("Go");
				});
				// With only one choice left, the stay visuals are hidden. The go button is moved
				// to x = 0, and its old position is kept for CompleteHandler.
				stayButton.image.enabled = false;
				stayButton.GetComponentInChildren<Text>().enabled = false;

				RectTransform rt = goButtonObj.GetComponent<RectTransform>();
				goButtonPos = rt.localPosition;
				rt.localPosition = new Vector3(0, goButtonPos.y, goButtonPos.z);
				isResetDialog = true;
			}
			//まだ解除してない場合
			else {
				// Not yet released: the go button becomes a reward-movie button instead of moving
				// on.
				messageText.text = rewardMessage;
				goButtonText.text = "動画広告\nを見る";

				goButton.onClick.RemoveAllListeners();
				goButton.onClick.AddListener (() => {
					SoundMgr.playSE("SE_slct_btn");
					OnClickButton("Movie");
				});
			}
		}
		// エリア1完了
		else {
			messageText.text = areaAMessage;
			goButtonText.text = areaABtnMes;

			goButton.onClick.RemoveAllListeners();
			goButton.onClick.AddListener (() => {
				SoundMgr.playSE("SE_slct_btn");
				OnClickButton("Go");
			});
			stayButton.image.enabled = false;
			stayButton.enabled = false;
			stayButton.GetComponentInChildren<Text>().enabled = false;

			RectTransform rt = goButtonObj.GetComponent<RectTransform>();
			goButtonPos = rt.localPosition;
			rt.localPosition = new Vector3(0, goButtonPos.y, goButtonPos.z);
			isResetDialog = true;
		}

		// Without isLookReward, the reward message replaces whatever message the branches above
		// set. The button label keeps the text the branch chose.
		if (!isLookReward) {
			messageText.text = rewardMessage;
			titleText.text = "Let's play next Area!";
		}

		// ボタンテキストに合わせてフォントとボタンテキストの位置を調整
		RectTransform btnTextRt = goButtonText.gameObject.GetComponent<RectTransform>();

		// Labels with fewer than 5 characters are scaled 2.0x and labels of 5 to 9 characters
		// 1.5x; longer labels keep the original size. The "\n" counts as a character, so "進む" (2)
		// gets 2.0x and "動画広告\nを見る" (8) gets 1.5x. With a base font of 20 and a text y of 10, the
		// 2.0x case gives size 40 and y 20.
		if (goButtonText.text.Length < 10) {
			if (goButtonText.text.Length < 5) {
				// 2.0倍
				btnTexMagnification = 2.0f;
			} else {
				// 1.5倍
				btnTexMagnification = 1.5f;
			}
			goButtonText.fontSize = (int)(goButtonFontSize * btnTexMagnification);
			btnTextRt.localPosition = new Vector3(goButtonTextPos.x, goButtonTextPos.y * btnTexMagnification, goButtonTextPos.z);

		} else {
			goButtonText.fontSize = goButtonFontSize;
			btnTextRt.localPosition = goButtonTextPos;
		}

		// シェアボタンの表示制御
		if (PlayerPrefs.GetInt ("AREA_RELEASE_" + releaseAreaNum) == 1) {
			shareButtonObj.SetActive (false);
		} else if (!shareButtonObj.activeSelf) {
			shareButtonObj.SetActive (true);
			iTweenEvent.GetEvent (shareButtonObj, "Open").Play ();
		}


	}

	/// <summary>
	/// "Go" and "Stay" run the same close tweens and differ only in isSkip. The dialog itself is
	/// closed later, when CompleteHandler gets "Close". "Movie" shows a network-error dialog when
	/// offline and otherwise requests the reward movie.
	/// </summary>
	public void OnClickButton(string type)
	{
		switch (type)
		{
		case "Go":
			// 次の面へ
			isSkip = false;
			iTweenEvent.GetEvent (goButtonObj, "Close").Play ();
			iTweenEvent.GetEvent (stayButtonObj, "Close").Play ();
			if (shareButtonObj.activeSelf) {
				iTweenEvent.GetEvent (shareButtonObj, "Close").Play ();
			}
			break;
		case "Stay":
			// この面に留まる
			isSkip = true;
			iTweenEvent.GetEvent (goButtonObj, "Close").Play ();
			iTweenEvent.GetEvent (stayButtonObj, "Close").Play ();
			if (shareButtonObj.activeSelf) {
				iTweenEvent.GetEvent (shareButtonObj, "Close").Play ();
			}

			break;
		case "Movie":

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				Dialog dialog = Dialog.Create("ネットワークエラー" , "ネットワークが見つかりません。\n\n動画広告を見るためには\nネットワークに接続されている\n必要があります。");
				dialog.SetPositiveButton("閉じる" , () => {});
				dialog.Open();
			} else {
				au.playMovieReward();
			}
			break;
		}
	}

	public void OnClickShareButton(){
		// Uses nowArea, so Open must have run first.
		AppUtil.Share (nowArea.name + "の全ステージをクリアしたので次のエリアが解放されました！");
	}


	/// <summary>
	/// Only the "Close" message is handled. Circle and go-button scales go back to zero so the next
	/// Open tween starts from nothing. The dialog is deactivated before the callback runs.
	/// </summary>
	private void CompleteHandler(string message)
	{
		switch (message)
		{
		case "Close":
			circleObj.transform.localScale = Vector3.zero;
			goButtonObj.transform.localScale = Vector3.zero;
			gameObject.SetActive(false);
			if (isResetDialog) {
				messageText.text = defaultMessage;
				goButtonText.text = defaultBtnMes;
				goButtonText.fontSize = goButtonFontSize;
				RectTransform btnTextRt = goButtonText.gameObject.GetComponent<RectTransform>();
				btnTextRt.localPosition = goButtonTextPos;
				stayButton.image.enabled = true;
				stayButton.enabled = true;
				stayButton.GetComponentInChildren<Text>().enabled = true;

				RectTransform rt = goButtonObj.GetComponent<RectTransform>();
				rt.localPosition = goButtonPos;
				isResetDialog = false;
			}
			callback(isSkip);
			break;
		}
	}

	/// <summary>
	/// Writing 2 puts the flag above 1, so later Opens for this area take the released path and
	/// AreaScrollView lets its button select the area.
	/// </summary>
	public void Result(bool isLook = false)
	{
		if (isLook)
		{
			// フラグ更新
			SaveData.SetFlag ("AREA_RELEASE_" + releaseAreaNum, 2);
			OnClickButton("Go");
		}
	}

	#region StateCurrentResult
	/// <summary>
	/// Codes 0 and 3 are treated as a watched movie and 4 as not watched; other codes are ignored.
	/// </summary>
	public override void MovieRewardCallback(System.Collections.ArrayList vars){
		base.MovieRewardCallback (vars);
		switch((int)vars[0]){
		case 0:
			Result(true);
			break;
		case 3:
			Result(true);
			break;
		case 4:
			Result(false);
			break;
		default:
			break;
		}
	}
	#endregion
}
