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

    /// <summary>A session in this area whose stage n has these fields (JSON) in place of the stage data's, through
    /// APP_DATA (which the game reads first, as the stage tools' Build writes it). It starts on stage 1: `call GameMgr.loadStage n`.</summary>
    static Session WithStage(int area, int number, string fields)
    {
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Text/StageData/stageData.json")));
        var stage = data["stages"].AsArray().First(x => (int)x["areaNum"] == area && (int)x["number"] == number).AsObject();
        foreach (var field in JsonNode.Parse(fields).AsObject().ToList()) stage[field.Key] = field.Value.DeepClone();
        var prefs = new JsonObject { ["Final_Playing_Area_Stage"] = area + ",1", ["USER_LIFE"] = 3, ["APP_DATA"] = data.ToJsonString() };
        return new Session().WithPrefs(prefs.ToJsonString());
    }

    /// <summary>The screen point `show` printed for this object, or null when it is hidden.</summary>
    static (int x, int y)? Point(string show, string name)
    {
        var line = show.Split('\n').First(l => l.Contains(name));
        int at = line.IndexOf(" @ ");
        if (at < 0) return null;
        var xy = line.Substring(at + 3).Split(' ');
        return (int.Parse(xy[0]), int.Parse(xy[1]));
    }

    [Fact]
    public void AReverseEnemyWithNoCubeAheadOrBehindIsStuckAndFallsAway()
    {
        // F1's enemy walks the right column to the back edge and turns there; the cubes it has just left drop
        // (a square under the finger), so at the edge both ways are closed.
        var s = InArea(6);
        s.RunFrom("Stage", "wait 6.9", "down 661 1216", "wait 0.1", "move 782 1216", "move 768 1258", "move 654 1258", "up", "wait 3", "show");
        Assert.Contains("Field/Drops/BoxEnemy0 #Enemy", s.After("show"));
        Assert.DoesNotContain("SE_stage_miss", s.After("wait 3"));
    }

    [Fact]
    public void ATumblingEnemyStepsTheWayItFacesAndRollsOverTheEdgesOntoTheNextFace()
    {
        // One walks the top to the front edge and down the front face; one climbs the front face onto the top.
        var s = WithStage(6, 1, "{\"balls\": [], \"enemies\": [{\"model\": \"BoxEnemyNew\", \"speed\": 1, \"position\": \"2,3,0\", \"euler\": \"0,180,0\"},"
            + " {\"model\": \"BoxEnemyNew\", \"speed\": 1, \"position\": \"-2,0,-3\", \"euler\": \"-90,0,0\"}]}");
        s.RunFrom("Stage", "wait 8.5", "show", "wait 3", "show");
        // Rows of the cube on the screen: the top's front row at 1059, the front face's middle row at 835.
        Assert.True(Point(s.After("show"), "BoxEnemyNew1 ")?.y > 1059, s.After("show"));
        Assert.True(Point(s.After("show", 1), "BoxEnemyNew0 ")?.y < 835, s.After("show", 1));
        Assert.DoesNotContain("exception", s.After("wait 8.5") + s.After("wait 3"));
    }

    [Fact]
    public void ADogWalkingIntoTheCageFenceTurnsBackAndOneThatStepsOverItIsRescued()
    {
        var s = WithStage(6, 3, "{\"targets\": [{\"model\": \"Lawnandfence\", \"position\": \"4,0,0.5\"}]}");
        s.RunFrom("Stage", "call GameMgr.loadStage 3", "wait 5", "show", "wait 1", "show");
        Assert.True(Point(s.After("show", 1), "Dog0 ")?.x < Point(s.After("show"), "Dog0 ")?.x, s.After("show", 1));
        Assert.DoesNotContain("exception", s.After("wait 5") + s.After("wait 1"));
        // The cage set into the board: the dog's feet reach the top of its fence.
        var set = WithStage(6, 3, "{\"targets\": [{\"model\": \"Lawnandfence\", \"position\": \"3,-0.55,0.5\"}]}");
        set.RunFrom("Stage", "call GameMgr.loadStage 3", "wait 5", "show", "wait 2");
        Assert.Contains("sound: SE_clear_single", set.After("wait 5"));
        Assert.Contains("Field/Lawnandfence0/Dog0 #Charactor", set.After("show"));
        Assert.DoesNotContain("exception", set.After("wait 5") + set.After("wait 2"));
    }

    [Fact]
    public void ATappedEnemyCountsOnceThoughTappedAgainBeforeOrAfterTheHurry()
    {
        // An enemy stage (as F1 in WipingOutTheEnemiesClearsAnEnemyStage) with a time_add enemy in the middle of the top.
        var s = WithStage(6, 1, "{\"mission\": \"enemy\", \"balls\": [], \"enemies\": [{\"model\": \"BoxEnemy\", \"speed\": 100, \"type\": \"reverse\", \"position\": \"2,3,-2\"},"
            + " {\"model\": \"TimeEnemy\", \"position\": \"0,3,0\"}]}");
        s.RunFrom("Stage", "wait 5", "down 540 1280", "up", "wait 2", "show", "down 592 1336", "up", "wait 20", "down 592 1316", "up", "wait 1", "prefs");
        Assert.Contains("Field/Drops/TimeEnemy1 #Enemy @ 592 1344", s.After("show"));
        Assert.Contains("Field/Stage/BoxEnemy0 #Enemy", s.After("show"));
        Assert.DoesNotContain("SE_clear_single", string.Concat(s.Steps.Select(x => x.output)));
        Assert.Contains("sound: bgm_ingame_aori", s.After("wait 20"));
        Assert.DoesNotContain("STAGE_CLEAR_COUNT_6", s.After("prefs"));
    }

    [Fact]
    public void AFigureWithoutItsModelIsLeftOutAndTheNextOneIsTakenOut()
    {
        // The second figure holds pose 12, whose item has no model either.
        var s = WithStage(1, 2, "{\"contents\": [{\"model\": \"NoSuchFigure\", \"position\": \"-1.5,1.5,-1.5\"}, {\"model\": \"Satomi\", \"position\": \"0.5,1.5,0.5\", \"pose\": 12}]}");
        s.RunFrom("Stage", new[] { "call GameMgr.loadStage 2" }.Concat(Drag("540 1004,653 1004,646 1055,540 1055", "prefs")).ToArray());
        Assert.Contains("sound: SE_clear_single", s.After("wait 3"));
        Assert.Contains("STAGE_CLEAR_1_2 = 1", s.After("prefs"));
        Assert.DoesNotContain("exception", string.Concat(s.Steps.Select(x => x.output)));
    }

    [Fact]
    public void AfterTwoQuickPoseChangesTheFigureCanStillBePickedAndMoved()
    {
        var s = new Session();
        s.Run("call GameMgr.loadScene StageMaker", "wait 1", "call StageMaker.OnClickChangeStageBtn NextStage", "wait 1", "call StageMaker.OnClickButton EditModel",
            "show", "call ModelEdit.OnClickButton ChangePose", "call ModelEdit.OnClickButton ChangePose", "wait 1", "down 597 1135", "up",
            "call ModelEdit.OnClickMoveButton X", "show");
        Assert.Contains("Field/Stage/Satomi #Content @ 597 1135", s.After("show"));
        Assert.Contains("Field/Stage/Satomi #Content @ 710 1135", s.After("show", 1));
    }

    [Fact]
    public void AnEnemySetAboveTheCubeFallsOntoItAtTheStagesGravity()
    {
        // Made a moment after the start, it falls 12 units from rest, which at 9.8 takes 1.56 s: it lands between the shows.
        var s = WithStage(6, 1, "{\"balls\": [], \"enemies\": [{\"model\": \"BoxEnemy\", \"position\": \"0,15,0\"}]}");
        s.RunFrom("Stage", "wait 1.7", "show", "wait 0.1", "show");
        Assert.DoesNotContain("Field/Stage/BoxEnemy0 #Enemy @ 540 1280", s.After("show"));
        Assert.Contains("Field/Stage/BoxEnemy0 #Enemy @ 540 1280", s.After("show", 1));
    }
}
