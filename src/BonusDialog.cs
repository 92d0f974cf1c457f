/*
 * Offers a bonus button that leads to a reward movie, on one call in four. A counter stored in
 * PlayerPrefs steps 1, 2, 3, 0, and only the 0 step creates or sets up the dialog. Create loads
 * the prefab and wires the button, or returns null; Open wires the buttons and slides the bonus
 * button into place. A watched movie grants 5 drinks through LifeDialog, then the object is
 * destroyed; an unwatched result destroys it at once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

using System.Collections;

public class BonusDialog : AdfurikunMovieRewardBehaviour
{
	public Button bonusButton;

	[SerializeField]
	private RectTransform endPosRTF;

	[SerializeField]
	private GameObject dialogObj;

	[SerializeField]
	private Button positiveButton;

	[SerializeField]
	private Button negativeButton;

	[HideInInspector]
	public RectTransform bonusBtnRectTF;
	public UnityAction callback;

	//ダイアログ.
	public static BonusDialog Create(UnityAction callback = null)
	{
		// Stored 3 becomes 4, which wraps to 0 and shows the dialog; stored 0, 1 and 2 become 1, 2
		// and 3 and return null. Open advances the same counter.
		int count = PlayerPrefs.GetInt ("OPEN_PRESENT_BOX", 0);
		count++;
		if (count > 3) {
			count = 0;
		}
		PlayerPrefs.SetInt ("OPEN_PRESENT_BOX", count);

		if (count == 0) {
			var obj = Instantiate (Resources.Load ("Prefabs/UI/Dialog/BonusDialog") as GameObject);
			var dialog = obj.GetComponent<BonusDialog> ();
			dialog.callback = callback;

			dialog.bonusButton.onClick.AddListener(() =>
				{
					// Stops the button's punch-scale animation, opens the movie dialog through
					// LifeMgr and hides the button so it cannot be pressed twice.
					iTween.Stop(dialog.bonusButton.gameObject , "PunchScale");
					LifeMgr.OpenMovieDialog();
					dialog.bonusButton.gameObject.SetActive(false);
				});
			return dialog;
		}
		return null;
	}

	//表示.
	public void Open(UnityAction callback = null)
	{
		//プレゼントボックス開封確立算出.
		int count = PlayerPrefs.GetInt ("OPEN_PRESENT_BOX", 0);
		count++;
		if (count > 3) {
			count = 0;
		}
		PlayerPrefs.SetInt ("OPEN_PRESENT_BOX", count);

		if (count == 0) {
			this.callback = callback;

			bonusButton.onClick.AddListener(() =>
				{
					iTween.Stop(bonusButton.gameObject , "PunchScale");
					LifeMgr.OpenMovieDialog();
					bonusButton.gameObject.SetActive(false);
				});

			// Cached for Move, which tweens this transform.
			bonusBtnRectTF = bonusButton.GetComponent<RectTransform> ();

			// The confirm panel starts hidden. Its positive button checks the network first and
			// hides the panel only when the movie is requested.
			dialogObj.SetActive (false);


			positiveButton.onClick.AddListener (() => {
				if(Application.internetReachability == NetworkReachability.NotReachable) {
					Dialog dialog = Dialog.Create("ネットワークエラー" , "ネットワークが見つかりません。\n\n動画広告を見るためには\nネットワークに接続されている\n必要があります。");
					dialog.SetPositiveButton("閉じる" , () => {});
					dialog.Open();
				} else {
					dialogObj.SetActive (false);
					au.playMovieReward ();
				}
			});

			negativeButton.onClick.AddListener (() => {
				dialogObj.SetActive (false);
			});

			StartCoroutine (Move ());
		}
	}

	//移動(一定時間後).
	public IEnumerator Move()
	{
		// Waits half a second, then eases the bonus button to endPosRTF's world position over one
		// second.
		yield return new WaitForSeconds (0.5f);
		bonusBtnRectTF.DOMove (endPosRTF.position, 1f).SetEase (Ease.OutCubic).Play();
	}

	//動画視聴後の結果.
	public IEnumerator RecoveryResult()
	{
		//結果待ち時間.
		yield return new WaitForSeconds(1);

		// Five drinks are granted. The caller's callback runs only when the LifeDialog closes, and
		// only if it is set.
		int point = 5;
		LifeDialog dialog = LifeDialog.Create(point , "動画広告ボーナス SP", "ドリンク" + point + "本GETしました");
		dialog.SetCloseCallback (()=>{
			if (callback != null) {
				callback.Invoke();
			}
		});

		dialog.Open ();

		// Waiting one frame lets the LifeDialog open before this dialog's object is destroyed.
		yield return new WaitForEndOfFrame ();

		//削除.
		Destroy (gameObject);
		Destroy (this);
	}

	//ライフ回復監視
	public void Result(bool isLook = false)
	{
		if (isLook)
		{
			StartCoroutine(RecoveryResult());
		}
		else
		{
			//削除.
			Destroy (gameObject);
			Destroy(this);
		}
	}

	#region StateCurrentResult
	public override void MovieRewardCallback(System.Collections.ArrayList vars){
		base.MovieRewardCallback (vars);
		// Codes 0 and 3 count as watched and 4 as not watched; other codes leave the dialog alive.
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
