/*
 * Provides the editing screen for the stage selected by GameData.stageIndex. Awake selects and
 * displays that stage, finds the scene's Stage and Creator objects and hides the canvas. Start
 * shows the canvas only after CubeCreator reports that the cubes are built. The stage, area and
 * mission buttons save the live edits into GameData.stage, move the shared index with wrap-around
 * and reload this scene. The reloaded scene then reads the new index. isNext and missionName carry
 * a mission step through the recursive calls of SetStageData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;
using SmartLocalization;
using Photon;

public class StageMaker : SceneBase
{

    [SerializeField]
    Text stageDataText;

    [SerializeField]
    Text missionText;

    [SerializeField]
    Text stageDifficultyText;

    [SerializeField]
    GameObject canvasObj;

    [SerializeField]
    GameObject backAreaButtonObj;

    [SerializeField]
    GameObject nextAreaButtonObj;

    [SerializeField]
    ModelEdit modelEdit;

    [SerializeField]
    CubeEdit cubeEdit;

    [SerializeField]
    DemoEdit demoEdit;

    [HideInInspector]
    public GameObject creatorObj;

    [HideInInspector]
    public Stage stage;

    public LayerMask touchMask = 0;

    [HideInInspector]
    public CubeCreator cubeCreator;

    //  MISSION切り替えで前後どちらに切り替えたかの判断用
    private bool isNext;

    [HideInInspector]
    public bool isEditModel;

    [HideInInspector]
    public bool isEditCube;

    [HideInInspector]
    public bool isEditDemo;

    /// <summary>
    /// Holds the mission of the stage where a mission step began, and is empty when no step is
    /// running. It is an instance field, so the StageMaker created by the reload always starts with
    /// it empty.
    /// </summary>
    private string missionName = string.Empty;


    protected override void Awake()
    {
        base.Awake();

        // Awake passes false and OnDestroy passes true, so the banner call is paired with this
        // scene's lifetime.
        AdMgr.Banner(false);

        StageScene.stageState = StageScene.StageState.ready;

        gameMgr.setPlayerSize(1);
        SetStageData(GameData.stageIndex);

        // Both tagged objects must exist in the scene, because the results are used at once
        // without a null check.
        stage = GameObject.FindGameObjectWithTag("Stage").GetComponent<Stage>();
        creatorObj = GameObject.FindGameObjectWithTag("Creator");
        cubeCreator = creatorObj.GetComponent<CubeCreator>();

        // The canvas stays hidden until the coroutine in Start sees that cube creation has
        // finished.
        canvasObj.SetActive(false);
    }


    protected override void Start()
    {
        base.Start();

        StartCoroutine(StartAfterCubeCreated(() =>
        {
            canvasObj.SetActive(true);

            // 前後area切り替えボタンを表示
            if (GameData.stages.Count < GameData.PAGE_STAGE_SIZE)
            {
                backAreaButtonObj.SetActive(false);
                nextAreaButtonObj.SetActive(false);
            }
            else if (!backAreaButtonObj.GetActive())
            {
                backAreaButtonObj.SetActive(true);
                nextAreaButtonObj.SetActive(true);
            }

        }));
    }

    protected override void Update()
    {
        base.Update();

        AppUtil.DeviceBackButton(() =>
        {
            OnClickButton("Editor");
        });
    }

    void OnDestroy()
    {
        AdMgr.Banner(true);
    }

    /// <summary>
    /// Polls the static flag every 0.2 s and then waits one more 0.2 s, so the callback runs at
    /// least 0.2 s after creation ends.
    /// </summary>
    protected IEnumerator StartAfterCubeCreated(UnityEngine.Events.UnityAction callback)
    {
        while (!CubeCreator.isFinishCreateCube)
        {
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(0.2f);
        callback();
        yield return null;
    }

    /// <summary>
    /// Wraps the index once in either direction. With 10 stages, -1 becomes 9 and 10 becomes 0. A
    /// single wrap only covers indexes from -Count to 2*Count-1, which area jumps of
    /// PAGE_STAGE_SIZE depend on.
    /// </summary>
    void SetStageData(int index = 0)
    {
        if (index < 0)
        {
            GameData.stageIndex = GameData.stages.Count + index;
        }
        else if (index < GameData.stages.Count)
        {
            GameData.stageIndex = index;
        }
        else
        {
            GameData.stageIndex = index - GameData.stages.Count;
        }
        GameData.stage = GameData.stages[GameData.stageIndex];

        // missionの切替時
        if (missionName.Length > 0)
        {
            //  もとのmissionに戻った場合は空文字を格納
            if(missionName.Equals(GameData.stage.mission))
            {
                missionName = string.Empty;
            }
            else
            {
                if (isNext)
                {
                    // The raw index is passed on, and the wrap at the top keeps it in range, so
                    // the search can pass the end of the list and continue from the start.
                    SetStageData(++index);
                }
                else
                {
                    SetStageData(--index);
                }
            }
        }
        // Runs at every recursion level. Each outer call sees the same final GameData.stage that
        // the innermost call set.
        SetUI();
    }

    void SetUI()
    {
        string areaName = GameData.stage.type;

        if (GameData.stage.type.Equals("single"))
        {
            // areaNum is 1-based, so area 1 reads areas[0]. Other stage types show their type
            // string as the area name.
            areaName = GameData.appData.areas[GameData.stage.areaNum - 1].name;
        }
        stageDataText.text = areaName + GameData.stage.number.ToString() + " " + Const.MISSION_NAMES[GameData.stage.mission];
        missionText.text = GameData.stage.message;
        stageDifficultyText.text = "難易度：" + GameData.stage.difficult.ToString();
    }

    public void OnClickChangeStageBtn(string moveType)
    {
        // Scene edits must be written into GameData.stage before the index moves, or the reload
        // would discard them.
        UpdateStageData();

        // missionの初期化
        missionName = string.Empty;

        int moveValue = 0;
        switch (moveType)
        {
            case "NextStage":
                moveValue = 1;
                break;
            case "NextArea":
                moveValue = GameData.PAGE_STAGE_SIZE;
                break;
            case "BackStage":
                moveValue = -1;
                break;
            case "BackArea":
                moveValue = -GameData.PAGE_STAGE_SIZE;
                break;

            // MISSION Change
            case "NextMission":
                moveValue = 1;
                // 現在のmissionを格納
                missionName = GameData.stage.mission;
                isNext = true;
                break;

            case "BackMission":
                moveValue = -1;
                // 現在のmissionを格納
                missionName = GameData.stage.mission;
                isNext = false;
                break;
        }

        // Only the static GameData values survive the reload. The new StageMaker's Awake calls
        // SetStageData again with the index stored here.
        SetStageData(GameData.stageIndex + moveValue);
        gameMgr.loadScene("Reload");
        gameMgr.loadScene("StageMaker");
    }

    // 各種ボタン押下時の処理
    public void OnClickButton(string type)
    {
        switch (type)
        {
            // ステージ資材編集
            case "EditModel":
                modelEdit.Set(true);
                break;

            // キューブ編集
            case "EditCube":
                cubeEdit.Set(true);
                break;

            // 実演設定
            case "EditDemo":
                demoEdit.Set(true);
                break;

            // ステージビルダーに戻る
            case "Editor":
                UpdateStageData();
                gameMgr.loadScene("StageBuilder");
                break;

            // プレイボタン
            case "StagePlay":
                UpdateStageData();
                gameMgr.loadStage(GameData.stage.number, GameData.stage.areaNum, "Stage");
                break;

            // 実演ボタン
            case "DemoPlay":
                // Without recorded demos the button does nothing and nothing is saved.
                if (GameData.stage.demos.Count > 0)
                {
                    UpdateStageData();
                    DemoMgr.type = DemoMgr.Type.nomal;
                    gameMgr.loadStage(GameData.stage.number, GameData.stage.areaNum, "Stage");
                }
                break;

            // サーバーへ送信
            case "Send":
                UpdateStageData();
                gameMgr.SendData(false);
                break;

            // Copy stage
            case "CopyStage":
                UpdateStageData();
                GameMgr.CreateStage(true);
                // Selects the last entry of GameData.stages after CreateStage, so the reloaded
                // editor opens on it.
                SetStageData(GameData.stages.Count - 1);
                gameMgr.loadScene("Reload");
                gameMgr.loadScene("StageMaker");
                break;
        }
    }

    void UpdateStageData()
    {
        // Copies every creator's live data into the current stage. Every navigating button calls
        // this first so that edits persist across scene loads.
        GameData.stage.cube = cubeCreator.GetData();
        GameData.stage.charactors = CharactorCreator.GetDatas();
        GameData.stage.balls = BallCreator.GetDatas();
        GameData.stage.contents = ContentCreator.GetDatas();
        GameData.stage.items = ItemCreator.GetDatas();
        GameData.stage.targets = TargetCreator.GetDatas();
        GameData.stage.enemies = EnemyPhotonCreator.GetDatas();
    }

}
