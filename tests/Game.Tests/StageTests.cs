/*
 * Drives the game's Stage and Result scenes through a scripted Session and checks its printed
 * output and saved prefs for each job: enclosing cubes, each mission's clear, drink bonuses,
 * failure, pause and leaving. Each test builds a list of steps, runs it, and then reads the output
 * recorded after a named step with After, where a trailing index picks a later step with the same
 * text. The shared point strings and Drag are also used by StageExtrasTests through its static
 * import, so changing them moves those tests too.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Stage's jobs (S1-S5, S7, X3 on a clear) and the Result scene (R1).</summary>
public class StageTests
{
    // Screen points of cubes as `show` prints them (camera of Stage.scene): the top face of the
    // 5x5x5 cube, and the 5x1x5 board of the out_content and (seen from lower) target stages.
    internal const string TopRing = "269 1059,404 1059,540 1059,540 1169,540 1216,419 1216,299 1216,282 1169";
    /// <summary>
    /// Four points around the cube under the ball on the top face, so that enclosing them opens a
    /// way for the ball to fall in.
    /// </summary>
    const string UnderBall = "540 1216,661 1216,691 1262,500 1262";
    /// <summary>
    /// Four points around the middle of the board as seen from the out_content stage's camera.
    /// </summary>
    const string BoardMiddle = "540 1004,653 1004,646 1055,540 1055";
    internal const string BoardMiddleSeenLower = "540 1341,653 1341,646 1374,540 1374";
    /// <summary>
    /// Longer than a stage's clock, so the test reaches time up without any input.
    /// </summary>
    const string GameTime = "wait 70";

    /// <summary>A drag over these points after the countdown: down, a moment held, the moves, up; then time to fall.</summary>
    internal static string[] Drag(string points, params string[] after)
    {
        // Points are separated by commas and each holds an "x y" pair, which is passed on
        // unchanged as the argument of a down or move step.
        var p = points.Split(',');
        // For TopRing's eight points this gives "wait 5", "down 269 1059", "wait 0.1", seven
        // moves, "up" and "wait 3", followed by the extra steps, so a test can read the clear or
        // miss sound after "wait 3".
        return new[] { "wait 5", "down " + p[0], "wait 0.1" }.Concat(p.Skip(1).Select(x => "move " + x)).Concat(new[] { "up", "wait 3" }).Concat(after).ToArray();
    }

    [Fact]
    public void DraggingARingOfCubesEnclosesItsMiddleAndTheyDrop()
    {
        var s = new Session();
        // The first "wait 5" lets the show print the cubes before any input, and Drag then waits
        // its own 5 s before it begins.
        s.RunFrom("Stage", new[] { "wait 5", "show" }.Concat(Drag(TopRing, "prefs")).ToArray());
        Assert.Contains("cube_0_4_0 #Cube @ 269 1059", s.After("show"));
        Assert.Contains("cube_2_4_2 #Cube @ 540 1216", s.After("show"));
        Assert.Contains("sound: SE_cube_break", s.After("up"));
        // The ring of eight cubes plus its middle makes nine dropped cubes, and 9 of 98 is 9.18%.
        Assert.Contains("rateText \"9.18%\"", s.After("wait 3"));
        // 98 − 9 leaves 89 cubes.
        Assert.Contains("countText \"89/98\"", s.After("wait 3"));
        // Dropped cubes alone do not clear an in_ball stage, so nothing is written for stage 1_1.
        Assert.DoesNotContain("STAGE_CLEAR_1_1", s.After("prefs"));
    }

    [Fact]
    public void TheBallFallingIntoTheCubeClearsTheLastStageOfArea1AndReleasesArea2()
    {
        // With four clears already saved, this clear is the fifth.
        var s = new Session().WithPrefs("{\"STAGE_CLEAR_COUNT_1\": 4}");
        s.RunFrom("Stage", Drag(UnderBall, "prefs"));
        Assert.Contains("sound: SE_clear_single", s.After("wait 3"));
        var prefs = s.After("prefs");
        Assert.Contains("STAGE_CLEAR_1_1 = 1", prefs);
        Assert.Contains("STAGE_CLEAR_COUNT_1 = 5", prefs);
        Assert.Contains("AREA_COMPLETE_1 = 1", prefs);
        Assert.Contains("AREA_RELEASE_2 = 2", prefs);
    }

    [Fact]
    public void TheFigureLeavingTheBoxClearsOutContent()
    {
        var s = new Session();
        s.Run(new[] { "call GameMgr.loadStage 2" }.Concat(Drag(BoardMiddle, "wait 6", "prefs")).ToArray());
        // Reading right after the load checks that the HUD shows this stage's mission before any
        // play.
        Assert.Contains("missionText \"トリダシ\"", s.After("call GameMgr.loadStage"));
        Assert.Contains("sound: SE_clear_single", s.After("wait 3"));
        Assert.Contains("A2ステージをクリア！JKフィギュアをゲットしました！", s.After("wait 6"));
        Assert.Contains("STAGE_CLEAR_1_2 = 1", s.After("prefs"));
    }

    [Fact]
    public void TheAnimalLandingInThePenClearsTarget()
    {
        var s = new Session();
        s.Run(new[] { "call GameMgr.loadStage 3" }.Concat(Drag(BoardMiddleSeenLower, "prefs")).ToArray());
        Assert.Contains("missionText \"レスキュー\"", s.After("call GameMgr.loadStage"));
        Assert.Contains("sound: SE_target_Dog_fall", s.After("wait 3"));
        Assert.Contains("sound: SE_clear_single", s.After("wait 3"));
        Assert.Contains("STAGE_CLEAR_1_3 = 1", s.After("prefs"));
    }

    [Fact]
    public void AClearOutsideArea1GivesADrinkAndTheMenuButtonLeaves()
    {
        // Starting at 3 drinks lets the bonus be checked as exactly one more.
        var s = new Session().WithPrefs("{\"Final_Playing_Area_Stage\": \"2,1\", \"USER_LIFE\": 3, \"STAGE_CLEAR_COUNT_2\": 3}");
        s.RunFrom("Stage", Drag(UnderBall, "wait 3", "prefs", "click MainCanvas/NextButton"));
        Assert.Contains("title \"クリアボーナス\"", s.After("wait 3"));
        Assert.Contains("NextButton/Text \"Menu\"", s.After("wait 3", 1));
        var prefs = s.After("prefs");
        Assert.Contains("USER_LIFE = 4", prefs);
        Assert.Contains("STAGE_CLEAR_2_1 = 1", prefs);
        // Area B's clear count goes from 3 to 4 here, and area C is released at level 1, not 2 as
        // when an area is completed.
        Assert.Contains("AREA_RELEASE_3 = 1", prefs);
        Assert.Contains("scene: Menu", s.After("click MainCanvas/NextButton"));

        // Area E's one stage completes it and so releases F outright.
        s = new Session().WithPrefs("{\"Final_Playing_Area_Stage\": \"5,1\", \"USER_LIFE\": 3}");
        s.RunFrom("Stage", Drag(UnderBall, "wait 3", "prefs", "click MainCanvas/NextButton"));
        Assert.Contains("AREA_RELEASE_6 = 2", s.After("prefs"));
        Assert.Contains("AreaReleaseDialog/areaNameText \"F\"", s.After("click MainCanvas/NextButton"));
    }

    [Fact]
    public void TheRescueShareWaitsForTheClearBonusThenWritesTheImageAndGivesADrinkOnce()
    {
        // Area B stage 3 is a target stage, reached by releasing B and loading stage 3.
        var s = new Session().WithPrefs("{\"Final_Playing_Area_Stage\": \"2,1\", \"AREA_RELEASE_2\": 2, \"USER_LIFE\": 3}");
        s.Run(new[] { "call GameMgr.loadStage 3" }.Concat(Drag(BoardMiddleSeenLower, "wait 1.5", "show", "wait 2", "click ShareDialog/window/shareButton", "wait 1", "click ShareDialog/window/shareButton", "wait 1", "prefs")).ToArray());
        Assert.Contains("LifeDialog/title \"クリアボーナス\"", s.After("show"));
        Assert.DoesNotContain("ShareDialog", s.After("show"));
        Assert.Contains("B3ステージをクリア！ビーグル犬をゲットしました！\"", s.After("wait 2"));
        // The first share click gives the share bonus, while the second, read with index 1, must
        // give none.
        Assert.Contains("title \"シェアボーナス\"", s.After("click ShareDialog/window/shareButton"));
        Assert.DoesNotContain("シェアボーナス", s.After("click ShareDialog/window/shareButton", 1));
        Assert.True(File.Exists(Path.Combine(s.DataDir, "image.png")));
        // 3 drinks plus one for the clear and one for a single share makes 5.
        Assert.Contains("USER_LIFE = 5", s.After("prefs"));
    }

    [Fact]
    public void TimeUpFailsAndRetryCostsADrinkAndPlaysTheStageAgain()
    {
        // Starting with 2 drinks lets the retry's cost be checked as 1 left.
        var s = new Session().WithPrefs("{\"Final_Playing_Area_Stage\": \"2,1\", \"USER_LIFE\": 2}");
        s.RunFrom("Stage", GameTime, "show", "call CanvasMgr.OnClickButton Retry", "prefs");
        Assert.Contains("sound: SE_stage_miss", s.After(GameTime));
        var show = s.After("show");
        // The trailing newline makes these lines match the objects themselves and not their
        // children.
        Assert.Contains("MainCanvas/Failed\n", show);
        Assert.Contains("MainCanvas/NextButton\n", show);
        Assert.Contains("MainCanvas/exitButton\n", show);
        Assert.Contains("scene: Stage", s.After("call CanvasMgr.OnClickButton Retry"));
        Assert.Contains("USER_LIFE = 1", s.After("prefs"));
    }

    [Fact]
    public void PauseResumeBackButtonSettingsAndExit()
    {
        var s = new Session();
        s.RunFrom("Stage", "wait 5", "call CanvasMgr.OnClickButton PauseOn", "wait 2", "show", "call CanvasMgr.OnClickButton PauseOff",
            "key Escape", "show", "key Escape", "call CanvasMgr.OnClickButton Setting", "key Escape", "call CanvasMgr.OnClickButton Exit");
        Assert.Contains("MainCanvas/pauseView", s.After("show"));
        // While paused, the turn timer's text is not printed during the 2 s wait, and it returns
        // once play resumes.
        Assert.DoesNotContain("turnTimerText", s.After("wait 2"));
        Assert.Contains("turnTimerText", s.After("call CanvasMgr.OnClickButton PauseOff"));
        Assert.Contains("MainCanvas/pauseView", s.After("show", 1));
        Assert.Contains("SettingDialog/jairoButton/Text", s.After("call CanvasMgr.OnClickButton Setting"));
        Assert.Contains("scene: Menu", s.After("call CanvasMgr.OnClickButton Exit"));
    }

    [Fact]
    public void WithNoDrinksLeftTheGameEndsInResultWhereRetryNeedsADrinkAndExitGoesToMenu()
    {
        // With no drinks the failure goes to Result instead of the stage's own failed view.
        var s = new Session().WithPrefs("{\"Final_Playing_Area_Stage\": \"2,1\", \"USER_LIFE\": 0}");
        s.RunFrom("Stage", GameTime, "wait 5", "prefs", "call ResultScene.OnClickButton Reload", "click Canvas/exitButton");
        Assert.Contains("scene: Result", s.After(GameTime));
        Assert.Contains("sound: SE_stage_gameover", s.After(GameTime));
        // The game over counts one interstitial shown.
        Assert.Contains("INTERSTITIAL_SHOW_COUNT = 1", s.After("prefs"));
        Assert.Contains("scene: Result", s.After("call ResultScene.OnClickButton Reload"));
        Assert.Contains("scene: Menu", s.After("click Canvas/exitButton"));
        // Leaving a stage mid-play without drinks: Result offers the video; back skips it and exits once.
        s = new Session().WithPrefs("{\"Final_Playing_Area_Stage\": \"2,1\", \"USER_LIFE\": 0}");
        s.RunFrom("Stage", "wait 5", "call CanvasMgr.OnClickButton Retry", "wait 3", "key Escape");
        Assert.Contains("MovieDialog(Clone)/titleText", s.After("call CanvasMgr.OnClickButton Retry"));
        Assert.Contains("scene: Menu", s.After("key Escape"));
        // The single match shows that the back key leaves the scene once, even though the dialog
        // and the scene both handle it.
        Assert.Single(s.After("key Escape").Split('\n'), l => l == "log: SceneFade is nothing");
    }

    [Fact]
    public void ASettingsDialogClosedBeforeTheCountdownLeavesTheClockWaitingForTheStart()
    {
        var s = new Session();
        // Escape closes the settings dialog at once, and the two waits bracket when Go!! appears.
        s.RunFrom("Stage", "call CanvasMgr.OnClickButton Setting", "key Escape", "wait 3.1", "wait 1");
        Assert.Contains("SettingDialog/jairoButton/Text", s.After("call CanvasMgr.OnClickButton Setting"));
        // The countdown waits for the stage to start, not for the dialog to close (the cubes are still being made).
        Assert.DoesNotContain("CountText \"Go!!\"", s.After("wait 3.1"));
        Assert.Contains("CountText \"Go!!\"", s.After("wait 1"));
    }

    [Fact]
    public void ClearingAStageThatHasNoShareDialogHidesTheBannerAndShowsTheEndButton()
    {
        // The builder moves the tutorial stage (in_ball) to area F; the debug button clears it at once.
        var s = new Session();
        // The dropdowns choose the stage type and area index 5, which the comment above names as
        // area F, and Stage then plays the built stage.
        s.Run("call GameMgr.loadScene StageBuilder", "call GameController/typeDD:Dropdown.set_value 2", "call StageBuilder.OnValueChanged 0",
            "call GameController/areaNumDD:Dropdown.set_value 5", "call StageBuilder.OnClickButton Stage", "wait 6",
            "call CanvasMgr.OnClickButton StageClear", "wait 6", "show");
        Assert.Contains("mTitleText \" チュートリアル\"", s.After("call StageBuilder.OnClickButton Stage"));
        Assert.Contains("sound: SE_clear_single", s.After("call CanvasMgr.OnClickButton StageClear"));
        Assert.DoesNotContain("exception", s.After("wait 6", 1));
        // Without a share dialog the next button leads to the menu, and the clear banner is gone
        // by the time of the show.
        Assert.Contains("MainCanvas/NextButton/Text \"Menu\"", s.After("show"));
        Assert.DoesNotContain("MainCanvas/StageClear", s.After("show"));
    }
}
