/*
 * Plays short combat scenes through text commands and then checks soldiers' health, the score and
 * HUD texts, and the objects that were spawned. Each test starts a game through the inherited
 * StartGame, usually keeps the bots still with the HoldStill toggle, and then alternates commands
 * with assertions. The helpers at the top read health, texts and rounded positions back so that
 * exact values can be compared.
 */
using System.Globalization;
using Xunit;

public class CombatTests : Play
{
    static float Hp(string o) => Num(o, "Soldier.Health");
    static string Txt(string o) => Get(o, "Text.text");
    /// <summary>
    /// Strips the brackets from a vector string such as "(10.00, 0.00, -22.00)", splits it at the
    /// commas and rounds each part to one decimal, which gives {10, 0, -22}; the rounding is what
    /// lets assertions such as -21.4 compare exactly.
    /// </summary>
    static float[] Pos(string o) => System.Array.ConvertAll(Get(o, "Transform.position").Trim('(', ')').Split(','), s => (float)System.Math.Round(float.Parse(s, CultureInfo.InvariantCulture), 1));
    /// <summary>
    /// The bool is written into the command as "True" or "False".
    /// </summary>
    static void Hold(bool on) => Do("set HoldStill Toggle.isOn " + on);

    [Fact]
    public void PlayerShotsSpendAmmoHurtKillHitWallsAndThrow()
    {
        // Puts the hegrenade into bag slot 2 before the game starts, so that the later EquipWeapon
        // 2 brings out the grenade.
        Do("tick", "Menu SetActiveBagSlot 2", "Menu AssignItem hegrenade");
        StartGame();
        Hold(true);
        Fire(2);
        float hp = Hp("Ghost");
        Assert.InRange(hp, 58, 75);
        var t = Show();
        // Only one round is spent, so the magazine goes from 30 to 29.
        Assert.Equal("29", t["Magazine"]);
        // The floating text shows the damage as a negative number: at 70 health it reads "-30".
        Assert.Equal("-" + (100 - hp), t["FloatingText(Clone)"]);
        Do("set Player Transform.eulerAngles 0,90,0");
        Fire(5);
        // Facing sideways still spends a round, so the magazine goes from 29 to 28.
        Assert.Equal("28", Txt("Magazine"));
        Do("set Player Transform.eulerAngles 0,180,0");
        Do("set UnlimitedAmmo Toggle.isOn True");
        // With unlimited ammo the magazine stays at 28 through the 19 further firing steps that
        // kill the Ghost.
        Fire(19);
        Do("tick 3");
        t = Show();
        Assert.True(Hp("Ghost") <= 0);
        Assert.Equal(new[] { "28", "1", "0", "JUG CF", "Ghost", "True False" },
            new[] { t["Magazine"], t["OwnScore"], t["EnemyScore"], t["Killer"], t["Victim"], On("BadgeImage1", "BadgeImage3") });
        // At 166 degrees the shot hits something other than a soldier, and this leaves a HitEffect
        // clone.
        Do("set Player Transform.eulerAngles 0,166,0");
        Fire();
        Assert.Equal("True", On("HitEffect(Clone)"));
        Do("tick 100");
        Assert.Equal(" True", On("HitEffect(Clone)", "BadgeImage3"));
        Do("UI EquipWeapon 2");
        Fire(6);
        Assert.Equal("True", On("hegrenade_fly(Clone)"));
        // After the throw the grenade's magazine is empty.
        Assert.Equal("0", Get("hegrenade(Clone)", "Gun.magazine"));
    }

    [Fact]
    public void BotsHoldStillThenWalkFaceFireKillAndComeBack()
    {
        StartGame(defenders: 1);
        Hold(true);
        Do("set Invincible Toggle.isOn True", "set Alpha Transform.position 10,0,-22", "set Ghost Transform.position 12,0,-10", "set Ghost Soldier.Health 20", "tick 20");
        // While the bots hold still and the player is invincible, 20 ticks change neither health
        // value nor Alpha's z of -22.
        Assert.Equal(new[] { 100f, 20f, -22f }, new[] { Hp("Alpha"), Hp("Ghost"), Pos("Alpha")[2] });
        Hold(false);
        Do("tick 10");
        // Released for 10 ticks, Alpha walks from z -22 to -21.4 without firing yet, so the Ghost
        // keeps its 20 health.
        Assert.Equal(new[] { 20f, -21.4f }, new[] { Hp("Ghost"), Pos("Alpha")[2] });
        // 9.46 degrees is atan2(2, 12), the bearing from Alpha's start at (10, -22) to the Ghost
        // at (12, -10); walking straight along that line keeps the same heading.
        Assert.Equal("(0.00, 9.46, 0.00)", Get("Alpha", "Transform.eulerAngles"));
        Do("tick 30");
        Assert.True(Hp("Ghost") <= 0);
        var t = Show();
        Assert.Equal(new[] { "Alpha", "Ghost", "1", "0", "Alpha" }, new[] { t["Killer"], t["Victim"], t["OwnScore"], t["EnemyScore"], Get("Ghost", "Soldier.Target") });
        Hold(true);
        Do("tick 120");
        // After 120 ticks the Ghost is back with 100 health at x 0, z -20.
        Assert.Equal(new[] { 100f, 0f, -20f }, new[] { Hp("Ghost"), Pos("Ghost")[0], Pos("Ghost")[2] });
        // The respawned Ghost's collider is enabled again, so it can be hit.
        Assert.Equal("True", Get("Ghost", "CapsuleCollider.enabled"));
    }

    [Fact]
    public void PlayerHurtDiesAndRespawnsWithGrace()
    {
        StartGame();
        Do("tick 5");
        float hp = Hp("Player");
        Assert.InRange(hp, 58, 75);
        // The health text and the health bar both show the same value as the soldier's health.
        Assert.Equal(new[] { hp.ToString(), hp.ToString(), "True" }, new[] { Show()["Health"], Get("HealthBar", "Slider.value"), On("HurtMarker") });
        Do("set Invincible Toggle.isOn True", "tick 30");
        Assert.Equal(hp, Hp("Player"));
        // A player with 1 health, moved into the line of fire, dies within 8 ticks.
        Do("set Invincible Toggle.isOn False", "set Player Soldier.Health 1", "set Player Transform.position 0,0.6,15", "tick 8");
        Assert.Equal(new[] { "0", "0", "True", "False", "False" },
            new[] { Get("Player", "Soldier.Health"), Txt("Health"), On("DeathPanel"), On("HUD"), On("m4a1ls(Clone)") });
        // The death panel still shows after 179 more ticks; the next tick ends it.
        Do("tick 179");
        Assert.Equal("True", On("DeathPanel"));
        Do("tick");
        var t = Show();
        // After respawning, the player has full health and a full 30-round magazine, and the feed
        // still names the Ghost as the killer.
        Assert.Equal(new[] { "100", "False", "True", "30", "Ghost", "Rook", "1" },
            new[] { t["Health"], On("DeathPanel"), On("m4a1ls(Clone)"), t["Magazine"], t["Killer"], t["Victim"], t["EnemyScore"] });
        // The player respawns at x 0, z 20.
        Assert.Equal(new[] { 0f, 20f }, new[] { Pos("Player")[0], Pos("Player")[2] });
        Do("tick 30");
        // Thirty ticks of enemy fire after the respawn leave health at 100, because of the grace
        // period.
        Assert.Equal(new[] { "100", "100" }, new[] { Get("Player", "Soldier.Health"), Txt("Health") });
    }

    [Fact]
    public void ReachingTheRoundLimitWinsThenShowsTheEndPanel()
    {
        StartGame(rounds: "1");
        Hold(true);
        Do("set Ghost Soldier.Health 1");
        Assert.Equal("False", On("Win"));
        Fire();
        var t = Show();
        // With a limit of one round, a single kill ends the match and shows the Win sprite.
        Assert.Equal(new[] { "1", "0", "True", "Win" }, new[] { t["OwnScore"], t["EnemyScore"], On("Win"), Get("Win", "Image.sprite") });
        Do("tick 179");
        Assert.Equal("False", On("EndPanel"));
        Do("tick");
        // The end panel appears on the 180th tick; the kill text reads kills/deaths as "1/0", and
        // the player object is no longer active.
        Assert.Equal(new[] { "True", "1/0", "False" }, new[] { On("EndPanel"), Txt("KillText"), On("Player") });
    }

    [Fact]
    public void LosingTheRoundShowsTheLoseImageAndNoRespawn()
    {
        StartGame(rounds: "1");
        Do("tick 40");
        // Without firing, the player loses the only round within 40 ticks, and the same Win image
        // is given the lose sprite.
        Assert.Equal(new[] { "0", "1", "True", "falde" }, new[] { Txt("OwnScore"), Txt("EnemyScore"), On("Win"), Get("Win", "Image.sprite") });
        Do("tick 180");
        // With the match over, the dead player stays at 0 health instead of respawning.
        Assert.Equal(new[] { "True", "0/1", "0" }, new[] { On("EndPanel"), Txt("KillText"), Get("Player", "Soldier.Health") });
    }

    [Fact]
    public void WithoutRespawnTheDeadPlayerSpectatesASurvivor()
    {
        StartGame();
        // When the player is destroyed on death, spectating starts: the camera switches from
        // Camera to Eye, and the Spectating text names the surviving Ghost.
        Do("set Player Soldier.DestroyOnDeath True", "tick 220");
        Assert.Equal(new[] { "0", "True", "True", "Ghost", "False", "True" }, new[] { Get("Player", "Soldier.Health"), On("DeathPanel"),
            On("SpectatePanel"), Txt("Spectating"), Get("Camera", "Camera.enabled"), Get("Eye", "Camera.enabled") });
    }

    [Fact]
    public void TeammatesAreSparedAndBotsPickTheNearestEnemy()
    {
        StartGame(defenders: 1, ambushers: 1);
        Hold(true);
        Do("set Alpha Transform.position 0,0,10", "set Bravo Transform.position 5,0,0");
        Fire();
        // Alpha is on the player's team, so a shot straight at it leaves its health at 100 and
        // only produces a hit effect.
        Assert.Equal(100f, Hp("Alpha"));
        Assert.Equal("True", On("HitEffect(Clone)"));
        Do("Alpha FindNearestEnemy");
        // Bravo at (5, 0, 0) is closer to Alpha at (0, 0, 10) than the Ghost is, so Alpha picks
        // Bravo as its target.
        Assert.Equal("Bravo", Get("Alpha", "Soldier.Target"));
        Do("set Bravo Transform.position 0,0,-25", "Alpha FindNearestEnemy");
        // With Bravo moved out to z -25, the Ghost becomes Alpha's nearest enemy.
        Assert.Equal("Ghost", Get("Alpha", "Soldier.Target"));
    }

    [Fact]
    public void AShortWeaponMissesFarTargets()
    {
        StartGame();
        Hold(true);
        Do("UI EquipWeapon 2");
        Fire();
        Assert.Equal(100f, Hp("Ghost"));
        // The kukri_beast keeps its single round and the Ghost keeps 100 health, so the far target
        // is out of the weapon's reach.
        Assert.Equal(new[] { "1", "" }, new[] { Get("kukri_beast(Clone)", "Gun.magazine"), On("HitEffect(Clone)") });
    }
}
