using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>The scenes and resources that the engine's editor would hold, built in code.</summary>
public static class Scenes
{
    /// <summary>
    /// Menu order of the loadout items; each also names a resource under "Guns/".
    /// </summary>
    public static readonly string[] Items = { "m4a1ls", "xl", "kukri_beast", "awp", "hegrenade" };
    public static readonly string[] Maps = { "desert", "town" };
    // The player's spawn (潜伏者) and the template bot's (保卫者).
    static readonly Vector3 AmbusherSpawn = new Vector3(0, 0, -20), DefenderSpawn = new Vector3(0, 0, 20);

    public static void Register()
    {
        // Build indices: 0 menu, 1 game, then maps from 2 in Maps order (desert 2, town 3).
        Engine.AddScene(0, "menu", () => Load(Menu));
        Engine.AddScene(1, "game", () => Load(Game));
        // The lambda does not use i, so every map builds the same layout under its own scene name.
        for (int i = 0; i < Maps.Length; i++) Engine.AddScene(2 + i, Maps[i], () => Load(Map));
        // c4 and zombie are resources only; they never appear in the menu list.
        foreach (string item in Items.Concat(new[] { "c4", "zombie" })) Gun(item);
        GameObject bomb = Obj("bomb");
        bomb.AddComponent<AudioSource>();
        // The bomb counts down 600 frames.
        Set(bomb.AddComponent<Bomb>(), b => { b.team = "潜伏者"; b.fuseFrames = 600; b.countdownLabel = "C4爆炸倒计时"; });
        Resource("Guns/bomb", bomb);
        GameObject grenade = Obj("hegrenade_fly");
        grenade.AddComponent<Lifetime>().time = 120;
        Resource("Guns/hegrenade_fly", grenade);
    }

    /// <summary>
    /// Fill runs over every object, not only the new ones; it only sets nulls and empty arrays, so
    /// earlier objects keep what they already have.
    /// </summary>
    static void Load(Action build)
    {
        build();
        foreach (GameObject o in Engine.Objects) Fill(o);
    }

    static void Resource(string path, GameObject prefab)
    {
        // Prefabs get the same placeholders as scene objects before anything can instantiate them.
        Fill(prefab);
        Engine.AddResource(path, prefab);
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        // worldPositionStays is false, so local position, rotation and scale stay as set.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.SetActive(active);
        return g;
    }
    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }
    static T Set<T>(T c, Action<T> with) { with(c); return c; }
    // A private [SerializeField], as the editor sets it.
    static void Serialized(object script, string field, object value)
    {
        // GetField without DeclaredOnly skips a base class's private fields, so the field must be
        // declared on the script's own type, otherwise GetField returns null and SetValue throws.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
    }
    static Text Label(string name, GameObject parent, string text = "") { return Set(Add<Text>(name, parent), t => t.text = text); }

    // As the engine's scene loading does: unset strings and arrays of scripts are empty, and what
    // holds only art or sound gets a blank placeholder named after its field (an Image's, after its object).
    static void Fill(GameObject g)
    {
        foreach (Image i in g.GetComponents<Image>())
            if (i.sprite == null) i.sprite = new Sprite { name = g.name };
        // Includes children's scripts; walking each base type with DeclaredOnly reaches private
        // serialized fields of base script classes too.
        foreach (MonoBehaviour m in g.GetComponentsInChildren<MonoBehaviour>())
            for (Type t = m.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields the editor would serialize: public ones or those marked
                    // [SerializeField].
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object v = f.GetValue(m);
                    Type e = f.FieldType.GetElementType();
                    if (f.FieldType == typeof(Sprite) || f.FieldType == typeof(AudioClip))
                    {
                        if ((UnityEngine.Object)v == null) f.SetValue(m, Art(f.FieldType, f.Name));
                    }
                    else if (e == typeof(Sprite) || e == typeof(AudioClip))
                    {
                        // An empty or null art array gets 10 placeholders named field plus index,
                        // e.g. "clips0" to "clips9".
                        if (v == null || ((Array)v).Length == 0)
                        {
                            var a = Array.CreateInstance(e, 10);
                            for (int i = 0; i < a.Length; i++) a.SetValue(Art(e, f.Name + i), i);
                            f.SetValue(m, a);
                        }
                    }
                    else if (v == null && f.FieldType == typeof(string)) f.SetValue(m, string.Empty);
                    else if (v == null && e != null) f.SetValue(m, Array.CreateInstance(e, 0));
                }
    }
    static object Art(Type type, string name)
    {
        var art = (UnityEngine.Object)Activator.CreateInstance(type);
        art.name = name;
        return art;
    }

    static void Menu()
    {
        GameObject menu = Obj("Menu");
        // Order matters: LoadoutMenu reads Slots by index, and slot 8 is the container of the item
        // entries.
        var slots = new[] { Obj("DefenderList"), Obj("AmbusherList"), Obj("Slot2"), Obj("Slot3"),
            Add<Image>("SlotIcon1").gameObject, Add<Image>("SlotIcon2").gameObject, Add<Image>("SlotIcon3").gameObject,
            Add<Image>("SlotIcon4").gameObject, Obj("Items") };
        foreach (string item in Items)
        {
            // Each entry is named after its item, so "show" and commands can address it.
            GameObject entry = Add<Image>(item, slots[8]).gameObject;
            Add<Image>("icon", entry).sprite = new Sprite { name = item };
            Label("label", entry, item.ToUpperInvariant());
        }
        // Inactive entries act as templates.
        Label("label", Obj("DefenderEntry", null, false), "保卫者AI");
        Label("label", Obj("AmbusherEntry", null, false), "潜伏者AI");
        Set(menu.AddComponent<LoadoutMenu>(), l =>
        {
            l.Slots = slots;
            l.RoundInput = Set(Add<InputField>("RoundInput"), i => i.text = "10");
            l.ModeNames = new[] { "td", "sh", "jm", "bp" };
            l.map = Maps;
            l.xial = new[] { Add<Dropdown>("MapDropdown"), Add<Dropdown>("ModeDropdown") };
            l.TutorialPanel = Obj("Tutorial", null, false);
            l.SlotLabels = Enumerable.Range(1, 4).Select(i => Label("SlotLabel" + i, null)).ToArray();
        });
        Set(menu.AddComponent<Lobby>(), s =>
        {
            s.ChatLog = Label("ChatLog", null);
            s.namec = Set(Add<InputField>("NameInput"), i => i.text = "Rook");
        });
        Add<InputField>("ChatInput");
        Add<InputField>("IpInput");
    }

    static void Game()
    {
        // Player and UI start inactive; Bootstrap switches them on after 11 Updates.
        GameObject player = Obj("Player", null, false), ui = Obj("UI", null, false);
        player.transform.position = AmbusherSpawn;
        GameObject camera = Obj("Camera", player);
        camera.transform.localPosition = new Vector3(0, 0.4f, 0);
        camera.AddComponent<Camera>();
        var controller = player.AddComponent<CharacterController>();
        controller.radius = 0.6f;
        player.AddComponent<Animator>().AddClip("ss", 10, new AnimationEvent(9, "offyt"));
        var manager = ui.AddComponent<UiManager>();
        Set(player.AddComponent<Soldier>(), s =>
        {
            s.IsPlayer = true; s.Team = "潜伏者"; s.Ui = manager; s.Controller = controller;
            s.AudioPlayer = player.AddComponent<AudioSource>(); s.myca = camera.GetComponent<Camera>();
        });

        GameObject hud = Obj("HUD", ui), pad = Obj("Pad", hud), knob = Obj("Knob", pad);
        ((RectTransform)pad.transform).sizeDelta = new Vector2(200, 200);
        Set(pad.AddComponent<Joystick>(), j => { j.rectT_Viewport = (RectTransform)pad.transform; j.rectT_Joy = (RectTransform)knob.transform; j.uiManager = manager; });
        GameObject marker = Obj("StickMarker", hud);
        var follower = marker.AddComponent<ShiYong_YaoGan>();
        Serialized(follower, "rectPlayer", marker.transform);
        Serialized(follower, "yaoGan_C", pad.GetComponent<Joystick>());
        GameObject feed = Obj("KillFeed", hud), entry = Obj("KillFeedEntry", hud, false);
        Label("Killer", entry); Label("Victim", entry);
        GameObject floating = Obj("FloatingText", ui, false);
        Set(floating.AddComponent<FloatingText>(), f => { f.Label = floating.AddComponent<Text>(); f.ContentRect = (RectTransform)floating.transform; });
        GameObject badgeObject = Obj("Badge", hud);
        Set(badgeObject.AddComponent<badge>(), b =>
        {
            b.images = Enumerable.Range(1, 3).Select(i => Add<Image>("BadgeImage" + i, badgeObject, false)).ToArray();
            b.audioSource = badgeObject.AddComponent<AudioSource>();
            // Six scripts, lines joined with CRLF; script i places its point at y = 100 + 10i, so
            // 110 to 160.
            b.scriptFiles = Enumerable.Range(1, 6).Select(i => new TextAsset(string.Join("\r\n",
                "#point 0," + (100 + i * 10), "#size 200,100", "#color 255,255,255,255", "#show 1", "#wait 1000", "#show 3", "#wait 1000", "#close 3", "#close 1"))).ToArray();
        });
        Set(manager, u =>
        {
            u.fpsmen = player; u.fpsca = camera; u.MoveController = controller;
            u.leida = (RectTransform)Obj("Radar", hud).transform;
            u.StickKnob = (RectTransform)knob.transform;
            u.RelativeMoveToggle = Add<Toggle>("RelativeToggle", hud);
            u.LookSensitivity = Set(Add<Slider>("Sensitivity", hud), s => s.value = 1);
            u.HelpPanel = Obj("Help", hud, false);
            u.handname = new[] { "hand_" };
            u.TeamNames = new[] { "bl", "gr" };
            u.HandDropdown = Add<Dropdown>("HandDropdown", hud);
            u.SkinDropdown = Add<Dropdown>("SkinDropdown", hud);
            u.Speaker = ui.AddComponent<AudioSource>();
            u.HealthText = Label("Health", hud, "100");
            u.HealthBar = Set(Add<Slider>("HealthBar", hud), s => s.value = 100);
            u.WeaponToggle = Add<Toggle>("UnlimitedAmmo", hud);
            u.FloatingTextPrefab = floating;
            u.dfname = Label("TargetName", hud);
            u.ScoreText = Label("WeaponName", hud);
            u.PreviewImage = Add<Image>("Crosshair", hud);
            u.Emblem = badgeObject.GetComponent<badge>();
            u.time = Label("Clock", hud, "00:00");
            // Panel indices are read elsewhere: 1 is the HUD, 5 the bag, 6 the spectate panel.
            u.Panels = new[] { Add<Slider>("DeathPanel", ui, false).gameObject, hud, feed, entry, Obj("Panel4", ui, false),
                Obj("BagPanel", ui, false), Obj("SpectatePanel", ui, false), Obj("Scope", ui, false), Obj("Reticle", hud),
                Obj("Zoom", ui, false), Obj("ScopeMask", ui, false) };
            u.OptionToggle = Add<Toggle>("HoldStill", hud);
            u.fps = new[] { "FPS", "OwnScore", "EnemyScore", "Spectating", "BombTimer" }.Select(n => Label(n, n == "Spectating" ? u.Panels[6] : hud)).ToArray();
            u.map = Maps.Select(m => Obj("Preview_" + m, u.Panels[5], false)).ToArray();
            Add<Dropdown>("MapSelect", u.Panels[5]);
            u.win = Add<Image>("Win", ui, false).gameObject;
            u.EndPanel = Obj("EndPanel", ui, false);
            u.KillText = Label("KillText", u.EndPanel);
            u.end = Label("RoundLimit", hud);
            // Bootstrap moves the bot to SavedPositions[0] when the player takes team "gr".
            u.SavedPositions = new[] { AmbusherSpawn, AmbusherSpawn };
            u.BoxPanel = Obj("HurtMarker", hud, false);
            u.BoxDetailPanel = Obj("ZombieHits", hud);
            u.BoxPanelTwo = Obj("KillIcons", hud);
            u.ChestPanel = Set(Obj("KillIcon", ui, false), k => k.AddComponent<Lifetime>().time = 100);
            u.ChestPanelTwo = Set(Obj("ZombieHit", ui, false), k => k.AddComponent<Lifetime>().time = 100);
            u.Decoys = new[] { Set(Obj("HitEffect", null, false), k => k.AddComponent<Lifetime>().time = 100) };
            u.ObjectiveTexts = new[] { Label("Magazine", hud), Label("Reserve", hud) };
            // BagIcon4 sits on the HUD (Panels[1]); icons 1 to 3 sit on the bag panel.
            u.BagIcons = Enumerable.Range(1, 4).Select(i => Add<Image>("BagIcon" + i, u.Panels[i == 4 ? 1 : 5])).ToArray();
            u.ainame = new[] { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot" };
            u.SoundToggle = Add<Toggle>("Invincible", hud);
        });

        GameObject popup = Obj("Popup", hud);
        popup.AddComponent<MessagePopup>().MessageText = Label("Message", popup).gameObject;
        GameObject biochem = Obj("Biochem");
        var zombies = Set(biochem.AddComponent<生化>(), z =>
        {
            z.enabled = false;
            // Works because Register adds the "Guns/" resources before Boot loads any scene.
            z.ZombieModel = (GameObject)Resources.Load("Guns/zombie");
            z.ZombieSpawner = Obj("ZombieSpawner", biochem, false);
            z.Portraits = new[] { Add<Image>("Portrait1", biochem), Add<Image>("Portrait2", biochem) };
            z.AlertPanel = Obj("Alert", biochem, false);
            z.HintText = Label("Hint", biochem);
        });
        biochem.AddComponent<歼灭>().enabled = false;
        GameObject online = Obj("Online", null, false);
        // Stays inactive until Bootstrap sees an open client socket.
        online.AddComponent<gameclient>().moveStick = (RectTransform)knob.transform;
        Set(Obj("Bootstrap").AddComponent<Bootstrap>(), b =>
        {
            b.player1Root = player; b.uiRoot = ui; b.biochem = zombies; b.inerm = online;
            b.team1Dropdown = manager.HandDropdown; b.team2Dropdown = manager.SkinDropdown;
            b.roleImage = Add<Image>("RoleImage", hud);
        });
    }

    static void Map()
    {
        // A sphere of radius 10000 centred at y = -10000 has its top at y = 0, giving nearly flat
        // ground around the spawns.
        Set(Obj("Ground").AddComponent<SphereCollider>(), c => { c.radius = 10000; c.center = new Vector3(0, -10000, 0); });
        GameObject wall = Obj("Wall");
        // 10 units to the side of the ambusher spawn at (0, 0, -20).
        wall.transform.position = new Vector3(10, 1, -20);
        wall.AddComponent<SphereCollider>().radius = 1;

        GameObject bot = Obj("Ghost");
        bot.transform.position = DefenderSpawn;
        Set(bot.AddComponent<CapsuleCollider>(), c => { c.center = new Vector3(0, 0.8f, 0); c.radius = 0.6f; });
        GameObject eye = Obj("Eye", bot);
        eye.transform.localPosition = new Vector3(0, 1, 0);
        eye.AddComponent<Camera>().enabled = false;
        Set(bot.AddComponent<Soldier>(), s =>
        {
            s.Team = "保卫者"; s.myca = eye.GetComponent<Camera>();
            s.NavAgent = bot.AddComponent<NavMeshAgent>(); s.AudioPlayer = bot.AddComponent<AudioSource>();
            // models[0] is the active body; the bl and gr variants start inactive for Bootstrap to
            // swap in.
            GameObject[] models = { Body("model", bot, s, true), Body("model_bl", bot, s, false), Body("model_gr", bot, s, false) };
            s.BodyAnimator = models[0].GetComponent<Animator>(); s.SpareObject = models[1]; s.SecondaryObject = models[2];
        });
    }

    static GameObject Body(string name, GameObject parent, Soldier owner, bool active)
    {
        GameObject model = Obj(name, parent, active);
        SoldierClips(model.AddComponent<Animator>());
        model.AddComponent<SoldierEvents>().Owner = owner;
        return model;
    }

    static void SoldierClips(Animator a)
    {
        a.AddClip("standfire", 10, new AnimationEvent(5, "EnableFire"));
        a.AddClip("crouchfire", 10, new AnimationEvent(5, "EnableFire"));
        a.AddClip("ss", 10, new AnimationEvent(9, "offss"));
        // All three events fall on frame 119, the last of the 120-frame death clip.
        a.AddClip("die", 120, new AnimationEvent(119, "ReturnToSpawn"), new AnimationEvent(119, "sethp", 100), new AnimationEvent(119, "ResetAnimations"));
    }

    static void Gun(string item)
    {
        GameObject g = Obj(item);
        var gun = g.AddComponent<Gun>();
        gun.namel = item.ToUpperInvariant();
        gun.shellObject = Obj("hand_bl", g);
        Obj("hand_gr", g, false);
        // Index 1 keeps range 3 and damage 60 for every item; only index 0 is changed per item
        // below.
        gun.ranges = new float[] { 200, 3 };
        gun.damages = new[] { 34, 60 };
        gun.hitEffectIndex = new[] { 0, 0 };
        // Magazine and reserve start full.
        gun.magazine = gun.magazineSize = 30;
        gun.reserve = gun.maxReserve = 90;
        var a = g.AddComponent<Animator>();
        a.AddClip("beg", 10, new AnimationEvent(9, "ResetPose"));
        a.AddClip("zd", 1, new AnimationEvent(0, "Reload"));
        a.AddClip("b1", 20, new AnimationEvent(5, "Shoot", 1), new AnimationEvent(19, "ResetPose"));
        a.AddClip("c1", 6, new AnimationEvent(0, "PlayFireSound", 0), new AnimationEvent(0, "Shoot", 0), new AnimationEvent(5, "OnEmpty"));
        switch (item)
        {
            case "awp":
                gun.magazine = gun.magazineSize = 10; gun.reserve = gun.maxReserve = 30; gun.damages[0] = 100;
                gun.scopeEnabled = true; gun.showReticle = false;
                break;
            case "xl":
                gun.magazine = gun.magazineSize = 12; gun.reserve = gun.maxReserve = 36; gun.damages[0] = 25;
                break;
            case "kukri_beast":
            case "zombie":
                // magazineSize keeps 30 here; the single round never runs out because ammo is
                // unlimited.
                gun.magazine = 1; gun.reserve = 0; gun.unlimitedAmmo = true; gun.ranges[0] = 3; gun.damages[0] = 40;
                // The zombie also carries the soldier clips and events so it can serve as a body.
                if (item == "zombie") { g.AddComponent<SoldierEvents>(); SoldierClips(a); }
                break;
            case "hegrenade":
            case "c4":
                gun.magazine = gun.magazineSize = 1; gun.reserve = gun.maxReserve = 0;
                // The projectile spawns at frame at of an (at + 10)-frame clip: 30 of 40 for c4, 5
                // of 15 for the grenade.
                int at = item == "c4" ? 30 : 5;
                a.AddClip("c1", at + 10, new AnimationEvent(at, "SpawnProjectile", item == "c4" ? "bomb" : "hegrenade_fly"), new AnimationEvent(at + 9, "ResetPose"));
                break;
        }
        Resource("Guns/" + item, g);
    }
}
