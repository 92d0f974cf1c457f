/*
 * Slides a collection window between the position it had at scene start and an end marker, and
 * fades a dark background in and out behind it. A single open button toggles the window, and a
 * second button plays a sound and asks gameMgr to load the "ZooMap" scene. Start hides the whole
 * object unless a save flag is set, records the start position and wires up both buttons. Open and
 * Close share the tween length and briefly lock the open button while they run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;

/// <summary>
/// キャラクター図鑑メニューダイアログ
/// </summary>
public class CollectionMenuDialog : MonoBehaviour
{
    /// <summary>
    /// Duration in seconds for the slide, the background fade and the wait that keeps the open
    /// button locked, so all three stay in step.
    /// </summary>
    private const float OPEN_TIME = 0.3f;

    [SerializeField]
    private GameMgr gameMgr;

    [SerializeField]
    private Image background;

    [SerializeField]
    private RectTransform windowRectTF;

    [SerializeField]
    private RectTransform endPosRTF;

    [SerializeField]
    private Button openButton;

    [SerializeField]
    private Button zooButton;

    /// <summary>
    /// Index 0 is shown while closed and index 1 while open, so the array needs at least two
    /// sprites.
    /// </summary>
    [SerializeField]
    private Sprite[] openButtonSprites;

    /// <summary>
    /// World position recorded in Start; Close tweens the window back here, just as Open tweens to
    /// endPosRTF's world position.
    /// </summary>
    private Vector3 startPos;

    /// <summary>
    /// True while the window is open or opening.
    /// </summary>
    public bool isShow = false;

    void Start()
    {
        // When the flag is unset the dialog is deactivated, but the rest of Start still runs and
        // wires the buttons.
        if (!SaveData.CheckFlag("AREA_RELEASE_" + 2))  
        {
            gameObject.SetActive(false);
        }

        // The overlay is enabled only while the window is open or moving, and Close disables it
        // again once its fade has finished.
        background.enabled = false;
        startPos = windowRectTF.position;

        openButton.onClick.AddListener(() =>
        {
            if (isShow)
            {
                StartCoroutine(Close());
            }
            else
            {
                StartCoroutine(Open());
            }

            // Flipped after the coroutine has started its tweens, so isShow names the state being
            // moved toward.
            isShow = !isShow;
        });

        zooButton.onClick.AddListener(() =>
        {
            SoundMgr.playSE ("SE_slct_btn");
            gameMgr.loadScene("ZooMap");
        });
    }

    public IEnumerator Open()
    {
        background.enabled = true;
        // Moving to the last sibling draws the dialog above its siblings while it is open.
        gameObject.transform.SetAsLastSibling();
        windowRectTF.DOMove(endPosRTF.position, OPEN_TIME).SetEase(Ease.Linear).Play();;
        SoundMgr.playSE("SE_slct_btn");
        background.DOFade(0.8f, OPEN_TIME);

        Image img = openButton.gameObject.GetComponent<Image> ();
        if (img != null) 
        {
            img.sprite = openButtonSprites [1];
        }

        // Locked for OPEN_TIME so a tap during the animation cannot flip isShow halfway through a
        // tween.
        openButton.interactable = false;
 
        yield return new WaitForSeconds (OPEN_TIME);

        openButton.interactable = true;
    }

    public IEnumerator Close()
    {
        windowRectTF.DOMove(startPos, OPEN_TIME).SetEase(Ease.Linear).Play();
        SoundMgr.playSE("SE_back_btn");
        background.DOFade(0.0f, OPEN_TIME);

        Image img = openButton.gameObject.GetComponent<Image> ();
        if (img != null) 
        {
            img.sprite = openButtonSprites [0];
        }

        // Drops the dialog from last place to sibling index 8 as soon as closing begins, while the
        // window is still sliding back.
        gameObject.transform.SetSiblingIndex(8);
        openButton.interactable = false;

        yield return new WaitForSeconds (OPEN_TIME);

        openButton.interactable = true;
        // The overlay is disabled only after the fade to zero has had OPEN_TIME to finish.
        background.enabled = false;
    }
}
