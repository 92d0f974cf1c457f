/*
 * Drives the speech-bubble tutorial. Each page's message is typed into the bubble while the face
 * sprite flips, the eyes bob through a self-repeating iTween, and a hand and an arrow demonstrate
 * gestures on some pages. Each click on the bubble advances page. The click after the last message
 * returns to the menu with the first stage selected. Outside the tutorial the object destroys
 * itself in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TutorialMgr : StageUser
{
    public enum State
    {
        start,
        first,
        second,
        third,
        fourth,
        end
    }
    public State state;

    public static bool isFinishDemo = false;
    private const float AutoTextWaitTime = 2.0f;

    [SerializeField] private Text fukidashiText;        // ふきだしのテキスト
    [SerializeField] private Canvas fukidashiCanvas;    // ふきだしのキャンパス
    [SerializeField] private Image face;                // キューパーくん
    [SerializeField] private GameObject eyeObj;         // 目
    [SerializeField] private Button button;             // ふきだし本体

    [SerializeField] private Image arrow;               // 赤い矢印

    [SerializeField] private GameObject skipButtonObj;  // スキップボタン
	[SerializeField] private Image missionTitleBG;      // ミッションのタイトル背景
	[SerializeField] private Text missionTitleText;     // ミッションのタイトルテキスト
    [SerializeField] private Sprite[] faceSprites;      // キューパーくんの画像

    public MissionHand hand;

    /// <summary>
    /// page indexes messages. SetText shows nothing once page reaches messages.Length.
    /// </summary>
    private int page;
	public int touchCount;

    private float moveEyeSize = 8;  // 目の移動量
    private bool isOkAutoText;      // 自動でテキストを送るか

    /// <summary>
    /// SetText clears this when typing ends, which ends ImageSwitcher's loop.
    /// </summary>
    private bool isSwitchFace = true;   // 口の開閉アニメーションを行うか

    public bool canClick = true; // クリック可能か

    /**
     * メッセージ
     */
    private readonly string[] messages = 
    {
        "『キューブドロップ』の\n世界にようこそ！！\nこのゲームに使う操作を２つ\nお教えします。▼",
        "１つ目は、キューブの崩し方。\n１本指でキューブを選びます。\nぐるっと囲んで最初のキューブに\n戻すと崩れます。▼",
        "選んでる途中に、指を離しても\n最後のキューブから継続できます。\n別のキューブをさわると\n解除されます。▼",
        "２つ目は、キューブの回転。\n画面を２本指で上下左右にさわる\nと回ります。上に乗ったボールは\nかたむくと転がります。▼",
        "操作については以上です。\n続いて、実際に操作できる\nステージに進みましょう。\nミッションは３種類あって、▼",
        "それぞれクリア条件が違います。\n簡単なミッションを\n用意したのでやってみましょう！▼"
    };

    /**
     * チュートリアルの為に四角を削除する配列
     */
    public readonly int[] firstCubes = new int[] { 306, 305, 304, 303, 302, 309, 316, 323, 330, 331, 332, 333, 334, 327, 320, 313 };

    protected override void Start()
    {
        base.Start ();
        
        // チュートリアルならば、ボタンを押すと進む
        if (stageScene.isTutorial)
        {
            button.onClick.AddListener(() => { OnClickBtn(); });
            skipButtonObj.SetActive(true);

            missionTitleBG.color = MyColor.Code( "#FFBB00" );
            missionTitleText.color = MyColor.Code( "#000000" );
        }
        else
        {
            Destroy (gameObject);
            Destroy (this);
        }

        StartCoroutine(SetText());
        StartCoroutine(UIUtil.TextSwitcher(fukidashiText, 0.5f, "▼", "　"));

        MoveEye();
    }

    /**
     * 目を上下に動かす
     */
    private void MoveEye()
    {
        // The sign flips on each call, so the eye alternates down and up. Downward moves wait 3 s,
        // and the oncomplete callback reaches CompleteHandler, which calls MoveEye again, so the
        // loop never ends.
        moveEyeSize = -moveEyeSize;
        float delay = moveEyeSize < 0 ? 3 : 0;

        iTween.MoveAdd(eyeObj, iTween.Hash( "y", moveEyeSize, "time", 0.3f, "delay", delay, "oncomplete", "CompleteHandler", "oncompleteparams", "MoveEye", "oncompletetarget", this.gameObject));
    }

    /**
     * ページ遷移
     */
	public void ChangePage()
	{
        // With six messages, a click on the last one (page 5) makes page 6. SetText then writes
        // nothing, and the switch below answers page 6 with finish().
        if (page < messages.Length)
        {
            // 最終ページではないならデータを変えてメッセージを表示
            page++;
            isOkAutoText = false;

		    StartCoroutine( SetText() );
        }
        else
        {
            // 以降ボタンへの操作を無効化
            button.onClick.RemoveAllListeners();
            button.gameObject.SetActive(false);
        }
		
		switch(page)
		{
			case 1:
            // 指の動き設定
            hand.StartMove (MissionHand.Pattern.single);
            hand.StartMove (MissionHand.Pattern.double_);
			break;
		case 2:
			hand.gameObject.SetActive(false);
			break;
            
		case 3:
            // 指の動き＆赤い矢印設定
            hand.StartMove (MissionHand.Pattern.doubleS);

            arrow.gameObject.SetActive (true);

            hand.StartMove (MissionHand.Pattern.swipe);

            // Assigned for MissionHand to call. It hides the arrow and the hand once the
            // demonstration ends.
            hand.callback = () => 
            {
                arrow.gameObject.SetActive(false);
                hand.gameObject.SetActive(false);
            };
			break;
		case 4:
			break;
		case 5:
			break;
		case 6:
            finish();
			break;
		case 8:
			break;
		}
	}

    public void finish()
    {
        // Resets the stage list to the app's full list and selects its first stage before Menu
        // loads.
        GameData.stages = GameData.appData.stages;
        GameData.stage = GameData.stages [0];
        GameData.SetStage (1, 0, false);

        stageScene.gameMgr.loadScene ("Menu");
    }
	
    /**
     * メッセージ表示
     */
    private IEnumerator SetText()
    {
        // The button stays hidden while typing, so no click can skip a page mid-message. It
        // returns only if the finished message contains ▼.
        button.gameObject.SetActive(false);

        if (page < messages.Length)
        {
            yield return new WaitForEndOfFrame();

            StartCoroutine(ImageSwitcher());

            string message = messages[page];
            yield return StartCoroutine(UIUtil.textWriter(fukidashiText, message));

            isSwitchFace = false;

            // ボタンの押下を待つ
            if (message.Contains("▼"))
            {
                button.gameObject.SetActive(true);
            }
        }
    }

    /**
     * ふきだしをクリックした時の処理
     */
    private void OnClickBtn()
    {
        ChangePage();
    }

    /**
     * キューパーくんの口の画像を切り替えて話しているように見せるエフェクト
     */
    private IEnumerator ImageSwitcher()
    {
        isSwitchFace = true;

        // Toggles between faceSprites 0 and 1 every 0.5 s. The flag is checked only after each
        // wait, so the mouth may flip once more before closing on sprite 0.
        int index = 0;
        while(isSwitchFace)
        {
            yield return new WaitForSeconds(0.5f);

            index = index == 0 ? 1 : 0;
            face.sprite = faceSprites[index];
        }

        // 閉じて終了
        face.sprite = faceSprites[0];
    }

    /** iTween終了時 */
    private void CompleteHandler(string message)
    {
        // iTween calls this by name through oncomplete and passes the oncompleteparams string as
        // message.
        switch(message)
        {
            // 目の移動
            case "MoveEye":
            MoveEye();
            break;
        }
    }

    /**
     * 自動でメッセージを進める
     */
    private IEnumerator AutoSendText()
    {
        isOkAutoText = true;

        yield return new WaitForSeconds(AutoTextWaitTime);

        if (isOkAutoText)
        {
            ChangePage();
        }
    }
}
