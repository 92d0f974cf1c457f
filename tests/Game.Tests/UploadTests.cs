/*
 * Exercises uploads against StageApiServer, a local HTTP server that IClassFixture shares across
 * the class. Session tests use the stage tools' Send and Backup buttons, which go through the user
 * registration dialog. Other tests call Api<StageData>'s SendModel and GetModels directly. The
 * direct calls reset the static Player state and advance it with Player.Frame, so the collection
 * below stops its classes from running in parallel.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs test collections in parallel unless this flag is set. Classes that share the
/// in-process Player state join this collection so they run one at a time.
/// </summary>
[CollectionDefinition("In-process", DisableParallelization = true)]
public class InProcess { }

/// <summary>Uploads to the stage server stand-in: GameMgr.SendData from the tools (E4) and Api/JsonMapper (X6, in-process).</summary>
[Collection("In-process")]
public class UploadTests : IClassFixture<StageApiServer>
{
    readonly StageApiServer server;
    public UploadTests(StageApiServer server) => this.server = server;

    [Fact]
    public void SendAndBackupAskTheNewPlayerToRegisterThenPostTheStagesAndToastTheAnswer()
    {
        // Proxy points the session's requests at the fixture server.
        var s = new Session { Proxy = server.Url };
        // The first Send has no registered user, so it opens the registration dialog. After Taro
        // is entered, the second Send posts one stage and its toast reports 1. Backup from the
        // editor posts 25, and that toast is read after the final wait.
        string output = s.Run("call GameMgr.loadScene StageMaker", "wait 1", "call StageMaker.OnClickButton Send", "call InputField.set_text Taro", "click UserRegistrationDialog/enterButton",
            "call StageMaker.OnClickButton Send", "click Dialog/window/positiveButton", "call StageMaker.OnClickButton Editor",
            "call StageBuilder.OnClickButton Backup", "click Dialog/window/positiveButton", "wait 2");
        Assert.DoesNotContain("error:", output);
        // This is the first positive-button click, the one that confirms Send.
        Assert.Contains("Toast(Clone)/messageText \"Taro のステージを1件登録しました\"", s.After("click Dialog/window/positiveButton"));
        Assert.Contains("Toast(Clone)/messageText \"Taro のステージを25件登録しました\"", s.After("wait 2"));
        Assert.Contains("\"user_name\": \"Taro\"", server.Stages);
        Assert.Contains("\"message\": \"ボールを中に落とそう\"", server.Stages);
    }

    [Fact]
    public void ANameWithABackslashAndMessagesWithQuotesOrLineBreaksAreSavedAndPostedAsTyped()
    {
        var s = new Session { Proxy = server.Url };
        // Stage one gets a message with quotes and stage two gets the default message, which holds
        // a line break. The first Backup asks for a name, and the second Backup posts the stages.
        s.Run("call GameMgr.loadScene StageBuilder", "call GameController/messageIF:InputField.set_text ボールを\"中\"に落とそう", "call StageBuilder.OnClickChangeStageBtn NextStage",
            "call StageBuilder.OnClickButton DefaultMessage", "call StageBuilder.OnClickChangeStageBtn NextStage", "call StageBuilder.OnClickButton Backup",
            "call UserRegistrationDialog/nameField:InputField.set_text \\(^o^)/", "click UserRegistrationDialog/enterButton", "call StageBuilder.OnClickButton Backup",
            "click Dialog/window/positiveButton");
        Assert.Contains("Toast(Clone)/messageText \"\\(^o^)/ のステージを25件登録しました\"", s.After("click Dialog/window/positiveButton"));
        // The stored JSON holds the quotes as \" and the line break as \n, so the typed text
        // arrives unchanged.
        Assert.Contains("\"message\": \"ボールを\\\"中\\\"に落とそう\"", server.Stages);
        Assert.Contains("\"message\": \"キューブを崩して\\ncontentを取り出そう！\"", server.Stages);
    }

    [Fact]
    public void WithTheServerDownTheErrorDialogShows()
    {
        // The seeded USER means no registration dialog comes first. The port from FreePort is
        // expected to give no answer, so the confirmed Backup ends in the error dialog.
        var s = new Session { Proxy = "http://127.0.0.1:" + StageApiServer.FreePort() }.WithPrefs("""{"USER": "{\"id\": 1, \"name\": \"Taro\"}"}""");
        s.Run("call GameMgr.loadScene StageBuilder", "call StageBuilder.OnClickButton Backup", "click Dialog/window/positiveButton");
        Assert.Contains("Dialog/window/titleText \"エラー\"", s.After("click Dialog/window/positiveButton"));
    }

    [Fact]
    public void SendModelPostsTheModelAsJsonAndGetModelsTurnsTheArrayAnswerIntoModels()
    {
        var mono = Start();
        string answer = null, error = "none";
        var stage = new StageData { type = "single", areaNum = 2, number = 7, mission = "target", demos = { new DemoData("rotate", "0,90,0", 1, 0) } };
        // error starts as "none", so the later Null assert also proves that the callback ran.
        Api<StageData>.SendModel(mono, stage, server.Url + "/api/stage_regist", "data", (t, e) => (answer, error) = (t, e), new Dictionary<string, string> { { "user_name", "Api" } });
        // One frame lets the request's coroutine finish and call back before the asserts.
        Player.Frame();
        Assert.Null(error);
        Assert.Contains("\"result\":\"OK\"", answer);
        List<StageData> models = null;
        Api<StageData>.GetModels(mono, null, server.Url + "/api/stage_list", (m, e) => models = m);
        Player.Frame();
        // The stage sent by SendModel is found among the models read back, including its nested
        // demo value.
        Assert.Contains(models, m => m.areaNum == 2 && m.number == 7 && m.mission == "target" && m.demos[0].value == "0,90,0");
    }

    [Fact]
    public void GetModelsGivesAnEmptyListForAnAnswerThatIsNoArrayAndNullWithTheErrorOnAnHttpError()
    {
        var mono = Start();
        var answers = new List<(List<StageData>, string)>();
        // stage_regist answers with something that is not an array, and /api/none answers 404.
        // Both requests are queued before the single frame runs them.
        Api<StageData>.GetModels(mono, null, server.Url + "/api/stage_regist", (m, e) => answers.Add((m, e)));
        Api<StageData>.GetModels(mono, null, server.Url + "/api/none", (m, e) => answers.Add((m, e)));
        Player.Frame();
        Assert.Empty(answers[0].Item1);
        Assert.Null(answers[0].Item2);
        Assert.Null(answers[1].Item1);
        Assert.Equal("404 Not Found", answers[1].Item2);
    }

    /// <summary>A fresh in-process player with an object to run the requests' coroutines on.</summary>
    static MonoBehaviour Start()
    {
        // Reset comes first so objects and requests from an earlier test cannot reach this one.
        Player.Reset();
        return new GameObject("api").AddComponent<GameMgr>();
    }
}
