using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static StageTests;

/// <summary>Stage extras: time extension (S6), hint demo (S8), add cube (S9), tutorial (S10), enemies,
/// items and characters (S11), trivia (S12), debug buttons (S13), interstitials (X1), recording (X2).</summary>
public class StageExtrasTests
{
    // Area F (6) holds the in_ball and target stages of these jobs: 1 enemies, 2 a balloon, 3 a walking
    // dog over a truck, 4 a skull and a drop limit of 1. Area B: 2 a board, 4 time extension, 5 demos.
    static Session InArea(int area, string prefs = "") =>
        new Session().WithPrefs("{\"Final_Playing_Area_Stage\": \"" + area + ",1\", \"USER_LIFE\": 3" + prefs + "}");

    const string Play = "click TimeUpDialog(Clone)/window/playButton", Close = "click TimeUpDialog(Clone)/window/closeButton";

    [Fact]
    public void TimeUpOffersAVideoForTwentySecondsMoreAndClosingTheNextOneEndsTheGame()
    {
        var s = InArea(2);
        // Watched within a second of the dialog opening: the video (3 s) outlasts the game's own 1 s end wait.
        s.RunFrom("Stage", "call GameMgr.loadStage 4", "wait 14.8", Play, "wait 3", "wait 23", Close);
        Assert.Contains("TimeUpDialog(Clone)/window/messageText", s.After("wait 14.8"));
        Assert.Contains("rewarded video played", s.After(Play));
        Assert.Contains("timerText \"20\"", s.After("wait 3"));
        Assert.Contains("TimeUpDialog(Clone)/window/messageText", s.After("wait 23"));
        Assert.Contains("sound: SE_stage_miss", s.After(Close));
    }

    [Fact]
    public void AfterAFailureTheHintButtonReloadsTheStageAndTheHandPlaysItsDemo()
    {
        var s = InArea(2);
        s.RunFrom("Stage", "call GameMgr.loadStage 5", "wait 17", "call CanvasMgr.OnClickButton DemoPlay", "wait 6", "prefs");
        Assert.Contains("scene: Stage", s.After("call CanvasMgr.OnClickButton DemoPlay"));
        Assert.Contains("sound: SE_cube_break", s.After("wait 6"));
        Assert.Contains("countText \"89/98\"", s.After("wait 6"));
        Assert.DoesNotContain("STAGE_CLEAR", s.After("prefs"));
    }

    [Fact]
    public void DraggingTheAddCubeButtonBesideAFallenCubeRevivesIt()
    {
        const string Corner = "289 835,415 835,420 947,301 947";
        var s = InArea(2);
        s.RunFrom("Stage", new[] { "call GameMgr.loadStage 2" }.Concat(Drag(Corner,
            "wait 1", "down 540 436", "wait 0.1", "move 540 835", "move 415 835", "up", "wait 0.5", "prefs")).ToArray());
        Assert.Contains("addCubeText \"9\"", s.After("up", 1));
        Assert.Contains("countText \"22/26\"", s.After("wait 0.5"));
        Assert.Contains("ADD_CUBE_COUNT = 9", s.After("prefs"));
    }

    [Fact]
    public void TheTutorialEnclosesWithItsHandPagesThroughAndGoesToTheMenu()
    {
        const string Next = "click MainCanvas/tutorial/button";
        var s = new Session();
        s.Run("call TitleScene.TapToStart", "wait 2", "call MenuScene.OnClickTutorialBtn", "wait 6", "show",
            Next, "wait 5", Next, "wait 3.5", Next, "show", "wait 3.5", Next, "wait 3.5", Next, "wait 3.5", Next);
        Assert.Contains("』の\\n世界にようこそ！！\\nこのゲームに使う操作を２つ", s.After("wait 6"));
        Assert.DoesNotContain("tutorial/hand", s.After("show"));
        Assert.DoesNotContain("tutorial/arrow", s.After("show"));
        Assert.Contains("tutorial/arrow", s.After("show", 1));
        Assert.Contains("sound: SE_cube_break", s.After("wait 5"));
        Assert.Contains("countText \"192/218\"", s.After("wait 5"));
        var menu = s.After(Next, 5);
        Assert.Contains("scene: Menu", menu);
        Assert.Contains("StageButton1/smallLayout/stageNumText \"A1\"", menu);
    }

    [Fact]
    public void AnEnemyOnEnclosedCubesFallsAwayAndOneThatMeetsAnActiveCubeEndsTheGame()
    {
        var s = InArea(6);
        s.RunFrom("Stage", Drag(TopRing, "show", "down 811 1059", "wait 0.1", "move 676 1059", "up", "wait 3"));
        Assert.Contains("Field/Drops/BulletEnemy1 #Enemy", s.After("show"));
        Assert.Contains("Field/Stage/BoxEnemy0 #Enemy", s.After("show"));
        Assert.DoesNotContain("SE_stage_miss", s.After("up", 1));
        Assert.Contains("sound: SE_stage_miss", s.After("wait 3", 1));
    }

    [Fact]
    public void WipingOutTheEnemiesClearsAnEnemyStage()
    {
        // The stage data names no "enemy" stage (Const.MISSION_NAMES has no such mission, so the HUD
        // logs a missing key), so F1 is played as one through APP_DATA, which the game reads first.
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Text/StageData/stageData.json")));
        var f1 = data["stages"].AsArray().First(x => (int)x["areaNum"] == 6 && (int)x["number"] == 1);
        f1["mission"] = "enemy";
        f1["balls"] = new JsonArray();
        f1["enemies"] = new JsonArray(f1["enemies"].AsArray().Where(e => (string)e["model"] == "BulletEnemy").Select(e => e.DeepClone()).ToArray());
        var prefs = new JsonObject { ["Final_Playing_Area_Stage"] = "6,1", ["APP_DATA"] = data.ToJsonString() };
        var s = new Session().WithPrefs(prefs.ToJsonString());
        s.RunFrom("Stage", Drag(TopRing, "prefs"));
        Assert.Contains("sound: SE_clear_single", s.After("wait 3"));
        Assert.Contains("STAGE_CLEAR_COUNT_6 = 1", s.After("prefs"));
    }

    [Fact]
    public void TappingTheBalloonFreesItAndTappingAgainPopsItForMoreTimeButALateTapTakesNone()
    {
        var s = InArea(6);
        s.RunFrom("Stage", "call GameMgr.loadStage 2", "wait 5", "down 540 1280", "up", "down 540 1280", "up",
            "call GameMgr.loadStage 2", "wait 13.8", "down 540 1290");
        Assert.DoesNotContain("timerText", s.After("down"));
        Assert.Contains("timerText \"27\"", s.After("down", 1));
        Assert.Contains("timerText \"9.<size=120>68</size>\"", s.After("down", 2));
    }

    [Fact]
    public void AWalkingDogFallsOntoTheMovingTruckAndTheRescueShowsATrivia()
    {
        var s = InArea(6, ", \"AREA_RELEASE_2\": 2");
        s.RunFrom("Stage", "call GameMgr.loadStage 3", "wait 4", "show", "wait 2", "show", "down 540 1341", "wait 0.1",
            "move 653 1341", "move 646 1374", "move 540 1374", "up", "wait 3", "wait 8", "prefs");
        string Line(string show, string name) => show.Split('\n').First(l => l.Contains(name));
        Assert.NotEqual(Line(s.After("show"), "Dog0 "), Line(s.After("show", 1), "Dog0 "));
        Assert.NotEqual(Line(s.After("show"), "Truck0 "), Line(s.After("show", 1), "Truck0 "));
        Assert.NotEqual(Line(s.After("show"), "IceFloeTarget1 "), Line(s.After("show", 1), "IceFloeTarget1 "));
        Assert.Contains("sound: SE_target_Dog_fall", s.After("wait 3"));
        Assert.Contains("sound: SE_clear_single", s.After("wait 8"));
        Assert.Contains("Mamechishiki/Text \"【豆知識】", s.After("wait 8"));
        Assert.Contains("STAGE_CLEAR_6_3 = 1", s.After("prefs"));
        Assert.Contains("\\u0022name\\u0022: \\u0022Dog\\u0022", s.After("prefs"));
    }

    [Fact]
    public void DebugButtonsClearTheStagePlayTheRecordingAndOpenTheStageTools()
    {
        var s = InArea(2);
        s.RunFrom("Stage", "wait 5", "call CanvasMgr.OnClickButton CheckMovie", "call CanvasMgr.OnClickButton StageClear", "prefs",
            "call CanvasMgr.OnClickButton StageBuilder");
        Assert.Contains("Everyplay: no recording to play", s.After("call CanvasMgr.OnClickButton CheckMovie"));
        Assert.Contains("sound: SE_clear_single", s.After("call CanvasMgr.OnClickButton StageClear"));
        Assert.Contains("STAGE_CLEAR_2_1 = 1", s.After("prefs"));
        Assert.Contains("scene: StageBuilder", s.After("call CanvasMgr.OnClickButton StageBuilder"));
    }

    [Fact]
    public void AfterManyPlaysAGameOverAtTheDropLimitAsksForAnInterstitialEachTime()
    {
        var s = InArea(6, ", \"GAME_PLAY_COUNT\": 100");
        s.RunFrom("Stage", new[] { "call GameMgr.loadStage 4" }.Concat(Drag(TopRing, "prefs", "call CanvasMgr.OnClickButton Retry"))
            .Concat(Drag(TopRing, "prefs")).ToArray());
        Assert.Contains("sound: SE_stage_miss", s.After("up"));
        Assert.Contains("Adfurikun: interstitial 0 asked for", s.After("wait 3"));
        Assert.Contains("INTERSTITIAL_FREQUENCY = 0", s.After("prefs"));
        Assert.Contains("INTERSTITIAL_SHOW_COUNT = 0", s.After("prefs"));
        Assert.Contains("Adfurikun: interstitial 0 asked for", s.After("wait 3", 1));
        Assert.Contains("INTERSTITIAL_FREQUENCY = 0", s.After("prefs", 1));
    }

    [Fact]
    public void AnActiveCubeTheSkullSpreadsToEndsTheGame()
    {
        var s = InArea(6);
        s.RunFrom("Stage", "call GameMgr.loadStage 4", "wait 5", "down 683 1298", "wait 0.1", "move 691 1262", "up", "wait 10", "wait 8");
        Assert.DoesNotContain("SE_stage_miss", s.After("wait 10"));
        Assert.Contains("sound: SE_stage_miss", s.After("wait 8"));
    }

    [Fact]
    public void RecordingIsNotSupportedHereAndAnUploadGivesTenDrinks()
    {
        var s = InArea(6);
        s.RunFrom("Stage", "wait 5", "call EveryplayCheck.OnClickButton Start", "call EveryplayCheck.OnClickButton Show",
            "call Everyplay.RaiseUploadDidComplete 7", "prefs");
        Assert.Contains("録画機能に対応していません", s.After("wait 5"));
        Assert.Contains("録画機能に対応していません", s.After("call EveryplayCheck.OnClickButton Start"));
        Assert.Contains("Everyplay: no recording to play", s.After("call EveryplayCheck.OnClickButton Show"));
        Assert.Contains("LifeDialog/title \"動画シェアボーナス\"", s.After("call Everyplay.Raise"));
        Assert.Contains("USER_LIFE = 13", s.After("prefs"));
    }
}
