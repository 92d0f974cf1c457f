/*
 * Offers to extend the remaining time by the given seconds in exchange for watching a rewarded
 * video. Create instantiates the prefab, writes the message, stores both callbacks and wires the
 * buttons. Play either shows a no-network dialog or starts the video through the inherited au, and
 * close runs skipCallback and destroys the dialog. The video outcome arrives in
 * MovieRewardCallback, which maps the status code to Result; Result calls finishCallback or
 * skipCallback and then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TimeUpDialog : AdfurikunMovieRewardBehaviour
{
    public Text messageText;
    public Button playButton;
    public Button closeButton;
    public UnityAction finishCallback;
    public UnityAction skipCallback;

    public static TimeUpDialog Create(int time, UnityAction finishCallback = null, UnityAction skipCallback = null)
    {
        GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialog/TimeUpDialog"));
        TimeUpDialog dialog = dialogObj.GetComponent<TimeUpDialog>();
        dialog.messageText.text = "動画を見ると残り時間が\n" + time + "秒延長されます";
        dialog.finishCallback = finishCallback;
        dialog.skipCallback = skipCallback;

        dialog.playButton.onClick.AddListener(() =>
        {
            SoundMgr.playSE("SE_slct_btn");

            // Reachability is checked before requesting the video, and the dialog stays open if
            // the network is missing.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Dialog.Create("ネットワークが見つかりません", "動画広告を見るためにはネットワークに接続されている必要があります。").Open(0.5f);
            }
            else
            {
                dialog.au.playMovieReward();
            }
        });
        dialog.closeButton.onClick.AddListener(() =>
        {
            SoundMgr.playSE("SE_back_btn");
            // This uses the captured Create parameter, not the dialog's field, so reassigning
            // dialog.skipCallback later does not change the close button.
            if (skipCallback != null)
                skipCallback();

            Destroy(dialog.gameObject);
            Destroy(dialog);
        });

        return dialog;
    }

    public override void Awake()
    {
        base.Awake();
        // The close button starts at zero scale and stays invisible until something else scales it
        // up. base.Awake runs first.
        closeButton.transform.localScale = new Vector3(0f, 0f, 1f);
    }

    public void Result(bool isLook = false)
    {
        if (isLook)
        {
            if (finishCallback != null)
            {
                finishCallback();
            }
        }
        else
        {
            if (skipCallback != null)
                skipCallback();
        }
        Destroy(this.gameObject);
        Destroy(this);
    }



    /// <summary>
    /// 動画再生後のリワード処理コールバック
    /// </summary>
    public override void MovieRewardCallback(System.Collections.ArrayList vars)
    {
        base.MovieRewardCallback(vars);

        // vars[0] is unboxed as an int. Codes 0 and 3 count as watched and 4 as skipped. Any other
        // code leaves the dialog open.
        switch ((int)vars[0])
        {
            case 0:
                Result(true);
                break;

            case 3:
                Result(true);
                break;

            case 4:
                Result(false);
                break;
        }
    }
}
