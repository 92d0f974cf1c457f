/*
 * Tracks a ball on the stage each frame and decides whether it has missed (too far from the local
 * origin, or touched a "TargetFirst" object) or is clear (inside the judge collider or a
 * "TargetBull" trigger). Collision callbacks move the ball under the stage transform while it
 * rests on cubes or a tee, so it moves with the stage, and under the stage's parent when it leaves
 * them. Sand and hard grass slow it on every contact frame. A caller feeds elapsed time to
 * CheckClearAddTime, which counts down the stay timer and drives the time manager's countdown
 * display.
 */
using UnityEngine;

public class Ball : StageObject {
	/// <summary>
	/// Seconds the ball must stay clear; stayCount restarts from this value.
	/// </summary>
	public const float STAY_TIME = 3f;

	public BallToken token;

	public float stayCount;

	/// <summary>
	/// Set in Start: the stage transform, and the stage's parent as the release parent.
	/// </summary>
	private Transform stayObjTF;
	private Transform releaseObjTF;

	private bool isInHoll = false;

	protected override void Start () {
		base.Start ();

		token = GetComponent<BallToken> ();
		// Destroy(this) removes only the Ball component; the GameObject stays.
		if (token.data == null)
			Destroy (this);

		stayCount = STAY_TIME;
		stayObjTF = stageScene.stage.gameObject.transform;
		releaseObjTF = stayObjTF.parent.transform;
	}

	protected override void Update () {
		base.Update ();

		// The miss test comes first, so a far ball is a miss even inside the judge collider. For
		// example, a cube width of 5 gives a miss beyond 10 units. Clear falls back to nomal only
		// from clear; miss is left as it is.
		if (Vector3.Distance(Vector3.zero, transform.localPosition) > GameData.stage.cube.width * 2)
			state = State.miss;
		else if ((judgeCollider != null && judgeCollider.isInCollider) || isInHoll)
			state = State.clear;
		else if( state == State.clear )
			state = State.nomal;
	}

	private void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "TargetFirst")
			state = State.miss;
	}

	private void OnCollisionStay(Collision other) {
		if (other.gameObject.tag.Equals ("Cube") || other.gameObject.name.Contains ("RugbyKickingTee")) {
			Cube cube = other.gameObject.GetComponent<Cube> ();
			if (cube == null || cube.cubeState != Cube.CubeState.drop) {
				if(transform.parent != stayObjTF)
					transform.SetParent (stayObjTF);
			}
		}

		// Takes the first word of the physic material name, dropping suffixes such as "
		// (Instance)".
		string materialName = other.collider.material.name.Split (' ') [0];
		switch (materialName) {
		case "CubeSand":
		case "Sand":
			// This runs on every contact frame, so sand keeps 70% of the velocity per step and
			// hard grass keeps 90%.
			token.rigid.velocity *= 0.7f;
			break;
		case "GrassHard":
			token.rigid.velocity *= 0.9f;
			break;
		}
	}

	private void OnCollisionExit(Collision other) {
		if (other.gameObject.tag.Equals ("Cube") || other.gameObject.name.Contains ("RugbyKickingTee")) {
			Cube cube = other.gameObject.GetComponent<Cube> ();
			if (cube == null || cube.cubeState != Cube.CubeState.drop) {
				if (transform.parent != releaseObjTF) {
					transform.SetParent (releaseObjTF);
				}
			}
		}
	}

	private void OnTriggerStay(Collider other) {
		if (other.gameObject.tag == "TargetBull" && state != State.clear)
			isInHoll = true;
	}

	private void OnTriggerExit(Collider other) {
		if (other.gameObject.tag == "TargetBull" && state != State.nomal)
			isInHoll = false;
	}

	/// <summary>
	/// A positive time counts down. Zero or a negative time resets the timer, hides the countdown
	/// and returns false. With 3 s and calls of 1, the countdown shows 2, then 1, and the third
	/// call hides it and returns true.
	/// </summary>
	public bool CheckClearAddTime(float time){
		if (time > 0f)
			stayCount -= time;
		else {
			stayCount = STAY_TIME;
			stageScene.timeMgr.ShowCount (false, 0f);

			return false;
		}

		if (stayCount <= 0f) {
			stageScene.timeMgr.ShowCount (false, 0f);
			return true;
		} else {
			stageScene.timeMgr.ShowCount (true, stayCount);
			return false;
		}
	}
}
