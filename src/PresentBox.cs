/*
 * A treasure box that begins as a button. Start shows the button, hides the box and lid images,
 * and wires clicks to Select, which swaps to the box view and bounces the lid and box together.
 * Open is a coroutine that, after a delay, wobbles and lifts the lid while pulsing the whole
 * object, then throws the lid upward and plays the opening sound.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PresentBox : MonoBehaviour
{
    public RectTransform rectTF;             // このオブジェクトのRectTrasnformを参照するために保持
    public Button button;                    // ボタン
    [SerializeField]
    private RectTransform boxRTF;            // 宝箱の参照
    [SerializeField]
    private RectTransform lidRTF;            // 宝箱の蓋の参照

    public int number;                       // 何番目の宝箱か

    private void Start()
    {
        SwitchButton(true);

        // ボタン処理を追加
        button.onClick.AddListener(() =>
        {
            // 選択した時の処理を実行する
            Select();
        });
    }

    /**
     * ボタン切り替え
     * 
     **/
    public void SwitchButton(bool isUseButton)
    {
        button.gameObject.SetActive(isUseButton);

        // The box and lid are visible exactly when the button is hidden.
        boxRTF.gameObject.SetActive(!isUseButton);
        lidRTF.gameObject.SetActive(!isUseButton);
    }

    /**
     * 宝箱選択時の処理
     * 
     **/
    public void Select()
    {
        SwitchButton(false);
        // アニメーションを再生
        Sequence seq = DOTween.Sequence();

        // Join makes the box bounce at the same time as the lid, over the same 1 second.
        seq.Append(lidRTF.DOPunchPosition(new Vector3(0f, 50f, 0f), 1.0f, 3, 0f).SetEase(Ease.Linear));
        seq.Join(boxRTF.DOPunchPosition(new Vector3(0f, 40f, 0f), 1.0f, 3, 0f).SetEase(Ease.Linear));
    }

    /**
     * 宝箱を開く
     * 
     **/
    public IEnumerator Open()
    {

        // アニメーションを再生
        Sequence seq = DOTween.Sequence();
        seq.Append(lidRTF.DOPunchRotation(new Vector3(0, 0, 15), 0.8f, 5, 0f).SetEase(Ease.Linear));
        seq.Join(lidRTF.DOLocalMoveY(20f, 0.8f).SetRelative().SetEase(Ease.Linear));
        // Four yoyo loops of 0.15 s go up, down, up, down, so the pulse lasts 0.6 s and ends at
        // the starting scale.
        seq.Join(rectTF.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.15f).SetEase(Ease.OutSine).SetLoops(4, LoopType.Yoyo));

        // This sequence starts at 1.5 s and runs 0.8 s, ending at 2.3 s, which is exactly when the
        // delayed lid throw below begins.
        seq.SetDelay(1.5f);

        // 蓋を時間差で飛ばす
        seq = DOTween.Sequence();
        seq.Append(lidRTF.DOLocalMoveY(1500f, 0.5f).SetRelative().SetEase(Ease.OutQuad));
        seq.SetDelay(2.3f);

        // The wait matches the first sequence's delay, so the sound plays as the wobble starts;
        // the coroutine ends before the lid throw runs.
        yield return new WaitForSeconds(1.5f);
        SoundMgr.playSE("SE_box_open");

    }
}
