/*
 * Runs a rewarded-video dialog. Present boxes slide in, a tap on one starts the video, and the
 * reward callback from the base class reports whether it was watched. Result then opens the chosen
 * box and shows the drinks won. Three seconds later a LifeDialog takes over and flies the drinks
 * to the counter. When that dialog closes, it runs playFinishCallback if the video was watched and
 * skipCallback otherwise, then destroys this one. In bonus mode a single bonus box replaces the
 * regular boxes and the reward is fixed at five.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;
using System.Collections;

public class MovieDialog : AdfurikunMovieRewardBehaviour {

	public Text titleText;
	public Text messageText;
	public Text resultText;
	public Image background;
	public Image resultBg;
	public Image resultImage;
	public Button skipButton;
	public GameObject resultObj;
	public GameObject lifeObj;
	public PresentBox[] boxes;
	public PresentBox bonusBox;

	[HideInInspector] public PresentBox selectedBox;

	[SerializeField] Sprite[] resultSprites;

	public UnityEngine.Events.UnityAction skipCallback;
	public UnityEngine.Events.UnityAction playFinishCallback;

	Color imageColor;

	/// <summary>
	/// Whether the video counted as watched; picks the callback that runs when the LifeDialog
	/// closes.
	/// </summary>
	bool isLook = false;

	bool isMissionBonus = false;

	/// <summary>
	/// Set on the first box tap; from then on Escape no longer skips.
	/// </summary>
	bool isPushBox = false;

	RectTransform resultBgRect;


	public override void Awake() {
		base.Awake();

		// 閉じるボタン
		skipButton.transform.localScale = new Vector3(0, 0, 1);

		// 結果
		resultBgRect = resultBg.gameObject.GetComponent<RectTransform>();
		resultObj.SetActive(false);
	}


	/// <summary>
	/// 動画広告ダイアログ
	/// </summary>
	/// <returns></returns>
	public static MovieDialog Create( UnityEngine.Events.UnityAction playFinishCallback, UnityEngine.Events.UnityAction skipCallback = null, bool isBonus = false ) {

		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/MovieDialog") as GameObject);
		MovieDialog dialog = obj.GetComponent<MovieDialog>();

		dialog.playFinishCallback = playFinishCallback;
		dialog.skipCallback = skipCallback;

		// ボタン処理

		for (int i = 0; i < dialog.boxes.Length; i++) { 

			// pb is declared inside the loop, so each listener captures its own box.
			PresentBox pb = dialog.boxes[i];
			pb.number = i;

			pb.button.onClick.AddListener(() => {
				SoundMgr.playSE("SE_slct_btn");
				dialog.isPushBox = true;
					
				// 操作できないように
				dialog.selectedBox = pb;
				dialog.StartCoroutine(dialog.PlayMovie());
				foreach (PresentBox p in dialog.boxes) {
					// Every box is disabled so a second tap cannot start another video.
					p.SwitchButton(false);
				}
			});

			pb.button.enabled = true;
			// Each box starts 1100 units to the right, and Move slides it back by the same amount,
			// box i after i*0.4 s.
			pb.rectTF.localPosition = pb.rectTF.localPosition + new Vector3(1100, 0, 0);

			if (!isBonus) { 
				dialog.StartCoroutine(dialog.Move(pb, i * 0.4f));
			}
		}

		// 戻るボタン
		dialog.skipButton.onClick.AddListener(() => {

			// Skipping runs skipCallback and destroys the dialog with no reward step.
			SoundMgr.playSE("SE_back_btn");

			// callback
			if(skipCallback != null) { skipCallback(); }

			Destroy(dialog.gameObject);
			Destroy(dialog);
		});

		// ミッションボーナス
		if (isBonus) {

			dialog.isMissionBonus = isBonus;

			string title = "動画広告を見て\nドリンク５本ＧＥＴ!";
			dialog.titleText.text = title;
			string message = "ボックスをタッチすると\nＰＲ動画を再生します。\n最後まで見るとドリンクを\n５本プレゼントします。";
			dialog.messageText.text = message;
			dialog.bonusBox.gameObject.SetActive(true);

			dialog.bonusBox.button.onClick.AddListener(() => {

				SoundMgr.playSE("SE_slct_btn");

				dialog.isPushBox = true;

				// 操作できないように
				dialog.selectedBox = dialog.bonusBox;
				dialog.StartCoroutine(dialog.PlayMovie());
				dialog.bonusBox.SwitchButton(false);
			});


			// In bonus mode the regular boxes are hidden and only the bonus box slides in, with no
			// stagger.
			for (int i = 0; i < dialog.boxes.Length; i++) {
				dialog.boxes[i].gameObject.SetActive(false);
			}

			dialog.bonusBox.button.enabled = true;
			dialog.bonusBox.rectTF.localPosition = dialog.bonusBox.rectTF.localPosition + new Vector3(1100, 0, 0);

			dialog.StartCoroutine(dialog.Move(dialog.bonusBox, 0f));
		}

		return dialog;
	}

	public IEnumerator Move(PresentBox pb, float wait) {

		yield return new WaitForSeconds(wait);

		pb.rectTF.DOLocalMoveX(-1100, 0.5f)
		.SetEase(Ease.OutBack)
		.SetRelative()
		.OnComplete(() => {

			pb.button.enabled = true;
		});

		SoundMgr.playSE("SE_box_move");
	}


	/// <summary>
	/// 動画再生
	/// </summary>
	/// <returns></returns>
	public IEnumerator PlayMovie() {

		yield return new WaitForSeconds(0.5f);

		// Without a network an error dialog appears instead, and closing it destroys this dialog
		// without running either callback.
		if (Application.internetReachability == NetworkReachability.NotReachable) {

			Dialog dialog = Dialog.Create("ネットワークエラー", "ネットワークが見つかりません。\n\n動画広告を見るためには\nネットワークに接続されている\n必要があります。");
			dialog.SetPositiveButton("閉じる", () => {

				Destroy(gameObject);
				Destroy(this);
			});
			dialog.Open(0.1f);

		} else { 
			// 動画再生
			au.playMovieReward();
		}
	}

	/// <summary>
	/// 結果
	/// </summary>
	/// <param name="isLook"></param>
	public void Result(bool isLook) {

		this.isLook = isLook;

		// The box opens and a reward is shown in both cases; only the message below and the
		// callback chosen on close differ.
		OpenBox();

		if (isLook) {
			// Once the video is watched, the skip button loses its listeners and can no longer
			// skip.
			skipButton.onClick.RemoveAllListeners();
		} else { 
			
			// 動画が再生できなかった場合
			messageText.text = "動画が再生できません。";
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	private void OpenBox() {

		foreach(PresentBox pb in boxes) { 
			if(pb == selectedBox) {
				// The chosen box slides to local x 0, while the others move 1100 units further
				// right.
				pb.rectTF.DOLocalMoveX(0, 1.5f).SetEase(Ease.OutCubic);
			} else { 
				pb.rectTF.DOLocalMoveX(1100, 1.5f)
				.SetEase(Ease.OutCubic)
				.SetRelative();
			}
		}

		StartCoroutine(selectedBox.Open());

		// 上から
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", 1920f,
			"time", 1f,
			"delay", 2.3f,
			"onupdate", "SetValue"
	   )); 

		// Runs alongside the box opening and the background sweep, which SetValue drives from 0 to
		// 1920 height over 1 s after a 2.3 s delay.
		StartCoroutine(RecoveryResult());

	}

	public IEnumerator RecoveryResult() { 

		int point;
		if (isMissionBonus) {
			point = 5;
		} else { 
			// The third argument grows by 3 per box index: box 0 passes 0 and box 2 passes 6.
			point = LifeMgr.RandomRecovery(false, false, selectedBox.number * 3);
		}

		// Sprites are indexed by point minus one, so 3 drinks uses sprite 2 and 5 uses sprite 4.
		// Point 0 and unlisted counts such as 4 fall back to sprite 0.
		int resultIndex = point - 1;
		string message = "";
		Color bgColor;

		switch (point) {
			case 0:
				message = "ド リ ン ク が い っ ぱ い で す";
				bgColor = MyColor.Code("#6383AE");
				resultIndex = 0;
				break;
			case 1:
				message = "残 念 ！\n1 本 ゲ ッ ト ！";
				bgColor = MyColor.Code("#42A5F5");
				break;
			case 2:
				message = "残 念 ！\n2 本 ゲ ッ ト ！ ！";
				bgColor = MyColor.Code("#FFA726");
				break;
			case 3:
				message = "や っ た ！ ！\n3 本 ゲ ッ ト ！ ！";
				bgColor = MyColor.Code("#AB47BC");
				break;
			case 5:
				message = "す ご い ！ ！\n5 本 ゲ ッ ト ！ ！";
				bgColor = MyColor.Code("#E60066");
				break;
			default:
				message = "や っ た ！\n" + point + " 本 ゲ ッ ト ！";
				bgColor = MyColor.Code("#42A5F5");
				resultIndex = 0;
				break;
		}

		resultText.text = message;

		resultBg.color = bgColor;

		resultImage.sprite = resultSprites[resultIndex];

		messageText.gameObject.SetActive(false);

		// Leaves 3 s for the box and result animations before the LifeDialog opens.
		yield return new WaitForSeconds(3f);

		string dialogTitle = string.Empty;

		if (isMissionBonus) {
			dialogTitle = "動画広告ボーナスSP";
		} else { 
			dialogTitle = "動画広告ボーナス";
		}

		LifeDialog dialog = LifeDialog.Create(point, dialogTitle, message);
		dialog.SetCloseCallback(() => {

			if (isLook) {
				if(playFinishCallback != null) { playFinishCallback(); }
			} else { 
				if (skipCallback != null) { skipCallback(); }
				
			}

			Destroy(gameObject);
			Destroy(this);
		});
		// The LifeDialog flies in from the opened box's position.
		dialog.Open(0.5f, selectedBox.rectTF.position);
	}


	public void ImageFadeIn() {

		RectTransform rectTF = resultImage.GetComponent<RectTransform>();

		Vector3 pos = rectTF.position;

		// The image grows from the box to its own place during 0.5 to 2.0 s, then flies to lifeObj
		// and shrinks during 2.5 to 3.0 s. Both delays count from this call because the two
		// sequences are built together.
		rectTF.position = selectedBox.rectTF.position;
		rectTF.localScale = Vector3.zero;

		Sequence seq = DOTween.Sequence();
		seq.Append(rectTF.DOScale(new Vector3(1f, 1f, 1f), 1.5f));
		seq.Join(rectTF.DOMove(pos, 1.5f));
		seq.SetDelay(0.5f);

		seq = DOTween.Sequence();
		seq.Append(rectTF.DOMove(lifeObj.GetComponent<RectTransform>().position, 0.5f));
		seq.Join(rectTF.DOScale(new Vector3(0f, 0f, 0f), 0.5f));
		seq.SetDelay(2.5f);
	}

	private void SetValue(float value) {

		// Only the height is driven; a sizeDelta width of 0 keeps the width equal to the anchor
		// span.
		resultBgRect.sizeDelta = new Vector2(0, value);
	}


	public override void MovieRewardCallback(System.Collections.ArrayList vars) {
		base.MovieRewardCallback(vars);

		// Codes 0 and 3 count as watched and 4 as not watched; any other code is ignored and the
		// dialog keeps waiting.
		switch( (int) vars[0]) {

			case 0:

				Result(true);
				break;

			case 3:
				Result(true);
				break;

			case 4:

				Result(false);
				break;

		}
	}



	private void Update() {

		// キー
		if (Input.GetKeyUp(KeyCode.Escape) && !isPushBox) {
			SoundMgr.playSE("SE_back_btn");

			// callback
			if (skipCallback != null) { skipCallback(); }

			Destroy(gameObject);
			Destroy(this);
		}

	}

}
