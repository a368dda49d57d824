/*
 * Checks the loadout menu through its commands and the saved prefs. The tests cover bag strings,
 * slot labels and icons, the two team rosters, the pending-key store, the conditions under which
 * PlayGame starts a match, and the offline chat replies. P reads one key back from the prefs dump,
 * so a test sees what a menu action wrote.
 */
using System.Linq;
using Xunit;

public class MenuTests : Play
{
    static string P(string key)
    {
        // Takes the first line of the dump that starts with "key=", drops any '\r' and returns the
        // text after the '='. It returns null when the key was never written.
        return Do("prefs").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(key + "="))
            .Select(l => l.Substring(key.Length + 1)).FirstOrDefault();
    }
    /// <summary>
    /// Show's indexer throws if any of SlotLabel1 to SlotLabel4 is not an active text.
    /// </summary>
    static string Labels() { var t = Show(); return string.Join(",", Enumerable.Range(1, 4).Select(i => t["SlotLabel" + i])); }
    static string Icons() { return string.Join(",", Enumerable.Range(1, 4).Select(i => Get("SlotIcon" + i, "Image.sprite"))); }
    static bool InMenu() { return Get("Menu", "GameObject.activeSelf") == "True"; }

    [Fact]
    public void MenuOpensWithTheTutorialOnceAndTheDefaultBag()
    {
        Assert.Equal("False", Get("Tutorial", "GameObject.activeSelf"));
        Do("tick");
        // The tutorial appears after the first frame, and the check at the end shows it does not
        // return after a match.
        Assert.Equal("True", Get("Tutorial", "GameObject.activeSelf"));
        Assert.Equal("m4a1ls|xl|kukri_beast", P("bag1"));
        // The fourth slot repeats the first slot's label and icon.
        Assert.Equal("M4A1LS,XL,KUKRI_BEAST,M4A1LS", Labels());
        Assert.Equal("m4a1ls,xl,kukri_beast,m4a1ls", Icons());
        Do("Menu PlayGame", "tick", "Bootstrap ReturnToMenu", "tick 2");
        Assert.Equal("False", Get("Tutorial", "GameObject.activeSelf"));
        Assert.Equal("M4A1LS,XL,KUKRI_BEAST,M4A1LS", Labels());
    }

    [Fact]
    public void AssigningItemsSavesTheBagAndLoadBagSwitches()
    {
        // An assignment writes the active bag at once. Later, hegrenade in slot 0 of bag 2 leaves
        // bag1's string untouched.
        Do("tick", "Menu SetActiveBagSlot 1", "Menu AssignItem awp");
        Assert.Equal("m4a1ls|awp|kukri_beast", P("bag1"));
        Assert.Equal("M4A1LS,AWP,KUKRI_BEAST,M4A1LS", Labels());
        Do("Menu LoadBag 2", "Menu SetActiveBagSlot 0", "Menu AssignItem hegrenade");
        Assert.Equal("hegrenade|xl|kukri_beast", P("bag2"));
        Assert.Equal("m4a1ls|awp|kukri_beast", P("bag1"));
        Assert.Equal("hegrenade,xl,kukri_beast,hegrenade", Icons());
        Do("Menu LoadBag 1");
        Assert.Equal("M4A1LS,AWP,KUKRI_BEAST,M4A1LS", Labels());
        Assert.Equal("1", Get("Menu", "LoadoutMenu.nowbag"));
    }

    [Fact]
    public void RosterHoldsThreeATeamAndPlayGamePassesTheCounts()
    {
        Do("tick");
        // This makes four defender adds and two ambusher adds, since for i 2 and 3 the second line
        // is empty. The defender list stops at 3.
        for (int i = 0; i < 4; i++) Do("Menu AddDefender DefenderEntry", i < 2 ? "Menu AddAmbusher AmbusherEntry" : "");
        Assert.Equal("3", Get("DefenderList", "Transform.childCount"));
        Assert.Equal("2", Get("AmbusherList", "Transform.childCount"));
        Assert.Equal("True,True", Get("DefenderEntry(Clone)", "GameObject.activeSelf") + "," + Get("AmbusherEntry(Clone)", "GameObject.activeSelf"));
        // cutgr and cutbl each remove one entry. PlayGame then saves the remaining counts as gr
        // and bl.
        Do("Menu cutgr DefenderEntry(Clone)", "Menu cutbl AmbusherEntry(Clone)");
        Assert.Equal("2", Get("DefenderList", "Transform.childCount"));
        Assert.Equal("1", Get("AmbusherList", "Transform.childCount"));
        Do("Menu PlayGame");
        Assert.Equal(new[] { "2", "1" }, new[] { P("gr"), P("bl") });
        Do("tick 15");
        Assert.Equal("保卫者,保卫者,潜伏者", string.Join(",", new[] { "Alpha", "Bravo", "Charlie" }.Select(n => Get(n, "Soldier.Team"))));
        Assert.Equal("", Get("Delta", "GameObject.name"));
    }

    [Fact]
    public void SaveSettingStoresUnderThePendingKey()
    {
        // SetPendingKey picks the key and SaveSetting stores the value under it. zy=bl then puts
        // the player on the ambusher team string.
        Do("tick", "Menu SetPendingKey zy", "Menu SaveSetting bl");
        Assert.Equal("bl", P("zy"));
        StartGame();
        Assert.Equal("潜伏者", Get("Player", "Soldier.Team"));
    }

    [Fact]
    public void PlayGameWritesThePrefsAndLoadsTheGameUnlessRoundsOrRoleForbid()
    {
        // With the role set to client, PlayGame stays in the menu and writes no mode.
        Lobby.NetworkRole = "client";
        Do("tick", "set MapDropdown Dropdown.value 1", "set ModeDropdown Dropdown.value 2",
            "Menu AddAmbusher AmbusherEntry", "Menu PlayGame", "tick");
        Assert.True(InMenu());
        Assert.Null(P("ms"));
        Lobby.NetworkRole = string.Empty;
        // A round count that does not parse, such as x7, also keeps the menu and saves no rounds.
        Do("set RoundInput InputField.text x7", "Menu PlayGame", "tick");
        Assert.True(InMenu());
        Assert.Null(P("rtsx"));
        Do("set RoundInput InputField.text 7", "Menu PlayGame");
        // The bl and gr counts come first, then ModeDropdown option 2 saved as jm, MapDropdown
        // option 1 as town, and the 7 rounds.
        Assert.Equal("1,0,jm,town,7", string.Join(",", new[] { "bl", "gr", "ms", "map", "rtsx" }.Select(P)));
        Do("tick");
        Assert.False(InMenu());
        Assert.Equal("True", Get("Bootstrap", "GameObject.activeSelf"));
    }

    [Fact]
    public void OfflineChatAnswersKeywordsAndOtherLines()
    {
        Do("tick", "set ChatInput InputField.text hi", "Menu SendChat ChatInput",
            "set ChatInput InputField.text Ass we can", "Menu SendChat ChatInput");
        // Each keyword line gets a fixed reply, and lines are joined by '\n'.
        Assert.Equal("Rook:hi\n系统：你♂好♂\nRook:Ass we can\n系统：快去捡肥皂", Get("ChatLog", "Text.text"));
        // Any other text still gets exactly one reply after the system prefix, but its wording is
        // not fixed here.
        Do("set ChatLog Text.text ", "set ChatInput InputField.text zq", "Menu SendChat ChatInput");
        string[] lines = Get("ChatLog", "Text.text").Split('\n');
        Assert.Equal(2, lines.Length);
        Assert.Equal("Rook:zq", lines[0]);
        Assert.StartsWith("系统：", lines[1]);
        Assert.True(lines[1].Length > 3);
    }

    [Fact]
    public void BagStringsThatDoNotFitLeaveTheLaterSlotsUnchanged()
    {
        // A bag string fills slots from the front and stops at the first name that is not an item.
        // So awp|nosuch|hegrenade changes only slot 0, and the later slots keep what they showed.
        Do("tick", "Menu SetPendingKey bag2", "Menu SaveSetting awp|nosuch|hegrenade", "Menu LoadBag 2");
        Assert.Equal("AWP,XL,KUKRI_BEAST,M4A1LS", Labels());
        Do("Menu SaveSetting hegrenade", "Menu LoadBag 2");
        Assert.Equal("HEGRENADE,XL,KUKRI_BEAST,M4A1LS", Labels());
        // Assigning awp to slot 1 of this bag leaves the stored string as hegrenade.
        Do("Menu SetActiveBagSlot 1", "Menu AssignItem awp");
        Assert.Equal("hegrenade", P("bag2"));
        // A name that is not an item is still stored in bag1's string, but the slot labels do not
        // change.
        Do("Menu LoadBag 1", "Menu SetActiveBagSlot 2", "Menu AssignItem RoundInput");
        Assert.Equal("m4a1ls|xl|RoundInput", P("bag1"));
        Assert.Equal("M4A1LS,XL,KUKRI_BEAST,M4A1LS", Labels());
    }

    [Fact]
    public void RosterCapIsPerTeamAndFreedByRemoval()
    {
        Do("tick");
        for (int i = 0; i < 3; i++) Do("Menu AddDefender DefenderEntry", "Menu AddAmbusher AmbusherEntry");
        // Removing an ambusher frees one place. The extra defender is refused and only one of the
        // two ambusher adds fits, which gives 3 and 3.
        Do("Menu cutbl AmbusherEntry(Clone)", "Menu AddDefender DefenderEntry", "Menu AddAmbusher AmbusherEntry", "Menu AddAmbusher AmbusherEntry");
        Assert.Equal("3,3", Get("DefenderList", "Transform.childCount") + "," + Get("AmbusherList", "Transform.childCount"));
        Do("Menu PlayGame");
        Assert.Equal("3,3", P("gr") + "," + P("bl"));
    }
}
