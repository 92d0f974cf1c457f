/*
 * Shows a mission intro dialog for area-1 single stages unless the player has opted out. Create
 * returns null for a null stage, a type other than "single", an area other than 1, or when the
 * per-mission opt-out flag is set. Otherwise it instantiates the prefab and sets the title from
 * Const.MISSION_NAMES and the window sprite from a path built from area and stage number. The
 * toggle writes the opt-out flag, and Create reads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : DialogBase {

    const string SPRITE_DIR = "Sprites/Tutorial/";
    const string STAG = "<size=48><color=#FFA726>";
    const string ETAG = "</color></size>";

    [SerializeField]
    private Sprite[] pageButtonSprites;

    public Image image1;
    public Image image2;
    public Text title;
    public Text message1;
    public Text message2;

    public Button closeButton;
    public Toggle notShowAgainToggle;

    public Image window;

    [HideInInspector]
    public int page;
    [HideInInspector]
    public int missionType;

    public static TutorialDialog Create(StageData stage)
    {
        if (stage == null)
        {
            return null;
        }

        // The non-short-circuit | evaluates both tests, and either one being true skips the
        // dialog.
        if (!stage.type.Equals("single") | stage.areaNum != 1)
        {
            return null;
        }

        if (SaveData.CheckFlag("TUTORIAL_NOT_SHOW_AGAIN" + stage.mission))
        {
            return null;
        }

        GameObject obj = Resources.Load("Prefabs/UI/Dialog/TutorialDialog") as GameObject;
        obj = Instantiate(obj);
        TutorialDialog dialog = obj.GetComponent<TutorialDialog>();
        dialog.title.text = Const.MISSION_NAMES[stage.mission] + " ミッション";
        // For area 1, stage 3 the path is "Sprites/Tutorial/MissionIntro_1_3". Resources.Load
        // returns null if that sprite is missing.
        dialog.window.sprite = Resources.Load<Sprite>(SPRITE_DIR + "MissionIntro_" + stage.areaNum + "_" + stage.number);

        dialog.closeButton.onClick.AddListener(() =>
        {
            SoundMgr.playSE("SE_back_btn");
            Destroy(dialog.gameObject);
            Destroy(dialog);
        });
        dialog.notShowAgainToggle.onValueChanged.AddListener((isSelect) =>
        {
            SoundMgr.playSE("SE_slct_btn");
            // The flag key is per mission, for example "TUTORIAL_NOT_SHOW_AGAIN2" for mission 2.
            // Unticking the toggle writes false.
            SaveData.SetFlag("TUTORIAL_NOT_SHOW_AGAIN" + stage.mission, isSelect);
        });

        return dialog;
    }
}
