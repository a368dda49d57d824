using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example afresh, as a new process would, and plays it by typed commands.</summary>
public abstract class Play : IDisposable
{
    protected Play()
    {
        UiManager.scoreboardEnabled = true;
        UiManager.jump = false;
        gameclient.pendingEvent = "null";
        Lobby.NetworkRole = string.Empty;
        client.socket = null;
        client.lastMessage = string.Empty;
        Server.ServerSocket = null;
        Server.LastMessage = string.Empty;
        Server.Clients.Clear();
        Program.Boot();
    }

    public virtual void Dispose()
    {
        if (Server.ServerSocket != null) Server.CloseServer();
        if (client.socket != null) try { client.Disconnect(); } catch { }
    }

    /// <summary>Runs each line and gives back what they printed.</summary>
    protected static string Do(params string[] lines) { return string.Concat(lines.Select(Program.Run)); }
    protected static string Get(string obj, string member) { return Program.Run("get " + obj + " " + member).Trim(); }
    protected static string On(params string[] objs) { return string.Join(" ", objs.Select(o => Get(o, "GameObject.activeSelf"))); }
    protected static void Fire(int frames = 1) { Do("UI TriggerAction c1", "tick " + frames, "UI ResetFire"); }
    protected static float Num(string obj, string member) { return float.Parse(Get(obj, member), System.Globalization.CultureInfo.InvariantCulture); }

    /// <summary>Every active Text, by object name (the last one of a name wins).</summary>
    protected static Dictionary<string, string> Show()
    {
        var texts = new Dictionary<string, string>();
        foreach (string line in Program.Run("show").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            texts[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 2).TrimEnd('\r');
        return texts;
    }

    /// <summary>From the menu: a game with these bots, in this mode (0 team match, 1 sh, 2 jm, 3 bp), shown after 15 frames.</summary>
    protected static void StartGame(int defenders = 0, int ambushers = 0, int mode = 0, string rounds = "10")
    {
        Do("tick", "set ModeDropdown Dropdown.value " + mode, "set RoundInput InputField.text " + rounds);
        for (int i = 0; i < defenders; i++) Do("Menu AddDefender DefenderEntry");
        for (int i = 0; i < ambushers; i++) Do("Menu AddAmbusher AmbusherEntry");
        Do("Menu PlayGame", "tick 15");
    }
}
