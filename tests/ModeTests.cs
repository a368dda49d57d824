/*
 * Starts matches in elimination, bomb and zombie modes and checks teams, scores, weapons and the
 * end banners at set frame counts. In these tests the two score texts count the members of each
 * side. AsAmbusher must run before StartGame, because the saved team is read when the match
 * starts.
 */
using System.Linq;
using Xunit;

public class ModeTests : Play
{
    // Pairs of object and member, their values joined by '|'.
    static string G(params string[] q)
    {
        return string.Join("|", Enumerable.Range(0, q.Length / 2).Select(i => Get(q[2 * i], q[2 * i + 1])));
    }
    static string Score() { return G("OwnScore", "Text.text", "EnemyScore", "Text.text"); }
    static void Calm() { Do("set HoldStill Toggle.isOn True", "set Invincible Toggle.isOn True"); }
    static void AsAmbusher() { Do("tick", "Menu SetPendingKey zy", "Menu SaveSetting bl"); }
    const string Bag = "m4a1ls(Clone),xl(Clone),kukri_beast(Clone)";

    [Fact]
    public void EliminationCountsTheLivingAndAWipedEnemyEndsTheRound()
    {
        // The player alone faces the Ghost and one ambusher bot, which gives 1|2.
        StartGame(ambushers: 1, mode: 2);
        Calm();
        Assert.Equal("1|2", Score());
        Assert.Equal("True|True|True", G("Player", "Soldier.DestroyOnDeath", "Ghost", "Soldier.DestroyOnDeath", "Alpha", "Soldier.DestroyOnDeath"));
        Do("UI TriggerAction c1", "tick 60");
        Assert.True(Num("Ghost", "Soldier.Health") <= 0 && Num("Alpha", "Soldier.Health") <= 0);
        // Both enemies are at or below 0 health, yet there is no banner and the score is
        // unchanged.
        Assert.Equal("False|1|2", G("Win", "GameObject.activeSelf", "OwnScore", "Text.text", "EnemyScore", "Text.text"));
        Do("tick 120");
        // 120 frames later the dead are removed, the Win banner shows, and the enemy count drops
        // to 0.
        Assert.Equal("False|False|True|Win", G("Ghost", "GameObject.activeSelf", "Alpha", "GameObject.activeSelf", "Win", "GameObject.activeSelf", "Win", "Image.sprite"));
        Assert.Equal("1|0", Score());
    }

    [Fact]
    public void BombModeAmbusherPlantsC4ThatCountsDownAndHitsTheOtherTeam()
    {
        AsAmbusher();
        StartGame(defenders: 1, ambushers: 2, mode: 3);
        Calm();
        // The player and two ambusher bots make 3, and the Ghost and the one defender make 2.
        Assert.Equal("潜伏者|" + Bag + ",c4(Clone)", G("Player", "Soldier.Team", "UI", "UiManager.Weapons"));
        Assert.Equal("3|2", Score());
        // Weapon index 3 is the c4. Firing it for 31 frames plants the bomb.
        Do("UI EquipWeapon 3", "UI TriggerAction c1", "tick 31");
        Assert.Equal("True", Get("bomb(Clone)", "GameObject.activeSelf"));
        Do("tick 59");
        Assert.Equal("C4爆炸倒计时9秒", Show()["BombTimer"]);
        Do("tick 539");
        Assert.Equal("C4爆炸倒计时1秒|100", G("BombTimer", "Text.text", "Ghost", "Soldier.Health"));
        Do("tick");
        // The blast zeroes only the other team, the Ghost and the defender Alpha, while Bravo,
        // Charlie and the player keep 100.
        Assert.Equal("C4爆炸倒计时0秒|0|0|100|100|100", G("BombTimer", "Text.text", "Ghost", "Soldier.Health",
            "Alpha", "Soldier.Health", "Bravo", "Soldier.Health", "Charlie", "Soldier.Health", "Player", "Soldier.Health"));
    }

    [Fact]
    public void ZombieModeTurnsTheGhostWhoseHitsInfectUntilNoMercenaryIsLeft()
    {
        // Everyone starts on one team string, so the score counts 3 against no zombies.
        StartGame(defenders: 1, mode: 1);
        Calm();
        Assert.Equal("佣兵|佣兵|佣兵|True|True", G("Player", "Soldier.Team", "Ghost", "Soldier.Team", "Alpha", "Soldier.Team",
            "Alpha", "Soldier.HasPatrolPoint", "Alpha", "Soldier.DestroyOnDeath"));
        Assert.Equal("3|0", Score());
        Do("tick 60");
        Assert.Equal("距离幽灵出现还有10秒", Show()["Hint"]);
        // 480 frames take the hint from 10 seconds to 2, so 60 frames make a second.
        Do("tick 480");
        Assert.Equal("距离幽灵出现还有2秒", Show()["Hint"]);
        Do("tick 60");
        // 60 frames after the 2-second hint, the Ghost takes the zombie team string with 6000
        // health and becomes both targets, and the hint clears.
        Assert.Equal("僵尸|6000|Ghost|Ghost|34|", G("Ghost", "Soldier.Team", "Ghost", "Soldier.Health", "Alpha", "Soldier.Target",
            "Player", "Soldier.Target", "Alpha", "Soldier.Damage", "Hint", "Text.text"));
        Assert.Equal("2|1", Score());
        Assert.Equal("M4A1LS|Portrait1", G("WeaponName", "Text.text", "Portrait1", "Image.sprite"));
        // Once the bots may move, Alpha and the player both end on the zombie team string and
        // Alpha's damage rises from 34 to 39. The banner then ends the match at 0|3.
        Do("set HoldStill Toggle.isOn False", "tick 620");
        Assert.Equal("僵尸|僵尸|39", G("Alpha", "Soldier.Team", "Player", "Soldier.Team", "Alpha", "Soldier.Damage"));
        Assert.Equal("ZOMBIE|Sprites0|Sprites1|True|False", G("WeaponName", "Text.text", "Portrait1", "Image.sprite",
            "Portrait2", "Image.sprite", "ZombieSpawner", "GameObject.activeSelf", "BagIcon4", "GameObject.activeSelf"));
        Assert.Equal("True|Sprites2", G("Win", "GameObject.activeSelf", "Win", "Image.sprite"));
        Assert.Equal("0|3", Score());
    }

    [Fact]
    public void EliminationIsLostWhenThePlayersSideFallsAndTheEndCountsTheDeath()
    {
        // Damage stays on, so by 150 frames the player is dead and the falde banner shows. 200
        // frames later the end panel reads 0/1.
        StartGame(mode: 2);
        Do("tick 150");
        Assert.Equal("0|True|True|falde", G("Player", "Soldier.Health", "DeathPanel", "GameObject.activeSelf",
            "Win", "GameObject.activeSelf", "Win", "Image.sprite"));
        Assert.Equal("0|1", Score());
        Do("tick 200");
        Assert.Equal("True|0/1|0", G("EndPanel", "GameObject.activeSelf", "KillText", "Text.text", "Player", "Soldier.Health"));
    }

    [Fact]
    public void OnlyAnAmbusherInBombModeGetsC4()
    {
        // A defender in bomb mode and an ambusher in elimination mode both get only the
        // three-weapon bag.
        StartGame(mode: 3);
        Assert.Equal("保卫者|" + Bag, G("Player", "Soldier.Team", "UI", "UiManager.Weapons"));
        Do("Bootstrap ReturnToMenu", "tick 2");
        AsAmbusher();
        StartGame(mode: 2);
        Assert.Equal("潜伏者|" + Bag, G("Player", "Soldier.Team", "UI", "UiManager.Weapons"));
    }
}
