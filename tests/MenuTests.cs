using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void MenuOpensWithTheTutorialOnceAndTheDefaultBag()
    {
        Assert.Equal("False", Get("Tutorial", "GameObject.activeSelf"));
        Do("tick");
        Assert.Equal("True", Get("Tutorial", "GameObject.activeSelf"));
        Assert.Contains("bag1=m4a1ls|xl|kukri_beast", Do("prefs"));
        var texts = Show();
        Assert.Equal("M4A1LS", texts["SlotLabel1"]);
        Assert.Equal("KUKRI_BEAST", texts["SlotLabel3"]);
        Assert.Equal("xl", Get("SlotIcon2", "Image.sprite"));
        Do("Menu PlayGame", "tick", "Bootstrap ReturnToMenu", "tick 2");
        Assert.Equal("False", Get("Tutorial", "GameObject.activeSelf"));
    }
}
