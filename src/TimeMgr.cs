/*
 * Runs a stage's clock: a pre-start countdown in count, then a main timer falling from startTime.
 * The main timer has a hurry phase, a flash in the last three seconds, and a time-out that ends
 * single play or passes the turn in multiplayer. Awake reads limits from stage data and calls
 * Reset, which leaves the clock paused. PunGo unpauses it, and Update ticks only when unpaused,
 * unfinished and userReady. An open Dialog pauses it, Pause and Resume also drive the Pausable,
 * and SetText redraws all three labels.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using UnityEngine.UI;

public class TimeMgr : StageUser {

	/// <summary>
	/// At 0 or less the main timer is switched off through isTimer, though the countdown still
	/// runs.
	/// </summary>
	[SerializeField]
	private float	startTime;
	public  float 	hurryTime;
	public  float	turnTime;
	/// <summary>
	/// This is the pre-start countdown in seconds. beforeCount keeps its starting value, so
	/// GameStart can tell whether a countdown was configured.
	/// </summary>
	public  float	count;
	private float	beforeCount;
	[HideInInspector]
	public 	float	timer;
	[HideInInspector]
	public  bool	finish;
	[HideInInspector]
	public 	bool	userReady;

	[HideInInspector]
	public 	bool	paused = true;

	public  Text	timerText;
	public  Text	countText;
	public  Text    turnTimerText;
	private float	lastPulseTime;

	public Pausable pausable;

    private bool    isFlashStarted;
    private Color   defalutColor;

    private bool isTimer = true;

    private bool isOpenDialog;

    protected override void Setting()
    {
        base.Setting ();

        // Init calls this after reading stage data, so in multiplayer it overrides that startTime:
        // each turn lasts turnTime and the hurry phase is off.
        switch (StageScene.gameMode)
        {
        case StageScene.GameMode.single:
            turnTimerText.enabled = false;
            break;
        case StageScene.GameMode.multi:
            startTime = turnTime;
            hurryTime = 0.0f;
            break;
        }
    }

    protected void Init()
    {
        // データから設定
        if (GameData.stage != null && GameData.stage.time != null)
        {
            TimeData time = GameData.stage.time;
            
            startTime = time.startTime;
            hurryTime = time.hurryTime;
            turnTime = time.turnTime;


            // GetStartTime's result replaces the raw time.startTime read above.
            startTime = GameData.GetStartTime(GameData.stage);


        }

        if (startTime <= 0.0f)
        {
            isTimer = false;
        }

        beforeCount = count;

        // StartUp uses this to restore the label color after HurryUp turns it red.
        defalutColor = timerText.color;

        Setting ();

        Reset();
        SetText();
    }

    protected override void Awake()
    {
        base.Awake ();
        Init ();
    }


    protected override void Start () 
    {
        base.Start ();

        if (countText != null)
        {
            countText.enabled = false;
        }

        StartUp ();



        // In the tutorial the countdown is skipped: count is zeroed and GameStart starts at once,
        // while Update returns early so the clock never runs.
        if (stageScene.isTutorial)
        {
            timerText.enabled = false;
            countText.enabled = false;

            count = 0.0f;
            StartCoroutine(GameStart());


        }
    }
	
	// Update is called once per frame
	protected override void Update () 
	{
        base.Update ();

        if(stageScene.isTutorial)
        {
            return;
        }

        // Outside the wait, play and pouse states the clock stops, and the multiplayer turn label
        // is hidden.
        if (StageScene.stageState != StageScene.StageState.wait &&
            StageScene.stageState != StageScene.StageState.play &&
            StageScene.stageState != StageScene.StageState.pouse)
        {
            if (StageScene.gameMode == StageScene.GameMode.multi &&
                turnTimerText.enabled)
            {
                turnTimerText.enabled = false;
            }
            return;
        }


        // Any open object tagged "Dialog" freezes the clock. isOpenDialog ensures Resume is only
        // called for a pause this code made itself, not one already set when the dialog opened.
        GameObject dialog = GameObject.FindGameObjectWithTag("Dialog");
        if (dialog != null)
        {
            if (!paused) isOpenDialog = true;
            Pause();
        }
        else if(isOpenDialog)
        {
            isOpenDialog = false;
            Resume();
        }

        if (paused || finish)
		{
			return;
		}

		if(!userReady)
		{
			return;
		}

		// The countdown consumes frame time while above 0. On the frame it reaches 0, count is
		// clamped and GameStart starts, so the main timer begins on the next frame.
		if (count > 0)
		{
			count -= Time.deltaTime;
			if (count <= 0)
			{
				count = 0;
				StartCoroutine(GameStart());
			}
		}
        else
        {
			if (!isTimer)
			{
				return;
			}

			timer -= Time.deltaTime;

			// isFlashStarted starts the flash once per dip under 3 s. It is cleared when the timer
			// rises above 3 again, for example after StartUp sets a larger time.
			if (timer <= 3.0f)
            {
				if (!isFlashStarted)
				{
					isFlashStarted = true;

					stageScene.bgMgr.StartFlash(true, MyColor.Code("#FF4466"));
				}
            }
			else
			{
				isFlashStarted = false;
			}

			if (timer <= 0.0f)
			{
				timer = 0;

				if (StageScene.gameMode == StageScene.GameMode.single)
				{
					StartCoroutine(FinishWithWait());
				}
				else if(StageScene.gameMode == StageScene.GameMode.multi)
				{
					// In a room, only the client whose turn it is restarts the timer at turnTime
					// and raises the miss, so other clients don't repeat it. Offline it always
					// runs.
					if (!PhotonNetwork.inRoom ||
					    stageScene.currentPlayer == StageScene.selfPlayer)
					{
						timer = turnTime;
						StartCoroutine(stageScene.MissAndNextTurn("Time limit!"));
					}
				}
			}

			StartCoroutine (scaleChangeTimerText ());
		}
		SetText();
	}

	/**
	 * 終了を少し遅らす
	 */
	IEnumerator FinishWithWait()
	{
		yield return new WaitForSeconds (1.0f);
		finish = true;
	}

	/**
	 * タイムに緊張感を出すために急に早くする
	 */
	IEnumerator HurryUp()
	{
		// StartUp starts this coroutine. It polls every 0.02 s until the timer reaches hurryTime,
		// then snaps the timer to hurryTime, enlarges and reddens the label, marks the hurry state
		// and switches to the tense music. With hurryTime 0 or less nothing happens.
		if (hurryTime > 0.0f)
		{
			// 制限時間に達したら、急に調子を速くする
			while(timer > hurryTime)
			{
				yield return new WaitForSeconds(0.02f);
			}

            stageScene.timeLimitState = StageScene.TimeLimitState.hurry;

			timerText.color = Color.red;
			// Snapping to exactly hurryTime makes SetText switch to its two-decimal form at a
			// fixed value.
			timer = hurryTime;

            timerText.fontSize = 180;
            timerText.rectTransform.localScale = new Vector3 (1.0f, 1.3f, 1.0f);

            SoundMgr.StopBGM();
            SoundMgr.changeSound(SoundMgr.BGM_INGAME_AORI);
            SoundMgr.PlayBGM();
		}
	}

	/**
	 * 大きく表示させるタイマー
	 */
	IEnumerator scaleChangeTimerText()
	{
		// Pulses once each time the timer drops 10 s below the last pulse. For example, with
		// startTime 45, lastPulseTime starts at 50, so the pulses land at 39.x, 29.x and so on.
		if (timer > 0.0f && timerText != null &&
		    lastPulseTime - timer > 10.0f)
		{
			lastPulseTime = timer;

            iTween.PunchScale( timerText.gameObject, iTween.Hash( "amount", new Vector3( 1, 1, 1 ), "time", 2.0f ) );

			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// An extraTime above 0 replaces the timer rather than adding to it. Each call starts another
	/// HurryUp.
	/// </summary>
	public void StartUp(float extraTime = 0)
	{
		if (extraTime > 0)
		{
			timer = extraTime;
		}

        timerText.color = defalutColor;
        finish = false;
        StartCoroutine(HurryUp());
	}

	/// <summary>
	/// Offline, PunGo runs directly. In a room, only non-master clients send the RPC to everyone,
	/// the master included; the master client itself sends nothing here.
	/// </summary>
	public void Go()
	{
		if (!PhotonNetwork.inRoom)
		{
			PunGo();
		}
		else if (!PhotonNetwork.isMasterClient)
		{
			photonView.RPC("PunGo", PhotonTargets.All);

		}
	}

	[PunRPC]
	public void PunGo()
    {
        // In this mode the clock never starts; the scene moves on to the next stage instead.
        if (GameData.isChaptureMode)
        {
            StartCoroutine(stageScene.nextStage());
        }
        else
        {
            StartCoroutine (WaitUserReady ());

            paused = false;
            pausable.pausing = false;
        }
    }

	public void Pause(string tagName = null)
	{
		paused = true;
		pausable.pausing = true;
		pausable.tagName = tagName;
	}
	public void Resume(string tagName = null)
	{
		paused = false;
		pausable.pausing = false;
		pausable.tagName = tagName;
	}


	/// <summary>
	/// lastPulseTime is startTime rounded up past the next multiple of 10. For example, 60 gives 60
	/// + 10 − 0 = 70, so the first pulse comes once the timer drops below 60.
	/// </summary>
	public void Reset()
	{
		timer = startTime;
		lastPulseTime = startTime;
		lastPulseTime += 10 - startTime % 10;
		Pause();
		finish = false;
	}

	private void SetText()
	{
        if (stageScene.isTutorial)
        {
            timerText.enabled = false;
            countText.enabled = false;
            return;
        }
        
		if (timerText != null)
		{
            // 急に時間が速くなると見えないので表示はゆっくり
            if (timer > hurryTime)
            {
                // Above hurryTime the seconds are rounded up, so 4.2 shows 5. At or below it, 2.5
                // shows 2 with the decimals 50 in a smaller size.
                timerText.text = Mathf.CeilToInt( timer ).ToString();
            }
            else
            {
                // The invariant culture guarantees a '.' separator, so the Split below always
                // yields two parts.
                timerText.text = timer.ToString( "f2", CultureInfo.InvariantCulture );
                string[] parts = timerText.text.Split( '.' );
                timerText.text = parts[0] + ".<size=120>" + parts[1] + "</size>";
            }
        }
		if (countText != null)
		{
			if (StageScene.stageState == StageScene.StageState.wait)
			{
				if (count <= 0.0f)
				{
				    if (StageScene.gameMode == StageScene.GameMode.multi)
				    {
				        countText.text = "Fight!!";
				    }
				    else
				    {
                        countText.text = "Go!!";
                    }
				}
				else
				{
				    if (StageScene.gameMode == StageScene.GameMode.multi)
				    {
				        countText.text = "Round" + RoundData.roundNum;
				    }
				    else
				    {
                        countText.text = "Ready";
                    }
				}
			}
		}

		if (turnTimerText != null)
		{
		    // At exactly turnTime, just after a reset, the label shows no decimals. Any other
		    // value shows one, for example 7.46 as 7.5.
		    if (timer == turnTime)
		    {
		        turnTimerText.text = timer.ToString ("f0");
		    }
		    else
		    {
		        turnTimerText.text = timer.ToString ("f1");
		    }
		}
    }

	/// <summary>
	/// When Everyplay recording applies and no countdown was configured (beforeCount 0 or less), an
	/// extra second passes before recording starts. The count label is hidden one second after
	/// that.
	/// </summary>
	IEnumerator GameStart()
	{
		// ミッションに合わせて、StartのSEを再生する
		SoundMgr.playSE (SoundMgr.missionSeString (SoundMgr.SeType.start));

		// Everyplay開始
		if (stageScene.everyplayCheck.IsUseEveryplay () &&
		    !DemoMgr.IsDemo (false) &&
		    !stageScene.isTutorial)
		{
			if (beforeCount <= 0.0f)
			{
				yield return new WaitForSeconds (1.0f);
			}
			stageScene.everyplayCheck.StartRecording ();

		}
		yield return new WaitForSeconds(1.0f);

		if (countText != null)
		{
			countText.enabled = false;
		}

        if(stageScene.isTutorial)
        {
            stageScene.tutorialMgr.gameObject.SetActive(true);
        }
	}
	
	IEnumerator WaitUserReady()
	{
		// Polls once a second, so the count label can appear up to a second after userReady turns
		// true.
		while(!userReady)
		{
			yield return new WaitForSeconds(1.0f);
		}

		if (countText != null)
		{
			countText.enabled = true;
		}
	}


    /**
     * カウントを表示する
     */
    public void ShowCount(bool show, float count = 0)
    {
        if (countText != null)
        {
            // The count is rounded up, so 2.1 shows 3. The text is set even when show is false.
            countText.text = System.Math.Ceiling(count).ToString();

            if ((!countText.enabled && show) ||
                (countText.enabled && !show))
            {
                countText.enabled = show;
            }
        }
    }

    public float GetPlayTime()
    {
        // Elapsed time is startTime minus what remains on the timer.
        return Util.MathfRoundToFloat( startTime - timer );
    }
}
