/*
 * Shows a tutorial for a stage only when the stage's key has an entry in the built-in tables. It
 * fills the header texts and a mission message. It also fills as many panels as there are photos
 * and comma-separated speech-bubble words, capped at infos.Length. The photos come from a
 * Resources folder named by the key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialView : MonoBehaviour {
    private const string SPRITE_DIR = "Sprites/Tutorial/";
    [SerializeField] private Image bg;
    [SerializeField] private Text stageNumText;
    [SerializeField] private Text missionTitleText;
	[SerializeField] private Text missionText;
	[SerializeField] private TutorialInfoView[] infos;

    Sprite[] photos;
    string[] fukidashiWords;

    public void Set (StageData stageData)
	{
        // The view is hidden first, so a null stage or a stage with no entry leaves it off.
        gameObject.SetActive(false);
        if (stageData != null) {
        	// Area 1, stage 2 gives the key "1_2". The key names both table entries and the sprite
        	// folder Sprites/Tutorial/1_2.
        	string key = stageData.areaNum + "_" + stageData.number;
        	if (FUKIDASHI_WORDS.ContainsKey(key)) {
        		gameObject.SetActive(true);

        		// Text
        		stageNumText.text = GameData.area.name + stageData.number.ToString("0");
        		missionTitleText.text = Const.MISSION_NAMES[stageData.mission];
        		// MESSAGES must hold every key in FUKIDASHI_WORDS, or this indexer throws.
        		missionText.text = MESSAGES[key];

        		// 吹き出しテキスト
        		fukidashiWords = FUKIDASHI_WORDS[key].Split(',');

        		// Photos
        		photos = Resources.LoadAll<Sprite>(SPRITE_DIR + key);

        		// View
        		for (int i = 0; i < infos.Length; i++) {
        			TutorialInfoView info = infos[i];
        			// A panel is set only if both a photo and a word exist at its index. Other
        			// panels keep their earlier content.
        			if (photos.Length > i &&
        					fukidashiWords.Length > i) {
        				info.Set(photos[i], fukidashiWords[i]);
        			}
        		}
        	}
        }
    }

    readonly Dictionary<string, string> FUKIDASHI_WORDS = new Dictionary<string, string>() {
		{ "1_1", "キューブを\n囲んで,崩したら,ボールを入れて\nクリア！！" },
		{ "1_2", "キューブを\n崩して,かわいい\n動物を,ターゲットに\n入れよう！" },
		{ "1_3", "穴を\n開けたら,下に向けて,落とすだけ！" },
	};

	readonly Dictionary<string, string> MESSAGES = new Dictionary<string, string>() {
		{ "1_1", "まずはキューブを崩して中に入れる\n" +
				 "ミッション。「Go」を押してスタート。" },
		{ "1_2", "続いて動物を救うミッション。足元を\n" +
				 "崩して芝生に入れてください。" },
		{ "1_3", "最後にアイテムを取り出すミッション。\n" +
				 "透明のキューブは崩せません。" },
	};
}
