/*
 * A dialog that captures a screenshot of a given object (or of a default rect, or uses a texture
 * passed in), shows it fitted to the view, and shares it with a message. Sharing grants one drink
 * bonus per dialog. Create instantiates the prefab, chooses the view through SetType, wires the
 * share and close buttons, and starts the SetImage coroutine. It returns before the image is
 * ready. Callers then call Open and can rewire buttons with SetShareButton, SetCloseButton and
 * SetReloadButton. Update sends the device back button to closeCallback, or destroys the dialog if
 * there is none.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShareDialog : DialogBase
{
    public enum Type
    {
        Nomal,
        Chosenjo
    };

    public Type type;
    [HideInInspector]
    public ShareView shareView;

    [HideInInspector]
    public string message = string.Empty;
    [SerializeField] ShareView nomalView;
    [SerializeField] ShareView chosenjoView;

    public Image window;
    public Image labelImage;
    public Button closeButton;
    public Button shareButton;
    public Button reloadButton;
    public Button permissionButton;
    [SerializeField] Sprite homeSprite;
    [SerializeField] Sprite backSprite;

    public GameObject shareImageRectObj;

    [HideInInspector]
    public Texture2D shotTex;

    [HideInInspector]
    public AndroidPermission androidPermission;

    /// <summary>
    /// Set by Open. SetImage checks it after the capture and deactivates the dialog if it is still
    /// false, so calling Open before the capture ends keeps the dialog visible.
    /// </summary>
    public bool isOpen;
    /// <summary>
    /// Cleared by InvalidShareBonus. isGetShareBonus then limits the bonus to one per dialog
    /// instance.
    /// </summary>
    public bool canGetShareBonus = true;
    public bool isGetShareBonus;

    /// <summary>
    /// Set by SetCloseButton. When non-null, the device back button calls it instead of destroying
    /// the dialog.
    /// </summary>
    UnityAction closeCallback = null;
    UnityAction justAfterTakePictureCallback = null;

    public void SetType(Type type)
    {
        this.type = type;
        if (type == Type.Chosenjo)
        {
            shareView = chosenjoView;
            nomalView.gameObject.SetActive(false);
            chosenjoView.gameObject.SetActive(true);

            // The Chosenjo variant relabels the share button.
            shareButton.GetComponentInChildren<Text>().text = "挑戦状を送る";
        }
        else
        {
            shareView = nomalView;
            nomalView.gameObject.SetActive(true);
            chosenjoView.gameObject.SetActive(false);

            // The permission component is looked up only for the normal type. The share handler
            // skips permission checks whenever androidPermission is null.
            GameObject permissionObject = GameObject.FindGameObjectWithTag("AndroidPermission");
            if (permissionObject != null)
            {
                androidPermission = permissionObject.GetComponent<AndroidPermission>();
            }
        }
    }

    /// <summary>
    /// シェアダイアログ生成関数。
    /// 一般的なシェア（通常画面での写真シェア）と、挑戦状のシェアをtypeで切り替える。
    /// 通常は引数objに渡たGameObjectを撮影し、画像をシェアする。
    /// </summary>
    public static ShareDialog Create(
        Type type,
        GameObject obj = null,
        GameObject[] hideObjs = null,
        string message = "",
        Texture tex = null)
    {
        GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Dialog/ShareDialog"));
        ShareDialog dialog = dialogObj.GetComponent<ShareDialog>();

        // The permission button starts hidden.
        dialog.permissionButton.gameObject.SetActive(false);
        dialog.SetType(type);
        dialog.message = message;
        dialog.isGetShareBonus = false;

        int shareBonusCount = PlayerPrefs.GetInt("PICTURE_SHARE_BONUS_COUNT");
        dialog.shareButton.onClick.AddListener(() =>
        {
            // The share runs only when AdMgr.CheckInters() returns false. SetButton uses the same
            // guard.
            if (!AdMgr.CheckInters())
            {
                SoundMgr.playSE("SE_slct_btn");

                if (Util.IsAndroid() && dialog.androidPermission != null)
                {
                    // The first permission in SHARE_PERMISSIONS that has not been granted starts
                    // the rationale and request flow, and the click returns there. Share then runs
                    // from the callback passed to RequestPermission, without rechecking the
                    // remaining permissions.
                    foreach (string permission in AndroidPermission.SHARE_PERMISSIONS)
                    {
                        if (!Android.CheckPermission(permission))
                        {
                            Android.ShouldShowRequestPermissionRationale(permission, () =>
                            {
                                dialog.androidPermission.RequestPermission(permission, () => dialog.Share(), null);
                            }, null);
                            return;
                        }
                    }
                }
                dialog.Share();
            }
        });
        dialog.closeButton.onClick.AddListener(() =>
        {
            SoundMgr.playSE("SE_back_btn");
            // Create always wires close to destroy the dialog. SetCloseButton can replace this.
            dialog.DestroySelf();
        });
        dialog.reloadButton.gameObject.SetActive(false);
        // The capture coroutine runs on the dialog itself, so the dialog object must stay active
        // until the capture finishes.
        dialog.StartCoroutine(dialog.SetImage(obj, hideObjs, tex));
        return dialog;
    }

    /// <summary>
    /// 画像をシェアする関数
    /// </summary>
    public void Share()
    {
        StartCoroutine(AppUtil.ShareWithCapture(message, shotTex));
        if (canGetShareBonus)
        {
            int shareBonusCount = PlayerPrefs.GetInt("PICTURE_SHARE_BONUS_COUNT");
            if (!isGetShareBonus)
            {
                int addCount = 1;
                // Gives one drink through LifeDialog and increments the stored
                // PICTURE_SHARE_BONUS_COUNT, for example from 2 to 3. Later shares from the same
                // dialog add nothing.
                LifeDialog.Create(addCount, "シェアボーナス", "ドリンク" + addCount + "本GETしました", true).Open(0.5f);
                PlayerPrefs.SetInt("PICTURE_SHARE_BONUS_COUNT", shareBonusCount + 1);
                isGetShareBonus = true;
            }
        }
    }

    /// <summary>
    /// Empty strings leave the current title or message unchanged. A null argument throws on
    /// Length.
    /// </summary>
    public void SetUI(string title, string message)
    {
        if (title.Length > 0)
        {
            shareView.titleText.text = title;
        }

        if (message.Length > 0)
        {
            this.message = message;
            if (shareView.subMessageText != null)
            {
                shareView.subMessageText.text = message;
            }
        }

    }

    /// <summary>
    /// 撮影した画像を画面サイズに合わせて表示する関数
    /// </summary>
    public IEnumerator SetImage(GameObject obj, GameObject[] hideObjs = null, Texture tex = null)
    {
        // The window and hideObjs are hidden before capturing so the dialog does not appear in the
        // screenshot. They are restored after the image is placed.
        AppUtil.ChangeHide(window, false, hideObjs);

        if (tex == null)
        {
            if (obj != null)
            {
                // Waiting for the end of the frame lets rendering finish before pixels are read.
                yield return new WaitForEndOfFrame();
                shotTex = AppUtil.WriteTexture(AppUtil.GetRect(obj));
            }
            else
            {
                yield return new WaitForEndOfFrame();
                shotTex = AppUtil.WriteTexture(AppUtil.GetRect(shareImageRectObj));
            }
        }
        else
        {
            shotTex = (Texture2D)tex;
        }

        yield return new WaitForEndOfFrame();

        // Fits the shot inside the view's rect while keeping its aspect ratio. For a 600x600 rect
        // and a 720x1280 portrait shot, the width becomes 600*720/1280 = 337.5. A 1280x720
        // landscape shot makes the height 337.5 instead.
        Vector2 size = shareView.shotImage.rectTransform.rect.size;
        if (shotTex.width < shotTex.height)
        {
            size.x = (size.y * shotTex.width) / shotTex.height;
        }
        else
        {
            size.y = (size.x * shotTex.height) / shotTex.width;
        }
        shareView.shotImage.rectTransform.sizeDelta = size;

        shareView.shotImage.texture = shotTex;

        // 表示
        shareImageRectObj.SetActive(false);
        AppUtil.ChangeHide(window, true, hideObjs);

        if (!isOpen)
        {
            gameObject.SetActive(false);
        }

        // Runs once the image is placed, for callers registered through
        // SetJustAfterTakePictureCall.
        if (justAfterTakePictureCallback != null)
        {
            justAfterTakePictureCallback();
        }
    }


    /// <summary>
    /// ダイアログを開く
    /// </summary>
    /// <param name="speed"></param>
    public void Open(float speed = 0.2f)
    {
        isOpen = true;
        gameObject.SetActive(true);
        // The window grows from zero to full scale over speed seconds with an InQuad ease.
        window.gameObject.transform.localScale = Vector3.zero;
        RectTransform scaleRectTf = window.GetComponent<RectTransform>();
        scaleRectTf.DOScale(new Vector3(1f, 1f, 1f), speed)
            .SetEase(Ease.InQuad);
    }

    /// <summary>
    /// ボタンを設定する
    /// </summary>
    /// <param name="button">ボタン</param>
    /// <param name="call">ボタンが押されたら呼ばれるコールバック</param>
    /// <param name="isDestroy">もしtrueを設定したらボタンクリック時にダイアログが消滅する</param>
    public void SetButton(Button button, UnityAction call = null, bool isDestroy = true)
    {
        // Listeners are added, not replaced, so calling this twice on one button stacks the
        // handlers. The caller's callback runs before DestroySelf.
        button.gameObject.SetActive(true);
        if (call != null)
        {
            button.onClick.AddListener(() =>
            {
                if (!AdMgr.CheckInters())
                    call();
            });
        }
        if (isDestroy)
            button.onClick.AddListener(() =>
            {
                if (!AdMgr.CheckInters())
                    DestroySelf();
            });
    }

    /// <summary>
    /// シェアボタンを設定する
    /// </summary>
    /// <param name="call">ボタンが、押されたら呼ばれるコールバック</param>
    /// <param name="isDestroy">もしtrueを設定したらボタンクリック時にダイアログが消滅する</param>
    public void SetShareButton(UnityAction call = null, bool isDestroy = false)
    {
        // Clearing listeners also removes the share handler from Create, including its permission
        // check and bonus. Unlike the close button, the default here keeps the dialog alive.
        shareButton.onClick.RemoveAllListeners();
        SetButton(shareButton, call, isDestroy);
    }

    /// <summary>
    /// 閉じるボタンを設定する
    /// </summary>
    /// <param name="call">ボタンが、押されたら呼ばれるコールバック</param>
    /// <param name="isDestroy">もしtrueを設定したらボタンクリック時にダイアログが消滅する</param>
    /// <param name="type">ボタン画像Type Close, Home, Back</param>
    public void SetCloseButton(UnityAction call = null, bool isDestroy = true, string type = "Close")
    {
        closeButton.onClick.RemoveAllListeners();
        SetButton(closeButton, call, isDestroy);

        // "Home" and "Back" swap the sprite, and "Back" also hides the child label. Any other
        // string, including the default "Close", keeps the prefab's sprite.
        switch (type)
        {
            case "Home":
                closeButton.image.sprite = homeSprite;
                break;

            case "Back":
                closeButton.image.sprite = backSprite;
                Text label = closeButton.gameObject.GetComponentInChildren<Text>();
                if (label != null)
                {
                    label.gameObject.SetActive(false);
                }
                break;
        }

        // Stores the callback so the back button does what the close button does. A null call
        // leaves the back button destroying the dialog directly.
        closeCallback = call;
    }

    /// <summary>
    /// やり直しボタンを設定する
    /// </summary>
    /// <param name="gameMgr">GameMgrがなかったら
    /// 失敗ダイアログに伴うシェアダイアログだと判定し、
    /// GameMgrを取得する</param>
    public void SetReloadButton(GameMgr gameMgr = null)
    {
        // With no GameMgr passed in, the method searches for the object tagged "GameController".
        // If none is found, the reload button stays hidden as Create left it.
        if (gameMgr == null)
        {
            GameObject controller = GameObject.FindGameObjectWithTag("GameController");
            if (controller != null)
            {
                gameMgr = controller.GetComponent<GameMgr>();
            }
        }

        if (gameMgr != null)
        {
            SetButton(reloadButton, () =>
            {
                gameMgr.playSE("SE_stage_reload");
                gameMgr.reloadStage(false);
            }, true);
        }
    }

    public void  InvalidShareBonus()
    {
        // Hides the bonus label and stops Share from granting drinks.
        labelImage.enabled = false;
        canGetShareBonus = false;
    }

    public void SetJustAfterTakePictureCall(UnityAction call)
    {
        justAfterTakePictureCallback = call;
    }

    /// <summary>
    /// Each frame this registers a handler with AppUtil.DeviceBackButton, using closeCallback if
    /// one is set and otherwise a sound followed by self-destruction.
    /// </summary>
    protected override void Update()
    {
        if (closeCallback != null)
        {
            AppUtil.DeviceBackButton(() => closeCallback(), true);
        }
        else
        {
            AppUtil.DeviceBackButton(() =>
            {
                SoundMgr.playSE("SE_back_btn");
                Destroy(gameObject);
                Destroy(this);
            }, true);
        }
    }
}
