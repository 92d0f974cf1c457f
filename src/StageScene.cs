/*
 * Runs one play session of a stage, single or versus. Awake calls Init, which resets GameData,
 * sets the shared static stageState to ready, advances the versus round number and moves the
 * camera for tutorial and target stages. Start picks the self player and, in versus, the opening
 * turn. FixedUpdate acts as the state machine: it moves ready to play when the countdown ends and
 * handles time-up. It also consumes the isNextTurn flag set by MissAndNextTurn and CheckNextTurn.
 * ChangeStageState applies each state's side effects, and round results cascade into win, lose or
 * nextRound. Other classes read the static stageState through isWin and isLose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Events;
using Photon;
using LitJson;

public class StageScene : PunBehaviour
{

	// チュートリアルの最大値
	const int LAST_TUTORIAL = 3;

    public enum StageState
	{
	    ready,		// スタート時のキューブ
        play,		// プレイ中
		pouse,		// ポーズ時
        clear,		// 終了
        gameOver,	// 失敗
        timeOver,	// 時間切れ
        win,		// 対戦で勝利
        lose,		// 対戦で敗北
        roundWin,	// 対戦でラウンド勝利
        roundLose,	// 対戦でラウンド敗北
        enemyHit,
        /// <summary>
        /// These four names share ready's value, so code that compares states cannot tell them
        /// apart from ready.
        /// </summary>
        intro = ready, none = ready, nomal = ready, wait = ready,	// 開始前のカウントダウン
    }
    
    public enum GameMode
    {
        single,
        multi,
    }

	// Timer のフェーズ
	public enum TimeLimitState {
		non,			// 通常の黒状態
		litleHurry,		// 減り始めた黄色
		hurry,			// 残りわずかの赤色
	}
	[HideInInspector]
	public TimeLimitState timeLimitState;

    [HideInInspector]
    public static StageState stageState;          // ステージの状態

    public GameMgr gameMgr;
    public CubeMgr cubeMgr;
    public TimeMgr timeMgr;
    public CanvasMgr canvasMgr;
    public PlayerMgr playerMgr;
    public EnemyMgr enemyMgr;
    public BackgroundMgr bgMgr;
	public CharactorMgr charactorMgr;
	public ContentMgr contentMgr;
    public TutorialMgr tutorialMgr;

    public Stage stage;
    public StageNetwork network;
    public EveryplayCheck everyplayCheck;
	
    [HideInInspector]
    public PlayerUI currentPlayer;

    public static PlayerUI selfPlayer;

    [HideInInspector]
    public bool isNextTurn;

    [HideInInspector]
    public bool isAddPoint;

    [HideInInspector]
    public bool canNextStage;

    [HideInInspector]
    public bool isTutorial;

    public static int failureCount;

    public bool isExitStageAfterClear;

    /// <summary>
    /// Counts down in seconds through Vibrate while above zero. ChangeStageState sets it to 0.3 on
    /// enemyHit and gameOver.
    /// </summary>
    protected float viberateTime;

    public int turnCount;
    /// <summary>
    /// Index into playerMgr.players. It starts at 0 and is adjusted in Start before the first
    /// ChangeCurrentPlayer.
    /// </summary>
    protected int turn;

    public static GameMode gameMode;

    protected virtual void Init()
    {
        GameData.Init();

        stageState = StageState.ready;

        if (GameData.stage != null)
        {
            Analytics.CustomEvent("Stage Start " + GameData.StageName, new Dictionary<string, object>());

            if (gameMode == GameMode.multi)
            {
                RoundData.roundNum++;
                // The round number wraps to 1 after passing the round count. With 3 rounds it goes
                // 3, then 4, which becomes 1.
                if (RoundData.roundNum > RoundData.datas[0].Length)
                {
                    RoundData.roundNum = 1;
                }
            }

            if (GameData.stage.type.Equals("tutorial"))
            {
                isTutorial = !TutorialMgr.isFinishDemo;
            }
        }

        int gamepPlayCount = PlayerPrefs.GetInt("GAME_PLAY_COUNT", 0);
        PlayerPrefs.SetInt("GAME_PLAY_COUNT", ++gamepPlayCount);

        if (GameData.stage != null)
        {
            if (GameData.stage.type.Equals("tutorial"))
            {
                // Both offsets can apply, so a tutorial stage with the target mission is lowered
                // by 6.5 in total.
                Camera.main.transform.localPosition += new Vector3(0, -3.5f, 0);
            }

            if (GameData.stage.mission.Equals("target"))
            {
                Camera.main.transform.localPosition += new Vector3(0, -3, 0);
            }

            // targetミッション以外はMainCameraを外す
            if (GameData.stage.mission != "target")
            {
                MainCamera mc = Camera.main.gameObject.GetComponent<MainCamera>();
                if (mc != null) Destroy(mc);
            }
        }
    }

    protected void Awake()
    {
        SoundMgr.changeSound(gameMode == GameMode.multi ? "bgm_ingame_multi" : "bgm_ingame_single");
        Init();
        
        // タイマーがない場合はすぐにプレイ開始
        if (timeMgr == null)
        {
            // With no timer the ready countdown in FixedUpdate could never end, so play starts
            // here.
            ChangeStageState(StageState.play);
        }

        if (Time.timeScale == 0) Time.timeScale = 1;
    }

	// Use this for initialization
	protected virtual void Start () {

        GameData.isReload = false;

        selfPlayer = playerMgr.players[0];
        currentPlayer = selfPlayer;

        if (gameMode == GameMode.multi)
        {
            // Traced with two players, where ChangeCurrentPlayer adds 1 and wraps. On an odd round
            // the master goes 1 to 0, so players[0] starts, and the other client goes 0 to 1, so
            // players[1] starts. On an even round both are lowered by one first, so the opening
            // side swaps.
            if (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient)
            {
                turn++;
            }

            if (RoundData.roundNum % 2 == 0)
            {
                network.ChangeOwner();
                turn--;
            }

            ChangeCurrentPlayer();
        }

        if (timeMgr != null)
        {
            timeMgr.userReady = true;
        }

        GameMgr.SetJairo();
        GameMgr.SetDurationEnclose();

        SoundMgr.ResetVolume();
    }
	
	// Update is called once per frame
	protected virtual void Update () {
        AppUtil.DeviceBackButton(() =>
        {
            if (stageState.Equals(StageState.clear) && isExitStageAfterClear)
            {
                exitStage();
            }
            else if (!gameMode.Equals(GameMode.multi) && !stageState.Equals(StageState.clear))
            {
                gameMgr.pause();
            }
        });

        // Returning here while time is stopped freezes vibration and the mosaic during a pause.
        // The back-button handling above it still runs.
        if (Time.timeScale == 0) return;

        if (viberateTime > 0)
        {
            Vibrate();
        }

        if (GameData.isMosaicStage())
        {
            if (gameMode == GameMode.multi)
            {
                if (bgMgr.isFinish)
                {
                    bgMgr.Finish();
                }
                else
                {
                    // The versus rate is doubled and capped at 95, so 30 gives 60 and anything
                    // above 47.5 gives 95.
                    float rate = selfPlayer.rate > 47.5f ? 95f : selfPlayer.rate * 2;
                    bgMgr.ChangeMosaic(rate);
                }
            }
            else
            {
                if (bgMgr.isFinish)
                {
                    bgMgr.Finish();
                }
                else
                {
                    float rate = cubeMgr.rate > 95f ? 95f : cubeMgr.rate;
                    bgMgr.ChangeMosaic(rate);
                }
            }

        }
    }

    protected virtual void FixedUpdate()
    {
        if (Time.timeScale == 0) return;

        // A finished game skips turn handling and the time-up checks.
        if (stageState.Equals(StageState.gameOver))
            return;

        if (gameMode == GameMode.multi)
        {
            if (isNextTurn)
            {
                // The flag is cleared before NextTurn so that the turn advances only once per
                // request.
                isNextTurn = false;
                NextTurn();
            }
        }

        switch (stageState)
        {
            case StageState.ready:
                if (timeMgr != null && timeMgr.count <= 0)
                {
                    ChangeStageState(StageState.play);
                }
                break;

            case StageState.pouse: break;
            case StageState.clear: break;

            default:
                // The paused check keeps this from firing again while the extension dialog has
                // stopped the timer. In versus, time-up is not handled here.
                if (timeMgr != null && timeMgr.finish && !timeMgr.paused)
                {
                    if (gameMode != GameMode.multi)
                    {
                        // The time extension offers 20 more seconds. Either answer resumes the
                        // timer that was paused for the dialog; declining also ends the game.
                        if (GameData.stage.isTimeExtension)
                        {
                            cubeMgr.Miss();
                            timeMgr.Pause();
                            TimeUpDialog.Create (20, () => {
                                timeMgr.StartUp(20f);
                                timeMgr.Resume();
                                StartCoroutine(StopShakeCube(1f, 1f));
                            }, () => {
                                ChangeStageState(StageState.gameOver);
                                timeMgr.Resume();
                            });
                        }
                        else
                        {
                            ChangeStageState(StageState.gameOver);
                        }
                    }
                }
                break;
        }

        
	}

    IEnumerator StopShakeCube(float time = 1f, float wait = 1f)
    {
        // Does nothing unless a ShakePosition tween is running on the camera's parent, and in that
        // case the timer is not resumed either. A positive time replaces the shake with a short
        // 0.1 shake. A positive wait resumes the timer after that many seconds.
        if (iTween.Count(Camera.main.transform.parent.gameObject, "ShakePosition") > 0)
        {
            iTween.Stop(Camera.main.transform.parent.gameObject, "ShakePosition");

            if (time > 0)
            {
                iTween.ShakePosition(Camera.main.transform.parent.gameObject, iTween.Hash("amount", new Vector3(0.1f, 0.1f, 0.1f), "time", time));
            }

            if (wait > 0)
            {
                yield return new WaitForSeconds(wait);
                timeMgr.Resume();
            }
        }
    }

    void OnDestroy()
    {
        // Restores the out-of-game music and ends demo playback and any recording when the scene
        // is torn down.
        SoundMgr.changeSound("bgm_outgame");

        DemoMgr.Reset(false);

        if (Everyplay.IsRecording())
        {
            Everyplay.StopRecording();
        }
    }

    public void ChangeCurrentPlayer()
    {
        Debug.Log("ChangeCurrentPlayer");
        // Advances the turn and wraps it to 0 after the last player. The timer is refilled to the
        // turn length, and the turn panel moves from the old player to the new one. This needs
        // timeMgr to be set.
        turn++;
        if (turn >= playerMgr.players.Count)
        {
            turn = 0;
        }

        timeMgr.timer = timeMgr.turnTime;

        currentPlayer.turnPanelObj.SetActive(false);

        currentPlayer = playerMgr.players[turn];
        currentPlayer.turnPanelObj.SetActive(true);

        StartCoroutine(canvasMgr.ShowMessageText(currentPlayer.data.name + "'s turn!", currentPlayer.material.color));
    }

    public virtual IEnumerator MissAndNextTurn(string message)
    {
        // Touch release is blocked and a miss is counted. In a room the message is also sent to
        // the other clients. isNextTurn is set only after the message coroutine finishes, so the
        // turn changes after it has been shown.
        cubeMgr.isReleaseTouch = false;
        cubeMgr.Miss();

        if (PhotonNetwork.inRoom)
        {
            network.ShowMessageText(message);
        }

		yield return StartCoroutine(canvasMgr.ShowMessageText(message, MyColor.Red, true, 0.6f, true));

        isNextTurn = true;
    }

	public void GameOverWithMoveCamera(Transform tf)
	{
		// Sets gameOver first, which stops FixedUpdate's work. Pausing with the "Enemy" key lets
		// CompleteHandler resume the same key.
		ChangeStageState(StageState.gameOver);
		timeMgr.Pause("Enemy");
		iTween.LookTo(Camera.main.transform.parent.gameObject, tf.position, 2f);
                
		// Moves the camera locally to x 0, y 0 and 5 units nearer along z over 2 s. When the move
		// completes, iTween calls CompleteHandler on this object with "ZoomUpCamera".
		iTween.MoveTo(Camera.main.gameObject, iTween.Hash("x", 0, "y", 0, "z", Camera.main.transform.localPosition.z - 5f, "time", 2, "isLocal", true, "oncomplete", "CompleteHandler", "oncompleteparams", "ZoomUpCamera", "oncompletetarget", gameObject));
	}

    private void CompleteHandler(string message)
    {
        switch(message)
        {
            case "ZoomUpCamera":
                timeMgr.Resume("Enemy");
                break;				
        }
    }

    public void ChangeStageState(StageState state)
    {
        // The state is stored before the switch, so the nested calls for win and lose overwrite a
        // round state.
        stageState = state;

        switch (state)
        {
            case StageState.win:
                SoundMgr.playSE("SE_win_multi");
                selfPlayer.data.win++;
                selfPlayer.data.Save();
                break;

            case StageState.clear:
                SoundMgr.playSE("SE_clear_single");

				// During a demo only the first clear sound plays. Otherwise two more sounds follow
				// after 1.5 s.
				if (!DemoMgr.IsDemo()) {
					StartCoroutine (SoundMgr.playSEwithWait ("SE_stage_clear", 1.5f));
					StartCoroutine (SoundMgr.playSEwithWait (SoundMgr.missionSeString (SoundMgr.SeType.start), 1.5f));
				}

                if (gameMode == GameMode.single)
                {
                    if (GameData.stage != null)
					{
						gameMgr.StageClear(GameData.stage);
                        Analytics.CustomEvent("Stage Clear " + GameData.StageName, new Dictionary<string, object>
                        {
                            { "ClearTime", timeMgr.GetPlayTime() },
                        });
                    }

                    bgMgr.StopFlash();
                    bgMgr.FadeIn(true);

					StartCoroutine (StopShakeCube (0.5f, 0));
                }

                GameObject obj = GameObject.Find ("CenterPoint");
				if (obj != null) {
					JairoRotate jrot = obj.GetComponent<JairoRotate> ();
					if (jrot != null)
						jrot.isMoveY = true;
				}

                break;

            case StageState.lose:
                SoundMgr.playSE("SE_lose_multi");
                selfPlayer.data.lose++;
                selfPlayer.data.Save();
                break;

            case StageState.enemyHit:
                viberateTime = 0.3f;
                break;

            case StageState.gameOver:
				StartCoroutine(SoundMgr.ChangeVolumeLimitTime (-0.3f, SoundMgr.playSE ("SE_stage_miss")));

                viberateTime = 0.3f;

				StartCoroutine (StopShakeCube (3, 0));

                // failureCount is only counted when the life count is exactly zero at game over.
                if (LifeMgr.lifeCount == 0)
                {
                    failureCount++;
                }

                bgMgr.StopFlash();
                bgMgr.FadeIn(false);
                break;

            case StageState.roundLose:
            case StageState.roundWin:
                RoundData.setScore(playerMgr.players, turnCount);

                if (state == StageState.roundWin)
                {
                    RoundData.win++;
                }
                else
                {
                    RoundData.lose++;
                }

                // A result of 1 means the match is won and 2 means it is lost. Any other value
                // plays another round.
                int jadge = RoundData.judge();

                if (jadge == 1)
                {
                    ChangeStageState(StageState.win);
                }
                else if (jadge == 2)
                {
                    ChangeStageState(StageState.lose);
                }
                else
                {
                    StartCoroutine(nextRound());
                }
                
                break;
        }
    }

    IEnumerator nextRound()
    {
        // Only the master, or an offline client, reloads after 2 s. The other clients only update
        // GameData.stage here. roundNum is still the round just played, so it indexes the next
        // round's stage, wrapping as Init wraps the round number.
        GameData.stage = GameData.appData.multiStages[RoundData.roundNum % RoundData.datas[0].Length];

        if (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient)
        {
            yield return new WaitForSeconds(2);
            gameMgr.reloadStage(false);
        }
    }

    /// <summary>
    /// Reads the shared static state, so any script can ask for the result. States that alias ready
    /// count as neither win nor lose.
    /// </summary>
    public static bool isWin()
    {
        if (stageState.Equals(StageState.clear) || stageState.Equals(StageState.win))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool isLose ()
    {
        if (stageState.Equals(StageState.gameOver) || stageState.Equals(StageState.lose))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public IEnumerator nextStage()
    {

        // Waiting for the end of the frame lets the rendered frame finish before it is captured.
        yield return new WaitForEndOfFrame();

        Texture2D tex2d = AppUtil.WriteTexture();

        // The file is named after the area and the stage number, for example the area name, then
        // "_3.png" for stage 3. The 0.5 passed to WritePNG is used as given.
        AppUtil.WritePNG(tex2d, GameData.appData.areas [GameData.stage.areaNum - 1].name + "_" + GameData.stage.number + ".png", 0.5f);

        yield return new WaitForEndOfFrame();

        GameData.chaptureIndex++;
        
        
        // Capture mode walks the stages one reload at a time. After the last one the index and
        // mode are reset, a toast is shown and the stage list editor opens.
        if (GameData.chaptureIndex < GameData.stages.Count)
        {
            GameData.stage = GameData.appData.stages[GameData.chaptureIndex];
            gameMgr.reloadStage(false);
        }
        else
        {
            GameData.chaptureIndex = 0;
            GameData.isChaptureMode = false;
			Toast.Create("更新が完了しました",1f).Show(false);
            gameMgr.loadScene("StageListEditor");
        }




    }

    public void exitStage()
    {
        // When time is stopped, gameMgr.pause is called once before the stage is left.
        if(Time.timeScale == 0)
        {
            gameMgr.pause();
        }
        
        
        // In a room the exit goes through the network coroutine. Otherwise GameMgr.ExitStage
        // handles it.
        if (PhotonNetwork.inRoom)
        {
            StartCoroutine(network.Exit());
        }
        else
        {
            GameMgr.ExitStage();
            
        }
    }

    public void MissionClear(string mission, int stageNum = 0)
    {
        if (GameData.stage != null && GameData.stage.mission.Equals(mission))
        {
            // A stageNum of 0 accepts any stage with the matching mission. Any other value must
            // equal the current stage's number.
            if (stageNum == 0 || stageNum == GameData.stage.number)
            {
                ChangeStageState(StageScene.StageState.clear);
            }
        }
    }

    public void CheckNextTurn()
    {
        if (gameMode == GameMode.multi)
        {
            // This is an assignment, so a false result also clears an isNextTurn that FixedUpdate
            // has not consumed yet.
            isNextTurn = currentPlayer.CheckRate();
        }
    }

    protected virtual void NextTurn()
    {
        if (gameMode == GameMode.single) return;
        // No turn changes once the match is decided.
        if (stageState == StageState.win || stageState == StageState.lose) return;

        if (PhotonNetwork.inRoom)
        {
            // In a room the turn change goes through StageNetwork. Offline, the turn count and the
            // player switch happen here.
            network.NextTurn();
        }
        else
        {
            turnCount++;

            ChangeCurrentPlayer();
        }
    }

    protected void Vibrate()
    {
        viberateTime -= Time.deltaTime;
    }

    public void PushDemoPlayButton ()
	{
        failureCount = 0;
        gameMgr.reloadStage(true);
        DemoMgr.Set(DemoMgr.Type.nomal);
    }

	void OnApplicationPause (bool pauseStatus)
	{
		if (pauseStatus) {
		} else {
			// On returning to the app, a running play is paused unless time is already stopped or
			// a ShareDialog object exists.
			if (Time.timeScale > 0 && stageState == StageState.play &&  GameObject.Find ("ShareDialog") == null) {
				gameMgr.pause ();
			}
		}
	}
}
