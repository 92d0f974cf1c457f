/*
 * Exercises the menu scene end to end. Each test writes a PlayerPrefs JSON into a fresh Session,
 * runs the host from Title through TapToStart with a list of typed commands, and then checks two
 * things: the text printed after chosen commands, and the saved prefs dumped by a "prefs" command.
 * Session.After returns the output block that follows the nth command starting with the given
 * text, so every assertion depends on the exact order of the commands passed to Run.
 */
using System.Linq;
using Xunit;

/// <summary>Menu's jobs (M1-M10), entered from Title as a player does.</summary>
public class MenuTests
{
    /// <summary>
    /// Tests add a space and a number to this command; "1" opens area B in the first test, so the
    /// numbers count areas from zero. After matches by prefix, so After(AreaButton) reads the first
    /// such click whatever number it carried.
    /// </summary>
    const string AreaButton = "click Canvas/AreaScrollView/content/AreaButton(Clone)";

    /// <summary>
    /// Gives callers a session already standing in the menu: their commands run after the Title tap
    /// and a two-unit wait.
    /// </summary>
    static Session Menu(string prefs, params string[] commands)
    {
        // The prefs file is written into the data folder before the process starts, so the game
        // begins from these keys.
        var s = new Session().WithPrefs(prefs);
        s.Run(new[] { "call TitleScene.TapToStart", "wait 2" }.Concat(commands).ToArray());
        return s;
    }

    [Fact]
    public void AreaListShowsReleasedAreasAndAnUnreleasedOneOpensItsReleaseDialog()
    {
        // AREA_RELEASE_2 of 1 rather than 2 gives area B a named button whose click opens its
        // release dialog; with no AREA_RELEASE_3 key, the third button's name prints empty.
        var s = Menu("""{"LOOK_TUTORIAL": 1, "AREA_RELEASE_2": 1}""",
            AreaButton + " 1", "call AreaScrollView.OnClickPageChangeButton 1");
        // The render printed after TapToStart is searched for each name separately, so the order
        // of the buttons is not checked.
        var menu = s.After("call TitleScene.TapToStart");
        Assert.Contains("AreaButton(Clone)/nameText \"A\"", menu);
        Assert.Contains("AreaButton(Clone)/nameText 1 \"B\"", menu);
        Assert.Contains("AreaButton(Clone)/nameText 2 \"\"", menu);
        Assert.Contains("AreaReleaseDialog/areaNameText \"B\"", s.After(AreaButton));
        Assert.Contains("動画広告を見ると", s.After(AreaButton));
        // The prefix "call AreaScrollView" matches the page-change call, the only such command in
        // this run.
        Assert.DoesNotContain("exception", s.After("call AreaScrollView"));
    }

    [Fact]
    public void TappingAStageEnlargesItsCard()
    {
        // A visit to the versus menu first: the wheel still holds the single stages.
        var s = new Session().WithPrefs("""{"LOOK_TUTORIAL": 1, "STAGE_CLEAR_1_3": 3}""");
        // The test builds its own Session instead of using Menu, because the versus-menu visit
        // must come before the Title tap.
        s.Run("call GameMgr.loadScene MultiSelect", "call GameMgr.backScene", "call TitleScene.TapToStart", "wait 2", "click Canvas/StageButtonPanel/StageButton3", "wait 2");
        // nth 1 is the second "wait", the one after the stage-button click, so the enlarged card
        // is read after its wait.
        var card = s.After("wait", 1);
        Assert.Contains("StageButton3/largeLayout/stageNumTextLarge \"A3\"", card);
        Assert.Contains("missionTitleTextLarge \"レスキュー\"", card);
        Assert.Contains("clearTextLarge \"Cleared !!\"", card);
        Assert.Contains("timeTextLarge \"26\"", card);
    }

    [Fact]
    public void AnOpenCardKeepsItsMissionIconWhenTheAreaChangesAwayAndBack()
    {
        // Final_Playing_Area_Stage "3,9" opens the menu on area C, where StageButton9 is enlarged.
        // The run then switches to area A (0) and back to C (2), each with a three-unit wait, and
        // ends with "show".
        var s = Menu("""{"LOOK_TUTORIAL": 1, "AREA_RELEASE_2": 2, "AREA_RELEASE_3": 2, "Final_Playing_Area_Stage": "3,9"}""",
            "wait 1", "click Canvas/StageButtonPanel/StageButton9", "wait 2", AreaButton + " 0", "wait 3", AreaButton + " 2", "wait 3", "show");
        Assert.Contains("\"C9\"", s.After("show"));
        // The trailing newline limits the match to a line holding the icon path alone.
        Assert.Contains("Canvas/singleBG/StageButton9/largeLayout/missionIconLarge\n", s.After("show"));
    }

    [Fact]
    public void StartInAreaOneIsFreeAndLoadsTheStage()
    {
        // USER_LIFE starts at 3 so the last assertion can show that starting in area one costs
        // nothing.
        var s = Menu("""{"LOOK_TUTORIAL": 1, "USER_LIFE": 3}""",
            "click Canvas/StageButtonPanel/StageButton2", "wait 2", "call MenuScene.OnClickStartBtn", "wait 2", "prefs");
        // nth 2 skips the waits after TapToStart and the stage click, reading the wait after
        // OnClickStartBtn.
        Assert.Contains("scene: Stage", s.After("wait", 2));
        // The start saves "area,stage", here "1,2" for StageButton2 in area one.
        Assert.Contains("Final_Playing_Area_Stage = \"1,2\"", s.After("prefs"));
        Assert.Contains("USER_LIFE = 3", s.After("prefs"));
    }

    [Fact]
    public void StartOutsideAreaOneCostsADrinkOrOpensTheMovieDialog()
    {
        // Both runs type the same commands; only the drink count differs.
        var start = new[] { "click Canvas/StageButtonPanel/StageButton2", "wait 2", "call MenuScene.OnClickStartBtn", "wait 2", "prefs" };
        // The JSON is left open after USER_LIFE, and each run closes it with its own count.
        const string areaB = """{"LOOK_TUTORIAL": 1, "AREA_RELEASE_2": 2, "Final_Playing_Area_Stage": "2,1", "USER_LIFE": """;
        // With one drink the stage loads and USER_LIFE drops from 1 to 0.
        var s = Menu(areaB + "1}", start);
        Assert.Contains("scene: Stage", s.After("wait", 2));
        Assert.Contains("USER_LIFE = 0", s.After("prefs"));
        // With no drinks, OnClickStartBtn shows MovieDialog, and no stage scene follows after its
        // wait.
        s = Menu(areaB + "0}", start);
        Assert.Contains("MovieDialog(Clone)", s.After("call MenuScene.OnClickStartBtn"));
        Assert.DoesNotContain("scene: Stage", s.After("wait", 2));
    }

    [Fact]
    public void FirstRunIsLockedUntilTheTutorialButtonLoadsTheTutorial()
    {
        // With no LOOK_TUTORIAL key, picking area B must not show B1; the tutorial button then
        // loads a stage and saves LOOK_TUTORIAL as 1.
        var s = Menu("""{"AREA_RELEASE_2": 2}""", AreaButton + " 1", "wait 2", "call MenuScene.OnClickTutorialBtn", "prefs");
        // nth 1 is the wait after the area click; the first is TapToStart's.
        Assert.DoesNotContain("\"B1\"", s.After("wait", 1));
        Assert.Contains("scene: Stage", s.After("call MenuScene.OnClickTutorialBtn"));
        Assert.Contains("LOOK_TUTORIAL = 1", s.After("prefs"));
    }

    [Fact]
    public void LoginAndStageBonusesGiveDrinksUpToNinetyNine()
    {
        // Three bonuses on one launch would take 90 past 99, and the total stops at 99. Both
        // one-shot flags drop to 0, and LOGIN_BONUS no longer holds its starting value.
        var s = Menu("""{"LOOK_TUTORIAL": 1, "FIRST_GET_DRINK": 1, "USER_LIFE": 90, "LOGIN_BONUS": 20200101, "FIVE_STAR_BONUS": 1, "STAGE_COMPLETE_BONUS": 1}""", "prefs");
        var menu = s.After("call TitleScene.TapToStart");
        Assert.Contains("LifeDialog/title \"ログインボーナス\"", menu);
        Assert.Contains("\"ファイブスターボーナス\"", menu);
        Assert.Contains("\"ステージコンプリート\"", menu);
        // The first "wait" is the one Menu adds after TapToStart; by then the counter shows the
        // capped total.
        Assert.Contains("Canvas/Life/countText \"99\"", s.After("wait"));
        var prefs = s.After("prefs");
        Assert.Contains("USER_LIFE = 99", prefs);
        Assert.Contains("FIVE_STAR_BONUS = 0", prefs);
        Assert.Contains("STAGE_COMPLETE_BONUS = 0", prefs);
        Assert.DoesNotContain("LOGIN_BONUS = 20200101", prefs);
    }

    [Fact]
    public void ReleaseVideoOpensTheAreaAndItsFirstVisitShowsTheFinalAreaDialog()
    {
        // AREA_RELEASE_3 of 1 makes area C's button offer the video. After the video, the key
        // becomes 2, the same value area B already holds.
        var s = Menu("""{"LOOK_TUTORIAL": 1, "AREA_RELEASE_2": 2, "AREA_RELEASE_3": 1}""",
            AreaButton + " 2", "wait 1", "click Canvas/areaGoButton", "wait 5", "prefs");
        // The "\\n" in this literal matches a backslash followed by n, as the host prints it, not
        // a line break.
        Assert.Contains("Canvas/areaGoButton/Text \"動画広告\\nを見る\"", s.After(AreaButton));
        Assert.Contains("rewarded video played", s.After("click Canvas/areaGoButton"));
        // nth 2 is the five-unit wait after the go button; by then area C shows C1 and the
        // final-area dialog.
        Assert.Contains("\"C1\"", s.After("wait", 2));
        Assert.Contains("FinalAreaDialog/message \"エリアCに到達", s.After("wait", 2));
        Assert.Contains("AREA_RELEASE_3 = 2", s.After("prefs"));
    }

    [Fact]
    public void FirstReleaseOfAreaTwoGivesTenDrinksThenOpensTheArea()
    {
        // There is no AREA_RELEASE_2 or FIRST_GET_DRINK key, so the positive button of the Area
        // clear dialog gives ten drinks (0 to 10) and sets FIRST_GET_DRINK.
        var s = Menu("""{"LOOK_TUTORIAL": 1, "USER_LIFE": 0}""",
            "call MenuScene.OnClickAllStageClearButton Area", "click FullSizeDialog/window/positiveButton", "wait 3",
            "click LifeDialog/closeButton", "wait 1", "click Canvas/areaGoButton", "wait 3", "prefs");
        Assert.Contains("FullSizeDialog/window/messageText \"３つのミッションをすべてクリア", s.After("call MenuScene"));
        Assert.Contains("LifeDialog/message \"ドリンク10本GETしました\"", s.After("click FullSizeDialog"));
        // nth 2 is the wait after closing the drink dialog; nth 3 is the one after the go button,
        // which shows B1.
        Assert.Contains("AreaReleaseDialog/areaNameText \"B\"", s.After("wait", 2));
        Assert.Contains("\"B1\"", s.After("wait", 3));
        Assert.Contains("USER_LIFE = 10", s.After("prefs"));
        Assert.Contains("FIRST_GET_DRINK = 1", s.After("prefs"));
    }

    [Fact]
    public void AnUpdateWithMoreAreasReleasesTheAreaAfterTheClearedFinalOne()
    {
        // An older VERSION, with the final area cleared, makes the launch offer area C. It sets
        // AREA_RELEASE_3 to 1, raises LAST_AREA_NUMBER from 2 to 6 and removes
        // IS_CLEAR_FINAL_AREA.
        var s = Menu("""{"VERSION": "0.9", "LOOK_TUTORIAL": 1, "AREA_RELEASE_2": 2, "LAST_AREA_NUMBER": 2, "IS_CLEAR_FINAL_AREA": 2}""", "prefs");
        Assert.Contains("AreaReleaseDialog/areaNameText \"C\"", s.After("call TitleScene.TapToStart"));
        Assert.Contains("AREA_RELEASE_3 = 1", s.After("prefs"));
        Assert.Contains("LAST_AREA_NUMBER = 6", s.After("prefs"));
        Assert.DoesNotContain("IS_CLEAR_FINAL_AREA", s.After("prefs"));
    }

    [Fact]
    public void HintVideoToggleShowsTheHintButtonAndWatchingCostsADrink()
    {
        // AlwaysDemo is toggled before stage 1 is opened. Going back checks the small card; after
        // reopening, Demo asks for a drink and its positive button loads the stage.
        var s = Menu("""{"LOOK_TUTORIAL": 1, "USER_LIFE": 3}""",
            "call MenuScene.OnClickBtn AlwaysDemo", "click Canvas/StageButtonPanel/StageButton1", "wait 2",
            "call MenuScene.OnClickBackBtn", "wait 2", "click Canvas/StageButtonPanel/StageButton1", "wait 2",
            "call MenuScene.OnClickBtn Demo", "click Dialog/window/positiveButton", "wait 2", "prefs");
        // The prefix matches only the first stage click, right after the toggle.
        Assert.Contains("Canvas/demoButton/Text \"ヒント\\n無し\"", s.After("click Canvas/StageButtonPanel"));
        // nth 2 is the wait after OnClickBackBtn, where the card is small again.
        Assert.Contains("Canvas/StageButtonPanel/StageButton1/smallLayout/stageNumText \"A1\"", s.After("wait", 2));
        Assert.Contains("消費ドリンク", s.After("call MenuScene.OnClickBtn Demo"));
        // nth 4 is the wait after the dialog's positive button; the paid hint takes USER_LIFE from
        // 3 to 2.
        Assert.Contains("scene: Stage", s.After("wait", 4));
        Assert.Contains("USER_LIFE = 2", s.After("prefs"));
        Assert.Contains("SETTING_USE_PAID_DEMO = 1", s.After("prefs"));
    }

    [Fact]
    public void AddDrinksButtonPlaysTheVideoOfAPresentBoxAndAddsItsDrinks()
    {
        // With FIRST_GET_DRINK set, box2's video adds four drinks, so 2 becomes 6.
        var s = Menu("""{"LOOK_TUTORIAL": 1, "FIRST_GET_DRINK": 1, "USER_LIFE": 2}""",
            "call MenuScene.OnClickAddPointBtn", "wait 2", "click MovieDialog(Clone)/box2/button", "wait 9",
            "click LifeDialog/closeButton", "wait 1", "prefs", "show");
        // nth 2 is the nine-unit wait after the box click.
        var result = s.After("wait", 2);
        Assert.Contains("rewarded video played", result);
        Assert.Contains("LifeDialog/title \"動画広告ボーナス\"", result);
        Assert.Contains("LifeDialog/pointText \"4本\"", result);
        Assert.Contains("Canvas/Life/countText \"6\"", result);
        Assert.Contains("USER_LIFE = 6", s.After("prefs"));
        // "show" runs after LifeDialog is closed, so MovieDialog must be gone by then.
        Assert.DoesNotContain("MovieDialog", s.After("show"));
    }

    [Fact]
    public void DebugButtonsClearStagesAndSetTheDrinks()
    {
        var s = Menu("""{"LOOK_TUTORIAL": 1, "USER_LIFE": 2, "AREA_RELEASE_2": 2, "AREA_RELEASE_3": 2, "Final_Playing_Area_Stage": "3,1"}""",
            "call MenuScene.OnClickAllStageClearButton AreaNoReward", "call MenuScene.OnClickAllStageClearButton Self",
            "call MenuScene.OnClickLifeRecoveryButton 5", "prefs", "wait 2", "call MenuScene.OnClickLifeConsumeButton", "prefs");
        // The first dump comes before OnClickLifeConsumeButton; nth 1 is the dump after it.
        var prefs = s.After("prefs");
        // After both debug clears, area 3 counts seven clears, stage 3_1 holds 2, stage 3_8 has no
        // key, area 4 is released as 1, and recovery of 5 takes 2 to 7.
        Assert.Contains("STAGE_CLEAR_COUNT_3 = 7", prefs);
        Assert.Contains("STAGE_CLEAR_3_1 = 2", prefs);
        Assert.DoesNotContain("STAGE_CLEAR_3_8", prefs);
        Assert.Contains("AREA_RELEASE_4 = 1", prefs);
        Assert.Contains("USER_LIFE = 7", prefs);
        Assert.Contains("USER_LIFE = 0", s.After("prefs", 1));

        // The All clear from a fresh start shows the all-clear dialog and saves IS_CLEAR_ALL_STAGE
        // and AREA_COMPLETE_3.
        s = Menu("""{"LOOK_TUTORIAL": 1}""", "call MenuScene.OnClickAllStageClearButton All", "prefs");
        Assert.Contains("FullSizeDialog/window/titleText \"全ステージクリア", s.After("call MenuScene"));
        Assert.Contains("IS_CLEAR_ALL_STAGE = 1", s.After("prefs"));
        Assert.Contains("AREA_COMPLETE_3 = 1", s.After("prefs"));
    }

    [Fact]
    public void AfterAClearThePresentBoxOffersItsVideo()
    {
        // This run loads stage 3 directly; the down, move and up strokes are input played into
        // that stage before NextButton returns to the menu.
        var s = new Session().WithPrefs("""{"LOOK_TUTORIAL": 1, "OPEN_PRESENT_BOX": 3, "USER_LIFE": 2, "Final_Playing_Area_Stage": "2,1"}""");
        s.Run("call GameMgr.loadStage 3", "wait 5", "down 540 1341", "wait 0.1", "move 653 1341", "move 646 1374", "move 540 1374", "up", "wait 6",
            "click MainCanvas/NextButton", "click Canvas/BonusDialog/bonusButton", "wait 2", "click MovieDialog(Clone)/box2/button", "wait 9", "prefs");
        Assert.Contains("scene: Menu", s.After("click MainCanvas/NextButton"));
        Assert.Contains("MovieDialog(Clone)", s.After("click Canvas/BonusDialog/bonusButton"));
        // The full text "wait 9" is the prefix, so only the nine-unit wait matches; the video
        // takes 2 drinks to 7 and empties OPEN_PRESENT_BOX.
        Assert.Contains("rewarded video played", s.After("wait 9"));
        Assert.Contains("USER_LIFE = 7", s.After("prefs"));
        Assert.Contains("OPEN_PRESENT_BOX = 0", s.After("prefs"));
    }

    [Fact]
    public void CollectionMenuShowsTheCardsOrNoDataAndItsZooButtonLoadsTheZoo()
    {
        // This is the prefix of the list's printed paths. noDataText prints bare when empty and
        // quoted when it holds the no-cards message.
        const string list = "Canvas/CollectionMenuDialog/windowRectTF/CollectionListView/";
        var s = Menu("""{"LOOK_TUTORIAL": 1, "AREA_RELEASE_2": 2, "GET_ITEM": 2}""",
            "show", "click Canvas/CollectionMenuDialog/openButton", "wait 1", "click Canvas/CollectionMenuDialog/zooButton");
        // Counting whole lines requires exactly two Card objects, not just at least one.
        Assert.Equal(2, s.After("show").Split('\n').Count(l => l == list + "content/CollectionCard(Clone)/Card"));
        Assert.Contains(list + "noDataText\n", s.After("show"));
        // The sprite log line is printed while the menu starts, so it is read from the output
        // after TapToStart.
        Assert.Contains("spriteにセット: 2", s.After("call TitleScene.TapToStart"));
        Assert.Contains("scene: ZooMap", s.After("click Canvas/CollectionMenuDialog/zooButton"));

        // Without GET_ITEM, no card is printed and noDataText carries its message.
        s = Menu("""{"LOOK_TUTORIAL": 1, "AREA_RELEASE_2": 2}""", "show");
        Assert.Contains(list + "noDataText \"まだカードがありません\"", s.After("show"));
        Assert.DoesNotContain("CollectionCard", s.After("show"));
    }
}
