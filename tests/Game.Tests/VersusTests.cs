using Xunit;

/// <summary>Versus: the online matching (V2; no drinks -> MovieDialog) and the player panel (V3).</summary>
public class VersusTests
{
    const string ToMultiSelect = "call GameMgr.loadScene MultiSelect";
    const string Enter = "click UserRegistrationDialog/enterButton";

    [Fact]
    public void OnlineAsksForANameThenSpendsADrinkAndWaitsForAnOpponent()
    {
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
    public void PanelNameAndPointsShowTheRegisteredPlayer()
    {
        var user = "{\\\"id\\\":7,\\\"name\\\":\\\"Hanako\\\",\\\"win\\\":3,\\\"lose\\\":1,\\\"point\\\":120}";
        var s = new Session().WithPrefs("{\"USER\": \"" + user + "\", \"USER_LIFE\": 1}");
        s.Run(ToMultiSelect, "call MultiSelect.GameStart");
        var panel = s.After(ToMultiSelect);
        foreach (var text in new[] { "名前: Hanako", "称号: 九級", "ポイント: 120", "勝敗: 3勝1敗", "勝率: 75%" })
            Assert.Contains(text, panel);
        Assert.Contains("playerNameText \"Hanako\"", s.After("call MultiSelect.GameStart"));
        Assert.Contains("pointText \"120 pt\"", s.After("call MultiSelect.GameStart"));
    }
}
