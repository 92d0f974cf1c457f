/*
 * A loading indicator that is kept single through the "Indicator" tag. Show reuses the tagged
 * object or instantiates the prefab and sets its message, and Hide destroys it. Start turns off
 * Escape closing and runs Loading. Loading cycles the alpha of the circle's images every 0.1 s
 * until the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// インジケータ
/// </summary>
public class IndicatorDialog : DialogBase
{
    public Text messageText;

    [SerializeField]
    private GameObject circleObj;

    /// <summary>
    /// Filled by Loading from circleObj's children.
    /// </summary>
    private Image[] images;

    protected override void Start()
    {
        base.Start();

        // Set after base.Start, so the indicator goes away only through Hide.
        isCanClose = false;
        StartCoroutine(Loading());
    }

    public static IndicatorDialog Show(string message = "")
    {
        // The prefab must be tagged "Indicator" for Show to reuse it and for Hide to find it.
        GameObject obj = GameObject.FindGameObjectWithTag("Indicator");
        if(obj == null)
        {
            // ローディングを出す
            var prefab = Resources.Load("Prefabs/UI/Dialog/Indicator") as GameObject;
            obj = Instantiate(prefab);
        }

        IndicatorDialog dialog = obj.GetComponent<IndicatorDialog>();
        // Calling Show on an existing indicator only replaces its text.
        dialog.messageText.text = message;

        return dialog;
    }

    public static void Hide()
    {
        GameObject obj = GameObject.FindGameObjectWithTag("Indicator");
        if(obj != null)
        {
            obj.GetComponent<IndicatorDialog>().DestroySelf();
        }
    }

    IEnumerator Loading()
    {
        // GetComponentsInChildren also includes an Image on circleObj itself.
        images = circleObj.GetComponentsInChildren<Image>();

        int max = images.Length;
        int count = 0;
        while(true)
        {
            for (int i = 0; i < images.Length; i++) 
            {
                Image image = images[i];
                // Alpha steps down around the ring. With 8 images and count 0, image i gets 1 -
                // i/8, so image 0 is opaque and image 7 gets 0.125. Each tick shifts the pattern
                // by one image.
                float f = (1.0f / max * (count + i));
                // count + i stays below 2 * max, so a single subtraction wraps f back into the 0
                // to 1 range.
                if(f >= 1)
                {
                    f--;
                }

                f = 1.0f - f;

                image.color = new Color (image.color.r, image.color.g, image.color.b, f);
            }

            count++;

            if(count >= max)
            {
                count = 0;
            }
            // This uses scaled time, so the spin halts while Time.timeScale is 0.
            yield return new WaitForSeconds(0.1f);
        }
    }
}
