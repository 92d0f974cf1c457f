/*
 * Runs the stage-select menu. Start builds a fixed set of stage buttons on a rotating oval and
 * fills them from the selected area. It also restores the wheel angle from the last played stage
 * and works out which areas have stages. Update then turns one-shot static flags (new area
 * release, all-stage clear, final-area clear) into dialogs and routes the device back button.
 * Picking a stage moves its button into an overlay with go, back and hint buttons, and starting
 * costs one drink outside area 1. Changing area spins the wheel out, refills the buttons in
 * CompleteHandler and spins it back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MenuScene : SceneBase
{

  /// <summary>
  /// ステージボタンのUI：ゲームオブジェクト名
  /// </summary>
  private const string STAGE_BUTTON_NAME = "StageButton";

  /// <summary>
  /// ボタンを配置する円範囲
  /// </summary>
  private const float BUTTON_RANGE = 145;


  /// <summary>
  /// Number of the last area in appData whose next area is missing or empty. 0 means not yet
  /// computed, and it also makes Start read the saved stage instead of GameData.stage. Being
  /// static, it keeps its value across scene loads.
  /// </summary>
  public static int lastAreaNumber;
  /// <summary>
  /// Consumed once by Update, which clears it before acting on it.
  /// </summary>
  public static bool clearZStage;

  public static int areaPageIndex;
  public static bool allStageClear;
  /// <summary>
  /// When set, Start compares lastAreaNumber with the stored LAST_AREA_NUMBER and releases the next
  /// area if more areas with stages are now present than were recorded.
  /// </summary>
  public static bool isUpdate;

  /// <summary>
  /// シーン遷移時にエリア開放した時に
  /// 表示する選択されたエリアの現在のページ番号。
  /// </summary>
  public static int newReleaseAreaNumber = 0;

  /// <summary>
  /// ステージプレイから帰ってきたとき、プレイしていたステージを見やすく表示するためのものです。
  /// </summary>
  [HideInInspector]
  public static bool isBackToStage;

  [SerializeField]
  private AreaScrollView areaScrollView;

  [SerializeField]
  private GameObject stageButtonPanelObj;//ステージボタン達のオブジェ

  [SerializeField]
  private GameObject stageButton;//ステージボタンのprefab

  [SerializeField]
  private GameObject singleBG;//シングルやヒントボタン用の不透明なパネル

  [SerializeField]
  private GameObject stageGoButton;

  [SerializeField]
  private GameObject stageBackButton;

  [SerializeField]
  private Button demoButton;

  [SerializeField]
  private GameObject tutorialFilter;//タップできるように背景を暗くするフィルター

  [SerializeField]
  private GameObject tutorialButton;//チュートリアルボタン

  [SerializeField]
  private RectTransform fingerImageRTF;//指アイコンの画像

  [SerializeField]
  private BonusDialog bonusDialog;//ボーナスダイアログ

  StageButton selectStageBtn;
  RotateCircle rotateCircle;

  [SerializeField]
  private Canvas canvas;

  [SerializeField]
  private Text stageCompleteText;

  [SerializeField]
  private Text stageSizeText;

  [SerializeField]
  private Sprite[] missionIcons;

  [SerializeField]
  private Sprite[] missionLargeIcons;

  [SerializeField]
  private AreaReleaseDialog areaReleaseDialog;

  [SerializeField]
  private CollectionMenuDialog collectionMD;

  /// <summary>
  /// Blocks new stage selection while the selected-button animation runs. It is set on both open
  /// and close, and cleared only when the close tween finishes.
  /// </summary>
  public bool isCantTouch;
  /// <summary>
  /// Set on the first start press so repeat presses do nothing; it is reset only when paying a
  /// drink fails.
  /// </summary>
  public bool isClickStartBtn;
  GameObject lifeObj;
  public static bool isClearedOneBeforeStage;

  /// <summary>
  /// Keep OnClickBackBtn from starting a close while the open or close tweens are still playing;
  /// both are cleared in CompleteHandler.
  /// </summary>
  bool isAnimationOpenWindow, isAnimationCloseWindow;
  bool isPushedTutorialBtn;

  /// <summary>
  /// ステージボタンのリスト
  /// </summary>
  List<GameObject> stageButtons = new List<GameObject>();

  /// <summary>
  /// クリックしたステージボタンの位置を保存しておく。
  /// </summary>
  private Vector3 clickButtonPos = new Vector3();

  /// <summary>
  /// Model sprites keyed by sprite name, handed to every StageButton.Setting. Two sprites with the
  /// same name under Sprites/Model would make Dictionary.Add throw.
  /// </summary>
  private Dictionary<string, Sprite> modelSprites =
    new Dictionary<string, Sprite>();

  protected override void Awake()
  {
    base.Awake();
    // Can be null if no object carries the Life tag; Update checks for that before reparenting it.
    this.lifeObj = GameObject.FindGameObjectWithTag("Life");
  }

  protected override void Start()
  {
    base.Start();
    // Restores the normal stage list, which OnClickTutorialBtn replaces with the tutorial stages.
    GameData.stages = GameData.appData.stages;

    Sprite[] resources = Resources.LoadAll<Sprite>("Sprites/Model");
    for (int i = 0; i < resources.Length; ++i)
    {
      this.modelSprites.Add(resources[i].name, resources[i]);
    }
    rotateCircle = this.stageButtonPanelObj.GetComponent<RotateCircle>();

    //ステージボタンを作成
    for (int i = 0; i < GameData.PAGE_STAGE_SIZE; i++)
    {
      GameObject button = Instantiate(stageButton);
      button.name = STAGE_BUTTON_NAME + (i + 1);
      button.transform.SetParent(stageButtonPanelObj.transform, false);

      // Each slot sits 16.11111 degrees further along the oval, so slot 0 is at 0 and slot 8 at
      // about 128.9. Slots 1 and 7 set the first right and left stop points, which SetStageButtons
      // later resets from the area's stage count.
      float controllPoint = 16.11111f * i;
      rotateCircle.PutChildObjInOval(button, controllPoint, true);
      if (i == 1)
      {
        rotateCircle.rightControllPoint = controllPoint;
      }
      else if (i == 7)
      {
        rotateCircle.leftControllPoint = controllPoint;
      }

      StageButton sb = button.GetComponent<StageButton>();
      sb.ReSize(this.canvas);

      // Hidden until SetStageButtons fills them in.
      button.SetActive(false);
      this.stageButtons.Add(button);
    }

    // 0-based index of the stage slot the wheel should face first.
    int selectPageIndex = 0;

    // A nonzero lastAreaNumber means the menu already ran in this session, so GameData.stage still
    // holds the stage just played. It is used only when the selected area has at least 5 stages.
    if (MenuScene.lastAreaNumber != 0)
    {
      if (GameData.appData.areas[GameData.selectAreaNumber - 1].stages.Count >= 5)
      {
        selectPageIndex = GameData.stage.number - 1;
      }
    }
    else
    {
      // First visit in the session: the saved value is "area,stage" as written by GameStart, so
      // "3,7" gives index 6. int.Parse throws if there is no number after the comma.
      if (PlayerPrefs.HasKey("Final_Playing_Area_Stage"))
      {
        string finalPlayStage = PlayerPrefs.GetString("Final_Playing_Area_Stage");
        string[] splitFinalPlayStage = finalPlayStage.Split(',');
        selectPageIndex = int.Parse(splitFinalPlayStage[1]) - 1;
      }
    }

    // The first callback plays a sound and spins the wheel out for an area change. The second
    // opens the release dialog for an area without the reward view.
    areaScrollView.CreateRows(
      (() =>
       {
         gameMgr.playSE("SE_slct_btn");
         RotateCircleMenu(false);
       }),
      (value) =>
      {
        OpenAreaReleaseDialog(value, false);
      });

    //全部の操作を可能にする
    this.SetTouch(true);

    //ステージボタン配置、テキスト設定
    this.SetStageButtons();

    ///ハズレを初期位置にする
    stageButtonPanelObj.transform.rotation =
      Quaternion.Euler(new Vector3(0, 0, 16.11111f * selectPageIndex));

    //最終プレイしたステージによって、初期位置に戻す。
    if (selectPageIndex == 0)
    {
      // Index 0 on a fresh open plays the intro spin. Returning from a stage at index 0 turns one
      // slot further instead, and index 8 is pulled back to 7, so the wheel does not rest at
      // either end. Example: index 8 gives 16.11111 × 7 ≈ 112.8 degrees.
      if (isBackToStage == false)
        MenuFirstOpen();
      else
        stageButtonPanelObj.transform.rotation =
                  Quaternion.Euler(new Vector3(0, 0, 16.11111f * (selectPageIndex + 1)));
    }
    else if (selectPageIndex == 8)
    {
      stageButtonPanelObj.transform.rotation =
        Quaternion.Euler(new Vector3(0, 0, 16.11111f * (selectPageIndex - 1)));
    }

    ///ステージを選択して表示されるボタンを０サイズにしておく
    this.stageGoButton.transform.localScale = new Vector3(0, 0, 0);
    // Go, back and hint buttons start at zero scale; MoveStageButton grows them with their
    // iTweenEvent "Open" events.
    this.stageBackButton.transform.localScale = new Vector3(0, 0, 0);
    this.demoButton.gameObject.transform.localScale = new Vector3(0, 0, 0);

    ///不透明なパネルを非表示
    this.singleBG.SetActive(false);

    //SEとBGMの再生終了
    SoundMgr.setSounds("default");

    // BackStageAnim needs the buttons filled by SetStageButtons above and GameData.stage from the
    // played stage. The flag is cleared first so a later Start does not replay the animation.
    if (MenuScene.isBackToStage)
    {
      MenuScene.isBackToStage = false;
      BackStageAnim();
    }

    /// チュートリアルボタンが押されているかの確認
    this.SetTutorialButton();

    // Must run after SetTutorialButton, because it reads the tutorial filter to decide whether to
    // grant the login bonus.
    CheckBonus();

    this.areaScrollView.OnClickPageChangeButton(0);

    if (!PlayerPrefs.HasKey("SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT"))
    {
      PlayerPrefs.SetInt("SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT", 0);
    }

    // Finds the last area with stages by stopping at the first area whose next area is missing or
    // has no stages. With stage counts 9, 9, 0 this stops at i = 1 and gives 2. With 9, 9, 9 it
    // runs off the end and gives 3. An empty list leaves 0.
    if (lastAreaNumber == 0)
    {
      for (int i = 0; i < GameData.appData.areas.Count; i++)
      {
        // nextAreaNumber is the 1-based number of the area after area i + 1, so nextAreaNumber - 1
        // is the last area known to have stages.
        int nextAreaNumber = i + 1 + 1;
        if (nextAreaNumber > GameData.appData.areas.Count)
        {
          lastAreaNumber = nextAreaNumber - 1;
          break;
        }

        if (GameData.appData.areas[nextAreaNumber - 1].stages == null ||
            0 >= GameData.appData.areas[nextAreaNumber - 1].stages.Count)
        {
          lastAreaNumber = nextAreaNumber - 1;
          break;
        }
      }

      // Only the first computed value is stored; after that, only the release branch below
      // overwrites it.
      if (!PlayerPrefs.HasKey("LAST_AREA_NUMBER"))
      {
        PlayerPrefs.SetInt("LAST_AREA_NUMBER", lastAreaNumber);
      }
    }

    // アップデートフラグがオンになっていた場合
    if (isUpdate)
    {
      int beforeAreaNumber = PlayerPrefs.GetInt("LAST_AREA_NUMBER");

      //クリア済みなら
      if (PlayerPrefs.HasKey("IS_CLEAR_FINAL_AREA") &&
          lastAreaNumber > beforeAreaNumber)
      {
        // The area after the stored cleared final area, so a stored 5 gives 6. It is released only
        // if it exists and has stages, and Update opens its release dialog on the next frame.
        int newRelease = PlayerPrefs.GetInt("IS_CLEAR_FINAL_AREA") + 1;

        if (GameData.appData.areas.Count >= newRelease &&
            GameData.appData.areas[newRelease - 1].stages != null &&
            GameData.appData.areas[newRelease - 1].stages.Count > 0)
        {
          Debug.Log("bfuisdgifk");
          SaveData.SetFlag("AREA_RELEASE_" + newRelease, 1);

          MenuScene.newReleaseAreaNumber = newRelease;
          // Clearing these keys and flags lets the final-area and all-stage handling trigger again
          // for the newly reached end.
          PlayerPrefs.DeleteKey("IS_CLEAR_FINAL_AREA");
          SaveData.SetFlag("IS_CLEAR_ALL_STAGE", 0);
          SaveData.SetFlag("IS_SHOW_FINAL_AREA_DIALOG", 0);
          PlayerPrefs.SetInt("LAST_AREA_NUMBER", lastAreaNumber);
          
        }   
      }
    }
    SoundMgr.ResetVolume ();
  }

  protected override void Update()
  {
    base.Update();

    // Set by other scenes or by Start, handled once, then reset to 0 at the end of this block.
    if (newReleaseAreaNumber != 0)
    {
      Debug.Log("新しいエリアを開放");
      int releaseAreaNumber = newReleaseAreaNumber;
      switch (releaseAreaNumber)
      {
        // エリアＺだったら
        case -1:
          // -1 only records lastAreaNumber as the cleared final area, and only if the key is not
          // yet present. Start reads that key on a later update to release the next area. The
          // value 26 is excluded here and recorded by the clearZStage branch instead.
          if (!PlayerPrefs.HasKey("IS_CLEAR_FINAL_AREA") &&
              lastAreaNumber != 26)
          {
            PlayerPrefs.SetInt("IS_CLEAR_FINAL_AREA", lastAreaNumber);
          }
          break;

        case 2:
          // The life display is moved into the dialog so it draws above it. Its parent is kept
          // here so the close callback can put it back.
          Transform lifeParentTF = this.transform;
          if (lifeObj != null)
          {
            lifeParentTF = lifeObj.transform.parent;
            lifeObj.GetComponent<Life>().FirstOpen();
          }

          // Area 2 gift: the dialog's button opens a LifeDialog. Closing that opens the area
          // release dialog, restores the life display and destroys the first dialog, so the three
          // appear in order.
          int point = LifeMgr.START_LIFE_SIZE;

          Dialog dialog =
          Dialog.Create(
               "この３つが\n基本のルールです。",
               "３つのミッションをすべてクリア\nされたあなたに「ドリンク」を\n" + point + "本プレゼントいたします。\n\n" +
               "次のステージからプレイするのに\nドリンクを消費します。\n\n" +
               "正確な操作で、微妙なバランスを\nコントロールし、様々なミッションを\nクリアしていきましょう！",
               false,
               "FullSizeDialog");
          dialog.SetPositiveButton("ドリンク\nを\n受け取る",
            (() =>
             {
               SoundMgr.playSE("SE_slct_btn");
               LifeDialog lifeDialog =
                 LifeDialog.Create(point, "ドリンクプレゼント",
                                   "ドリンク" + point + "本GETしました", false);
               lifeDialog.SetCloseCallback(() =>
                                           {
                                             OpenAreaReleaseDialog(
                                               releaseAreaNumber, true);

                                             if (lifeObj != null)
                                             {
                                               lifeObj.transform.SetParent(
                                                 lifeParentTF);
                                             }

                                             dialog.DestroySelf();
                                           });
               lifeDialog.Open(0.5f);
             }), false);
          dialog.Open(0.5f);

          if (lifeObj != null)
          {
            lifeObj.transform.SetParent(dialog.transform);
          }
          break;

        default:
          OpenAreaReleaseDialog(releaseAreaNumber, true);
          break;
      }

      newReleaseAreaNumber = 0;
    }

    // Shows once, because CreateAllStageClearDialog sets IS_CLEAR_ALL_STAGE and clears
    // allStageClear.
    if (allStageClear && !SaveData.CheckFlag("IS_CLEAR_ALL_STAGE"))
    {
      CreateAllStageClearDialog();
    }

    if (clearZStage)
    {
      clearZStage = false;
      if (!PlayerPrefs.HasKey("IS_CLEAR_FINAL_AREA") && lastAreaNumber == 26)
      {
        PlayerPrefs.SetInt("IS_CLEAR_FINAL_AREA", lastAreaNumber);
      }

      // IS_SHOW_Z_CLEAR_DIALOG limits this dialog to a single showing. It is also skipped when the
      // IS_CLEAR_ALL_STAGE key exists.
      if (!PlayerPrefs.HasKey("IS_CLEAR_ALL_STAGE") &&
          !PlayerPrefs.HasKey("IS_SHOW_Z_CLEAR_DIALOG"))
      {
        Dialog zClearDialog = Dialog.Create("エリアＺクリア\nおめでとうございます！",
                                            "エクセレント！ついに最終エリア\nＺをクリアされました！\n\nまだクリアしてないステージが\n残っているようです。\n全てのステージクリアに\n挑戦してみましょう！\n\n今後のアップデートに\nご期待ください。", true,
                                            "FullSizeDialog");
        zClearDialog.SetHomeButton(() =>
                                   {
                                     SoundMgr.playSE("SE_back_btn");
                                   });
        zClearDialog.SetShareButton("エクセレント！ついに最終エリアZをクリア！！　http://www.gamestudio.example/sp/cubedrop/ #キューブドロップ");
        zClearDialog.Open(0.5f);
        PlayerPrefs.SetInt("IS_SHOW_Z_CLEAR_DIALOG", 1);
      }
    }

    // The back-button action follows the first open layer in this order: stage overlay, area
    // release dialog, collection dialog, and otherwise the title scene.
    if (singleBG.activeSelf)
    {
      AppUtil.DeviceBackButton(() =>
                                {
                                  SoundMgr.playSE("SE_back_btn");
                                  OnClickBackBtn();
                                }, false);
    }
    else if (areaReleaseDialog.gameObject.activeSelf)
    {
      // For area 2, back presses the dialog's Go; for other areas it presses Stay.
      if (areaReleaseDialog.ReleaseAreaNum == 2)
      {
        AppUtil.DeviceBackButton(() =>
                                 {
                                   SoundMgr.playSE("SE_slct_btn");
                                   areaReleaseDialog.OnClickButton("Go");
                                 }, false);
      }
      else
      {
        AppUtil.DeviceBackButton(() =>
                                 {
                                   SoundMgr.playSE("SE_back_btn");
                                   areaReleaseDialog.OnClickButton("Stay");
                                 }, false);
      }
    }
    else if (collectionMD.isShow)
    {
      AppUtil.DeviceBackButton(() =>
                               {
                                 StartCoroutine(collectionMD.Close());
                                 collectionMD.isShow = false;
                               }, false);
    }
    else
    {
      AppUtil.DeviceBackButton("Title");
    }
  }

  void CreateAllStageClearDialog()
  {
    // The flag is set before the dialog opens, so Update's check fails from the next frame on.
    SaveData.SetFlag("IS_CLEAR_ALL_STAGE", 1);
    allStageClear = false;

    Dialog dialog = Dialog.Create("全ステージクリア\nおめでとうございます！",
                                  "エリアＺまでのすべての\nステージがクリアされました。\nここまでプレイしていただき\n本当にありがとうございます。\n\nTo Be Continued...\n\n今後のアップデートに\nご期待ください。", true,
                                  "FullSizeDialog");

    dialog.SetHomeButton(() =>
                         {
                           SoundMgr.playSE("SE_back_btn");
                         });

    dialog.SetShareButton("おめでとうございます！ついに全てのステージをクリア！！　http://www.gamestudio.example/sp/cubedrop/ #キューブドロップ");

    dialog.Open(0.5f);
  }

  void OpenAreaReleaseDialog(int areaNumber, bool isLookReward = true)
  {
    areaReleaseDialog.Open(areaNumber, (isSkip) =>
                           {
                             // Runs when the release dialog closes, and the rows are refreshed
                             // either way. Unless skipped, the released area becomes the selected
                             // one and the wheel spins out to refill. areas is 0-based, so area 3
                             // is areas[2].
                             areaScrollView.SetRows(areaNumber);
                             if (!isSkip)
                             {
                               GameData.selectAreaNumber = areaNumber;
                               GameData.area = GameData.appData.areas[areaNumber - 1];
                               RotateCircleMenu(false);

                               areaScrollView.SetPageIndex(areaNumber);
                               areaScrollView.OnClickPageChangeButton(0);
                             }

                           }, isLookReward);
  }

  void SetTutorialButton()
  {
    if (PlayerPrefs.GetInt("LOOK_TUTORIAL", 0) == 0)
    {
      this.tutorialFilter.SetActive(true);
      this.fingerImageRTF.gameObject.SetActive(true);
      // The finger bounces 40 units up from its position and back every 0.5 s, looping forever,
      // until the tutorial is viewed.
      this.fingerImageRTF.DOLocalMoveY(40.0f, 0.50f)
      .SetRelative()
      .SetEase(Ease.InOutSine)
      .SetLoops(-1, LoopType.Yoyo);
      // SetTouch also forces touch off by itself while LOOK_TUTORIAL is 0.
      this.SetTouch(false);
    }
    else
    {
      this.tutorialFilter.SetActive(false);
      this.fingerImageRTF.gameObject.SetActive(false);
    }

    // The tutorial button appears only in the area named A.
    if (GameData.area.name.Equals("A"))
    {
      this.tutorialButton.SetActive(true);
    }
    else
    {
      this.tutorialButton.SetActive(false);
    }
  }

  void CheckBonus()
  {
    // チュートリアル中はボーナス付与はしない。
    if (this.tutorialFilter.GetActive() == false)
    {
      LifeDialog.LoginBonus();
    }

    if (SaveData.CheckFlag("AREA_COMPLETE_BONUS"))
    {

        // Each bonus flag is cleared before its dialog opens, so each award shows once even when
        // several are pending together: 5, 5 and 10 drinks.
        SaveData.SetFlag("AREA_COMPLETE_BONUS", 0);
        int point = 5;
        LifeDialog.Create(point, "エリアコンプリート",
                        "９ステージ全クリア\nドリンク" + point + "本GETしました", false).Open(0.5f);
    }

    if (SaveData.CheckFlag("FIVE_STAR_BONUS"))
    {
        SaveData.SetFlag("FIVE_STAR_BONUS", 0);
        int point = 5;
        LifeDialog.Create(point, "ファイブスターボーナス",
                        "１ステージ５回クリアおめでとう\nドリンク" + point + "本GETしました", false).Open(0.5f);
    }

    if (SaveData.CheckFlag("STAGE_COMPLETE_BONUS"))
    {
        SaveData.SetFlag("STAGE_COMPLETE_BONUS", 0);
        int point = 10;
        LifeDialog.Create(point, "ステージコンプリート",
                        "１ステージ１０回クリアおめでとう\nドリンク" + point + "本GETしました", false).Open(0.5f);
    }

    if (isClearedOneBeforeStage)
    {
      // Consumed here once; the bonus dialog's callback runs GameMgr.ExitStage.
      isClearedOneBeforeStage = false;
      bonusDialog.Open(() =>
                       {
                         GameMgr.ExitStage();
                       });
    }
  }

  void MenuFirstOpen()
  {
    SetTouch(false);

    // Starts the wheel four slots back (16.11111 × -4 ≈ -64.4 degrees) with slots 5 and up hidden,
    // so RotateCircleMenu(true) turns it in from the side. CompleteHandler reactivates those slots
    // afterwards.
    this.stageButtonPanelObj.transform.rotation =
              Quaternion.Euler(new Vector3(0, 0,
                                           16.11111f * (-4)));

    for (int i = 5; i < stageButtons.Count; i++)
    {
      stageButtons[i].SetActive(false);
    }
    RotateCircleMenu(true);
  }

  /// <summary>
  /// ステージから戻ってきた場合行うアニメーション
  /// </summary>
  void BackStageAnim()
  {
    // GameData.stage is still the played stage, and its 1-based number picks the button.
    selectStageBtn =
      stageButtons[GameData.stage.number - 1].GetComponent<StageButton>();
    clickButtonPos = selectStageBtn.transform.localPosition;
    // The button is placed beside the overlay at its center and enlarged. MoveStageButton(false)
    // then animates it back to clickButtonPos on the wheel.
    selectStageBtn.gameObject.transform.SetParent(this.singleBG.transform.parent);
    selectStageBtn.gameObject.transform.SetSiblingIndex(0);
    selectStageBtn.gameObject.transform.localPosition = new Vector3(0, 0, 0);
    selectStageBtn.circle.transform.localScale = new Vector3(8f, 8f, 1f);
    selectStageBtn.ChangeScale(0, 0.3f, 0.5f, delegate
    {
    });
    MoveStageButton(false, selectStageBtn);
  }

  /// <summary>
  /// ステージボタンデータの割り当て表示の設定とイベント登録などなど
  /// </summary>
  void SetStageButtons()
  {
    int clearCount = 0;
    int count = this.stageButtons.Count;
    Color areaColor = GameData.areaColor(GameData.area);

    // Visits every slot; slots past the area's stage count are filled but then hidden.
    for (int i = 1; i <= count; i++)
    {
      int stageNumber = i;
      GameObject obj = this.stageButtons[stageNumber - 1];

      obj.SetActive(true);
      StageButton sb = obj.GetComponent<StageButton>();
      sb.SetStageDataAndStatus(stageNumber);
      sb.Setting(areaColor, missionIcons, missionLargeIcons, modelSprites);

      // Listeners are added only for buttons that have a stage; SetStageDataAndStatus has dropped
      // the earlier ones, so calling this again leaves one handler on a button.
      if (i <= GameData.area.stages.Count)
      {
        StageBtnAddListener(sb);

        // Stop points: the first stage's angle becomes the right stop, with the left stop just
        // past it. The left stop then moves to stage count − 2 when that slot is reached, so with
        // 9 stages it ends at 7 × 16.11111 ≈ 112.8 degrees.
        float controllPoint = 16.11111f * i;

        /// こだわり削除のため　ループしません。
        if (i == 1)
        {
          rotateCircle.rightControllPoint = controllPoint;
          rotateCircle.leftControllPoint = controllPoint + 0.1f;
        }
        else if (i == GameData.area.stages.Count - 2)
        {
          rotateCircle.leftControllPoint = controllPoint;
        }
      }
      else
      {
        sb.gameObject.SetActive(false);
      }

      if (sb.status == StageButton.Status.clear)
      {
        ++clearCount;
      }
    }

    // Two-digit counts, so 3 of 9 shows "03" and "/09".
    stageCompleteText.text = clearCount.ToString("00");
    stageSizeText.text = "/" + GameData.area.stages.Count.ToString("00");
    stageCompleteText.color = areaColor;
    stageSizeText.color = areaColor;

    this.SetTutorialButton();
  }

  void RotateCircleMenu(bool show)
  {
    // Runs on every spin in or out, and may open a dialog for the selected area.
    Announce();
    // Showing turns the wheel to a fixed 16.211111 degrees, about one slot in. Completion calls
    // CompleteHandler with RotateCircleMenuShow.
    if (show)
    {
      /// 回すときは+1を
      iTween.RotateTo(stageButtonPanelObj, iTween.Hash(
                              "rotation", new Vector3(0, 0, 16.211111f),
                              "time", 1.0f,
                              "delay", 0.2f,
                              "easeType", iTween.EaseType.easeOutCubic,
                              "oncomplete", "CompleteHandler",
                              "oncompleteparams", "RotateCircleMenuShow",
                              "oncompletetarget", this.gameObject));
    }
    else
    {
      SetTouch(false);
      foreach (GameObject item in this.stageButtons)
      {
        StageButton stageButton = item.GetComponent<StageButton>();

        // 回転するようの四角が画面外に出ていたら非表示にする
        if (item.transform.position.x < 50 ||
            stageButton == null || stageButton.stageData == null)
        {
          item.SetActive(false);
        }
        else
        {
          item.SetActive(true);
        }
      }

      // Spins out by six slots (6 × 16.11111 ≈ 96.67 degrees). CompleteHandler then refills the
      // buttons and calls MenuFirstOpen, which spins the wheel back in.
      iTween.RotateAdd(stageButtonPanelObj, iTween.Hash(
                               "amount", new Vector3(0, 0, -96.666666f),
                               "time", 1.0f,
                               "easeType", iTween.EaseType.easeInBack,
                               "oncomplete", "CompleteHandler",
                               "oncompleteparams", "RotateCircleMenuHide",
                               "oncompletetarget", this.gameObject));
    }
  }

  void Announce()
  {
    // Opens a FinalAreaDialog on first entry to area 3 and to areas 6, 11, 16 and so on. The
    // stored count only rises, so each shows once and a lower area entered later shows nothing:
    // with 11 stored, area 6 is skipped.
    int areaNumber = GameData.selectAreaNumber;
    int showFirstAreaDialogPageCount =
      PlayerPrefs.GetInt("SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT");

    if (areaNumber == 3 && areaNumber > showFirstAreaDialogPageCount)
    {
      showFirstAreaDialogPageCount = areaNumber;
      PlayerPrefs.SetInt("SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT", showFirstAreaDialogPageCount);
      FinalAreaDialog.Create(areaNumber).Open();
    }
    else if (
      1 < areaNumber && areaNumber % 5 == 1 &&
      areaNumber > showFirstAreaDialogPageCount)
    {
      showFirstAreaDialogPageCount = areaNumber;
      PlayerPrefs.SetInt("SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT", showFirstAreaDialogPageCount);
      FinalAreaDialog.Create(areaNumber).Open();
    }
  }

  /// <summary>
  /// ボタンイベント登録
  /// </summary>
  /// <param name="sb">Sb.</param>
  void StageBtnAddListener(StageButton sb)
  {
    switch (sb.status)
    {
      // Buttonクラスのインタフェイス(Selectable)をInteractable(無効)にすると
      // TextMeshコンポーネント、あるいはテキストメッシュプロテクトコンポーネントのフラグが何らかの原因で変わる
      // 何が悪いのか不明のため、Buttonをenableで制御と、ステータスが一致しない場合は処理追加して動的制御にするようにしたに
      case StageButton.Status.nomal:
      case StageButton.Status.clear:
        // Only playable statuses get a click handler; other statuses leave the button without one.
        sb.button.onClick.AddListener(() =>
                                      {
                                        MoveStageButton(true, sb);
                                      });
        break;
      default:
        break;
    }

  }

  /// <summary>
  /// ステージ選択時の動き
  /// </summary>
  void MoveStageButton(bool active, StageButton sb = null)
  {
    if (active)
    {
      // Ignores taps during a wheel drag or while another selection animation runs.
      if (rotateCircle.touch.isDragging || isCantTouch)
      {
        return;
      }
      isCantTouch = true;
      SoundMgr.playSE("SE_slct_btn");
      isAnimationOpenWindow = true;

      GameData.stage = sb.stageData;
      this.selectStageBtn = sb;
      bool useDemo = SaveData.CheckFlag("SETTING_USE_PAID_DEMO");

      // The button is disabled while enlarged and is re-enabled only at the end of the close path.
      this.selectStageBtn.button.enabled = false;
      this.clickButtonPos = this.selectStageBtn.transform.localPosition;
      this.selectStageBtn.gameObject.transform.SetParent(this.singleBG.transform);
      this.selectStageBtn.gameObject.transform.SetSiblingIndex(0);
      this.selectStageBtn.ChangeScale(0, 0.3f, 0.5f, delegate
      {
      });
      // Order: shrink, move to center, grow to 8x, then open the go and back buttons, plus the
      // hint button if the paid-hint setting is on.
      this.selectStageBtn.Move(true, new Vector3(0, 0, 0), 0.3f, delegate
      {
        this.selectStageBtn.ChangeScale(1, 8f, 0.5f, delegate
        {
          iTweenEvent.GetEvent(stageGoButton, "Open").Play();
          iTweenEvent.GetEvent(stageBackButton, "Open").Play();
          stageBackButton.SetActive(true);
          if (useDemo)
          {
            iTweenEvent.GetEvent(demoButton.gameObject, "Open").Play();
            demoButton.gameObject.SetActive(true);
          }
        });
      });

      if (useDemo)
      {
        // The hint button's state and text follow whether DemoMgr.hasDemo reports a demo.
        if (!DemoMgr.hasDemo())
        {
          this.demoButton.interactable = false;
          this.demoButton.GetComponentInChildren<Text>().text = "ヒント\n無し";
        }
        else
        {
          this.demoButton.interactable = true;
          this.demoButton.GetComponentInChildren<Text>().text = "ヒント\nを見る";
        }
      }

      this.singleBG.SetActive(true);
    }
    else
    {
      // Closing reparents the button with its world position kept, then tweens it back to
      // clickButtonPos. Touch returns only after the last scale step completes.
      isCantTouch = true;
      this.selectStageBtn.gameObject.transform.SetParent(this.stageButtonPanelObj.transform, true);
      this.selectStageBtn.ChangeScale(0, 0.3f, 0.5f, delegate
      {
      });
      this.selectStageBtn.Move(false, this.clickButtonPos, 0.3f,
                               delegate
                               {
                                 this.selectStageBtn.ChangeScale(2, 1f, 0.5f,
                                  delegate
                                  {
                                    this.selectStageBtn.button.enabled = true;
                                    isCantTouch = false;
                                    SetTouch(true);
                                  });
                               });
      this.singleBG.SetActive(false);
    }
  }

  /// <summary>
  /// Receives completion messages by name: the two wheel spins from RotateCircleMenu, plus Open and
  /// Close from the overlay buttons.
  /// </summary>
  void CompleteHandler(string message)
  {
    switch (message)
    {
      case "RotateCircleMenuHide":
        this.SetStageButtons();
        this.MenuFirstOpen();
        break;
      case "RotateCircleMenuShow":

        // Touch is restored only once the tutorial has been viewed.
        if (PlayerPrefs.GetInt("LOOK_TUTORIAL", 0) != 0)
        {
          this.SetTouch(true);
        }

        foreach (GameObject item in this.stageButtons)
        {
          if (!item.GetActive())
          {
            StageButton stageButton = item.GetComponent<StageButton>();

            if (stageButton != null && stageButton.stageData != null)
            {
              item.SetActive(true);
            }
          }
        }

        break;
      case "Open":
        iTweenEvent.GetEvent(stageGoButton, "Bound").Play();
        isAnimationOpenWindow = false;
        break;
      case "Close":
        // Close ends the overlay by sending the selected button back to the wheel.
        this.MoveStageButton(false);
        isAnimationCloseWindow = false;
        break;
      default:
        break;
    }
  }



  /// <summary>
  /// ヒント関連のボタンを押したときの処理。
  /// </summary>
  /// <param name="type">ヒントを見るか、ヒント表示設定の切り替えか。</param>
  public void OnClickBtn(string type)
  {
    switch (type)
    {
      case "Demo":
        // Paid hint: confirming runs pointConsumption(true), which spends a drink, sets the paid
        // demo and starts the stage.
        Dialog dialog = Dialog.Create("ヒントを見る",
                      "ステージをクリアする\nヒントになる動画を\n見ることができます。\n\n消費ドリンク　１本", false, "Dialog");
        dialog.SetPositiveButton("見る", (() =>
        {
          StartCoroutine(this.pointConsumption(true));
        }), true);
        dialog.SetNegativeButton("見ない", null, true);
        dialog.Open(0.5f);
        break;
      case "AlwaysDemo":
        // Toggles whether the hint button appears in the overlay.
        SaveData.ChangeFlag("SETTING_USE_PAID_DEMO");
        break;
      default:
        break;
    }
  }

  public void OnClickStartBtn()
  {
    if (!this.isClickStartBtn)
    {
      this.isClickStartBtn = true;

      // Area 1 plays free; other areas cost one drink.
      if (GameData.selectAreaNumber > 1)
      {
        StartCoroutine(this.pointConsumption());
      }
      else
      {
        StartCoroutine(this.GameStart());
      }
    }
  }

  public void OnClickBackBtn()
  {
    if (!this.isAnimationCloseWindow && !this.isAnimationOpenWindow)
    {
      isAnimationCloseWindow = true;
      // Bound, started when Open completes, is stopped before the close tweens play.
      iTweenEvent.GetEvent(this.stageGoButton, "Bound").Stop();
      iTweenEvent.GetEvent(this.stageGoButton, "Close").Play();
      iTweenEvent.GetEvent(this.stageBackButton, "Close").Play();

      if (SaveData.CheckFlag("SETTING_USE_PAID_DEMO"))
      {
        iTweenEvent.GetEvent(this.demoButton.gameObject, "Close").Play();
      }
    }
  }

  public void OnClickAddPointBtn()
  {
    LifeMgr.OpenMovieDialog(this);
  }

  public void OnClickTutorialBtn()
  {
    // Ignores repeat taps; the flag is not reset in this class.
    if (isPushedTutorialBtn)
    {
      return;
    }

    isPushedTutorialBtn = true;
    gameMgr.playSE("SE_stage_go");

    // Marks the tutorial viewed before loading, which lifts the SetTouch lock and the tutorial
    // filter on the next menu visit.
    PlayerPrefs.SetInt("LOOK_TUTORIAL", 1);
    GameData.stages = GameData.appData.tutorialStages;
    GameData.stage = GameData.stages[0];
    gameMgr.loadStage(GameData.stage.number, 0, "Stage");
  }

  IEnumerator pointConsumption(bool isDemo = false)
  {
    // Consume(1) reports whether a drink was paid. On failure the movie dialog opens and the start
    // guard is reset so the player can try again.
    if (LifeMgr.Consume(1))
    {
      if (isDemo)
      {
        DemoMgr.Set(DemoMgr.Type.paid);
      }

      yield return StartCoroutine(this.GameStart());
    }
    else
    {
      LifeMgr.OpenMovieDialog(this);
      this.isClickStartBtn = false;
    }
  }

  IEnumerator GameStart()
  {
    gameMgr.playSE("SE_stage_go");
    // The selected button's status and listener are refreshed before the one-second wait.
    this.selectStageBtn.SetStatus();
    StageBtnAddListener(this.selectStageBtn);


    yield return new WaitForSeconds(1.0f);

    // Saved as "area,stage", the format Start splits on the comma during a later first visit.
    PlayerPrefs.SetString(
      "Final_Playing_Area_Stage",
      GameData.selectAreaNumber + "," + GameData.stage.number);

    gameMgr.loadStage(this.selectStageBtn.stageData.number, 0, "Stage");

    yield return null;
  }

  #region 「デバッグ」

  public void OnClickAllStageClearButton(string type)
  {
    // Debug: marks stages cleared by type, then refreshes the buttons, area rows, life display and
    // bonuses.
    gameMgr.StageClearAll(type);

    this.SetStageButtons();
    this.areaScrollView.SetRows(0);

    this.lifeObj.GetComponent<Life>().FirstOpen();
    this.CheckBonus();
  }

  public void OnClickLifeRecoveryButton(int point)
  {
    LifeMgr.Recovery(point, true);
  }

  public void OnClickLifeConsumeButton()
  {
    // Consumes the whole stored USER_LIFE count, or 0 if the key is absent.
    LifeMgr.Consume(
      PlayerPrefs.GetInt("USER_LIFE", 0));
  }

  #endregion


  #region プロパティ

  void SetTouch(bool isTouch)
  {
    // Until LOOK_TUTORIAL is set, every call turns touch off whatever the argument.
    if (PlayerPrefs.GetInt("LOOK_TUTORIAL", 0) == 0)
    {
      isTouch = false;
    }

    rotateCircle.isRotate = isTouch;
    areaScrollView.isCantTouch = !isTouch;

    if (!isTouch)
    {
      // Every call that turns touch off also resets the wheel's stored Z difference.
      rotateCircle.ResetDiffZ();
    }
  }

  #endregion

  public void ResetAreaPageIndex()
  {
    MenuScene.areaPageIndex = 0;
  }

}
