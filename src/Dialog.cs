/*
 * A general prefab-based dialog with a title, a message and optional buttons. Create loads the
 * prefab named by dialogName, and Init sets the texts, hides the three choice buttons and either
 * hides the close button or makes it destroy the dialog. The window starts at zero scale, so
 * callers set up buttons with the Set*Button methods and then call Open to grow it. The name
 * "FullSizeDialog" switches on extra behaviour: a home button, looping pulses on the buttons, and
 * device back-button handling in place of the base Escape close.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Dialog : DialogBase
{
    public Text titleText;
    public Text messageText;
    public Image window;
    public Button positiveButton;
    public Button neutralButton;
    public Button negativeButton;
    public Button closeButton;
    public Button homeButton;
    public Button shareButton;

    /// <summary>
    /// Compared with "FullSizeDialog" in SetHomeButton, Update and Open.
    /// </summary>
    public String dialogName = string.Empty;

    /// <summary>
    /// Set by the positive and home buttons; the full-size back-button handling calls it when one
    /// was given.
    /// </summary>
    private UnityAction callAction;

    /// <summary>
    /// ダイアログを作る
    /// </summary>
    /// <returns></returns>
    public static Dialog Create(string title, string message, bool closeBtn = true, string dialogName = "Dialog")
    {
        // dialogName picks the prefab under PREFAB_PATH, so "FullSizeDialog" loads
        // "Prefabs/UI/Dialog/FullSizeDialog". The prefab must carry a Dialog component.
        var prefab = Resources.Load(PREFAB_PATH + dialogName) as GameObject;
        var obj = Instantiate(prefab);
        var dialog = obj.GetComponent<Dialog>();
        dialog.dialogName = dialogName;
        dialog.Init(title, message, closeBtn);
        // Zero scale keeps the window invisible until Open scales it up.
        dialog.window.gameObject.transform.localScale = Vector3.zero;
        return dialog;
    }

    /// <summary>
    /// ダイアログを生成
    /// </summary>
    public void Init(string title, string message, bool closeBtn = true)
    {
        // Title, message and the choice buttons may be absent on a prefab, but closeButton is used
        // without a check and must exist.
        if (titleText != null)
        {
            titleText.text = title;
        }
            
        if (messageText != null)
        {
            messageText.text = message;
        }

        // Choice buttons start hidden; only those passed to a Set*Button method become visible.
        if (positiveButton != null)
        {
            positiveButton.gameObject.SetActive(false);
        }

        if (neutralButton != null)
        {
            neutralButton.gameObject.SetActive(false);
        }

        if (negativeButton != null)
        {
            negativeButton.gameObject.SetActive(false);
        }

        if (!closeBtn)
        {
            closeButton.gameObject.SetActive(false);
        }
        else
        {
            // Later SetCloseButton calls add listeners on top of this one and do not replace it.
            closeButton.onClick.AddListener(()=> 
            {
                DestroySelf();
            });
        }

    }

    /// <summary>
    /// ボタンを設定する
    /// </summary>
    /// <param name="button"></param>
    /// <param name="text"></param>
    /// <param name="call"></param>
    /// <param name="isDestroy"></param>
    public void SetButton(Button button, string text, UnityAction call = null, bool isDestroy = true)
    {
        button.gameObject.SetActive(true);

        // Null or empty text keeps the label already in the prefab; otherwise the first Text found
        // in the button's children is overwritten.
        if (text != null && text != string.Empty)
        {
            button.gameObject.GetComponentInChildren<Text>().text = text;
        }

        // Added before DestroySelf, so the caller's action runs first when the button is clicked.
        if (call != null)
        {
            button.onClick.AddListener(call);
        }

        if (isDestroy)
        {
            button.onClick.AddListener(DestroySelf);
        }
    }

    /// <summary>
    /// ダイアログをYボタンにする
    /// </summary>
    /// <param name="text"></param>
    /// <param name="call"></param>
    public void SetPositiveButton(string text, UnityAction call = null, bool isDestroy = true)
    {
        SetButton(positiveButton, text, call, isDestroy);
        // Stored even when null, which overwrites any action set by SetHomeButton. The last of the
        // two calls wins.
        callAction = call;
    }

    /// <summary>
    /// ダイアログをNボタンにする
    /// </summary>
    /// <param name="text"></param>
    /// <param name="call"></param>
    public void SetNeutralButton(string text, UnityAction call = null, bool isDestroy = true)
    {
        SetButton(neutralButton, text, call, isDestroy);
    }

    /// <summary>
    /// ダイアログをNボタンにする
    /// </summary>
    /// <param name="text"></param>
    /// <param name="call"></param>
    public void SetNegativeButton(string text, UnityAction call = null, bool isDestroy = true)
    {
        SetButton(negativeButton, text, call, isDestroy);
    }

    /// <summary>
    /// ダイアログとじるボタンにする
    /// </summary>
    /// <param name="call"></param>
    public void SetCloseButton(UnityAction call = null, bool isDestroy = true)
    {
        // Empty text leaves the label alone, and SetButton reactivates the close button even if
        // Init hid it.
        SetButton(closeButton, string.Empty, call, isDestroy);
    }

    public void SetHomeButton(UnityAction call = null)
    {
        // On any other prefab this does nothing and the call is dropped.
        if (dialogName.Equals("FullSizeDialog"))
        {
            homeButton.gameObject.SetActive(true);
            // A 5% punch after half a second, looped forever as a yoyo.
            homeButton.GetComponent<RectTransform>().DOPunchScale(new Vector3(0.05f, 0.05f, 0), 1.0f,2, 1.0f).SetDelay(0.5f).SetLoops(-1, LoopType.Yoyo);
            homeButton.onClick.AddListener(call);
            this.callAction = call;
        }
    }

    /// <summary>
    /// Sets the share button.
    /// </summary>
    /// <param name="message">Message.</param>
    public void SetShareButton(string message = "")
    {
        if (this.shareButton != null)
        {
            this.shareButton.gameObject.SetActive(true);
            this.shareButton.onClick.AddListener(()=> {
                SoundMgr.playSE ("SE_slct_btn");
                AppUtil.Share(message);
            });
        }
    }

    /// <summary>
    /// ダイアログの色を変更
    /// </summary>
    /// <param name="color"></param>
    public void ChangeWindowColor(Color color)
    {
        this.window.color = color;
    }

    void Awake()
    {
        // Keeps isStop false, so DialogBase never pauses time for this dialog. Awake runs before
        // Start reads it.
        isStop = false;
    }

    protected override void Start()
    {
        base.Start();
    }
    
    /// <summary>
    /// 毎フレーム呼ばれる
    /// </summary>
    protected override void Update()
    {
        // Regular dialogs use the base Escape close, which respects isCanClose, and full-size ones
        // use the device back handler below.
        if (dialogName != "FullSizeDialog")
        {
            base.Update();
        }
        else
        {
            // With the home button shown, back closes the dialog and then runs callAction.
            if (homeButton.gameObject.activeSelf)
            {
                AppUtil.DeviceBackButton(()=> {
                    DestroySelf();
                    if (callAction != null) callAction();
                });
            }
            else if (positiveButton.gameObject.activeSelf)
            {
                // With the positive button shown, back runs callAction only when LifeMgr.lifeCount
                // is 0, and it leaves the dialog open.
                AppUtil.DeviceBackButton(()=> {
                    if (LifeMgr.lifeCount == 0) 
                    {
                        if (callAction != null) callAction ();
                    }
                });
            }
        }
    }

    /// <summary>
    /// speed is the scale-up time in seconds; OutElastic overshoots past full size before it
    /// settles.
    /// </summary>
    public void Open(float speed = 0.5f)
    {
        var WindowTransform = window.GetComponent<RectTransform>();
        WindowTransform.DOScale(new Vector3(1.0f, 1.0f, 1.0f), speed).SetEase(Ease.OutElastic);

        if (dialogName.Equals("FullSizeDialog"))
        {
            if (positiveButton != null)
            {
                positiveButton.GetComponent<RectTransform>().DOPunchScale(new Vector3(0.05f, 0.05f, 0), 1.0f,2, 1.0f).SetDelay(0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            
            if (neutralButton != null)
            {
                neutralButton.GetComponent<RectTransform>().DOPunchScale(new Vector3(0.05f, 0.05f, 0), 1.0f,2, 1.0f).SetDelay(0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            
            if (negativeButton != null)
            {
                negativeButton.GetComponent<RectTransform>().DOPunchScale(new Vector3(0.05f, 0.05f, 0), 1.0f,2, 1.0f).SetDelay(0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }
    }
}
