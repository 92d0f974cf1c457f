/*
 * Shows the player's points and animates the display toward new values. Each fixed step rereads
 * PlayerData, and while the shown value differs from the stored one, it passes both through
 * Util.Gradually and shows the result.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PointScript : MonoBehaviour
{
	[SerializeField]
	private Text pointText;	// プレイヤーのポイントテキスト

	private int beforePoint;	// ポイントの前の値
	private PlayerData pd;	// スコアを取得するためのプレイヤーデータ

	// Use this for initialization
	void Start () {
		// ポイントを初期化
		pd = PlayerData.GetData () ?? new PlayerData ();
		pointText.text = pd.point + " pt";
		beforePoint = pd.point;
	}

	// 一定間隔で呼ばれる
	protected virtual void FixedUpdate () {
		// Missing player data falls back to a new PlayerData, so this never dereferences null.
		pd = PlayerData.GetData () ?? new PlayerData ();
		if (beforePoint != pd.point) {
			CountUpdate (beforePoint, pd.point);
		}
	}

	/// <summary>
	/// カウント制御。
	/// </summary>
	/// <param name="before">現在の数値。</param>
	/// <param name="after">移動先の数値。</param>
	private void CountUpdate(int before, int after){
		// The returned value becomes the new starting point, so the next fixed step continues from
		// it until it matches pd.point.
		beforePoint = Util.Gradually (before, after);
		pointText.text = beforePoint.ToString () + " pt";
	}
}
