/*
 * Checks the title scene's own buttons and back key, the game manager's scene stack and data
 * reset, and that PlayerPrefs outlive one Run of a Session. Tests seed prefs with WithPrefs, run
 * commands, then read the prefs dump or the shown objects after a chosen command.
 */
using Xunit;

/// <summary>Title's jobs (T1, T2, T6, T7, T8, T9) and the PlayerPrefs kept across runs.</summary>
public class TitleTests
{
    [Fact]
    public void TapToStartPlaysItsSoundAndGoesToMenu()
    {
        var s = new Session();
        s.Run("call TitleScene.TapToStart");
        var after = s.After("call TitleScene.TapToStart");
        Assert.Contains("sound: SE_tap_to_start", after);
        Assert.Contains("scene: Menu", after);
    }

    [Fact]
    public void SoundButtonsSwitchTheMuteKeyAndSwapEachOther()
    {
        var s = new Session();
        // Each sound button hides itself and shows the other. After SoundOn only soundOffButton is
        // shown and BGM is 1; after SoundOff it is the reverse, with BGM at 0.
        s.Run("call TitleScene.OnClickButton SoundOn", "prefs", "show", "call TitleScene.OnClickButton SoundOff", "prefs", "show");
        Assert.Contains("BGM = 1", s.After("prefs"));
        Assert.Contains("Canvas/soundOffButton", s.After("show"));
        Assert.DoesNotContain("Canvas/soundOnButton", s.After("show"));
        Assert.Contains("BGM = 0", s.After("prefs", 1));
        Assert.Contains("Canvas/soundOnButton", s.After("show", 1));
        Assert.DoesNotContain("Canvas/soundOffButton", s.After("show", 1));
    }

    [Fact]
    public void AnOlderStoredVersionShowsTheUpdateDialogOnce()
    {
        // The seeded VERSION 0.9 differs from the running 1.0.0, so the first run shows the update
        // dialog and stores 1.0.0. The next run finds the stored version current and shows
        // nothing.
        var s = new Session().WithPrefs("{\"VERSION\": \"0.9\"}");
        // Run returns the whole run's output, so the dialog may appear anywhere in it.
        Assert.Contains("アプリ更新", s.Run("prefs", "quit"));
        Assert.Contains("VERSION = \"1.0.0\"", s.After("prefs"));
        Assert.DoesNotContain("アプリ更新", s.Run("wait 1"));
    }

    [Fact]
    public void BackOnTitleAsksThenQuits()
    {
        var s = new Session();
        // The first Escape opens the quit confirmation and the second closes it, which is why show
        // lists no dialog window. The third Escape reopens it, and its positive button quits.
        s.Run("key Escape", "key Escape", "show", "key Escape", "click Dialog/window/positiveButton");
        Assert.Contains("アプリ終了確認", s.After("key Escape"));
        Assert.DoesNotContain("Dialog/window", s.After("show"));
        Assert.Contains("quit", s.After("click Dialog/window/positiveButton"));
    }

    [Fact]
    public void DataResetShowsAToastEmptiesThePrefsAndReloadsTitle()
    {
        // Two keys are seeded so the dump can show that the reset removed both.
        var s = new Session().WithPrefs("{\"USER_LIFE\": 5, \"LOOK_TUTORIAL\": 1}");
        s.Run("call GameMgr.DataReset", "prefs");
        var after = s.After("call GameMgr.DataReset");
        Assert.Contains("データを削除しました。", after);
        Assert.Contains("scene: Title", after);
        Assert.DoesNotContain("USER_LIFE", s.After("prefs"));
        Assert.DoesNotContain("LOOK_TUTORIAL", s.After("prefs"));
    }

    [Fact]
    public void LoadSceneAndBackSceneReturnToThePreviousScene()
    {
        var s = new Session();
        // backScene lands on Title, the scene that was showing before Menu loaded.
        s.Run("call GameMgr.loadScene Menu", "call GameMgr.backScene");
        Assert.Contains("scene: Menu", s.After("call GameMgr.loadScene"));
        Assert.Contains("scene: Title", s.After("call GameMgr.backScene"));
    }

    [Fact]
    public void PrefsOfTheLastRunAreKept()
    {
        var s = new Session();
        // The quit ends the first run. A second Run on the same Session starts the game again and
        // still reads BGM 1.
        s.Run("call TitleScene.OnClickButton SoundOn", "quit");
        s.Run("prefs");
        Assert.Contains("BGM = 1", s.After("prefs"));
    }
}
