/*
 * Ends a stage by branching on the state that StageScene left. On game over it plays a sound,
 * tweens the restart and exit buttons open and runs falling text that ends with an interstitial
 * ad. On time over, or while the state is still play, it opens the movie dialog, whose two actions
 * reload the stage or exit it. The state is then reset to ready so later scenes start fresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ResultScene : SceneBase {

    public FallingText fallingText;

	public Button restartButton;

	public Button exitButton;

	protected override void Start() {
		base.Start();

        restartButton.gameObject.SetActive(false);

        exitButton.onClick.AddListener(() => OnClickButton("Exit"));

        if (StageScene.stageState == StageScene.StageState.gameOver)
        {
            SoundMgr.playSE("SE_stage_gameover");
			SetGameEndBtn();
            // A zero scale hides the button until the Open tween grows it.
            exitButton.gameObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
            iTweenEvent.GetEvent(exitButton.gameObject, "Open").Play();
            fallingText.StartFall(new int[] { 0, 3, 5, 1, 6, 4, 2, 7 }, new float[0], () => { AdMgr.ShowInterstitial(gameObject); });
        }
		else if (StageScene.stageState == StageScene.StageState.timeOver || StageScene.stageState == StageScene.StageState.play)
        {
            LifeMgr.OpenMovieDialog(this, () => { gameMgr.reloadStage(); }, () => { GameMgr.ExitStage(); });
		}

		StageScene.stageState = StageScene.StageState.ready;
	}

	protected override void Update() {
		base.Update();
		AppUtil.DeviceBackButton(() => GameMgr.ExitStage());
	}

	private void SetGameEndBtn()
	{
		restartButton.gameObject.SetActive(true);
		restartButton.onClick.AddListener(() => OnClickButton("Reload"));
		restartButton.gameObject.transform.localScale = new Vector3 (0.0f, 0.0f, 0.0f);
		iTweenEvent.GetEvent(restartButton.gameObject, "Open").Play();
		iTweenEvent.GetEvent(restartButton.gameObject, "Bound").Play();
	}

	public void OnClickButton(string type){
		// Button presses are ignored while AdMgr.CheckInters returns true.
		if(AdMgr.CheckInters ()) return;

		switch(type){
		case "Exit":
			GameMgr.ExitStage();
			break;
		case "Reload":
			SoundMgr.playSE("SE_slct_btn");
			gameMgr.reloadStage();
			break;
		}
	}

}
