/*
 * Popup shown when an area is reached. Create picks the area by a 1-based number. Below 26 it
 * shows a level title from a saved counter and chooses one of three messages; for 26 and above the
 * prefab texts stay as they are. The canvas stays off and the board stays at zero scale until Open
 * enables it and plays the board's "BoardOpen" iTween event. Prefab buttons call OnClickButton
 * with "Exit" or "Rate", and Escape maps to "Exit". Exiting from the area named "Z" shows a
 * one-time full-size congratulation dialog.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// エリア開放時の演出UI
/// </summary>
public class FinalAreaDialog : DialogBase
{
	[SerializeField]
    private Canvas canvasWindow;

    [SerializeField]
    private GameObject boardObj;

	[SerializeField]
    private Button exitButton;

    [SerializeField]
    private Button rateButton;

    [SerializeField]
    private Text areaNameText;

	[SerializeField]
	private Image areaImage;

    [SerializeField]
    private Text titleTextLarge;

    [SerializeField]
    private Text titleTextSmall;

    [SerializeField]
    private Image ribbon;

    [SerializeField]
    private Text ribbonText;

    [SerializeField]
    private Text message;

    /// <summary>
    /// Set in Create; OnClickButton reads its name on exit.
    /// </summary>
    private AreaData area;

    #region 定数
    private const string AREA_C_MESSAGE =
    "エリアCに到達したあなたは\n" +
    "<size=50><color=#E4A437>指先の達人</color></size>へのスタート地点に\n" +
    "立ったばかり！これから様々な\n" +
    "ステージがあなたを待っています！\n" +
    "頑張りましょう！！";

    private const string AREA_F_MESSAGE =
    "このエリアから<size=50><color=#E4A437>「タマイレ」を\n" +
    "20秒以内にクリア</color></size>すると\n" +
    "<size=50><color=#E4A437>挑戦状を送れる</color></size>ようになりました。\n" +
    "いいプレイができたら\n" +
    "友だちに自慢してみよう！！";

    private const string AREA_KY_MESSAGE =
    "キューブドロップを楽しんでますか？\n" +
    "ステージはまだまだ続きます！\n" +
    "\n" +
    "よろしければ評価をお願いします！";
	#endregion

    /// <summary>
    /// ダイアログを作る
    /// </summary>
    /// <returns></returns>
    public static FinalAreaDialog Create(int num = 1)
    {
        var prefab = Resources.Load("Prefabs/UI/Dialog/FinalAreaDialog") as GameObject;
        var obj = Instantiate(prefab);
        var dialog = obj.GetComponent<FinalAreaDialog>();

        // num is 1-based, so num 1 selects the first area.
        dialog.area = GameData.appData.areas[num - 1];

        if(num < 26)
        {
            // PlayerPrefs.GetInt returns 0 when the key was never saved.
            int count = PlayerPrefs.GetInt("SHOW_FIRST_AREA_DIALOG_OF_AREA_PAGE_COUNT");
            // Groups the counter in fives, rounding up: counts 1 to 5 give level 1, 6 gives 2, and
            // 0 gives 0.
            int level = Mathf.CeilToInt(count / 5.0f);

            dialog.areaNameText.gameObject.SetActive (false);
            dialog.titleTextLarge.gameObject.SetActive (true);
            dialog.titleTextSmall.gameObject.SetActive (true);
            dialog.titleTextSmall.text = "レベル" + level;
            // At counts 3 and 6 the rate button's parent is hidden and the exit button is
            // relabelled with default colours. Other counts keep both buttons.
            if(count == 3)
            {
                dialog.message.text = AREA_C_MESSAGE;

                dialog.rateButton.transform.parent.gameObject.SetActive(false);

                dialog.exitButton.gameObject.GetComponentInChildren<Text>().text = "閉じる";
                dialog.exitButton.colors = ColorBlock.defaultColorBlock;
            }
            else if(count == 6)
            {
                dialog.message.text = AREA_F_MESSAGE;
                
                dialog.rateButton.transform.parent.gameObject.SetActive(false);

                dialog.exitButton.gameObject.GetComponentInChildren<Text>().text = "閉じる";
                dialog.exitButton.colors = ColorBlock.defaultColorBlock;
            }
            else
            {
                dialog.message.text = AREA_KY_MESSAGE;
            }
        }

        // With the canvas off and the board at zero scale, nothing shows before Open.
        dialog.canvasWindow.enabled = false;
        dialog.boardObj.transform.localScale = Vector3.zero;

        return dialog;
    }

    public void Open()
    {
		canvasWindow.enabled = true;

        iTweenEvent.GetEvent(boardObj, "BoardOpen").Play();
    }

    /// <summary>
    /// ボタンを押した)
    /// </summary>
    /// <param name="type"></param>
    public void OnClickButton(string type)
    {
        switch (type)
        {
            case "Exit":
                SoundMgr.playSE ("SE_back_btn");

                // The board collapses at once because Destroy only takes effect at the end of the
                // frame.
                boardObj.transform.localScale = Vector3.zero;
                DestroySelf();

				// area can still be read here because destruction is deferred.
				if(area.name.Equals("Z")) 
				{
					// The flag is set before the dialog is shown, so the message appears only once
					// per save.
					if (!SaveData.CheckFlag ("IS_SHOW_FINAL_AREA_DIALOG"))
					{
                        SaveData.ChangeFlag ("IS_SHOW_FINAL_AREA_DIALOG");
                        Dialog dialog = Dialog.Create ("最終エリア到達\nおめでとう！", "最終エリアに到達されました。\n残りのステージはいずれも超難関\nですが、ここまで辿りついた\nあなたならやれるはずです。\n全ステージクリアを目指してください！", true, "FullSizeDialog");
                        dialog.SetHomeButton (()=> {
                            SoundMgr.playSE("SE_slct_btn");
                        });

                        // RGB 228, 164, 55 scaled into Unity's 0 to 1 colour range.
                        Color color = new Color (228.0f / 255.0f, 164.0f / 255.0f, 55.0f / 255.0f);
                        dialog.ChangeWindowColor (color);
						dialog.Open(0.5f);
                    }
                }
                break;
            case "Rate":
                SoundMgr.playSE ("SE_slct_btn");

                GameMgr.Rate();
                DestroySelf();
                break;
        }
    }

    /// <summary>
    /// Replaces the base close, so Escape takes the full Exit path (sound, final-area check) and
    /// ignores isCanClose.
    /// </summary>
    protected override void Update()
    {
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            OnClickButton("Exit");
        }
    }
}
