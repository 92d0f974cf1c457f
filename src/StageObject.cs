/*
 * Base for stage objects. Start runs Init, which clears the explosion and collapse flags and
 * starts two watchers that set isCollapse once explosionTrigger is set or the stage reaches win.
 * Update removes the object beyond distance 30 from its parent origin, and DestroyCustom only
 * deactivates "Cube"-tagged objects, so Revive can bring them back.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

public class StageObject : StageUser {

	/// <summary>
	/// none shares the value of nomal.
	/// </summary>
	public enum State { nomal, clear, miss, hit, bull, none = nomal };
	[HideInInspector]
	public State state;
	protected bool isExplosion;								// 起爆実行
	protected bool isCollapse;								// 消滅実行
	public bool explosionTrigger;							// 起爆スイッチ
	protected float inGlassTime;
	protected bool isArrival;								// 到着判定
	[SerializeField]
	protected JudgeCollider judgeCollider;

	private void Init(){
		// 変数の初期化
		isExplosion = false;
		isCollapse = false;
		explosionTrigger = false;

		// コルーチン
		StartCoroutine (Explosion ());
		StartCoroutine (Collapse ());

		judgeCollider = GetComponentInChildren<JudgeCollider> ();
	}

	////////////////// オーバーライド //////////////////

	protected override void Awake () {
		base.Awake ();
	}
	// Use this for initialization
	protected override void Start () {
		base.Start ();

		// 初期化処理
		Init ();
	}
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		if (Vector3.Distance (Vector3.zero, transform.localPosition) > 30) {
			DestroyCustom ();
		}
	}
	protected override void FixedUpdate () {
		base.FixedUpdate ();
	}

	private void OnDestroy() {
		if (gameObject != null && iTween.Count(gameObject) > 0) {
			iTween.Stop(gameObject);	
		}
	}

	////////////////// 消滅・起爆用のアクションを監視しているコルーチン //////////////////
	// 起爆させる
	private IEnumerator Explosion() {

		while (!explosionTrigger) {
			yield return new WaitForSeconds (0.2f);
		}

		isCollapse = true;
	}	
	// クリア時に徐々に消してく
	private IEnumerator Collapse() {

		while (StageScene.stageState != StageScene.StageState.win) {
			yield return new WaitForSeconds (0.2f);
		}

		isCollapse = true;
	}

	////////////////// 単品で使われる処理関数群 //////////////////

	// 削除
	public void DestroyCustom() {
		if (gameObject != null) {  // Unityが削除してることがあるのでその対策
			if (gameObject.tag == "Cube") {
				gameObject.SetActive (false);
			} else {
				Destroy (gameObject);
			}
		}
	}

	// 再生成
	public virtual void Revive() {
		gameObject.SetActive (true);

		// Unity stops coroutines when an object is deactivated, so Revive runs Init again to
		// restart the watchers.
		Init ();
	}

	// ガラスの中にいるか
	public void InGlass(float time, UnityAction completeCallback = null) {
		// Time adds up across calls: three calls of 1.0 reach 3.0 and the callback runs on the
		// third, after which calls do nothing.
		if (inGlassTime >= 3.0f) return;


		inGlassTime += time;

		if (inGlassTime >= 3.0f && completeCallback != null) {
			completeCallback ();
		}
	}

}
