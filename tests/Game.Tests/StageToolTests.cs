/*
 * Drives the in-game stage tools through a Session: the builder's list of stages, the maker's
 * model, cube and demo panels, and the stage list's thumbnail capture. Each test checks the text
 * printed after chosen steps. Edits made in these tools reach the game only through Build and its
 * confirm dialog, which save the whole stage list as the APP_DATA pref. The tests therefore read
 * the stages back from that pref to see what was written, and play the stage afterwards to see the
 * game use it.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

/// <summary>The in-game stage tools: StageBuilder (E1), StageMaker and its panels (E2), StageListEditor (E3).</summary>
public class StageToolTests
{
    [Fact]
    public void TheBuilderEditsTheStageListAndBuildWritesTheDataTheGameThenPlays()
    {
        var s = new Session();
        // The steps run in this order: a width choice and the default message, a step back to
        // stage 4 which is then deleted, a copy, a mission change, then Build, its confirm dialog,
        // and playing the stage.
        string output = s.Run("call GameMgr.loadScene StageBuilder", "call GameController/cubeWidthDD:Dropdown.set_value 5", "call StageBuilder.OnClickButton DefaultMessage",
            "call StageBuilder.OnClickChangeStageBtn BackStage", "call StageBuilder.OnClickButton StageDelete", "call StageBuilder.OnClickButton StageCopy",
            "call GameController/missionDD:Dropdown.set_value 2", "call StageBuilder.OnClickButton Build", "click Dialog/window/positiveButton",
            "call StageBuilder.OnClickButton Stage", "wait 1");
        Assert.Contains("numberDD/Label \"4\"", s.After("call StageBuilder.OnClickChangeStageBtn BackStage"));
        Assert.Contains("Toast(Clone)/messageText \"削除しました\"", s.After("call StageBuilder.OnClickButton StageDelete"));
        // APP_DATA holds the stage list as a JSON string inside the prefs JSON, so it is parsed
        // twice.
        var stages = JsonDocument.Parse(JsonDocument.Parse(s.Prefs).RootElement.GetProperty("APP_DATA").GetString()).RootElement.GetProperty("stages");
        // The delete and the copy each change the list by one stage, and Build saves 25 stages.
        Assert.Equal(25, stages.GetArrayLength());
        // The copy is added at the end of the list as area 6 stage 4, with a target mission and a
        // Dog character.
        var copy = stages[24];
        Assert.Equal((6, 4, "target", "Dog"), (copy.GetProperty("areaNum").GetInt32(), copy.GetProperty("number").GetInt32(),
            copy.GetProperty("mission").GetString(), copy.GetProperty("charactors")[0].GetProperty("model").GetString()));
        // The default message names the stage's ball once built; the game plays the stage 7 cubes wide.
        Assert.Contains("mTitleText \" キューブを崩してキューブの中にサッカーボールを入れよう！\"", output);
        Assert.Contains("countText \"130/130\"", s.After("wait 1"));
    }

    [Fact]
    public void TheMakerPanelsEditModelsCubesAndDemosAndTheStagePlaysAsEdited()
    {
        var s = new Session();
        // In order, these steps move, rotate, add and delete models, rotate a cube and mark it
        // with the next cant-drop material, and add, edit and remove demo steps. They then play
        // the stage and its demo, clear the demos, change the next stage's figure pose, and build.
        s.Run("call GameMgr.loadScene StageMaker", "wait 1", "call StageMaker.OnClickButton EditModel", "down 600 1300", "up",
            "call ModelEdit.OnClickMoveButton X", "call ModelEdit.OnClickRotateButton Y", "call ModelEdit.OnClickButton AddModel", "show",
            "call ModelEdit.OnClickButton Delete", "call ModelEdit.OnClickButton Close",
            "call StageMaker.OnClickButton EditCube", "down 540 1216", "up", "call CubeEdit.OnClickRotateButton Y",
            "call CubeEdit.OnClickButton CantDropCubesNextMaterial", "call CubeEdit.OnClickButton Close",
            "call StageMaker.OnClickButton EditDemo", "call DemoEdit.OnClickButton Add", "call DemoEdit.OnClickRotateButton U", "call DemoEdit.OnClickButton EditConfirm",
            "call DemoEdit.OnClickButton Add", "call Canvas/DemoEdit/editTimeField:InputField.set_text 2", "call DemoEdit.OnClickButton EditConfirm",
            "call DemoEdit.OnClickButton Remove", "call DemoEdit.OnClickButton Close", "call StageMaker.OnClickButton StagePlay", "wait 1", "show",
            "call CanvasMgr.OnClickButton StageMaker", "wait 1", "call StageMaker.OnClickButton DemoPlay",
            "call CanvasMgr.OnClickButton StageMaker", "wait 1", "call StageMaker.OnClickButton EditDemo", "call DemoEdit.OnClickButton AllRemove",
            "call DemoEdit.OnClickButton Close", "call StageMaker.OnClickChangeStageBtn NextStage", "wait 1", "call StageMaker.OnClickButton EditModel",
            "call ModelEdit.OnClickButton ChangePose", "wait 1", "call StageMaker.OnClickButton Editor", "call StageBuilder.OnClickButton Build",
            "click Dialog/window/positiveButton");
        var show = s.After("show");
        // The model tapped at 600 1300 has moved along X to 719 1300, and the add has made a
        // second ball.
        Assert.Contains("Field/Stage/SoccerBall #Ball @ 719 1300", show);
        // Two lines in all, counting the moved ball and the added one.
        Assert.Equal(2, show.Split('\n').Count(l => l.StartsWith("Field/Stage/SoccerBall")));
        Assert.Contains("rotateText \"rotate 0,90,0\"", s.After("call CubeEdit.OnClickRotateButton Y"));
        Assert.Contains("dataText \"工程番号：1　操作内容：回転\"", s.After("call DemoEdit.OnClickButton Add"));
        // Index 1 is the second confirm, which set a time of 2 on the second demo step.
        Assert.Contains("data2Text \"時間：2　遅延：0\"", s.After("call DemoEdit.OnClickButton EditConfirm", 1));
        // After Remove the shown step keeps a time of 1, so the removed step was the one edited to
        // 2.
        Assert.Contains("data2Text \"時間：1　遅延：0\"", s.After("call DemoEdit.OnClickButton Remove"));
        // In play: the moved ball is gone, the added one stays, and the cant-drop cube is not counted.
        var play = s.After("show", 1);
        Assert.Contains("Field/Stage/SoccerBall0 #Ball\n", play);
        Assert.DoesNotContain("SoccerBall1", play);
        // The same A1 shows 98 cubes in StageTests, so the one cant-drop cube brings the count
        // down to 97.
        Assert.Contains("countText \"97/97\"", s.After("wait 1", 1));
        Assert.Contains("scene: StageMaker", s.After("call CanvasMgr.OnClickButton StageMaker"));
        Assert.Contains("scene: Stage", s.After("call StageMaker.OnClickButton DemoPlay"));
        // Built: A1 keeps its 5x5x5 size and cube ids with the next cant-drop material and has no demo steps; A2's figure took the next pose.
        var stages = JsonDocument.Parse(JsonDocument.Parse(s.Prefs).RootElement.GetProperty("APP_DATA").GetString()).RootElement.GetProperty("stages");
        var cube = stages[0].GetProperty("cube");
        // Cube 112 was the one tapped and rotated, and its material is the next one after a single
        // CantDropCubesNextMaterial.
        Assert.Equal((5, "112", "CantDrop_Clear", 0), (cube.GetProperty("width").GetInt32(), cube.GetProperty("cantDrop").GetString(),
            cube.GetProperty("cantDropMat").GetString(), stages[0].GetProperty("demos").GetArrayLength()));
        // A single ChangePose moves A2's figure to pose 1.
        Assert.Equal(1, stages[1].GetProperty("contents")[0].GetProperty("pose").GetInt32());
    }

    [Fact]
    public void TheDemoPanelLeavesStepsWholeWithNothingSelectedAnEmptyFieldOrNoNewTrace()
    {
        var s = new Session();
        // NextArea moves the maker to another area, and the steps edit its demo list and then
        // build.
        s.Run("call GameMgr.loadScene StageMaker", "wait 1", "call StageMaker.OnClickChangeStageBtn NextArea", "wait 1", "call StageMaker.OnClickButton EditDemo",
            // The enclose step gets a new time only; the rotate step is made an enclose with its delay cleared.
            "call DemoEdit.OnClickButton Next", "call DemoEdit.OnClickButton Edit", "call Canvas/DemoEdit/editTimeField:InputField.set_text 2", "call DemoEdit.OnClickButton EditConfirm",
            "call DemoEdit.OnClickButton Next", "call DemoEdit.OnClickButton Edit", "call Canvas/DemoEdit/editTypeDD:Dropdown.set_value 0",
            "call Canvas/DemoEdit/editDelayField:InputField.set_text", "call DemoEdit.OnClickButton EditConfirm",
            // Next wraps to nothing selected: remove, confirm an edit, and trace a path.
            "call DemoEdit.OnClickButton Next", "call DemoEdit.OnClickButton Remove", "call DemoEdit.OnClickButton Edit", "call DemoEdit.OnClickButton EditConfirm",
            "call Canvas/DemoEdit/editTypeDD:Dropdown.set_value 0", "call DemoEdit.OnClickButton Edit", "down 540 1216", "wait 0.1", "up", "call DemoEdit.OnClickButton EditCancel",
            "call DemoEdit.OnClickButton Close", "call StageMaker.OnClickButton Editor", "call StageBuilder.OnClickButton Build", "click Dialog/window/positiveButton");
        // Neither the steps with nothing selected nor the empty delay field may log an error or
        // throw.
        Assert.DoesNotContain(s.Steps, step => step.output.Contains("error:") || step.output.Contains("exception"));
        Assert.Contains("data2Text \"時間：2　遅延：0.5\"", s.After("call DemoEdit.OnClickButton EditConfirm"));
        // The second confirm, with an empty delay field, leaves the step shown as a rotate.
        Assert.Contains("editTypeDD/Label \"回転\"", s.After("call DemoEdit.OnClickButton EditConfirm", 1));
        // The stage edited here is entry 9 of the built list.
        var demos = JsonDocument.Parse(JsonDocument.Parse(s.Prefs).RootElement.GetProperty("APP_DATA").GetString()).RootElement.GetProperty("stages")[9].GetProperty("demos");
        // The enclose step keeps its eight cube ids, and only its time becomes 2.
        Assert.Equal(("enclose", "100,101,102,107,112,111,110,105", 2.0), (demos[0].GetProperty("key").GetString(), demos[0].GetProperty("value").GetString(), demos[0].GetProperty("time").GetDouble()));
        // The step keeps its rotate key and its 0.5 delay, matching the label seen after its
        // confirm.
        Assert.Equal(("rotate", "0,90,0", 0.5), (demos[1].GetProperty("key").GetString(), demos[1].GetProperty("value").GetString(), demos[1].GetProperty("delay").GetDouble()));
    }

    [Fact]
    public void AddModelAddsAnotherOfTheStagesLastModel()
    {
        var s = new Session();
        // BackArea and then BackStage bring the maker to the last stage of an earlier area, which
        // the next assert names as C6.
        s.Run("call GameMgr.loadScene StageMaker", "wait 1", "call StageMaker.OnClickChangeStageBtn BackArea", "wait 1", "call StageMaker.OnClickChangeStageBtn BackStage", "wait 1",
            "call StageMaker.OnClickButton EditModel", "call ModelEdit.OnClickButton AddModel", "show");
        Assert.Contains("stageDataText \"C6 レスキュー\"", s.After("call StageMaker.OnClickChangeStageBtn BackStage"));
        // Pig is the last of the animal models: an add places a second pig, not the first model (Dog).
        var show = s.After("show");
        Assert.Equal(2, show.Split('\n').Count(l => l.StartsWith("Field/Stage/Pig #Charactor")));
        Assert.DoesNotContain("Field/Stage/Dog", show);
    }

    [Fact]
    public void TheListPagesNineStagesAndChaptureWritesEveryThumbnail()
    {
        var s = new Session();
        // Three NextArea clicks and then two BackArea clicks, and after them Chapture, which needs
        // time to play each stage and return.
        s.Run("call GameMgr.loadScene StageListEditor", "call StageListEditor.OnClickBottom NextArea", "call StageListEditor.OnClickBottom NextArea",
            "call StageListEditor.OnClickBottom NextArea", "call StageListEditor.OnClickBottom BackArea", "call StageListEditor.OnClickBottom BackArea",
            "call StageListEditor.OnClickBottom Chapture", "wait 13");
        // The editor's Start fills the list before the list's own Start has run.
        Assert.DoesNotContain("exception", s.After("call GameMgr.loadScene StageListEditor"));
        Assert.Contains("StageRow(Clone)/areaNameText 8 \"B\"", s.After("call GameMgr.loadScene StageListEditor"));
        Assert.Contains("StageRow(Clone)/areaNameText 8 \"C\"", s.After("call StageListEditor.OnClickBottom NextArea"));
        // The third NextArea prints no text, so the list's rows stay as they were.
        Assert.DoesNotContain("text:", s.After("call StageListEditor.OnClickBottom NextArea", 2));
        Assert.Contains("StageRow(Clone)/areaNameText 8 \"B\"", s.After("call StageListEditor.OnClickBottom BackArea", 1));
        // Chapture opens each stage in the Stage scene to take its picture.
        Assert.Contains("scene: Stage", s.After("call StageListEditor.OnClickBottom Chapture"));
        Assert.Contains("scene: StageListEditor", s.After("wait 13"));
        // One PNG is written for each of the 25 stages, with names such as C_9 made of the area
        // letter and the stage number.
        Assert.Equal(25, Directory.GetFiles(s.DataDir, "*.png").Length);
        Assert.True(File.Exists(Path.Combine(s.DataDir, "C_9.png")));
    }
}
