/*
 * Each frame, allows the stage to move only for the local owner in a network room, outside the
 * tutorial and pause, with time running, and during play or after a win. Also consumes
 * stage.isBegin once, calling the cube manager's Miss unless duration touch mode is on.
 */
using UnityEngine;

public class StageMgr : StageUser {
	public Stage stage;

	protected override void Awake () {
		base.Awake ();

		// In a room the object is registered with the network's photonObjs.
		if (PhotonNetwork.inRoom) 
			stageScene.network.photonObjs.Add (gameObject);
	}

	protected override void Start () {
		base.Start ();
	}

	protected override void Update () {
		base.Update ();

		if ((PhotonNetwork.inRoom && !photonView.isMine) || stageScene.isTutorial || stageScene.timeMgr.pausable.pausing
            || Time.timeScale == 0
            || (StageScene.stageState != StageScene.StageState.play && !StageScene.isWin()))
			stage.canMove = false;
		else
			stage.canMove = true;

		if (stage.isBegin) {
			stage.isBegin = false;
			if (!stageScene.cubeMgr.durationTouchMode) 
				stageScene.cubeMgr.Miss ();
		}
	}
}
