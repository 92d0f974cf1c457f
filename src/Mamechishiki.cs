/*
 * Shows a speech bubble with a trivia line for a character, taken from MamechishikiConst.WORDS,
 * and records which lines were shown in the JSON stored under the PlayerPrefs key "USER_DATA".
 * Show picks a random line and adds its index to that character's comma-separated id list.
 * ShowAndChange reads that list back and steps through it one entry per call, wrapping round, and
 * shows an "n/total" counter. OnClickMameChishiki repeats ShowAndChange for the last character
 * shown, and RestMameChiShiki hides the bubble and restarts the stepping. Start must run first,
 * because it looks up the image and text components.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Mamechishiki : MonoBehaviour
{

    private Image image;              // 吹き出し画像
    private Text text;                // 豆知識テキスト
    [SerializeField]
    private Image counterTextBG;      // 吹き出しの数（背景）
    [SerializeField]
    private Text counterText;         // 吹き出しの数
    [SerializeField]
    private Image counterBG;          // 吹き出しの数（出力窓）

    private string modelName = string.Empty;    // モデルの名前格納用
    /// <summary>
    /// A value of -1 means nothing has been stepped to yet; ShowAndChange increments before it
    /// reads, so the first call shows list position 0.
    /// </summary>
    private int showTextIndex = -1;             // 現在表示中の文字のインデックス

    // Use this for initialization
    void Start()
    {
        image = GetComponent<Image>();
        text = GetComponentInChildren<Text>();
        image.enabled = false;
        text.enabled = false;
        SetCounterTextEnable(false);
    }

    // 吹き出しの中身を変更して表示
    public void Show(string charactorName)
    {
        if (MamechishikiConst.WORDS.ContainsKey(charactorName))
        {
            Dictionary<int, string> words = MamechishikiConst.WORDS[charactorName];
            // Random.Range with ints excludes its upper bound, giving 0 to Count-1. Because words
            // is then looked up by this index, its keys must cover that range.
            int randomIndex = Random.Range(0, words.Count);
            text.text = "【豆知識】" + words[randomIndex];

            image.enabled = true;
            text.enabled = true;

            // 表示したIDをメモリのユーザーデータに保存
            string userDataSt = PlayerPrefs.GetString("USER_DATA", string.Empty);
            // A null result is replaced by a new UserData, so a first run still records the id.
            UserData data = JsonUtility.FromJson<UserData>(userDataSt);
            if (data == null)
            {
                data = new UserData();
            }

            bool firstData = true;  // 初めての表示
            foreach (MamechishikiData md in data.mamechishikis)
            {
                if (md.name.Equals(charactorName))
                {
                    firstData = false;
                    // The list is stored as a comma-separated string; StringSplitOptions.None
                    // keeps empty pieces if any exist.
                    List<string> idList = new List<string>(md.ids.Split(new[] { "," }, System.StringSplitOptions.None));
					// IDが履歴にない場合だけ追加する
					if (!idList.Contains (randomIndex.ToString ())) {
						idList.Add (randomIndex.ToString ());
						// This is a string sort, so ids "1,2" plus a new "10" become "1,10,2".
						// ShowAndChange steps through the lines in this stored order.
						idList.Sort ();
						md.ids = string.Join (",", idList.ToArray ());
					}
                }
            }
            if (firstData)
            {
                // A character with no entry yet gets one that holds just this index.
                data.mamechishikis.Add(new MamechishikiData(charactorName, randomIndex.ToString()));
            }

            // The whole UserData is written back pretty-printed, replacing the previous string.
            userDataSt = JsonUtility.ToJson(data, true);
            PlayerPrefs.SetString("USER_DATA", userDataSt);
            Debug.Log("userDataSt: " + userDataSt);
        }
    }

    // 吹き出しの中身を次に変更して表示
    public void ShowAndChange(string charactorName)
    {
        if (MamechishikiConst.WORDS.ContainsKey(charactorName))
        {
            List<int> indexList = new List<int>();  // 表示できる豆知識のIDリスト

            // メモリのユーザーデータに保存済みのIDを認識
            string userDataSt = PlayerPrefs.GetString("USER_DATA", string.Empty);
            UserData data = JsonUtility.FromJson<UserData>(userDataSt);
            // The name is kept so that a click on the bubble can repeat the step for the same
            // character.
            modelName = charactorName;
            if (data == null)
            {
                data = new UserData();
            }
            foreach (MamechishikiData md in data.mamechishikis)
            {
                if (md.name.Equals(charactorName))
                {
                    string[] ids = md.ids.Split(new[] { "," }, System.StringSplitOptions.None);

                    for (int i = 0; i < ids.Length; i++)
                    {
                        // int.Parse throws if a stored piece is empty or not numeric.
                        indexList.Add(int.Parse(ids[i]));
                    }
                }
            }

            // With no recorded ids, nothing is shown and showTextIndex is left unchanged.
            if (indexList.Count != 0)
            {
                Dictionary<int, string> words = MamechishikiConst.WORDS[charactorName];
                // Wraps round: with three ids and showTextIndex at 2, it goes back to 0, and the
                // counter reads "1/3".
                if (showTextIndex + 1 < indexList.Count) {
                    showTextIndex++;
                } else {
                    showTextIndex = 0;
                }
                text.text = "【豆知識】" + words[indexList[showTextIndex]];
                counterText.text = (showTextIndex + 1) + "/" + indexList.Count;

                image.enabled = true;
                text.enabled = true;
                SetCounterTextEnable(true);
            }
        }
    }
    // 吹き出しをクリックした時
    public void OnClickMameChishiki()
    {
        ShowAndChange(modelName);
    }

    public void RestMameChiShiki()
    {
        // Back to -1, so the next ShowAndChange starts at the first recorded id.
        showTextIndex = -1;
        image.enabled = false;
        text.enabled = false;
        SetCounterTextEnable(false);
    }
    
    // 吹き出しのカウンターを表示
    public void SetCounterTextEnable(bool isEnabled)
    {
        // The three counter fields are serialized and may be left unassigned; each one is toggled
        // only when it is set.
        if (counterText != null)
        {
            counterText.enabled = isEnabled;
        }
        if (counterBG != null)
        {
            counterBG.enabled = isEnabled;
        }
        if (counterTextBG != null)
        {
            counterTextBG.enabled = isEnabled;
        }
    }
}
