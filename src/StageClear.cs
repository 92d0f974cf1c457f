/*
 * Keeps the clear banner hidden and at zero scale until GoodAnimation turns it on and bounces it
 * to full size over two seconds. When the bounce ends, the next button is shown.
 */
using UnityEngine;

/// <summary>
/// ステージクリア制御
/// </summary>
public class StageClear : StageUser {
	protected override void Awake()
	{
		// Zero scale is where the bounce starts growing from.
		gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// クリア時の GOODが表示されるアニメーション
	/// </summary>
	public void GoodAnimation()
	{
		gameObject.SetActive(true);

		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", new Vector3(1f,1f,1f),
			"time", 2f,
			"easeType", iTween.EaseType.easeOutBounce,
			"oncomplete", "CompleteHandler",
			"oncompleteparams", 1,
			"oncompletetarget", gameObject
		));
	}

	/// <summary>
	/// iTween calls this on this object by name with the value 1, which is the only value handled.
	/// </summary>
	private void CompleteHandler(int type) {
		switch (type) {
			case 1:
				stageScene.canvasMgr.nextButton.gameObject.SetActive(true);
				break;
		}
	}
}
