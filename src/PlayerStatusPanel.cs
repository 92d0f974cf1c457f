/*
 * Shows the saved player's name, title, points, number of cleared stages, win/loss record and win
 * rate. Update redraws once each time isReset is true. It starts true, and other code sets it
 * again to refresh the panel. The reset button only blanks the labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusPanel : MonoBehaviour
{
    [SerializeField]
    private Text user_name;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Text point;

    [SerializeField]
    private Text stage;

    [SerializeField]
    private Text winOrLose;

    [SerializeField]
    private Text WinPercentage;

    [SerializeField]
    private Button resetButton;

    public bool isReset = true;

    void Start()
    {
        resetButton.onClick.AddListener(() =>
        {
            user_name.text    = "名前: ";
            title.text        = "称号: ";

            point.text        = "ポイント: ";
            stage.text        = "ステージ: ";
            winOrLose.text    = "勝敗: ";
            WinPercentage.text = "勝率: ";
        });
    }

    void Update()
    {
        if (isReset)
        {
            isReset = false;

            PlayerData playerData = PlayerData.GetData();
            // With no saved player, the labels keep their current text and isReset stays false.
            if (playerData == null) return;
            user_name.text = "名前: " + playerData.name;

            title.text = "称号: " + playerData.Title();

            point.text = "ポイント: " + playerData.point;
            stage.text = "ステージ: " + getStageClearCnt();
            winOrLose.text = "勝敗: " +  playerData.win + "勝" + playerData.lose + "敗";
            int games = playerData.lose + playerData.win;
            // The rate is truncated to an integer: 1 win and 2 losses gives 33.3, shown as 33%.
            // Zero games shows 0% instead of dividing by zero.
            int percentage = 0 < games ? (int)((float)playerData.win / games * 100) : 0;
            WinPercentage.text = "勝率: " + percentage + "%";
        }
    }

    int getStageClearCnt()
    {
        int cnt = 0;

        foreach (var stageData in GameData.area.stages)
        {
            // A stage counts once any clear has been recorded for it.
            if (0 < SaveData.GetClearCount(stageData)) 
            {
                ++cnt;
            }
        }

        return cnt;
    }
}
