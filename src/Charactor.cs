/*
 * Drives a stage character that walks along moveDir in the stage's local space, bounces off walls,
 * turns back at cages and falls off when it leaves the floor or a cube drops on or encloses it.
 * Hit switches it to falling physics under the drops container. Where it then lands (bull, cage or
 * target rings) settles clear or miss through ChangeState, which tells the character manager on
 * clear. Coroutines run the periodic action animation, the re-walk after a clear (Restart) and the
 * get-up check (GetUp). The animator integer "change" selects the animation, and Update moves the
 * character only while it equals AC_MOVE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Charactor : MoveStageObject {
	public const string AC_TYPE_CHANGE = "change";

	public const int AC_IDLE = 0, AC_MOVE = 1, AC_FALL = 2, AC_ACTION = 3;
	public CharactorToken token;

	private Animator animator;

	private GameObject targetObj;

	/// <summary>
	/// Seconds since the last frame a cube trigger that isn't dropping was touched; OnTriggerStay
	/// resets it.
	/// </summary>
	protected float floorLeaveTime;

	private bool isOnStage = false;	//立ち上がる時に使用

	protected override void Start () {
		base.Start ();	
  
		animator = GetComponentInChildren<Animator> ();
		token = GetComponent<CharactorToken> ();
		if (token.data != null)
			speed = token.data.speed;

		SetStandPosition ();
		// moveDir is in stage-local space, so Move can add it straight to localPosition.
		moveDir = stageScene.stage.gameObject.transform.worldToLocalMatrix.MultiplyVector (transform.forward);
	}

    protected override void Update()
    {
        base.Update();

        if (isStart)
        {//アクションアニメーションの開始
            isStart = false;
            // A character with zero speed never starts walking or its action cycle.
            if (token.data.speed > 0)
            {
                animator.SetInteger(AC_TYPE_CHANGE, AC_MOVE);
                StartCoroutine(Action());
            }
        }

        //動き
        if (!pourse && StageScene.stageState != StageScene.StageState.clear)
        {
            //ジャンプしない動物たちの動き
            if (animator.GetInteger(AC_TYPE_CHANGE) == AC_MOVE)
                Move();

            // While gravity is off the character is still on the stage. After 0.3 s with no cube
            // contact (about 18 frames at 60 fps) it falls with a sound.
            if (!token.rigid.useGravity && StageScene.stageState == StageScene.StageState.play)//プレイ中
            {
                floorLeaveTime += Time.deltaTime;
                if (floorLeaveTime >= 0.3f)
                {
                    Hit(true);
                }
            }
            else if (!token.rigid.useGravity && StageScene.stageState == StageScene.StageState.gameOver)
            {//Gameover時は前に進まないで落下
                Hit(false);
            }
        }
	}

	//ステージオブジェクト同士の反射を行う -----------------------------------------------------------
	private void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "Wall") {
			Vector3 dir = moveDir;
			Vector3 hitDir = Vector3.zero;
			// Only the last contact's offset survives the loop.
			for(int i = 0; i < collision.contacts.Length; i++)
				hitDir = stageScene.stage.transform.worldToLocalMatrix.MultiplyVector (collision.contacts [i].point) - transform.localPosition;

			// Each axis whose rounded offset isn't zero flips that direction component, so an
			// offset of (0.5,0,0) turns dir (1,0,1) into (-1,0,1).
			if (Util.MathfRoundToFloat (hitDir.x) != 0f)			dir.x *= -1;
			if (Util.MathfRoundToFloat (hitDir.y) != 0f)			dir.y *= -1;
			if (Util.MathfRoundToFloat (hitDir.z) != 0f)			dir.z *= -1;

			transform.localRotation = Quaternion.LookRotation (dir, -standPos);
			moveDir = stageScene.stage.transform.worldToLocalMatrix.MultiplyVector (transform.forward);
		} else if (collision.gameObject.tag == "Cage") {
			transform.Rotate (new Vector3 (0f, 180f, 0f), Space.Self);
			// Move steps in the parent's space: the stage while walking, the target once cleared.
			moveDir = transform.parent.worldToLocalMatrix.MultiplyVector (transform.forward);
		} else if (state == State.hit) {
			// The collider's grandparent is kept so Restart can take moveDir in its space.
			targetObj = collision.gameObject.transform.parent.parent.gameObject;

			switch (collision.gameObject.tag) {
			case "TargetBull":
				transform.SetParent (GameObject.FindGameObjectWithTag ("Target").transform);

				// Penguin and WhiteBear land lying down and must get up first. Other models clear
				// at once, freeze physics and walk again through Restart.
				switch (token.data.model) {
				case "Penguin":
				case "WhiteBear":
					ChangeState (State.bull);	
					StartCoroutine (GetUp ());
					break;
				default:
					ChangeState (State.clear);	
					token.rigid.isKinematic = true;
					StartCoroutine (Restart ());
					break;
				}
				break;
			case "TargetFirst":
			case "TargetSecond":
				ChangeState (State.miss);
				break;
			}
		}
	}


	private void OnTriggerEnter(Collider other) {
		// Triggers have effect only during play.
		if (StageScene.stageState != StageScene.StageState.play)
			return;

		if (other.gameObject.tag == "Cube") {
			Cube cube = other.gameObject.GetComponent<Cube> ();
			if (cube != null) {
				if (cube.cubeState == Cube.CubeState.enclose || cube.cubeState == Cube.CubeState.drop) {
					Hit (true);
				}
			}
		}
		if (other.gameObject.tag == "Cage") {
			ChangeState(State.clear);	
			targetObj = GameObject.FindGameObjectWithTag ("Target");
			transform.SetParent (targetObj.transform);
			StartCoroutine (Restart ());
		}
		if (other.gameObject.tag == "TargetFirst") {
			ChangeState(State.miss);
		}
	}

	private void OnTriggerStay(Collider other){
		if (StageScene.stageState != StageScene.StageState.play)
			return;

		if (other.gameObject.tag == "Cube") {
			Cube cube = other.gameObject.GetComponent<Cube> ();
			if (cube != null && cube.cubeState != Cube.CubeState.drop)
				floorLeaveTime = 0f;
		}
		// Confirms the character is still on the bull while GetUp rotates it upright.
		if (other.gameObject.tag == "TargetBull" && state == State.bull)
			isOnStage = true;
	}
	private void OnTriggerExit(Collider other){
		if (other.gameObject.tag == "TargetBull" && state == State.bull)
			isOnStage = false;
	}
	//場外に出る ----------------------------------------------------------
	public void Hit(bool isMakeNoise = true) {
		// Only a nomal character can be hit, so repeated calls do nothing.
		if (state == State.nomal) {
			state = State.hit;

			animator.SetInteger(AC_TYPE_CHANGE, AC_FALL);

			if (isMakeNoise)
				SoundMgr.playSE(SoundMgr.missionSeString(SoundMgr.SeType.fall));

			Token.setLayerAllChildren (gameObject.transform, LayerMask.NameToLayer ("Default"));
			// pourse stops the walking in Update until Restart clears it.
			pourse = true;
			gravityFlag = false;
			transform.SetParent(cubeCreator.drops.transform);

			if(token.rigid != null){
				token.rigid.useGravity = true;
				token.rigid.freezeRotation = false;
			}
		}
	}

	public  void Move() {
		// Speed is in hundredths of a unit per second: speed 100 with a 0.02 s frame moves 0.02
		// units along moveDir.
		float rate = Time.deltaTime * speed * 0.01f;
		transform.localPosition += moveDir * rate;
	}

	public IEnumerator Action() {
		// The loop repeats every 3 s during play. Only DogShibaBorn acts: idle for 0.5 s, action,
		// a sound after 0.5 s, then walking again after 1.5 s, so each cycle lasts 5.5 s.
		while(StageScene.stageState == StageScene.StageState.play) {
			yield return new WaitForSeconds (3f);
			
			switch(token.data.model){
			case "DogShibaBorn":
				animator.SetInteger(AC_TYPE_CHANGE, AC_IDLE);

				yield return new WaitForSeconds (0.5f);
				animator.SetInteger(AC_TYPE_CHANGE, AC_ACTION);

				yield return new WaitForSeconds (0.5f);
				SoundMgr.playSE(SoundMgr.missionSeString(SoundMgr.SeType.start));

				yield return new WaitForSeconds (1.5f);
				animator.SetInteger(AC_TYPE_CHANGE, AC_MOVE);
				break;
			}
		}
	}

	//穴から落ちた時再配置される -------------------------------------------
	private IEnumerator Restart() {
		// targetObj must already be set. After 0.5 s the character gets a random yaw and a moveDir
		// in target space, and after another 0.5 s it unpauses and walks.
		yield return new WaitForSeconds (0.5f);

		transform.localRotation = Quaternion.Euler (new Vector3 (0, UnityEngine.Random.Range (0, 360), 0f));
		token.rigid.freezeRotation = true;

		moveDir = targetObj.transform.worldToLocalMatrix.MultiplyVector (transform.forward);

		yield return new WaitForSeconds (0.5f);

		pourse = false;
		token.rigid.isKinematic = false;
		animator.SetInteger(AC_TYPE_CHANGE, AC_MOVE);
	}

	//起き上がる -------------------------------------------
	private IEnumerator GetUp() {
		animator.SetInteger (AC_TYPE_CHANGE, AC_IDLE);

		// WhiteBear keeps the default 1.5 s; Penguin takes 0.75 s.
		float getUpTime = 1.5f;
		switch (token.data.model) {
		case "WhiteBear":
			break;
		case "Penguin":
			getUpTime = 3f / 4f;
			break;
		}

		// Assumed true at the start; leaving the bull trigger during the rotation clears it, which
		// ends in a miss.
		isOnStage = true;
		iTween.RotateTo (gameObject, iTween.Hash("x", 0, "z", 0, "time", getUpTime, "isLocal", true, "easeType", iTween.EaseType.linear));

		yield return new WaitForSeconds (getUpTime);

		if (isOnStage) {
			ChangeState(State.clear);
			token.rigid.isKinematic = true;
		} else
			ChangeState (State.miss);
	}

	//状態を変更する
	private void ChangeState(State state) {
		// Clear and miss are final states; later calls are ignored.
		if (this.state == State.clear || this.state == State.miss)
			return;

		this.state = state;
		if (state == State.clear)
			stageScene.charactorMgr.OnStage (gameObject);
	}
}
