/*
 * Moves a target along local x with iTween once the stage enters play, as set by its TargetData
 * type. StartMove starts the first leg, and each finished tween calls CompleteHandler, which
 * starts the next, so the loop runs through that callback. "return" swings between x of 5 and -5
 * with sine easing; "oneway" runs to -17, is shifted 34 units along world x and runs again.
 */
using UnityEngine;
using System.Collections;

public class IceFloeTarget : MonoBehaviour {

	// コンポーネント
	public TargetToken token;

	// 変数
	private float returnDir = 5;
	private float onewayDir = 17;
	private float moveTime;
	private float moveMagnification = 2;
		
	// 初期化
	void Start () {
		// TargetTokenコンポーネントを取得
		token = GetComponent<TargetToken> ();

		// CreatorDataが設定されたら開始する
		if (token != null && token.data != null && !token.data.type.Equals("stop")) {
			// Objects typed "stop" never start moving.
			StartCoroutine(StartMove());
		}
	}

	void Update() {
		// Tweens are halted in any state other than nomal, play or pouse.
		if (StageScene.stageState != StageScene.StageState.nomal) {
			if (StageScene.stageState != StageScene.StageState.play && StageScene.stageState != StageScene.StageState.pouse) {
				iTween.Stop (gameObject);
			}
		}
	}

	// プレイ開始まで待機
	public IEnumerator StartMove() {

		while (StageScene.stageState != StageScene.StageState.play) {
			yield return new WaitForSeconds (0.4f);
		}


		switch (token.data.type) {
		case "return":
			// With speed 5 the divisor is 0.5, so moveTime is 10 and the first leg to -5 gets half
			// of that, 5 seconds.
			moveTime = returnDir / (token.data.speed * 0.1f);
			returnDir = -returnDir;
			Move (returnDir, moveTime/2, iTween.EaseType.easeInOutSine);

			break;

		case "oneway":
			moveTime = (onewayDir + transform.localPosition.x) / (token.data.speed * 0.1f);
			onewayDir = -onewayDir;
			Move (onewayDir, moveTime/moveMagnification, iTween.EaseType.linear);
			break;
		}

	}

	////////////////// iTweenで渡すメソッド //////////////////

	// X軸に移動
	private void Move(float moveX, float moveTime, iTween.EaseType easeType = iTween.EaseType.linear) {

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
		// A "Rotate" message does nothing, so no further leg starts.
		case "Rotate":
			break;
		case "Move":
			switch (token.data.type) {
			case "return":
				returnDir = -returnDir;
				Move (returnDir, moveTime, iTween.EaseType.easeInOutSine);
				break;

			case "oneway":
				// onewayDir is -17 here, so the object jumps 34 units along world x before the
				// next leg.
				gameObject.transform.Translate (-onewayDir * 2, 0, 0, Space.World);
				// Leg time is recomputed from the new position and halved by moveMagnification.
				moveTime = (Mathf.Abs(onewayDir) + transform.localPosition.x) / (token.data.speed * 0.1f);
				Move (onewayDir, moveTime/moveMagnification, iTween.EaseType.linear);
				break;
			}
			break;
		}
	}

}
