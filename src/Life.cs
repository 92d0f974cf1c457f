/*
 * Displays the player's drink count stored in PlayerPrefs "USER_LIFE", with animations. The widget
 * stays hidden until the FIRST_GET_DRINK flag is set; FirstOpen sets that flag and pops the widget
 * in. Refresh compares the displayed number with the stored one: a drop plays Consume and updates
 * the text at once, a rise counts up through IncreaseGradually, and otherwise the text is set
 * directly. A clickable instance opens the movie dialog and pulses while the count is zero.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class Life : MonoBehaviour {

    private RectTransform rectTF;

    private Button button;

    [SerializeField]
    private Text countText;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Sprite[] bgSprites;

    /// <summary>
    /// When true, clicking opens the movie dialog, and a zero count starts the endless pulse in
    /// Refresh.
    /// </summary>
    [SerializeField]
    private bool isClick;

    // Use this for initialization
    void Start () {
        rectTF = GetComponent<RectTransform>();
        button = GetComponentInChildren<Button>();
        if (isClick)
        {
            button.onClick.AddListener(() =>
            {
                SoundMgr.playSE("SE_slct_btn");
                MovieDialog dialog = LifeMgr.OpenMovieDialog(this);
                dialog.titleText.text = string.Empty;
            });
        }

        if (!SaveData.CheckFlag("FIRST_GET_DRINK"))
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Passing false sets the number directly at scene start, with no count-up animation.
            Refresh(false);
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}


    /// <summary>
    /// Only acts the first time, because the flag it sets makes later calls skip. The widget grows
    /// from zero scale with an overshoot after a 1 s delay.
    /// </summary>
    public void FirstOpen()
    {
        if (!SaveData.CheckFlag("FIRST_GET_DRINK"))
        {
            SaveData.SetFlag("FIRST_GET_DRINK", 1);
            gameObject.SetActive(true);
            gameObject.transform.localScale = Vector3.zero;
            RectTransform scaleRectTf = GetComponent<RectTransform>();
            scaleRectTf.DOScale(new Vector3(1f, 1f, 1f), 2f)
                .SetEase(Ease.OutBack)
                .SetDelay(1f);
        }
    }

    public void Refresh(bool isUseGradually = true)
    {
        int nextPoint = PlayerPrefs.GetInt("USER_LIFE", 0);

        // The current text must already parse as an integer; otherwise int.Parse throws.
        if (int.Parse(countText.text)>nextPoint)
        {
            StartCoroutine(Consume());
            countText.text = nextPoint.ToString();
        }else if(int.Parse(countText.text) < nextPoint && isUseGradually)
        {
            StartCoroutine(IncreaseGradually(0.1f));
        }
        else
        {
            countText.text = nextPoint.ToString();
        }

        if (nextPoint == 0 && isClick)
        {
            // SetLoops(-1) repeats the pulse until the else branch kills the tweens on a later
            // Refresh.
            rectTF.DOPunchScale(new Vector3(0.05f, 0.05f, 0f), 1f, 2)
                .SetDelay(0.5f)
                .SetLoops(-1, LoopType.Incremental);
        }
        else
        {
            // Resetting the scale before killing the tweens prevents a half-finished pulse from
            // leaving the widget enlarged.
            rectTF.localScale = new Vector3(1f, 1f, 1f);
            rectTF.DOPause();
            rectTF.DOKill();
        }
    }

    public IEnumerator Consume()
    {
        iconImage.gameObject.SetActive(true);
        button.image.sprite = bgSprites[0];
        // This local shadows the field and refers to the flying icon, not the widget itself.
        RectTransform rectTF = iconImage.GetComponent<RectTransform>();
        Vector3 pos = rectTF.position;
        Quaternion rot = rectTF.rotation;
        Vector3 scale = rectTF.localScale;

        // For 2 s the icon moves 800 units down relative to its position, spins, and grows to 4x.
        // The background sprite swaps at the 1 s mark. Afterwards the saved position, rotation and
        // scale are restored so the next Consume starts from the same place.
        Sequence seq = DOTween.Sequence();
        seq.Append(rectTF.DOLocalMoveY(-800f, 2f)
            .SetRelative()
            .SetEase(Ease.Linear));
        seq.Join(rectTF.DORotate(new Vector3(0f, 0f, -500f), 2f, RotateMode.FastBeyond360)
            .SetEase(Ease.Linear));
        seq.Join(rectTF.DOScale(new Vector3(4f, 4f, 4f), 2f)
            .SetEase(Ease.Linear));
        yield return new WaitForSeconds(1f);

        button.image.sprite = bgSprites[1];
        yield return new WaitForSeconds(1f);

        rectTF.position = pos;
        rectTF.rotation = rot;
        rectTF.localScale = scale;
    }

    /// <summary>
    /// Refresh calls this only when the stored value is larger than the displayed one, so counting
    /// up by one reaches it. For example, going from 3 to 5 with delay 0.1 takes two steps of about
    /// 0.1 s.
    /// </summary>
    public IEnumerator IncreaseGradually(float delay = 0)
    {
        int setPoint = PlayerPrefs.GetInt("USER_LIFE", 0);
        int nowPoint = int.Parse(countText.text);

        float scale = 1.7f;
        float scaleChangeTime = 0.5f;
        iTween.ScaleTo(countText.gameObject,
            iTween.Hash("x", scale, "y", scale, "time", scaleChangeTime));
        // The text grows to 1.7x over 0.5 s, and counting starts a quarter of the way in, at 0.125
        // s.
        yield return new WaitForSeconds(scaleChangeTime*0.25f);

        while(nowPoint != setPoint)
        {
            yield return new WaitForSeconds(delay);
            nowPoint++;
            countText.text = nowPoint.ToString();
        }

        yield return new WaitForSeconds(scaleChangeTime*0.25f);

        // After the count finishes and a short pause, the text scales back to normal size.
        iTween.ScaleTo(countText.gameObject,
            iTween.Hash("x", 1f, "y", 1f, "time", scaleChangeTime));
    }
}
