/*
 * Shows a dialog that grants drinks, flies them to the on-screen life counter and closes again.
 * Create builds it from a prefab at zero scale, and Open must follow to scale it in and start
 * Recovery, which adds the points through LifeMgr and refreshes the display. Close shrinks the
 * window, runs the callback from SetCloseCallback and destroys the dialog; the close button, the
 * device back button or AutoClose can start it. LoginBonus opens one of these at most once per
 * calendar day.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LifeDialog : DialogBase {

	public Image window;

	public Image image;

	public Image afterImage;

	public Text pointText;

	public Text afterPointText;

	public Text title;

	public Text message;

	public Button closeButton;

	/// <summary>
	/// Number of drinks that Recovery adds and that both point labels show.
	/// </summary>
	[HideInInspector] public int point;

	[HideInInspector] public bool autoClose;

	/// <summary>
	/// Set once Recovery has refreshed the life display, so Close skips a second refresh.
	/// </summary>
	private bool isRefresh = false;

	private UnityEngine.Events.UnityAction closeCallback;

	private bool isPushed = false;

	private bool isClosing = false;

	public static LifeDialog Create(int point, string title, string message, bool autoClose = false, string imageName = "", Color windowColor = new Color()) {
		
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/Dialog/LifeDialog") as GameObject);
		
		LifeDialog dialog = obj.GetComponent<LifeDialog>();

		dialog.point = point;
		dialog.pointText.text = point + "本";
		dialog.afterPointText.text = point + "本";

		if(windowColor != new Color()) {

			dialog.window.color = windowColor;

		} else { 
			// Points 2 to 4, and zero or below, match no branch and keep the prefab's window
			// color.
			if (point >= 10) {
				dialog.window.color = MyColor.Code("#E91E63");
			} else if (point >= 5) {
				dialog.window.color = MyColor.Code("#FFA726");
			} else if (point == 1) {
				dialog.window.color = MyColor.Code("#4168A8F0");
			}
		}

		dialog.title.text = title;
		dialog.message.text = message;
		dialog.autoClose = autoClose;

		// With autoClose the close button is hidden and gets no listener, so AutoClose or the back
		// button must close the dialog.
		dialog.closeButton.gameObject.SetActive(!autoClose);
		if (!autoClose) {
			dialog.closeButton.onClick.AddListener(() => {
				SoundMgr.playSE("SE_back_btn");
				dialog.StartCoroutine(dialog.Close());	
			});
		}

		// Starts at zero scale so Open can grow it to full size.
		dialog.window.gameObject.transform.localScale = Vector3.zero;

		return dialog;
	}

	public void SetCloseCallback(UnityEngine.Events.UnityAction closeCallback) {
		this.closeCallback = closeCallback;
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="speed"></param>
	/// <param name="startPos"></param>
	public void Open(float speed = 0.5f, Vector3 startPos = new Vector3()) {

		RectTransform rectTF = window.GetComponent<RectTransform>();
		Sequence seq = DOTween.Sequence();
		seq.Append(rectTF.DOScale(new Vector3(1f, 1f, 1f), speed)).SetEase(Ease.InQuad);
		// A zero startPos means no start point was given; otherwise the window flies from startPos
		// to its layout position, which is read before the window is moved.
		if (startPos != Vector3.zero) {

			Vector3 pos = AppUtil.GetRectPosition(window.gameObject);

			rectTF.position = startPos;
			seq.Join(rectTF.DOMove(pos, speed));
		}

		// 回復演出
		StartCoroutine(Recovery(1f + speed));

		// With the default speed 0.5, the scale-in ends at 0.5 s, the drinks start flying at 1.5 s
		// and land at 2.0 s, which is when AutoClose begins closing.
		if (autoClose) { StartCoroutine(AutoClose(1.5f + speed)); }

	}

	/// <summary>
	/// 閉じる
	/// </summary>
	/// <returns></returns>
	public IEnumerator Close() {

		// Only the first close runs; a later back press or tap while closing does nothing.
		if (isClosing) { yield break; }
		isClosing = true;

		// If Close runs before Recovery has finished, the life display is still refreshed here.
		if (!isRefresh) { LifeMgr.SetFromFind(); }

		float speed = 0.3f;

		RectTransform rectTF = window.GetComponent<RectTransform>();
		Sequence seq = DOTween.Sequence();
		seq.Append(rectTF.DOScale(new Vector3(0f, 0f,0f), speed)).SetEase(Ease.OutQuad);

		// Waits out the 0.3 s shrink so the callback and destruction follow the animation.
		yield return new WaitForSeconds(speed);

		// closeAction
		if(closeCallback != null) { closeCallback(); }

		Destroy(gameObject);
		Destroy(this);

	}


	/// <summary>
	/// 自動で閉じる
	/// </summary>
	/// <returns>The close.</returns>
	public IEnumerator AutoClose(float closeTime) {

		yield return new WaitForSeconds(closeTime);

		StartCoroutine(Close());
	}


	/// <summary>
	/// 回復演出
	/// </summary>
	/// <returns></returns>
	public IEnumerator Recovery(float delay = 1.5f) {

		yield return new WaitForEndOfFrame();

		// ライフ増
		LifeMgr.Recovery(point);

		GameObject lifeObj = GameObject.FindGameObjectWithTag("Life");
		RectTransform rectTF;
		Sequence seq;

		// Without a Life-tagged object the flight is skipped and the refresh below runs at once.
		if (lifeObj != null) {

			rectTF = image.GetComponent<RectTransform>();
			seq = DOTween.Sequence();
			seq.Append(rectTF.DOMove(lifeObj.GetComponent<RectTransform>().position, 0.5f));
			seq.Join(rectTF.DOScale(new Vector3(0f, 0f, 0f), 0.5f));
			seq.SetDelay(delay);

			rectTF = pointText.GetComponent<RectTransform>();
			seq = DOTween.Sequence();
			seq.Append(rectTF.DOMove(lifeObj.GetComponent<RectTransform>().position, 0.5f));
			seq.Join(rectTF.DOScale(new Vector3(0f, 0f, 0f), 0.5f));
			seq.SetDelay(delay);

			// Resumes 0.2 s after the delayed flights begin, while they are still moving, and then
			// refreshes the display.
			yield return new WaitForSeconds(delay + 0.2f);
		}

		LifeMgr.SetFromFind();
		isRefresh = true;

	}

	/// <summary>
	/// ログインボーナス
	/// </summary>
	public static void LoginBonus() {

		DateTime day = DateTime.Today;
		// year*10000 + month*100 + day gives a number that grows with each later day, so a plain
		// greater-than compare detects a new day.
		int today = day.Year * 10000 + day.Month * 100 + day.Day;
		int prefday = PlayerPrefs.GetInt("LOGIN_BONUS", 0);

		if (today > prefday) {

			// A stored 0 means no earlier login was recorded, so the first day only saves the date
			// and gives no bonus.
			if (prefday > 0) {
				int life = 5;
				Create(life, "ログインボーナス", "ドリンク" + life + "本GETしました").Open();
			}
			PlayerPrefs.SetInt("LOGIN_BONUS", today);				
			PlayerPrefs.SetInt("PICTURE_SHARE_BONUS_COUNT", 0);//画像共有カウントリセット
		}

	}

	protected override void Update() {

		// 戻るボタン
		AppUtil.DeviceBackButton(() => {

			// The back button may fire on several frames; the sound plays only on the first, and
			// Close runs only once.
			if (!isPushed) {
				SoundMgr.playSE("SE_back_btn");
				isPushed = true;
			}

			StartCoroutine(Close());

		}, true);
	}

}
