/*
 * Colours a row of stamina images from the count saved under the PlayerPrefs key "USER_LIFE", and
 * can also animate chosen images when stamina is used or restored. Images whose index is below the
 * count get MyColor.MainA and the rest get MyColor.MainB. Setting starts Consume for type 1 or
 * Recovery for type 2 on the given indexes and then recolours the row. Start calls Setting with
 * its defaults, so the first pass only recolours.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
/**
 * スタミナ表示スクリプト
 */
public class LifeGuage : MonoBehaviour
{

    [SerializeField]
    private List<Image> lifeImages;         // スタミナ画像リスト
    [SerializeField]
    private Text recoveryTimeText;          // スタミナ回復残り時間Text

    // Use this for initialization
    void Start()
    {
        Setting();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Type 0 only recolours. Types 1 and 2 need changes to be a non-null array of valid indexes
    /// into lifeImages, because the coroutines read changes.Length and index lifeImages with each
    /// entry.
    /// </summary>
    public void Setting(int type = 0, int[] changes = null)
    {
        // A missing key reads as 0, so every image gets MainB.
        int nowStamina = PlayerPrefs.GetInt("USER_LIFE", 0);


        if (type == 1)
        {
            // 消費
            StartCoroutine(Consume(changes));
        }
        else if (type == 2)
        {
            // 増加
            StartCoroutine(Recovery(changes));
        }

        // スタミナ表示
        for (int i = 0; i < lifeImages.Count; i++)
        {
            Image img = lifeImages[i];
            // For example, with nowStamina 3 and five images, indexes 0 to 2 get MainA and 3 to 4
            // get MainB.
            if (i < nowStamina)
            {
                img.color = MyColor.MainA;
            }
            else
            {
                img.color = MyColor.MainB;
            }
        }
    }


    /**
	* スタミナ消費
	* */
    private IEnumerator Consume(int[] changes)
    {
        for (int i = 0; i < changes.Length; i++)
        {
            Image image = lifeImages[changes[i]];
            // The first tween shrinks the image to half size over 1 second. The second has a 1
            // second delay and grows it back, so each pulse lasts 2 seconds. Both ignore the time
            // scale, so they still run while the game is paused.
            iTween.ScaleTo(image.gameObject, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 1.0f), "easeType", iTween.EaseType.easeOutCubic, "time", 1, "ignoretimescale", true));
            iTween.ScaleTo(image.gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "time", 1, "easeType", iTween.EaseType.easeInCubic, "delay", 1, "ignoretimescale", true));
        }

        // The coroutine yields only once; the tweens run on their own after it ends.
        yield return null;
    }

    /**
	* スタミナ回復
	* */
    private IEnumerator Recovery(int[] changes)
    {

        // 初期位置を変える
        Vector3[] positions = new Vector3[changes.Length];
        // The first pass records every home position before moving anything, because the second
        // pass tweens each image back to positions[i].
        for (int i = 0; i < changes.Length; i++)
        {
            Image image = lifeImages[changes[i]];
            positions[i] = image.gameObject.transform.localPosition;
            // Each image starts ten times larger, shifted by (-100, -500), and hidden, so it
            // cannot be seen before its turn comes.
            image.gameObject.transform.localScale = new Vector3(10f, 10f, 10f);
            image.gameObject.transform.localPosition += new Vector3(-100f, -500f, 0);
            image.enabled = false;
        }
        // ボタンを大きく表示して、小さく移動する
        for (int i = 0; i < changes.Length; i++)
        {
            Image image = lifeImages[changes[i]];
            image.enabled = true;
            iTween.ScaleTo(image.gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "time", 0.5f, "easeType", iTween.EaseType.easeOutCubic, "ignoretimescale", true));
            iTween.MoveTo(image.gameObject, iTween.Hash("position", positions[i], "time", 0.5f, "isLocal", true, "easeType", iTween.EaseType.easeOutCubic, "ignoretimescale", true));
            // The half-second wait staggers the images: with three indexes, the last one starts at
            // 1.0 s and lands at 1.5 s.
            yield return new WaitForSeconds(0.5f);
        }
        yield return null;
    }
}
