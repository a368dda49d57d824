/*
 * Drives a started match by typed commands and checks positions, HUD texts and object states after
 * set numbers of frames. The helpers turn printouts into floats and HUD lookups, and build knob
 * and reticle commands. Most tests call StartGame and then Quiet, so the bots hold still and, by
 * default, the Invincible toggle is on. Every frame count starts from the fresh boot that Play's
 * constructor gives.
 */
using System.Globalization;
using System.Linq;
using Xunit;

public class GameTests : Play
{
    /// <summary>
    /// Trim strips only outer characters. So "RGBA(1.000, 0.500, 0.000, 1.000)" yields [1, 0.5, 0,
    /// 1], and "(0.00, 20.00, 21.00)" yields [0, 20, 21]. The invariant culture keeps '.' as the
    /// decimal point.
    /// </summary>
    static float[] V(string obj, string member = "Transform.position") =>
        Get(obj, member).Trim('(', ')', 'R', 'G', 'B', 'A').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    static void Quiet(bool invincible = true) => Do("set HoldStill Toggle.isOn True", "set Invincible Toggle.isOn " + invincible);
    /// <summary>
    /// Returns null instead of throwing when no active Text has that name, so a test can assert
    /// that a text is gone.
    /// </summary>
    static string Hud(string name) => Show().TryGetValue(name, out string t) ? t : null;
    /// <summary>
    /// string.Join treats a null as empty, so a missing text leaves an empty piece between the
    /// spaces.
    /// </summary>
    static string Huds(params string[] names) => string.Join(" ", names.Select(Hud));
    static string Knob(string xy) => "set Knob RectTransform.anchoredPosition " + xy;
    static void Look(string xy) => Do("set Reticle RectTransform.anchoredPosition " + xy, "UI RotateView Reticle", "tick");

    [Fact]
    public void StartShowsTeamsBagAndRosterBots()
    {
        // One defender and two ambushers join the roster. Ten frames after PlayGame the match
        // objects are still inactive, and the eleventh frame shows them.
        Do("tick", "Menu AddDefender DefenderEntry", "Menu AddAmbusher AmbusherEntry", "Menu AddAmbusher AmbusherEntry", "Menu PlayGame", "tick 10");
        Assert.Equal("False False", On("UI", "Player"));
        Do("tick");
        Assert.Equal("True True", On("UI", "Player"));
        Do("tick");
        Assert.Equal("保卫者 潜伏者", Get("Player", "Soldier.Team") + " " + Get("Ghost", "Soldier.Team"));
        Assert.InRange(V("Player")[2], 19, 22);
        Assert.Equal(-20, V("Ghost")[2]);
        Assert.Equal("m4a1ls(Clone),xl(Clone),kukri_beast(Clone)", Get("UI", "UiManager.Weapons"));
        Assert.Equal("M4A1LS 30 90 crosshair", Huds("WeaponName", "Magazine", "Reserve") + " " + Get("Crosshair", "Image.sprite"));
        // Bots are named in roster order, defenders first. So Alpha shares the player's team
        // string and body model, and Bravo and Charlie share the Ghost's.
        Assert.Equal("保卫者 model_gr,潜伏者 model_bl,潜伏者 model_bl,", string.Concat(new[] { "Alpha", "Bravo", "Charlie" }.Select(b => Get(b, "Soldier.Team") + " " + Get(b, "Soldier.BodyAnimator") + ",")));
        // Get prints nothing for an object that does not exist, so three roster entries make no
        // fourth bot.
        Assert.Equal("", Get("Delta", "GameObject.name"));
        // Returning to the menu removes the Player, so On joins "True" and "" into "True ".
        Do("Bootstrap ReturnToMenu", "tick");
        Assert.Equal("True ", On("Menu", "Player"));
    }

    [Fact]
    public void StickKeysJumpCrouchViewAndFall()
    {
        StartGame();
        // Bots hold still but damage is on, so the fall at the end of this test can cost health.
        Quiet(false);
        Assert.Equal("Ghost", Hud("TargetName"));
        float z = V("Player")[2];
        // Full deflection (0,100) for ten frames moves about 4 units toward -z, about 0.4 per
        // frame.
        Do(Knob("0,100"), "tick 10", Knob("0,0"), "tick");
        Assert.InRange(V("Player")[2], z - 4.2, z - 3.8);
        z = V("Player")[2];
        // Holding w for five frames sets the knob to half deflection (0,50) and moves about 1
        // unit, 0.2 per frame. A bare "keys" releases every key.
        Do("keys w", "tick 5", "keys");
        Assert.Equal("(0.00, 50.00)", Get("Knob", "RectTransform.anchoredPosition"));
        Assert.InRange(V("Player")[2], z - 1.2, z - 0.8);
        // The knob is centred first so that the jump is only vertical.
        Do(Knob("0,0"), "UI jumap", "tick 10");
        Assert.True(V("Player")[1] > 1.2);
        Do("tick 40", "keys space", "tick 5", "keys");
        Assert.True(V("Player")[1] > 0.8);
        Do("tick 40");
        // After 40 idle frames the height settles between 0.4 and 0.7, below both jump checks.
        Assert.InRange(V("Player")[1], 0.4, 0.7);
        Do("UI Crouch", "tick 25");
        Assert.Equal("0", Get("Player", "CharacterController.height"));
        Do("UI Crouch", "tick 25");
        Assert.Equal("2", Get("Player", "CharacterController.height"));
        // The reticle offset (20,-10) ends with the player and the radar at yaw 182 and the camera
        // at pitch 1.
        Look("20,-10");
        Assert.Equal("(0.00, 182.00, 0.00) (1.00, 0.00, 0.00) (0.00, 0.00, 182.00)", string.Join(" ", Get("Player", "Transform.eulerAngles"), Get("Camera", "Transform.localEulerAngles"), Get("Radar", "Transform.eulerAngles")));
        Do("UI ToggleZoom");
        Assert.Equal("10 True", Get("Camera", "Camera.fieldOfView") + " " + On("Zoom"));
        Do("UI ToggleZoom");
        Assert.Equal("60 False", Get("Camera", "Camera.fieldOfView") + " " + On("Zoom"));
        // On_Move scales the knob to a radius of 100 and keeps its direction. (300,400) has length
        // 500, so it becomes (300,400)*100/500 = (60,80).
        Do(Knob("300,400"), "Pad On_Move Knob");
        Assert.Equal("(60.00, 80.00)", Get("Knob", "RectTransform.anchoredPosition"));
        // With damage on, a drop from height 20 leaves 86 health after 100 frames.
        Do(Knob("0,0"), "set Player Transform.position 0,20,20", "tick 100");
        Assert.Equal("86 00:05", Huds("Health", "Clock"));
    }

    [Fact]
    public void WeaponsCycleReloadSkinAndPanels()
    {
        StartGame();
        Quiet();
        Do("UI NextWeapon");
        Assert.Equal("XL 12 36", Huds("WeaponName", "Magazine", "Reserve"));
        // There are three weapons, so two more steps wrap back to M4A1LS and hide XL's object.
        Do("UI NextWeapon", "UI NextWeapon");
        Assert.Equal("M4A1LS False", Hud("WeaponName") + " " + On("xl(Clone)"));
        Fire();
        Assert.Equal("29", Hud("Magazine"));
        // zd reloads over 40 frames. After one shot only 1 round moves, so 29+1 = 30 and 90-1 =
        // 89.
        Do("UI TriggerAction zd", "tick 40");
        Assert.Equal("30 89", Huds("Magazine", "Reserve"));
        string hp = Get("Ghost", "Soldier.Health");
        Do("set m4a1ls(Clone) Gun.magazine 0");
        // With an empty magazine, 40 frames of fire do not hurt the Ghost. They end with a reload
        // of 30 from 89, leaving 59.
        Fire(40);
        Assert.Equal("30 59 " + hp, Huds("Magazine", "Reserve") + " " + Get("Ghost", "Soldier.Health"));
        Assert.Equal("hand_gr", Get("m4a1ls(Clone)", "Gun.shellObject"));
        // Skin option 0 swaps the gun's hand model to hand_bl and deactivates hand_gr.
        Do("set SkinDropdown Dropdown.value 0", "UI SwapSkin");
        Assert.Equal("hand_bl False", Get("m4a1ls(Clone)", "Gun.shellObject") + " " + Get("hand_gr", "GameObject.activeInHierarchy"));
        Do("UI ToggleBagPanel", "UI ToggleHelp", "set MapSelect Dropdown.value 1", "UI seletmap MapSelect");
        Assert.Equal("True True True False", On("BagPanel", "Help", "Preview_town", "Preview_desert"));
        Do("UI ToggleBagPanel", "UI ToggleHelp");
        Assert.Equal("False False", On("BagPanel", "Help"));
    }

    [Fact]
    public void FloatingTextLifetimeAndPopup()
    {
        StartGame();
        Quiet();
        Fire();
        Do("tick");
        // The floating text shows the hit's damage as a negative number between -42 and -25.
        Assert.InRange(-int.Parse(Hud("FloatingText(Clone)")), 25, 42);
        float alpha = V("FloatingText(Clone)", "Text.color")[3];
        // The view turns to a wall, so the second shot leaves a hit effect and the first text
        // fades alone.
        Look("-140,0");
        Fire();
        // After 54 more frames the text's alpha has dropped by over 0.2, and on the next frame the
        // text is removed.
        Do("tick 54");
        Assert.True(V("FloatingText(Clone)", "Text.color")[3] < alpha - 0.2);
        Do("tick");
        Assert.Null(Hud("FloatingText(Clone)"));
        Do("tick 43");
        Assert.Equal("True", On("HitEffect(Clone)"));
        Do("tick");
        Assert.Equal("", On("HitEffect(Clone)"));
        // The Popup methods are called directly. After DestroySelf the object is gone and On
        // prints nothing.
        Do("Popup SetMessage Bomb planted");
        Assert.Equal("Bomb planted", Hud("Message"));
        Do("Popup Hide");
        Assert.Equal("False", On("Popup"));
        Do("Popup DestroySelf");
        Assert.Equal("", On("Popup"));
    }

    [Fact]
    public void ReloadTakesWhatReserveHasAndUnlimitedAmmoKeepsRounds()
    {
        StartGame();
        Quiet();
        // A reload takes only what the reserve holds. From 3 rounds the magazine needs 27, but the
        // reserve's 20 give 23 and leave 0.
        Do("set m4a1ls(Clone) Gun.magazine 3", "set m4a1ls(Clone) Gun.reserve 20", "UI TriggerAction zd", "tick 40");
        Assert.Equal("23 0", Huds("Magazine", "Reserve"));
        // The reserve is empty, so this reload keeps 23. With unlimited ammo, seven frames of fire
        // then hurt the Ghost without spending a round.
        Do("UI TriggerAction zd", "tick 40", "set UnlimitedAmmo Toggle.isOn True");
        Fire(7);
        Assert.Equal("23", Get("m4a1ls(Clone)", "Gun.magazine"));
        Assert.True(Num("Ghost", "Soldier.Health") < 76);
    }

    [Fact]
    public void ScopedGunHidesReticleAndWeaponChangeEndsZoom()
    {
        // Slot 0 of the bag becomes awp before the start, so the match begins with it drawn.
        Do("tick", "Menu SetActiveBagSlot 0", "Menu AssignItem awp");
        StartGame();
        Quiet();
        Assert.Equal("AWP 10 30 True True False", Huds("WeaponName", "Magazine", "Reserve") + " " + On("Scope", "ScopeMask", "Reticle"));
        // Changing weapon while zoomed resets the field of view to 60 and swaps the scope back for
        // the reticle.
        Do("UI ToggleZoom", "UI NextWeapon");
        Assert.Equal("60 False False True", Get("Camera", "Camera.fieldOfView") + " " + On("Zoom", "Scope", "Reticle"));
    }

    [Fact]
    public void CrouchReversesJumpWaitsAndLowOrInvincibleFallsDoNotHurt()
    {
        StartGame();
        Quiet(false);
        // A second Crouch 5 frames later reverses the first. The height is back at 2, yet
        // IsStanding reads False.
        Do("UI Crouch", "tick 5", "UI Crouch", "tick 10");
        Assert.Equal("2 False", Get("Player", "CharacterController.height") + " " + Get("UI", "UiManager.IsStanding"));
        // A second press 5 frames into a jump leaves jumptim at 15.
        Do("UI jumap", "tick 5", "UI jumap");
        Assert.Equal(15, Num("UI", "UiManager.jumptim"));
        // A fall from 10 and, with Invincible on, a fall from 30 both leave health at 100.
        Do("tick 60", "set Player Transform.position 0,10,20", "tick 80", "set Invincible Toggle.isOn True", "set Player Transform.position 0,30,20", "tick 160");
        Assert.Equal(100, Num("Player", "Soldier.Health"));
        float z = V("Player")[2];
        // With the relative toggle on, ten frames of full stick move about 2 units, half the 4
        // seen in the stick test.
        Do("set RelativeToggle Toggle.isOn True", Knob("0,100"), "tick 10");
        Assert.InRange(V("Player")[2], z - 2.2, z - 1.8);
    }

    [Fact]
    public void StickMarkerFollowsTheKnob()
    {
        StartGame();
        float[] at = V("StickMarker", "RectTransform.anchoredPosition");
        Do(Knob("50,0"), "tick");
        float[] moved = V("StickMarker", "RectTransform.anchoredPosition");
        // The marker moves a tenth of the knob's offset, so knob x 50 shifts it by 5.
        Assert.Equal(new[] { at[0] + 5, at[1] }, moved);
    }

    [Fact]
    public void TargetNameStaysOnSkyClearsOnWallAndKnobInPadStays()
    {
        StartGame();
        Quiet();
        Look("0,200");
        Assert.Equal("Ghost", Hud("TargetName"));
        Look("-140,0");
        Assert.Equal("", Hud("TargetName"));
        // (30,40) has length 50, inside the radius of 100, so On_Move leaves it as set.
        Do(Knob("30,40"), "Pad On_Move Knob");
        Assert.Equal("(30.00, 40.00)", Get("Knob", "RectTransform.anchoredPosition"));
    }
}
