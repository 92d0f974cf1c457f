/*
 * Drives the title scene through a Session's scripted commands and checks the log each command
 * leaves: the rate button's store URL, the share flow, the settings dialog with its touch
 * recalibration, the debug switch and the localized labels. Each test builds its own Session and
 * runs a command list. It then reads the output that follows one command with After, whose index
 * picks a later occurrence of the same command.
 */
using System.IO;
using Xunit;

/// <summary>Title's rate, share and settings (T3, T4, T5) and localized text (X5).</summary>
public class TitleDialogTests
{
    /// <summary>
    /// Every settings test must open the dialog from the title before it can click the dialog's
    /// buttons, so this command comes first in each of those command lists.
    /// </summary>
    const string Setting = "call TitleScene.OnClickButton Setting";

    [Fact]
    public void RateOnThisDesktopPlatformLogsTheStoreUrl()
    {
        var s = new Session();
        s.Run("call TitleScene.OnClickButton Rate");
        // Only the start of the package id is matched, so any id under that prefix passes.
        Assert.Contains("StoreURL: market://details?id=com.example.", s.After("call"));
    }

    [Fact]
    public void ShareWritesAJpegOnceThenSharesTheTextAndUrl()
    {
        var s = new Session();
        // The first press shows the indicator, and the text and URL appear only after the
        // one-second wait. The second press shares at once with no indicator, as the asserts on
        // the second call show.
        s.Run("call TitleScene.OnClickButton Share", "wait 1", "call TitleScene.OnClickButton Share");
        var jpg = File.ReadAllBytes(Path.Combine(s.DataDir, "sns_top.jpg"));
        // 0xFF 0xD8 is the JPEG start-of-image marker, so this confirms the written file is a JPEG
        // without decoding it.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg[..2]);
        Assert.Contains("Indicator", s.After("call"));
        Assert.Contains("新テクニシャン！物理パズル！！", s.After("wait"));
        Assert.Contains("URL: " + Const.APP_URL, s.After("wait"));
        Assert.DoesNotContain("Indicator", s.After("call", 1));
        Assert.Contains("新テクニシャン！物理パズル！！", s.After("call", 1));
    }

    [Fact]
    public void SettingsToggleTheFlagsRecalibrateTheTouchAndClose()
    {
        // The two taps' offsets, 40,60 and 20,40, average to 30 and 50, so the asserted prefs
        // equal these seeded values and the recalibration must have written them again.
        var s = new Session().WithPrefs("{\"TOUCH_ADJUST_POS_X\": {\"float\": 30}, \"TOUCH_ADJUST_POS_Y\": {\"float\": 50}}");
        // The three prefs dumps come after the toggles, after the second Positive press and after
        // Neutral; the asserts read them as prefs 0, 1 and 2.
        s.Run(Setting, "click SettingDialog/jairoButton", "click SettingDialog/durationEncloseButton",
            "click SettingDialog/singleTouchRotateButton", "prefs",
            "click SettingDialog/singleTouchAdjustButton", "call TouchAdjustView.OnClickButton Positive",
            "down 500 900", "up", "down 520 920", "up", "call TouchAdjustView.OnClickButton Positive", "prefs",
            "call TouchAdjustView.OnClickButton Neutral", "prefs", "click SettingDialog/closeButton", "show");
        Assert.Contains("ジャイロ機能\u3000ON", s.After("click SettingDialog/jairoButton"));
        Assert.Contains("囲み線継続機能\u3000OFF", s.After("click SettingDialog/durationEncloseButton"));
        Assert.Contains("電車モード\u3000ON", s.After("click SettingDialog/singleTouchRotateButton"));
        // All three flags are already in the dump taken before the close button, so each toggle
        // stores its flag when it is clicked.
        Assert.Contains("SETTING_USE_JAIRO = 1", s.After("prefs"));
        Assert.Contains("SETTING_USE_DURATION_ENCLOSE = 1", s.After("prefs"));
        Assert.Contains("SETTING_USE_SINGLE_TOUCH_ROTATE = 1", s.After("prefs"));
        // Taps 40,60 and 20,40 from the centre: the bare touches, whatever offset was saved before.
        Assert.Contains("TOUCH_ADJUST_POS_X = {\"float\":30}", s.After("prefs", 1));
        Assert.Contains("TOUCH_ADJUST_POS_Y = {\"float\":50}", s.After("prefs", 1));
        // Neutral stores a zero offset; only the X key is checked.
        Assert.Contains("TOUCH_ADJUST_POS_X = {\"float\":0}", s.After("prefs", 2));
        Assert.DoesNotContain("SettingDialog", s.After("show"));
    }

    [Fact]
    public void FiveDebugPressesShowDebugOnlyInADebugBuild()
    {
        string[] presses = { Setting, "call SettingDialog.OnClickButton Debug", "call SettingDialog.OnClickButton Debug",
            "call SettingDialog.OnClickButton Debug", "call SettingDialog.OnClickButton Debug", "call SettingDialog.OnClickButton Debug", "prefs" };
        // DebugBuild is the only difference between the two sessions, which run the same five
        // presses.
        var debug = new Session { DebugBuild = true };
        debug.Run(presses);
        Assert.Contains("SETTING_SHOW_DEGUB = 1", debug.After("prefs"));
        var release = new Session();
        release.Run(presses);
        // In the release session the key is never written, not even as 0.
        Assert.DoesNotContain("SETTING_SHOW_DEGUB", release.After("prefs"));
    }

    [Fact]
    public void LocalizedTextShowsItsKeyAndFollowsALanguageChange()
    {
        var s = new Session();
        // RunFrom starts in the named scene instead of the title, so the label is read once before
        // the language change and once after it.
        s.RunFrom("Localized", "call SmartLocalization.LanguageManager.ChangeLanguage en");
        Assert.Contains("Label \"スタート\"", s.After(""));
        Assert.Contains("Label \"Start\"", s.After("call"));
    }
}
