/*
 * Plays scripted hand demonstrations described by DemoData. Play stores the callback and picks a
 * coroutine by data.key. Each coroutine waits data.delay, animates, hides the finger images and
 * then calls the stored callback. "enclose" traces the hand across a list of cube ids, makes each
 * cube active and finally reports success to the cube manager. "rotate" flashes an arrow while the
 * stage turns to angles parsed from data.value. Any other key starts nothing, so the callback is
 * never called.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

/// <summary>
/// デモ用の指
/// </summary>
public class DemoHand : StageUser
{

    [SerializeField]
    private Image oneFinger;

    [SerializeField]
    private Image twoFinger;

    [SerializeField]
    private Image arrow;

    /// <summary>
    /// Cached in Awake; Enclose sets and tweens it to screen points of cubes.
    /// </summary>
    private RectTransform handRTF;

    /// <summary>
    /// Only one callback is kept: calling Play again before a demo ends replaces it, and the
    /// earlier demo then calls the newer callback.
    /// </summary>
    private UnityAction callback;

    protected override void Awake()
    {
        base.Awake();

        handRTF = GetComponent<RectTransform>();

        // All overlays start hidden, and each coroutine turns on only what it needs.
        oneFinger.enabled = false;
        twoFinger.enabled = false;
        arrow.enabled = false;
    }

    /// <summary>
    /// デモデータを元にデモを再生
    /// </summary>
    /// <param name="data">Data.</param>
    public void Play(DemoData data, UnityAction callback)
    {
        this.callback = callback;

        switch (data.key)
        {
            case "enclose":
                StartCoroutine(Enclose(data));
                break;
            case "rotate":
                StartCoroutine(RotateCube(data));
                break;
        }
    }

    /// <summary>
    /// キューブを囲む
    /// </summary>
    /// <returns>The enclose.</returns>
    IEnumerator Enclose(DemoData data)
    {

        yield return new WaitForSeconds(data.delay);

        gameObject.SetActive(true);

        oneFinger.enabled = true;
        twoFinger.enabled = false;

        // Clears any rotation left on the hand before it starts tracing.
        handRTF.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

        // data.value holds the cube ids to visit, in order.
        int[] ids = DemoData.SplitAndParse(data.value);

        for (int i = 0; i < ids.Length; i++)
        {
            var id = ids[i];

            // Ids at or beyond the cube count are skipped with no wait.
            if (id < stageScene.cubeMgr.creator.cubes.Count)
            {

                stageScene.cubeMgr.AddActiveCubes(id);

                // Time is split by the full id count, skipped ids included. For example, data.time
                // 2 with four ids gives 0.5 s per step, so a skipped id shortens the whole demo.
                float time = data.time / ids.Length;

                // Converts the cube's world position to screen pixels through the main camera, and
                // that point is used directly as the hand's position.
                Vector3 v = RectTransformUtility.WorldToScreenPoint(Camera.main, stageScene.cubeMgr.creator.cubes[id].gameObject.transform.position);

                // The first cube snaps the hand into place, and each later cube is reached by a
                // linear tween from the previous one.
                if (i > 0)
                {
                    handRTF.DOMove(v, time).SetEase(Ease.Linear).Play();
                }
                else
                {
                    handRTF.position = v;
                }
                yield return new WaitForSeconds(time);
            }
        }

        // Called after the loop even if every id was skipped.
        stageScene.cubeMgr.Success();

        oneFinger.enabled = false;
        twoFinger.enabled = false;

        callback();
    }

    /// <summary>
    /// キューブを回転
    /// </summary>
    /// <returns>The cube.</returns>
    IEnumerator RotateCube(DemoData data)
    {

        yield return new WaitForSeconds(data.delay);

        // The flash runs alongside the rotation and is stopped once data.time has passed.
        Coroutine flash = StartCoroutine(UIUtil.Flash(arrow, 0.5f));

        // The parsed vector is used as local Euler angles for the stage.
        Vector3 v = VectorBuilder.BuildV3(data.value); 
        // RotateMode.Fast turns along the shortest path to the target angles.
        stageScene.stage.gameObject.transform.DOLocalRotate(v, data.time, RotateMode.Fast).SetEase(Ease.Linear).Play();

        yield return new WaitForSeconds(data.time);

        StopCoroutine(flash);
        // Hidden explicitly because stopping the flash coroutine can leave the arrow in either
        // state.
        arrow.enabled = false;
        oneFinger.enabled = false;
        twoFinger.enabled = false;

        callback();
    }
}
