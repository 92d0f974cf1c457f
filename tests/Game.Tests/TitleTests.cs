using Xunit;

public class TitleTests
{
    [Fact]
    public void TapToStartGoesToMenu()
    {
        var s = new Session();
        s.Run("call TitleScene.TapToStart");
        Assert.Contains("scene: Menu", s.After("call TitleScene.TapToStart"));
    }
}
