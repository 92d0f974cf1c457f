/*
 * Drives a truck along local x with iTween while setting the Animator's state parameter to 1 when
 * heading to negative x and to 2 otherwise. StartMove waits for play and starts the first leg, and
 * each finished tween calls CompleteHandler, which starts the next. Update halts tweens outside
 * nomal, play and pouse, and stops the animator whenever no tween runs and state is nonzero.
 */
using UnityEngine;
using System.Collections;

public class Truck : MonoBehaviour {

	// コンポーネント
	public TargetToken token;
	private Animator animator;

	// 変数
	private float returnDir = 5;
	private float onewayDir = 17;
	private float moveTime;

	// 初期化
	void Start () {
		// TargetTokenコンポーネントを取得
		animator = GetComponentInChildren<Animator> ();
		token = gameObject.GetComponent<TargetToken> ();

		// CreatorDataが設定されたら開始する
		if (token != null && token.data != null && !token.data.type.Equals("stop")) {
			StartCoroutine(StartMove());
		}
	}

	void Update() {
		if (StageScene.stageState != StageScene.StageState.nomal) {
			if (StageScene.stageState != StageScene.StageState.play && StageScene.stageState != StageScene.StageState.pouse) {
				iTween.Stop (gameObject);
			}
		}
		if (iTween.Count (gameObject) > 0 || animator.GetInteger ("state") == 0) return;

		animator.Stop ();
	}

	// プレイ開始まで待機
	public IEnumerator StartMove() {

		while (StageScene.stageState != StageScene.StageState.play) {
			yield return new WaitForSeconds (0.4f);
		}

		switch (token.data.type) {
		case "return":
			// The first leg's time depends on the start x: with speed 5 at x of 0, moveTime is 10
			// and the leg to -5 takes 5 seconds, while later 10-unit legs take the full 10.
			moveTime = (returnDir + transform.localPosition.x) / (token.data.speed * 0.1f);
			returnDir = -returnDir;
			Move (returnDir, moveTime/2, iTween.EaseType.easeInOutSine);

			break;

		case "oneway":
			moveTime = (onewayDir + transform.localPosition.x) / (token.data.speed * 0.1f);
			onewayDir = -onewayDir;
			Move (onewayDir, moveTime/2, iTween.EaseType.linear);
			break;
		}
	}

	////////////////// iTweenで渡すメソッド //////////////////

	// X軸に移動
	private void Move(float moveX, float moveTime, iTween.EaseType easeType = iTween.EaseType.linear) {
		if (moveX < 0) {
			animator.SetInteger ("state", 1);
		} else {
			animator.SetInteger ("state", 2);
		}
		iTween.MoveTo (gameObject, iTween.Hash (
				"x", moveX,
				"time", moveTime,
				"isLocal", true,
				"easeType", easeType,
				"oncomplete", "CompleteHandler",
				"oncompleteparams", "Move",
				"oncompletetarget", gameObject)
		);
	}

	// ここより下はiTween用のメソッドコール
	// 完了時に呼ばれる
	private void CompleteHandler(string message) {
		switch (message) {
		case "Rotate":
			break;
		case "Move":
			switch (token.data.type) {
			case "return":
				returnDir = -returnDir;
				Move (returnDir, moveTime, iTween.EaseType.easeInOutSine);
				break;

			case "oneway":
				// moveTime is not recomputed here, so later oneway legs take the full first value
				// rather than half.
				gameObject.transform.Translate (-onewayDir * 2, 0, 0, Space.World);
				Move (onewayDir, moveTime, iTween.EaseType.linear);
				break;
			}
			break;
		}
	}

}
