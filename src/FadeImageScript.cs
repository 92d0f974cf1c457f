/*
 * Fades a UI Image's alpha between zero and its authored alpha with iTween value tweens,
 * optionally alternating forever. Start saves the image's original color, optionally zeroes its
 * alpha, and can schedule the first fade by method name. Each fade reports back to CompleteHandler
 * with its own name, and FadeWithWait then starts the opposite fade. endWaitTime is inserted only
 * before the fade that restarts the cycle. SetValue rebuilds the color on every tween step from
 * the saved RGB.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FadeImageScript : MonoBehaviour {
    // 点滅させるオブジェクト
    [SerializeField]
    private Image image;
	// オブジェクトの色
	private Color imageColor;

    [SerializeField]
    private float startDelayTime;
    // フェードインする時間
    [SerializeField]
    private float fadeInTime;
	// フェードアウトする時間
	[SerializeField]
	private float fadeOutTime;
    // フェードインする前の待ち時間
    [SerializeField]
    private float inDelayTime;
	// フェードアウトする前の待ち時間　
	[SerializeField]
	private float outDelayTime;
    // フェードが終わってから次のフェードが始まるまでの待ち時間
    [SerializeField]
    private float endWaitTime;
    // 永続的ループするか
    [SerializeField]
    private bool isLoop = true;
    // 開始時にループが始まるか
    [SerializeField]
    private bool isAutoStart;
    // 開始時にフェードインを使用するか
    [SerializeField]
    private bool isStartToFadeIn = true;

    // Use this for initialization
    void Start () {
		imageColor = image.color;
        // FadeIn開始からのフェードかどうか判定し始点を設定
        if (isStartToFadeIn) image.color = new Color (imageColor.r, imageColor.g, imageColor.b, 0);
        if (isAutoStart) {
            // Invoke finds the method by its string name, so renaming FadeIn or FadeOut breaks
            // this without a compile error.
            if (isStartToFadeIn) Invoke ("FadeIn", startDelayTime);
            else Invoke ("FadeOut", startDelayTime);
        }
	}

    // フェード完了時のコールバック
    void CompleteHandler(string message) {
        // With isLoop off, the chain stops after one fade.
        if (!isLoop) return;
        // 反対のフェードを開始
        StartCoroutine(FadeWithWait(message));
    }

    /// <summary>
    /// The pause sits before the fade the cycle started with. With isStartToFadeIn true the order
    /// is FadeIn, FadeOut, wait, FadeIn, and so on. With it false the order is FadeOut, FadeIn,
    /// wait, FadeOut.
    /// </summary>
    IEnumerator FadeWithWait (string message) {
        switch(message) {
            case "FadeIn":
                // フェードアウト開始からの場合は、停止時間を挿入しフェードアウトに移行
                if(!isStartToFadeIn) yield return new WaitForSeconds(endWaitTime);
                FadeOut();
                break;
            
            case "FadeOut":
                if(isStartToFadeIn) yield return new WaitForSeconds(endWaitTime);
                FadeIn();
                break;
        }
    }

    public void FadeIn () {
        // iTween calls onupdate with each interpolated value and oncomplete on the target with the
        // oncompleteparams string. That string is how FadeWithWait knows which fade finished.
        iTween.ValueTo (base.gameObject, iTween.Hash (
			"from", 0f,
			"to", imageColor.a,
			"time", fadeInTime,
			"delay", inDelayTime,
			"onupdate", "SetValue",
            "oncomplete", "CompleteHandler",
            "oncompleteparams","FadeIn",
            "oncompletetarget", base.gameObject
			));
	}

	public void FadeOut () {
		iTween.ValueTo (base.gameObject, iTween.Hash (
			"from", imageColor.a,
			"to", 0f,
			"time", fadeOutTime,
			"delay", outDelayTime,
			"onupdate", "SetValue",
            "oncomplete", "CompleteHandler",
            "oncompleteparams", "FadeOut",
            "oncompletetarget", base.gameObject
		));
	}
	/// <summary>
	/// Receives the alpha value from iTween each frame.
	/// </summary>
	void SetValue (float alpha) {
		image.color = new Color (imageColor.r, imageColor.g, imageColor.b, alpha);
	}
}
