/*
 * Checks the zoo map scene: which animals appear for cleared target stages, the viewer with each
 * animal's name, sound and trivia, the map shop that spends drinks, capture and sharing, and the
 * back key. Zoo seeds the prefs and loads ZooMap before the given commands, so After lookups count
 * from a scene that is already loaded.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>ZooMap's jobs (Z1-Z3): the animals of cleared target stages (Dog in A3, Pig in C6), the viewer, the shop, back.</summary>
public class ZooTests
{
    static Session Zoo(string prefs, params string[] commands)
    {
        var s = new Session().WithPrefs(prefs);
        // The scene load is put before the given commands, so the first "call GameMgr.loadScene"
        // in the output is this one.
        s.Run(new[] { "call GameMgr.loadScene ZooMap" }.Concat(commands).ToArray());
        return s;
    }

    [Fact]
    public void TheViewerShowsEachRescuedAnimalWithItsNameSoundAndTrivia()
    {
        // The two STAGE_CLEAR keys clear the Dog and Pig stages. USER_DATA holds a trivia entry
        // under Dog's name, and the Dog viewer is expected to show a trivia line.
        var s = Zoo("""{"STAGE_CLEAR_1_3": 1, "STAGE_CLEAR_3_6": 1, "ZOOMAP_RELEASE_TYPE": "1,zoo", "USER_DATA": "{\"mamechishikis\":[{\"name\":\"Dog\",\"ids\":\"0\"}]}"}""",
            "show", "call ZooMapScene.OpenModelBtn Dog", "wait 1", "call ZooMapScene.OnClickButton NextModel", "call ZooMapScene.OnClickButton BackModel",
            "call ZooMapScene.OnClickButton CloseAnimal", "wait 1", "show", "call ZooMapScene.OnClickButton ChangeListType", "show", "call GameMgr.loadScene ZooMap", "show", "prefs");
        // The newline ends the match at the object's name, so a line carrying text or a longer
        // name does not count.
        Assert.Contains("Canvas/Map/Dog\n", s.After("show"));
        Assert.Contains("Canvas/Map/Pig\n", s.After("show"));
        Assert.Contains("Canvas/Map/finger", s.After("show"));
        var open = s.After("wait 1");
        Assert.Contains("sound: SE_target_Dog_start", open);
        Assert.Contains("modelNameText \"ビーグル犬\"", open);
        Assert.Contains("Mamechishiki/Text \"【豆知識】犬はつま先立ちをしている\"", open);
        Assert.Contains("modelNameText \"ブタ\"", s.After("call ZooMapScene.OnClickButton NextModel"));
        Assert.Contains("sound: SE_target_Pig_start", s.After("call ZooMapScene.OnClickButton NextModel"));
        Assert.Contains("modelNameText \"ビーグル犬\"", s.After("call ZooMapScene.OnClickButton BackModel"));
        // After the viewer closes, the trivia object is still listed, now with no text.
        Assert.Contains("Mamechishiki/Text\n", s.After("show", 1));
        // ChangeListType replaces the map with name plates, so no Map object is shown.
        Assert.Contains("Canvas/List/plates/Pig/Text \"ブタ\"", s.After("show", 2));
        Assert.DoesNotContain("Canvas/Map", s.After("show", 2));
        // After the reload the finger hint is gone, and FIRST_OPEN_ZOOMAP is now stored.
        Assert.DoesNotContain("finger", s.After("show", 3));
        Assert.Contains("FIRST_OPEN_ZOOMAP = 1", s.After("prefs"));
    }

    [Fact]
    public void BuyingTheMapsSpendsThirtyThenAHundredDrinksAndIsKeptOnLeaving()
    {
        // 130 drinks cover 30 for the zoo map plus 100 for the gorgeous map, leaving 0, and the
        // stored type becomes "2,zoo". Only the second Escape loads the Menu.
        var s = Zoo("""{"STAGE_CLEAR_1_3": 1, "USER_LIFE": 130}""",
            "call ZooMapScene.OnClickButton ShopOpen", "call ZooMapScene.OnClickButton ChangeZooType", "click Dialog/window/positiveButton", "wait 1",
            "call ZooMapScene.OnClickButton ChangeGorgeous", "click Dialog/window/positiveButton", "wait 1", "show", "key Escape", "key Escape", "prefs");
        Assert.Contains("ドリンクが30本必要です", s.After("call ZooMapScene.OnClickButton ChangeZooType"));
        Assert.Contains("\"Bought a new Map!\"", s.After("click Dialog"));
        Assert.Contains("ドリンクが100本必要です", s.After("call ZooMapScene.OnClickButton ChangeGorgeous"));
        Assert.Contains("Canvas/Map/Dog\n", s.After("show"));
        Assert.DoesNotContain("Drink", s.After("show"));
        Assert.Contains("scene: Menu", s.After("key Escape", 1));
        Assert.Contains("USER_LIFE = 0", s.After("prefs"));
        Assert.Contains("ZOOMAP_RELEASE_TYPE = \"2,zoo\"", s.After("prefs"));
    }

    [Fact]
    public void TooFewDrinksOrNoZooRefuseTheMaps()
    {
        // 29 drinks is one short of the 30 the zoo map needs. The gorgeous map is refused first
        // because no zoo has been bought. Drinks stay 29 and the type stays "0,list". Pig's stage
        // is uncleared, so its plate shows ？？？.
        var s = Zoo("""{"STAGE_CLEAR_1_3": 1, "USER_LIFE": 29}""",
            "call ZooMapScene.OnClickButton ChangeGorgeous", "wait 2", "call ZooMapScene.OnClickButton ChangeZooType", "click Dialog/window/positiveButton", "key Escape", "prefs");
        Assert.Contains("Canvas/List/plates/Pig/Text \"？？？\"", s.After("call GameMgr.loadScene"));
        Assert.Contains("\"You have to buy Zoo!\"", s.After("call ZooMapScene.OnClickButton ChangeGorgeous"));
        Assert.Contains("\"Not enough cash!!\"", s.After("click Dialog"));
        Assert.Contains("USER_LIFE = 29", s.After("prefs"));
        Assert.Contains("ZOOMAP_RELEASE_TYPE = \"0,list\"", s.After("prefs"));
    }

    [Fact]
    public void ARecordingToastNotShownInAReleaseBuildLetsTheMapsToastShow()
    {
        var s = new Session().WithPrefs("""{"STAGE_CLEAR_1_3": 1}""");
        // The session is not a debug build, so the recording start shows no toast and the map's
        // toast appears. Three seconds later no toast is listed.
        s.RunFrom("Stage", "call EveryplayCheck.OnClickButton Start", "call GameMgr.loadScene ZooMap", "call ZooMapScene.OnClickButton ChangeGorgeous", "wait 3", "show");
        Assert.Contains("Toast(Clone)/messageText \"You have to buy Zoo!\"", s.After("call ZooMapScene"));
        Assert.DoesNotContain("Toast", s.After("show"));
    }

    [Fact]
    public void CaptureOpensTheShareDialogWhoseShareWritesThePicture()
    {
        var s = Zoo("""{"STAGE_CLEAR_1_3": 1}""",
            "call ZooMapScene.OpenModelBtn Dog", "wait 1", "call ZooMapScene.OnClickButton Capture", "wait 1", "click ShareDialog/window/shareButton", "wait 1");
        Assert.Contains("ShareDialog/window/nomalView/titleText \"撮影成功!\"", s.After("call ZooMapScene.OnClickButton Capture"));
        Assert.Contains("log: URL: ", s.After("click ShareDialog"));
        Assert.DoesNotContain("シェアボーナス", s.After("wait 1", 2));
        Assert.True(File.Exists(Path.Combine(s.DataDir, "image.png")));
    }

    [Fact]
    public void BackClosesTheViewerThenLeavesForTheMenuWhichHidesTheCollectionBeforeAreaTwo()
    {
        // With the viewer open, the first Escape loads no scene and the second goes to the Menu.
        // With only an area-one stage cleared, the menu lists no CollectionMenuDialog.
        var s = Zoo("""{"STAGE_CLEAR_1_3": 1}""", "call ZooMapScene.OpenModelBtn Dog", "wait 1", "key Escape", "wait 1", "key Escape", "show");
        Assert.DoesNotContain("scene:", s.After("key Escape"));
        Assert.Contains("scene: Menu", s.After("key Escape", 1));
        Assert.DoesNotContain("CollectionMenuDialog", s.After("show"));
    }
}
