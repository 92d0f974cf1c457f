/*
 * Plays versus mode with scripted touches. The tests cover a three-round local match, the online
 * path (registration dialog, one drink, a matching room with a simulated opponent) and the player
 * panel's stats. Round builds one round's commands from the fixed ring points, so every round
 * drags the same three enclosures. Results are read from the turn messages, rate texts and round
 * scores logged after a chosen wait or up command.
 */
using System.Linq;
using Xunit;

/// <summary>Versus: the local match (V1), the online matching (V2; no drinks -> MovieDialog; an opponent joins) and the player panel (V3).</summary>
public class VersusTests
{
    // Screen points of the 4x4 board of the multi stages (as `show` prints them): three 2x2 rings.
    // The first, the opposite corner, then the first one's neighbour: 25 %, 25 %, then 50 % for the first player.
    static readonly string[] Rings = { "358 869,479 869,482 976,366 976", "595 1030,704 1030,695 1078,592 1078", "601 869,722 869,714 976,598 976" };

    /// <summary>A round: the countdown, then the three rings in turn (a drag, then a second for the turn to pass).</summary>
    static string[] Round(params string[] first) => new[] { "wait 4" }.Concat(first).Concat(Rings.SelectMany(r =>
    {
        // Each ring is four comma-separated screen points, and the finger goes down on the first
        // one.
        var p = r.Split(',');
        // Each drag is a down, a tenth of a second, a move to each of the other three points, a
        // lift, then one second for the turn to pass. With the 4 s countdown and the closing 2.5
        // s, each round adds exactly three "wait 1" commands.
        return new[] { "down " + p[0], "wait 0.1" }.Concat(p.Skip(1).Select(x => "move " + x)).Concat(new[] { "up", "wait 1" });
    })).Concat(new[] { "wait 2.5" }).ToArray();

    [Fact]
    public void LocalMatchTakesTurnsAndTheFirstToTwoRoundsAtHalfTheCubesWins()
    {
        // The escaped quotes make USER a JSON string that holds the user object.
        var user = "{\\\"id\\\":7,\\\"name\\\":\\\"Taro\\\"}";
        var s = new Session().WithPrefs("{\"USER\": \"" + user + "\"}");
        // Round 3's extra commands come before its rings. The 8.2 s wait lets the first player's
        // turn time out, and the following 1 s hands the turn to Player2.
        s.RunFrom("MultiSelect", new[] { "call MultiSelect.offlineButtle" }.Concat(Round()).Concat(Round()).Concat(Round("wait 8.2", "wait 1"))
            .Concat(new[] { "click MainCanvas/NextButton", "click Canvas/exitButton" }).ToArray());
        // Round 1 uses the waits indexed 0 to 2. Taro takes the first ring (25%), Player2 the
        // opposite corner (25%) and Taro the neighbour, which reaches 50% and wins.
        Assert.Contains("messageText \"Taro's turn!\"", s.After("call MultiSelect.offlineButtle"));
        Assert.Contains("messageText \"Player2's turn!\"", s.After("wait 1"));
        Assert.Contains("Player1/rateText \"25%\"", s.After("wait 1"));
        Assert.Contains("messageText \"Taro's turn!\"", s.After("wait 1", 1));
        Assert.Contains("Player2/rateText \"25%\"", s.After("wait 1", 1));
        Assert.Contains("messageText \"You Win!!\"", s.After("wait 1", 2));
        Assert.Contains("Player1/rateText \"50%\"", s.After("wait 1", 2));
        // Half of the 4x4 board's 16 cubes is 8, the score for the round.
        Assert.Contains("Board/Player1/round1 \"8\"", s.After("up", 2));
        // Round 2 starts with the other player, who takes it.
        Assert.Contains("CountText \"Round2\"", s.After("wait 2.5"));
        Assert.Contains("対戦2", s.After("wait 2.5"));
        Assert.Contains("messageText \"Player2's turn!\"", s.After("wait 2.5"));
        // Round 2 uses waits 3 to 5. Player2 starts, so Player2 takes the first and third rings
        // and reaches half, and Taro's screen shows the loss.
        Assert.Contains("messageText \"You Lose...\"", s.After("wait 1", 5));
        Assert.Contains("Board/Player2/round2 \"8\"", s.After("up", 5));
        // Round 3: the first player lets the turn time run out; the second takes round and match.
        Assert.Contains("messageText \"Time limit!\"", s.After("wait 8.2"));
        // In round 3 wait 6 is the extra one after the timeout. The rings then use waits 7 to 9,
        // so Player2 wins the round and takes the match 2 to 1.
        Assert.Contains("messageText \"Player2's turn!\"", s.After("wait 1", 6));
        Assert.Contains("messageText \"You Lose...\"", s.After("wait 1", 9));
        Assert.Contains("NextButton/Text \"Next\"", s.After("wait 1", 9));
        Assert.Contains("scene: Result", s.After("click MainCanvas/NextButton"));
        Assert.Contains("scene: MultiSelect", s.After("click Canvas/exitButton"));
        // The panel shows the match loss in the saved win and loss record.
        Assert.Contains("勝敗: 0勝1敗", s.After("click Canvas/exitButton"));
    }

    const string ToMultiSelect = "call GameMgr.loadScene MultiSelect";
    const string Enter = "click UserRegistrationDialog/enterButton";

    [Fact]
    public void OnlineAsksForANameThenSpendsADrinkAndWaitsForAnOpponent()
    {
        // With one drink, the first GameStart opens registration, and an Enter with no name keeps
        // the dialog and writes no USER. Once Taro is named, GameStart spends the drink and starts
        // matching. After Exit, a start with no drinks opens MovieDialog and loads no scene.
        var s = new Session().WithPrefs("{\"USER_LIFE\": 1}");
        s.Run(ToMultiSelect, "call MultiSelect.GameStart", Enter, "show", "prefs", "call InputField.set_text Taro", Enter,
            "call MultiSelect.GameStart", "prefs", "call RandomMatchingScene.Exit", "call MultiSelect.GameStart");
        Assert.Contains("UserRegistrationDialog/nameField", s.After("show"));
        Assert.DoesNotContain("USER =", s.After("prefs"));
        Assert.Contains("名前: Taro", s.After(Enter, 1));
        var matching = s.After("call MultiSelect.GameStart", 1);
        Assert.Contains("scene: RandomMatching", matching);
        Assert.Contains("Photon: OnJoinedRoom", matching);
        Assert.Contains("対戦相手を探しています", matching);
        Assert.Contains("USER_LIFE = 0", s.After("prefs", 1));
        Assert.Contains("scene: MultiSelect", s.After("call RandomMatchingScene.Exit"));
        Assert.Contains("MovieDialog", s.After("call MultiSelect.GameStart", 2));
        Assert.DoesNotContain("scene:", s.After("call MultiSelect.GameStart", 2));
    }

    [Fact]
    public void OnlineOpponentJoinsAndTheMastersFirstTurnEnclosesCubesThenTheTurnPasses()
    {
        var s = new Session().WithPrefs("{\"USER_LIFE\": 2}");
        // Drag gives one ring's commands, the same steps Round uses for each ring.
        string[] Drag(string ring) { var p = ring.Split(','); return new[] { "down " + p[0], "wait 0.1" }.Concat(p.Skip(1).Select(x => "move " + x)).Concat(new[] { "up", "wait 1" }).ToArray(); }
        s.Run(new[] { ToMultiSelect, "call MultiSelect.GameStart", "call InputField.set_text Taro", Enter, "call MultiSelect.GameStart", "wait 3",
            "call PhotonNetwork.RaisePlayerConnected Jiro", "wait 5.5", "prefs", "call TimeMgr.PunGo", "wait 4" }.Concat(Drag(Rings[0])).Concat(Drag(Rings[1])).ToArray());
        Assert.Contains("titleText \"対戦相手が見つかりました !!\"", s.After("call PhotonNetwork.RaisePlayerConnected"));
        Assert.Contains("messageText \"Jiro\"", s.After("call PhotonNetwork.RaisePlayerConnected"));
        Assert.Contains("scene: Stage", s.After("wait 5.5"));
        Assert.Contains("Player2/nameText \"Jiro\"", s.After("wait 5.5"));
        Assert.Contains("USER_LIFE = 0", s.After("prefs"));
        Assert.Contains("CountText \"Fight!!\"", s.After("wait 4"));
        // The first "wait 1" is the one after the first drag.
        Assert.Contains("UpdateTurnCount", s.After("wait 1"));
        Assert.Contains("Player1/rateText \"25%\"", s.After("wait 1"));
        Assert.Contains("messageText \"Jiro's turn!\"", s.After("wait 1"));
        // The opponent's turn: the stage is Jiro's now, so this client's drag encloses nothing.
        Assert.DoesNotContain("SE_cube", s.After("wait 0.1", 1) + s.After("up", 1) + s.After("wait 1", 1));
    }

    [Fact]
    public void WithNoPlayerSavedTheMatchingScreenSendsBackToThePanelWithoutErrors()
    {
        var s = new Session();
        // With no USER saved, the matching scene sends the player back within a second. The whole
        // output is searched for any exception.
        var output = s.RunFrom("RandomMatching", "wait 1");
        Assert.Contains("scene: MultiSelect", output);
        Assert.DoesNotContain("exception", output);
    }

    [Fact]
    public void PanelNameAndPointsShowTheRegisteredPlayer()
    {
        // Three wins and one loss give a win rate of 3/(3+1) = 75%, which the panel shows along
        // with the 120 points.
        var user = "{\\\"id\\\":7,\\\"name\\\":\\\"Hanako\\\",\\\"win\\\":3,\\\"lose\\\":1,\\\"point\\\":120}";
        var s = new Session().WithPrefs("{\"USER\": \"" + user + "\", \"USER_LIFE\": 1}");
        s.Run(ToMultiSelect, "call MultiSelect.GameStart");
        var panel = s.After(ToMultiSelect);
        foreach (var text in new[] { "名前: Hanako", "称号: 九級", "ポイント: 120", "勝敗: 3勝1敗", "勝率: 75%" })
            Assert.Contains(text, panel);
        // The matching screen shows the stored name and the points with a "pt" suffix.
        Assert.Contains("playerNameText \"Hanako\"", s.After("call MultiSelect.GameStart"));
        Assert.Contains("pointText \"120 pt\"", s.After("call MultiSelect.GameStart"));
    }
}
