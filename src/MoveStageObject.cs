/*
 * Gives a stage object stage-relative gravity, a delayed start and Photon syncing. Start caches
 * the stage object, pose and speed, then StartUp waits for the stage to leave nomal. Each Update
 * either eases a remote copy toward the pose received in OnBasePhotonSerializeView, or records the
 * local pose and then pushes an exploding object outward or applies gravity along gravityDir,
 * which SetStandPosition sets.
 */
using UnityEngine;
using System.Collections;

public class MoveStageObject : StageObject {

	public Token baseToken;
	public float speed = 50.0f;

	[HideInInspector]
	public Vector3 gravityDir;

	// 接続用
	protected Vector3 localPos;									// 位置
	protected Quaternion localRot;								// 軸
	protected Quaternion bodyRot;								// 体の軸
	protected bool moveFlag = false;							// 接続用の移動フラッグ
	protected bool cornerFlag = false;							// コーナー判定フラッグ
	protected bool gravityFlag = true;							// 重力フラッグ
	protected bool isStart = false;								// スタート判定
	protected Vector3 moveDir = new Vector3();					// 移動方向
	protected Vector3 standPos = new Vector3();					// 立ってる位置

	protected bool pourse = true;								// スタートまでの待機
	private GameObject onTheObj;								// 重力を計算するオブジェクト


	protected override void Awake () {
		base.Awake ();
	}
	protected override void Start () {
		base.Start ();   // StageObject

		baseToken = GetComponent<Token> ();
		if (stageScene != null) {
			onTheObj = stageScene.stage.gameObject;
		} else {
			onTheObj = GameObject.FindGameObjectWithTag ("Stage");
		}

		// 位置と軸と体の軸を初期化
		localPos = transform.localPosition;
		localRot = transform.localRotation;
		bodyRot = baseToken.body.transform.localRotation;
		// The default 50 becomes 0.5.
		speed *= 0.010f;

		StartCoroutine (StartUp ());
	}
	protected override void Update () {
		base.Update ();  // StageObject

		// Copies owned by another client only follow the synced pose and skip the rest of Update.
		if (PhotonNetwork.inRoom && !photonView.isMine) {

			// 他キャラ同期処理
			transform.localPosition = Vector3.Lerp (transform.localPosition, localPos, Time.deltaTime * 5.0f);
			transform.localRotation = Quaternion.Lerp (transform.localRotation, localRot, Time.deltaTime * 5.0f);

			return;
		} else {
			localPos = transform.localPosition;
			localRot = transform.localRotation;
		}

		// 爆発中の処理
		if (isExplosion) {
			// Scaling by 1.1 each frame moves the object 10% further from its parent origin until
			// StageObject.Update removes it past distance 30.
			transform.localPosition *= 1.1f;
			return;
		}

		if (gravityFlag && baseToken.rigid != null) {
			// ステージを軸に重力をかける
			// Added every frame as the velocity this frame's time gives, so it is the same at any frame rate.
			Vector3 gravity = onTheObj.transform.localRotation * gravityDir;
			baseToken.rigid.AddForce (gravity * Time.deltaTime, ForceMode.VelocityChange);
		}

	}
	protected override void FixedUpdate () {
		base.FixedUpdate ();   // StageObject

		// プレイ前か、クリア時、失敗時に戻る
		if (StageScene.stageState != StageScene.StageState.play) {
			return;
		}
	

		if (StageScene.stageState == StageScene.StageState.play) {
			// 下に落ちていたら消す
			if (transform.position.y < -20) {
				// Objects that fall below world y of -20 during play are removed.
				DestroyCustom ();
			}
		}

	}

	protected IEnumerator StartUp(){
		// Any state other than nomal ends the wait, not only play.
		while(StageScene.stageState == StageScene.StageState.nomal) {

			yield return new WaitForSeconds (0.2f);
		}

		yield return null;
		pourse = false;

		isStart = true;

	}
		
	////////////////// 重力を計算して、一番近い方向をstandPosに返す //////////////////
	protected void SetStandPosition() {
		// An axis counts as outside when the absolute local position exceeds the cube creator's
		// half extent on it.
		Vector3 halfSize = new Vector3 (cubeCreator.data.width / 2.0f,
			                 cubeCreator.data.height / 2.0f,
			                 cubeCreator.data.dipth / 2.0f);
		// プラスかマイナスか取得
		bool xNegative = transform.localPosition.x < 0;
		bool yNegative = transform.localPosition.y < 0;
		bool zNegative = transform.localPosition.z < 0;
		// プラスに変換
		Vector3 pos = new Vector3 (xNegative ? -transform.localPosition.x : transform.localPosition.x, 
			          yNegative ? -transform.localPosition.y : transform.localPosition.y, 
			          zNegative ? -transform.localPosition.z : transform.localPosition.z);

		Vector3 overhang = pos - halfSize;

		// Axes are checked x, then y, then z, and gravity points back toward the centre: with
		// width and height 10 and position (6, -7, 0), x wins, giving gravityDir (-9.8, 0, 0);
		// inside every extent gravity is zero.
		if (overhang.x > 0) {
			if (!xNegative) {
				standPos = Vector3.left;
			} else {
				standPos = Vector3.right;
			}
		} else if (overhang.y > 0) {
			if (!yNegative) {
				standPos = Vector3.down;
			} else {
				standPos = Vector3.up;
			}			
		} else if (overhang.z > 0) {
			if (!zNegative) {
				standPos = Vector3.back;
			} else {
				standPos = Vector3.forward;
			}			
		} else {
			standPos = Vector3.zero;
		}

		gravityDir = standPos * 9.8f;
	}

	// 場外の場合のAddForce
	public IEnumerator AddForceOut(float time, Vector3 addV = default(Vector3)) {

		Vector3 pos = transform.position;

		// The push points away from the world origin, offset by addV and scaled by 30.
		Vector3 norm = (pos.normalized + addV) * 30;

		Collider[] cols = GetComponents<Collider> ();
		foreach (Collider col in cols) {
			// Only colliders on this object become triggers for the push, and they are restored
			// after it.
			col.isTrigger = true;
		}

		float timer = 0;

		while (time > timer) {
			if (baseToken.rigid != null) {
				// The impulse grows with elapsed time and is zero on the first pass.
				baseToken.rigid.AddForceAtPosition (norm * timer, pos, ForceMode.Impulse);
				baseToken.rigid.freezeRotation = false; 
				baseToken.rigid.AddTorque (Vector3.forward * 0.3f, ForceMode.Impulse);
			}
			float deltaTime = Time.deltaTime;
			timer += deltaTime;
			yield return new WaitForSeconds (deltaTime);
		}

		foreach (Collider col in cols) {
			col.isTrigger = false;
		}
	}	

	// 他のオンラインに同期させる処理
	protected void OnBasePhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		// Writer and reader handle the same seven values in the same order; changing one side
		// alone misreads the stream.
		if (stream.isWriting) {
			stream.SendNext (moveDir);
			stream.SendNext (gravityDir);
			stream.SendNext (transform.localPosition);
			stream.SendNext (transform.localRotation);
			stream.SendNext (moveFlag);
			stream.SendNext (cornerFlag);
			stream.SendNext (gravityFlag);
		} else {
			moveDir = (Vector3)stream.ReceiveNext ();
			gravityDir = (Vector3)stream.ReceiveNext ();
			// The received pose becomes the target Update eases toward, not the transform itself.
			localPos = (Vector3)stream.ReceiveNext ();
			localRot = (Quaternion)stream.ReceiveNext ();
			moveFlag = (bool)stream.ReceiveNext ();
			cornerFlag = (bool)stream.ReceiveNext ();
			gravityFlag = (bool)stream.ReceiveNext ();
		}
	}

	public static string getName(string dataTypeSt) {
		if (dataTypeSt == null) {
			return string.Empty;
		}
		// "Truck_return" gives "Truck"; a string without an underscore is returned whole.
		return dataTypeSt.Split ('_')[0];
	}
	public static string getDataType(string dataTypeSt) {
		if (dataTypeSt == null) {
			return "nomal";
		}
		string[] data = dataTypeSt.Split ('_');
		// A missing second part yields "nomal"; "a_b_c" gives "b".
		if (data.Length <= 1) {
			return "nomal";
		}
		return data [1];
	}
		

}
