/*
 * Animates a tutorial hand pointer over the stage. StartMove resets the hand and branches on
 * Pattern. single activates the first tutorial cube. double_ starts a chain in which
 * MissionMoveOne tweens the hand, the tween's completion calls CompleteHandler, and the handler
 * advances moveNum and restarts the coroutine, walking the hand over each cube in
 * tutorialMgr.firstCubes before a final tilt, cubeMgr.Success and hiding. doubleS only places the
 * hand, and swipe slides it down while rotating the stage, then invokes callback. moveNum is the
 * state shared by the coroutine and the handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MissionHand : StageUser
{
    //元の画面サイズ
    private const int DEF_SCREEN_WIDTH = 254;
    private const int DEF_SCREEN_HEIGHT = 452;

    /// <summary>移動するキューブの番号</summary>
    private int moveNum = 0;
    /// <summary>移動できるか</summary>
    public bool canMove = false;

    [SerializeField]
    private TutorialMgr tutorialMgr;
    [SerializeField]
    private Sprite[] handSprites;

    private static Dictionary<String, int> yx;

    /// <summary>
    /// These are local positions, assigned to transform.localPosition.
    /// </summary>
    private Vector3 START_POS_ONE = new Vector3(25.0f, 330.0f, 0f);         // 最初の時の移動開始位置
    private Vector3 START_POS_TWO = new Vector3(0.0f, 390.0f, 0f);          // 回転時の移動開始位置

    public UnityAction callback;

    /// <summary>StartMove の指の動き</summary>
    public enum Pattern { single, double_, doubleS, swipe }

    /**
	* ミッション開始
	*/
    public void StartMove(Pattern type)
    {
        // 初期化
        gameObject.SetActive(true);
        moveNum = 0;
        gameObject.transform.localRotation = Quaternion.identity;
        // Stops tweens still running on the hand, so an earlier run can neither keep moving it nor
        // fire CompleteHandler.
        iTween.Stop(gameObject);

        // ミッションタイプによって移動
        switch (type)
        {
            case Pattern.single:
                // 移動準備
                gameObject.transform.localPosition = START_POS_ONE;
                gameObject.GetComponent<Image>().sprite = handSprites[0];
                // キューブ移動制御
                SoundMgr.playSE("SE_cube_touch");
                // moveNum was just reset to 0, so this picks the first tutorial cube.
                int cubeId = tutorialMgr.firstCubes[moveNum];
                stageScene.cubeMgr.AddActiveCubes(cubeId);
                break;
            case Pattern.double_:
                // 横に移動する
                StartCoroutine(MissionMoveOne());
                break;
            case Pattern.doubleS:
                // 回転の移動準備
                gameObject.transform.localPosition = START_POS_TWO;
                gameObject.GetComponent<Image>().sprite = handSprites[1];
                break;
            case Pattern.swipe:
                // 回転して戻す
                StartCoroutine(MissionMoveTwo());
                break;
        }
    }

    /**
	* キューブの横移動
	*/
    IEnumerator MissionMoveOne()
    {
        SoundMgr.playSE("SE_cube_touch");
        // モーション
        if (moveNum < tutorialMgr.firstCubes.Length)
        {
            // Each step activates the cube at moveNum before moving the hand on.
            int id = tutorialMgr.firstCubes[moveNum];
            stageScene.cubeMgr.AddActiveCubes(id);
        }

        Vector3 amount;
        if (moveNum < tutorialMgr.firstCubes.Length)
        {
            // The offsets scale with the screen; at the 254×452 size in the constants above, diffX
            // is 16 and diffY is 7.
            float diffX = 0.062992126f * Screen.width;
            float diffY = 0.015486726f * Screen.height;
            // The steps trace four legs: steps 0–3 go left and up, 4–7 right and up, 8–11 right
            // and down, and 12 onward left and down.
            if (moveNum < 4)
            {
                amount = new Vector3(-diffX, diffY, 0);
            }
            else if (moveNum < 8)
            {
                amount = new Vector3(diffX, diffY, 0);
            }
            else if (moveNum < 12)
            {
                amount = new Vector3(diffX, -diffY, 0);
            }
            else
            {
                amount = new Vector3(-diffX, -diffY, 0);
            }

            // When this move completes, iTween calls CompleteHandler("MissionMoveOne") on this
            // object, which increments moveNum and starts the next step.
            iTween.MoveAdd(gameObject, iTween.Hash("amount", amount, "time", 0.2f,
                "easeType", iTween.EaseType.linear, "oncomplete", "CompleteHandler",
                "oncompleteparams", "MissionMoveOne", "oncompletetarget", gameObject));

        }
        else if (moveNum == tutorialMgr.firstCubes.Length)
        {
            // Once every cube has been visited, the hand tilts instead of moving. The completion
            // of that tilt reaches CompleteHandler with moveNum no longer below the length, so the
            // chain stops.
            amount = new Vector3(30f, 0f, -30f);

            iTween.RotateAdd(gameObject, iTween.Hash("amount", amount, "time", 0.2f,
                "isLocal", true, "easeType", iTween.EaseType.easeOutCirc, "oncomplete", "CompleteHandler",
                "oncompleteparams", "MissionMoveOne", "oncompletetarget", gameObject));
        }

        // 最後
        if (moveNum == tutorialMgr.firstCubes.Length)
        {
            // Reached only on the last step, so Success is called once per chain. The hand is then
            // hidden after 1 second, with its rotation reset.
            stageScene.cubeMgr.Success();
            yield return new WaitForSeconds(1);
            gameObject.SetActive(false);
            transform.localRotation = Quaternion.identity;
        }
    }

    /**
	* テーブルを回転
	*/
    IEnumerator MissionMoveTwo()
    {
        // 画面サイズによって場所を調整
        float diffY = 0.26548672f * Screen.height;

        // 初期位置にセット
        gameObject.transform.localPosition = START_POS_TWO;
        yield return new WaitForSeconds(0.5f);

        // diffY is 120 at the reference height of 452. The hand slides down over 3 s while the
        // stage rotates for the same time. Only the hand tween has an oncomplete, so callback
        // fires once.
        iTween.MoveAdd(gameObject, iTween.Hash("y", -diffY, "time", 3.0f, "isLocal", true,
            "easeType", iTween.EaseType.linear, "oncomplete", "CompleteHandler", "oncompleteparams",
            "MissionMoveTwo", "oncompletetarget", gameObject));
        iTween.RotateAdd(stageScene.stage.gameObject, iTween.Hash("amount", new Vector3(-130f, 0f, -130f), "time", 3.0f, "isLocal", true,
            "easeType", iTween.EaseType.linear));
    }

    /**
	* 移動完了時に呼ばれる処理
	*/
    private void CompleteHandler(string message)
    {
        switch (message)
        {

            case "MissionMoveOne":
                // This guard keeps the final tilt's completion from advancing past the last cube.
                if (moveNum < tutorialMgr.firstCubes.Length)
                {
                    moveNum++;
                    StartCoroutine(MissionMoveOne());
                }
                break;
            case "MissionMoveTwo":
                // callback is optional; with none assigned, the swipe just ends.
                if (callback != null)
                {
                    callback();
                }
                break;
        }
    }
}
