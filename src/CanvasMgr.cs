/*
 * Builds and drives the stage HUD. Setting hides panels according to game mode and tutorial, and
 * fills in the round, cube count and stage title. Start then launches ChangeState, which polls
 * stageState every 0.4 s until play ends and then shows the clear, fail or win/lose result. Titles
 * wider than 1080 get a second copy and scroll through chained iTween MoveAdd calls that restart
 * from CompleteHandler. Timed messages check the isShow flag, so an overlapping call skips the
 * display instead of stacking. SetGameEndBtn builds the end buttons, and OnClickButton routes
 * clicks but ignores them while AdMgr.CheckInters is true.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CanvasMgr : StageUser
{
	[SerializeField]
	private Image mTitleBG;
	[SerializeField]
	private Text mTitleText;
	[SerializeField]
    private Transform titleTextParent;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private RawImage filter;
    [SerializeField]
    private GameObject singlePanel;
    [SerializeField]
    private GameObject MultiPanel;
    [SerializeField]
    private float missionScrollSpeed = 0.1f;

    public Button nextButton;

	[SerializeField]
	private Button pauseButton;
	[SerializeField]
	private Button exitButton;
    [SerializeField]
	private Button demoPlayButton;
    [SerializeField]
	private Button replayButton;
    [SerializeField]
    private GameObject pauseView;
    [SerializeField]
	private Text roundText;
	[SerializeField]
	private Text addCubeText;
	[SerializeField]
	private Text areaNameText;
	[SerializeField]
	private Text missionText;
	[SerializeField]
	private Text stageDifficultyText;


    [SerializeField]
    private GameObject dropCount;
    [SerializeField]
    private Text dropCountText;

    [SerializeField]
    private PointScript pointScript;
    [SerializeField]
	private GameObject stageClearObj;
	[SerializeField]
	private GameObject failedObj;
	[SerializeField]
	private GameObject lifeCircle;
	[SerializeField]
	private GameObject life;

	[SerializeField]
	private Image titleImage;
	[SerializeField]
	private Sprite[] nextButtonSprites;



    /// <summary>
    /// isShow blocks a second timed message while one is showing. isPause records timeScale 0 so
    /// that pauseView is switched only when the pause state changes.
    /// </summary>
    private bool isShow;
	private bool isPause;

	private Text mTitleTextCopy;
	private Vector3 titleTextDefPos;

	private ShareDialog shareDialog;

    protected override void Setting()
	{
		base.Setting();

		// Single mode hides the multi panel and the exit button, and multi mode hides the single
		// panel and the pause button.
		switch (StageScene.gameMode)
		{
		case StageScene.GameMode.single:
			MultiPanel.SetActive(false);
			exitButton.gameObject.SetActive(false);
			break;
		case StageScene.GameMode.multi:
			singlePanel.SetActive(false);
			pauseButton.gameObject.SetActive(false);
			break;
		}

		Enable(messageText, false);
		nextButton.gameObject.SetActive(false);
		stageClearObj.SetActive(false);
		failedObj.SetActive(false);
		lifeCircle.SetActive(false);
        demoPlayButton.gameObject.SetActive(false);
        replayButton.gameObject.SetActive(false);
		stageDifficultyText.enabled = false;
		areaNameText.enabled = false;
		missionText.enabled = false;

		// For example, roundNum 2 shows "2R".
		roundText.text = RoundData.roundNum + "R";


		if (!stageScene.cubeMgr.isDropLimit)
		{
			dropCount.SetActive(false);
		}

		if (stageScene.isTutorial)
		{
			pauseButton.gameObject.SetActive(false);
			life.SetActive(false);
			titleImage.gameObject.SetActive(false);
		}


		// Shows the stored cube count, which is 10 when nothing has been saved.
		setAddCubeCount(getAddCubeCount());

		if (GameData.stage != null)
		{
			if (GameData.stage.areaNum == 1) { life.SetActive(false); }

			// A leading space is added and newlines are removed, so the title renders on one line.
			string text = " " + GameData.stage.message.Replace("\n", string.Empty);
			mTitleText.text = text;
            // Only titles wider than 1080 scroll. The copy is offset in local x by
            // titleTextDefPos, which is the original x plus preferredWidth plus 1080 (width 1500
            // adds 2580).
            if(mTitleText.preferredWidth > 1080) {
                titleTextDefPos = mTitleText.transform.localPosition;
                titleTextDefPos.x += mTitleText.preferredWidth + 1080f;
                mTitleTextCopy = Instantiate(mTitleText.gameObject, mTitleText.transform.position, mTitleText.transform.rotation).GetComponent<Text>();
                mTitleTextCopy.transform.SetParent(titleTextParent);
                mTitleTextCopy.transform.localPosition += titleTextDefPos;
                mTitleTextCopy.transform.localScale = Vector3.one;
                mTitleTextCopy.text = text;
                StartCoroutine(ScrollTitleText());
            }

			
			// Only non-tutorial stages of type "single" get area and mission labels and the share
			// dialog. areaNum is 1-based, so area 1 reads areas[0].
			if(!stageScene.isTutorial && GameData.stage.type.Equals("single"))
			{
                AreaData areaData = GameData.appData.areas[GameData.stage.areaNum - 1];
                // The area name is followed by the stage number, for example name + "3".
                areaNameText.text = areaData.name + GameData.stage.number.ToString();
                areaNameText.color = MyColor.Code(areaData.color);
                areaNameText.enabled = true;


                missionText.text = Const.MISSION_NAMES[GameData.stage.mission];
                missionText.color = MyColor.Code(areaData.color);
                missionText.enabled = true;


				mTitleBG.color = MyColor.Code(areaData.color);

                stageDifficultyText.text = "難易度:" + GameData.stage.difficult;
				stageDifficultyText.color = MyColor.Code(areaData.color);
				StartCoroutine(SetShare());
			}
		}
	}


	// Use this for initialization
	protected override void Start () {
		base.Start();
        Setting();

		StartCoroutine(ChangeState());		
	}

	// Update is called once per frame
	protected override void Update ()
    {
        base.Update();
		if(Time.timeScale == 0) {
			isPause = true;
			pauseView.SetActive (true);
		} else if (isPause) {
			isPause = false;
			pauseView.SetActive (false);
		}

        // The drop count is refreshed every frame, even when dropCount is hidden.
        dropCountText.text = stageScene.cubeMgr.dropCount.ToString();
    }


	/// <summary>
	/// Waits until both intro and pouse have ended before building the dialog. Its close button
	/// leaves the stage, and when recording is supported the share button plays the last recording.
	/// </summary>
	IEnumerator SetShare()
	{
		while(
				StageScene.stageState == StageScene.StageState.intro ||
				StageScene.stageState == StageScene.StageState.pouse
		){
			yield return new WaitForSeconds(0.1f);
		}

		shareDialog = ShareDialog.Create(
			ShareDialog.Type.Chosenjo,
			null,
			new GameObject[]{ GameObject.Find("CountText") },
			string.Empty
		);

		shareDialog.SetUI(Const.MISSION_NAMES[GameData.stage.mission]+"成功",string.Empty);
		shareDialog.SetCloseButton( delegate {
			GameMgr.ExitStage();
		} , true, "Home");

		if(stageScene.everyplayCheck.IsUseEveryplay() && Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
		{
			shareDialog.shareView.SetType(ShareView.Type.ChosenMovie);
			shareDialog.SetShareButton( delegate{
				stageScene.everyplayCheck.PlayLastRecording();
			},false);
		}
	}


    /// <summary>
    /// Each call moves both texts by -10 in local x over missionScrollSpeed seconds. Only the
    /// original's tween reports completion, and CompleteHandler then wraps the texts and calls this
    /// again.
    /// </summary>
    IEnumerator ScrollTitleText(float wait = 0)
    {
		while(
			StageScene.stageState == StageScene.StageState.intro ||
			StageScene.stageState == StageScene.StageState.pouse
		){
			yield return new WaitForSeconds(0.4f);
		}

        float pos = -10;
        yield return new WaitForSeconds(wait);
        iTween.MoveAdd(mTitleText.gameObject, iTween.Hash("x", pos, "y", 0, "z", 0, "time", missionScrollSpeed,"isLocal",true,"easeType",iTween.EaseType.linear, "oncomplete", "CompleteHandler", "oncompleteparams", "ScrollTitleText", "oncompletetarget", gameObject));
        iTween.MoveAdd(mTitleTextCopy.gameObject, iTween.Hash("x", pos, "y", 0, "z", 0, "time", missionScrollSpeed, "isLocal", true, "easeType", iTween.EaseType.linear));
    }

    IEnumerator ChangeState()
	{
		// The loop exits once the state is none of these four, meaning play has finished.
		while(
			StageScene.stageState == StageScene.StageState.intro ||
			StageScene.stageState == StageScene.StageState.play ||
			StageScene.stageState == StageScene.StageState.enemyHit ||
			StageScene.stageState == StageScene.StageState.pouse
			)
		{
			yield return new WaitForSeconds(0.4f);
		}

        pauseButton.gameObject.SetActive(false);

        switch (StageScene.stageState){

		case StageScene.StageState.gameOver:
			stageScene.everyplayCheck.StopRecording(null);
            StartCoroutine(FailedAnimation());
            break;
		case StageScene.StageState.clear:
			GoodAnimation();
            break;
		case StageScene.StageState.win:
			ShowMessageText("You Win!!",Color.green,true);
			SetGameEndBtn("Next",
                delegate { stageScene.gameMgr.loadScene("Result"); }
			);
			break;
		// Round results show only the message and add no end button.
		case StageScene.StageState.roundWin:
			ShowMessageText("You Win!!",Color.green,true);
			break;
		case StageScene.StageState.lose:
			ShowMessageText("You Lose...",Color.red,true);
			SetGameEndBtn("Next",
				delegate { stageScene.gameMgr.loadScene("Result");}
            );
			break;
		case StageScene.StageState.roundLose:
			ShowMessageText("You Lose...",Color.red,true);
            break;

        }
    }

	#region messageText

	/// <summary>
	/// The filter is tinted with the message colour at alpha 0.15.
	/// </summary>
	public void ShowText(Text text , string str,Color color , bool isFilter)
	{
		text.text = str;
		text.color = color;
		filter.color = new Color(color.r,color.g,color.b,0.15f);
		Enable(text , true , isFilter);
	}

	public void ShowMessageText(string text, Color color, bool isFilter)
	{
		messageText.text = text;
		messageText.color = color;
		filter.color = new Color(color.r, color.g, color.b, 0.15f);
		
		// The outline is black on white text and white otherwise, for contrast.
		if(color == Color.white) {
			messageText.GetComponent<Outline>().effectColor = Color.black;
		} else {
			messageText.GetComponent<Outline>().effectColor = Color.white;
		}
		
		Enable(messageText, true, isFilter);
	}

	/// <summary>
	/// Defaults to 0.6 s on screen, with no pause, no repeat and hiding at the end.
	/// </summary>
	public IEnumerator ShowMessageText(string text, Color color, bool isFilter = true, float time = 0.6f)
	{
		yield return StartCoroutine(ShowMessageText(text, color, isFilter, time , false , 0 , false));
    }


	public IEnumerator ShowMessageText(string text, Color color, bool isFilter , float time, bool pause)
	{
		yield return StartCoroutine(ShowMessageText(text, color, isFilter, time , pause , 0 , false));
    }
        
    /// <summary>
    /// The timer is paused and resumed even when isShow makes the display be skipped. With repeat
    /// above 1 the text blinks: repeat 3 at 0.6 s shows 0.6 s, then two cycles of hidden 0.6 s and
    /// shown 0.6 s, for 3.0 s in total. With lastShow the text stays up and the previous colours
    /// are not restored.
    /// </summary>
    public IEnumerator ShowMessageText(string text, Color color,bool isFilter, float time,bool pause,int repeat,bool lastShow)
    {
		if(pause){
            stageScene.timeMgr.Pause();
        }

		if (!isShow){
            isShow = true;

            Color beforeColor = messageText.color;
			Color beforeFilterColor = filter.color;
			ShowMessageText(text,color,isFilter);
			yield return new WaitForSeconds(time);

			if(repeat > 1) {
				for (int i = 1; i < repeat; i++){
					Enable(messageText, false);
					yield return new WaitForSeconds(time);
					Enable(messageText, true);
					yield return new WaitForSeconds(time);
				}
			}

			if(!lastShow)
			{
				Enable(messageText, false);
				messageText.color = beforeColor;
				filter.color = beforeFilterColor;
			}
            isShow = false;
        }

        if (pause){
            stageScene.timeMgr.Resume();
        }
        yield return null;
    }

	/// <summary>
	/// The filter follows the text only when isFilter is true, so calls with false leave the filter
	/// as it was.
	/// </summary>
	private void Enable(Text text, bool enable,bool isFilter = true){
		text.enabled = enable;
		if(isFilter) { 
			filter.enabled = enable; 
		}    
	}
	#endregion

    /// <summary>
    /// The new count is clamped at zero, so stored 10 plus -12 gives 0. It is then shown and saved
    /// under "ADD_CUBE_COUNT".
    /// </summary>
    public void addAddCubeCount(int num) {
        int count = getAddCubeCount() + num ;
        count = count < 0 ? 0 : count;
        setAddCubeCount(count);
        PlayerPrefs.SetInt("ADD_CUBE_COUNT", count);
    }

    private void setAddCubeCount(int num) {
        addCubeText.text = "" + num;
    }

    public int getAddCubeCount() {
        return PlayerPrefs.GetInt("ADD_CUBE_COUNT", 10);
    }




	/// <summary>
	/// iTween calls this by name through "oncomplete". The scroll loop stops once the state is
	/// gameOver or clear, and each text jumps back to titleTextDefPos after passing
	/// -titleTextDefPos.x. The other messages play the "Bound" event on their matching button.
	/// </summary>
	private void CompleteHandler(string message)
	{
		switch (message)
		{
			case "ScrollTitleText":
				if (StageScene.stageState != StageScene.StageState.gameOver && StageScene.stageState != StageScene.StageState.clear)
				{ 
					if(mTitleText.transform.localPosition.x < -titleTextDefPos.x) {
						mTitleText.transform.localPosition = titleTextDefPos;
					}

					if(mTitleTextCopy.transform.localPosition.x < -titleTextDefPos.x) {					
						mTitleTextCopy.transform.localPosition = titleTextDefPos;
					}
					StartCoroutine(ScrollTitleText());	
				}					
				break;

			case "OpenNextBtn":
				iTweenEvent.GetEvent(nextButton.gameObject , "Bound").Play();
				break;
			case "OpenDemoBtn":
                    iTweenEvent.GetEvent(demoPlayButton.gameObject , "Bound").Play();
                    break;
			case "OpenReplayBtn":
                iTweenEvent.GetEvent(replayButton.gameObject , "Bound").Play();
                break;
        }
    }


    public void GoodAnimation()
	{
        // Demos skip the clear badge and the particles. Otherwise the badge grows from scale 0 and
        // is hidden after 3.5 s (1.75 s in area 1).
        if (!DemoMgr.IsDemo())
        {
            stageClearObj.SetActive(true);
            stageClearObj.transform.localScale = new Vector3(0, 0, 0);
            iTweenEvent.GetEvent(stageClearObj, "GoodAnimation").Play();

			StartCoroutine(HideStageClearObjct(3.5f,true));

			// Under 10 s plays a mission-specific particle, 10 to under 20 s plays the star, and
			// slower clears get none.
			if (stageScene.timeMgr.GetPlayTime() < 10)
			{
				switch (GameData.stage.mission)
				{
					case "out_content":
					StarFlash.CreateParticle("FireFlowerStar","Flash_Heart").Show(0);
					break;
					
					case "target":
					StarFlash.CreateParticle("FireFlowerStar","Flash_Bone").Show(0);
					break;
					
					default:
					StarFlash.CreateParticle("FireFlowerStar","Flash_Ball").Show(0);
					break;
				}
			} 
			else if (stageScene.timeMgr.GetPlayTime() < 20){
                StarFlash.CreateParticle("Flash_Star", string.Empty).Show(0);
			}

        }


        if (!stageScene.isTutorial)
        { 
            StartCoroutine(LifeCircleAnimation());
        }
    }



    public IEnumerator FailedAnimation()
    {
        failedObj.SetActive(true);
        failedObj.transform.localScale = new Vector3(0,0,0);
        iTweenEvent.GetEvent(failedObj, "FailedAnimation").Play();
        // The retry path is used while lives remain, and always in area 1.
        if (LifeMgr.lifeCount > 0 || GameData.stage.areaNum == 1 )
        {
			// In areas 1 and 2 the demo button appears after zero failures; later areas need one,
			// and the stage must have demos.
			int failuresBeforeDemo = 1;
			if(GameData.stage.areaNum <= 2) {
				failuresBeforeDemo = 0;
			}

			if(StageScene.failureCount >= failuresBeforeDemo && GameData.stage.demos.Count > 0) {
				demoPlayButton.gameObject.SetActive(true);
			}
			
            SetGameEndBtn("Retry",
                delegate { OnClickButton("Retry"); }
            );
            exitButton.gameObject.SetActive(true);
			titleImage.gameObject.SetActive(false);
			yield return new WaitForSeconds(1.5f);
			AdMgr.ShowInterstitial(gameObject);
        }
        else
        {
			// Out of lives outside area 1, the result scene loads after 3 s.
			yield return new WaitForSeconds(3.0f);
			GameMgr.loadSceneFadeOut("Result");
        }


        yield return null;
    }



	#region deligate

    public void OnClickButton(string type)
    {
		// While AdMgr.CheckInters is true, every click is ignored.
		if(AdMgr.CheckInters()) {
			return ;
		}	

		switch (type)
        {
            case "StageBuilder":
			case "StageMaker":
				stageScene.gameMgr.playSE("SE_slct_btn"); 
				stageScene.gameMgr.pause(0);
                stageScene.gameMgr.loadScene(type);
                break;
			case "StageClear":
				stageScene.gameMgr.pause(0);
				stageScene.ChangeStageState(StageScene.StageState.clear);
				break;
			case "CheckMovie":
				stageScene.everyplayCheck.PlayLastRecording();
				break;
            case "PauseOn":
				stageScene.gameMgr.playSE("SE_slct_btn"); 
				stageScene.gameMgr.pause(1);
				break;
            case "PauseOff":
				stageScene.gameMgr.playSE("SE_back_btn"); 
				stageScene.gameMgr.pause(0);
                break;
            case "Exit":
	            stageScene.exitStage();
                break;
            case "Setting":
                stageScene.gameMgr.playSE("SE_slct_btn"); 
				stageScene.gameMgr.Setting();
                break;
            case "DemoPlay":
                stageScene.PushDemoPlayButton();
                break;
            case "Retry":
                stageScene.gameMgr.playSE("SE_stage_reload"); 
				stageScene.gameMgr.reloadStage();
                break;
            case "StageSelect":
				stageScene.exitStage();
                break;
        }
    }
	#endregion

    /// <summary>
    /// Waits 1 s, then stops recording and tags it with the stage name and play time. Demos get a
    /// "Go" button that retries. Outside area 1 a one-drink LifeDialog opens, with an extra 1 s
    /// wait when the first content's model contains any FIGURE_NAMES entry. isExitStageAfterClear
    /// is set on every path.
    /// </summary>
    IEnumerator LifeCircleAnimation()
    {
        yield return new WaitForSeconds(1.0f); // ステージクリア時の演出が終わるまで待つ

		stageScene.everyplayCheck.StopRecording(new System.Collections.Generic.Dictionary<string, object>()
		{
			{ "stage_name", GameData.StageName},
			{ "play_time", stageScene.timeMgr.GetPlayTime().ToString()}
		});

		if(DemoMgr.IsDemo()) {

			SetGameEndBtn("Go",
				delegate { OnClickButton("Retry"); }
			);
			titleImage.gameObject.SetActive(false);
			exitButton.gameObject.SetActive(true);


		}
		else {

			if (GameData.stage.areaNum != 1) 
			{ 
				int point = 1;

                LifeDialog dialog = LifeDialog.Create(
					point,
					"クリアボーナス",
					"ドリンク" + point + "本GETしました",
					true
				);
            
                dialog.window.GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 700f);
                dialog.Open(0.3f);


                if (GameData.stage != null && GameData.stage.contents.Count > 0)
                {
                    foreach (var model in Const.FIGURE_NAMES)
                    {
                        if (GameData.stage.contents[0].model.Contains(model))
                        {
                            yield return new WaitForSeconds(1.0f); // アイテムが出るまで待つ
                            break;
                        }
                    }
                }
				MenuScene.isClearedOneBeforeStage = true;
				yield return new WaitForSeconds(2f);
				AdMgr.ShowInterstitial(gameObject);
			}
		}
		stageScene.isExitStageAfterClear = true;
    }


    #region 終了時ボタン 

    private void SetGameEndBtn(string text, UnityEngine.Events.UnityAction listener)
    {
        nextButton.gameObject.SetActive(true);
        Text nextText = nextButton.gameObject.GetComponentInChildren<Text>();
		// Index 1 is taken as the retry icon. GetComponentsInChildren also returns components on
		// the button object itself.
		Image retryIcon = nextButton.gameObject.GetComponentsInChildren<Image>()[1];


		// "Stage\nSelect" is shown as "Menu". "Retry" shows only the pink icon with
		// nextButtonSprites[1]. Other labels shorter than 4 characters, such as "Go", get font
		// size 90, while "Next" keeps its size.
		if(text.Equals("Stage\nSelect")) {
			nextText.text = "Menu";
		}
		else if(text.Equals("Retry"))
		{
			nextText.text = string.Empty;
			retryIcon.enabled = true;
			retryIcon.color = MyColor.Code("#E60066");
			retryIcon.sprite = nextButtonSprites[1];
		}
		else
		{
			nextText.text = text;
			retryIcon.enabled = false;
			if(text.Length < 4) {
				nextText.fontSize = 90;
			}
		}

        // AddListener adds to any listeners already on the button, and the button then opens from
        // scale 0. The demo button opens with it if it is active.
        nextButton.onClick.AddListener(listener);
        nextButton.gameObject.transform.localScale = new Vector3(0, 0, 0);
        iTweenEvent.GetEvent(nextButton.gameObject, "Open").Play();
        if (demoPlayButton.gameObject.GetActive())
        {
            demoPlayButton.gameObject.transform.localScale = new Vector3(0, 0, 0);
            iTweenEvent.GetEvent(demoPlayButton.gameObject, "Open").Play();
        }
    }

	public IEnumerator HideStageClearObjct(float showTime = 0,bool isMatchFirstArea = false)
    {

		// In area 1, when isMatchFirstArea is true, the badge stays up for only half of showTime.
		if(isMatchFirstArea && GameData.stage.areaNum == 1) {
 			yield return new WaitForSeconds(showTime / 2);
		} else {
			yield return new WaitForSeconds(showTime);
		}

        // The badge shrinks over 0.8 s, and the choice below runs 0.4 s into that shrink.
        iTween.ScaleTo(stageClearObj, iTween.Hash("x", 0, "y", 0, "time", 0.8f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(0.4f);


		// Times of 20 seconds or less bring up the share dialog built by SetShare in place of the
		// menu button; stages SetShare skips (tutorial, non-single) always get the menu button.
		if(shareDialog != null && stageScene.everyplayCheck.IsCanChosenjo() && stageScene.timeMgr.GetPlayTime() <= 20)
		{
			shareDialog.SetUI(string.Empty,
			"すごいタイムが出たよ！" + areaNameText.text + "ステージを" + stageScene.timeMgr.GetPlayTime().ToString() + "秒でクリア！このタイム抜けるかな？"
			);

			shareDialog.shareView.SetUI(areaNameText.text,stageScene.timeMgr.GetPlayTime().ToString());
			shareDialog.Open(0.2f);
		}
		else{
			SetGameEndBtn("Stage\nSelect",
				delegate { OnClickButton("StageSelect"); }
			);
		}

        // The badge is deactivated 0.4 s later, just as the 0.8 s shrink ends.
        yield return new WaitForSeconds(0.4f);
        stageClearObj.SetActive(false);
		

	}

	#endregion

}
