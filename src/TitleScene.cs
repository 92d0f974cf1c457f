/*
 * Runs the title screen. Start copies the development flag into GameData and drops a leftover
 * multi stage. It applies the saved mute setting and records the app version, with a dialog and
 * MenuScene.isUpdate set when the version has changed. On Android it also finds the permission
 * helper. The Share button checks each share permission first and then runs the Share coroutine.
 * That coroutine saves a screenshot once, tracked by isCreatePhoto, and passes it to the share
 * call.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class TitleScene : SceneBase {

    public bool isShowFunctionDuringDevelopment;

	[Space(15)]
	[SerializeField]
	private GameObject soundOnButton;
	[SerializeField]
	private GameObject soundOffButton;

	private AndroidPermission androidPermission;

	/// <summary>
	/// When true, Share skips writing the image. It is set after the first write and also when the
	/// permission request takes its second path.
	/// </summary>
	private bool isCreatePhoto = false;

	protected override void Start ()
    {
        base.Start ();

        GameData.isDev = isShowFunctionDuringDevelopment;
        // A versus visit leaves a multi stage current; the menu then starts again from the single stages.
        if (GameData.stage != null && GameData.stage.type == "multi") GameData.stage = null;

		SoundMgr.muteBGM (PlayerPrefs.GetInt ("BGM") == 1);
        SoundMgr.muteSE(PlayerPrefs.GetInt("BGM") == 1);
        setSoundButton ();

        // On the first run the version is only stored, so the update dialog appears only when a
        // stored version differs.
        if (!PlayerPrefs.HasKey("VERSION"))
        {
            PlayerPrefs.SetString("VERSION", Const.APPLI_VERSION);
        }
        else if (Const.APPLI_VERSION != PlayerPrefs.GetString("VERSION"))
        {
            Dialog dialog = Dialog.Create ("アプリ更新", "アプリのバージョンが新しくなりました", true, "Dialog");
            dialog.SetPositiveButton("Ok");
            dialog.Open (0.5f);

            PlayerPrefs.SetString("VERSION", Const.APPLI_VERSION);

            MenuScene.isUpdate = true;
        }

		if (Util.IsAndroid()) {
			GameObject obj = GameObject.FindGameObjectWithTag ("AndroidPermission");
			if (obj != null) {
				this.androidPermission = obj.GetComponent<AndroidPermission> ();
			}
		}
    }

    protected override void Update()
    {
        base.Update();

        AppUtil.DeviceBackButton("Exit");
    }

    public void TapToStart()
    {
        SoundMgr.playSE("SE_tap_to_start");
        gameMgr.setPlayerSize(1);
        gameMgr.loadScene("Menu");
    }

    public void OnClickButton(string type)
    {
        SoundMgr.playSE("SE_slct_btn");

        switch (type)
        {
			case "Share": 
                {
					if (Util.IsAndroid() && this.androidPermission != null)
                    {
						// Stops at the first missing permission and returns, so the remaining
						// permissions are not checked during that press. Share then runs from the
						// permission callback instead of below.
						foreach (string permission in AndroidPermission.SHARE_PERMISSIONS)
						{
							if (!Android.CheckPermission(permission))
							{
								Android.ShouldShowRequestPermissionRationale(permission, ()=>
								{
									this.androidPermission.RequestPermission(permission, ()=>
									{
										// This path clears isCreatePhoto so that Share writes the
										// image. The other path sets it, so Share skips the write.
										this.isCreatePhoto = false;
										StartCoroutine(Share());
									},
									()=>
									{
										this.isCreatePhoto = true;
										StartCoroutine(Share());
									});
								});

								return;
							}
						}
                    }

					StartCoroutine(Share());
                    break;
                }

			case "SoundOn":
			case "SoundOff":
			{
				// SoundOn passes 1 and SoundOff passes 0, and the buttons are then refreshed from
				// the new setting.
				SoundMgr.SwitchSoundMute (type.Equals ("SoundOn") ? 1 : 0);
				setSoundButton ();
				break;
			}

            case "Rate": GameMgr.Rate(); break;
            case "Setting":
                {
					gameMgr.Setting();
                    break;
                }
        }
    }

    private IEnumerator Share()
    {
		if (!this.isCreatePhoto)
		{
			IndicatorDialog.Show(string.Empty);

			AppUtil.WriteTexture(this.shareImageName, "jpg");
			// The one-second wait gives the jpg time to be written before the indicator closes and
			// the file is shared.
			yield return new WaitForSeconds (1f);

			IndicatorDialog.Hide ();
			this.isCreatePhoto = true;

		}

        AppUtil.Share("新テクニシャン！物理パズル！！キューブドロップ　http://www.puzzle-studio.example/sp/cubedrop/", AppUtil.FilePath + "/" + this.shareImageName + ".jpg");
    }

	private void setSoundButton ()
	{
		var isSoundMute = SoundMgr.IsSound ();
		// The on button shows when IsSound returns false, and the off button shows when it returns
		// true.
		this.soundOnButton.SetActive (!isSoundMute);
		this.soundOffButton.SetActive (isSoundMute);
	}

	//シェア用のイメージ保存名
	private string shareImageName="sns_top";
}
