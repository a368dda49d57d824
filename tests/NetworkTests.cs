/*
 * Runs the game as lobby host or client against a raw TCP socket on loopback port 4399. The tests
 * check the '|'-separated messages each side sends and their effects on chat, prefs and the match.
 * Messages carry no delimiter, so all bytes read from the peer stay in one growing buffer, and
 * tests match against its whole text. The game's sockets have receive threads, so Until sleeps and
 * runs a step, either a tick or an empty command, until a check holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class NetworkTests : Play
{
    /// <summary>
    /// The test's end of the link: a client of the game's server, or the socket accepted when the
    /// game joins.
    /// </summary>
    TcpClient peer;
    TcpListener server;
    /// <summary>
    /// Got appends to this buffer and never clears it.
    /// </summary>
    readonly MemoryStream got = new MemoryStream();
    readonly List<Thread> threads = new List<Thread>();

    /// <summary>
    /// Records the receive threads of the listed clients, so that Dispose can still join them after
    /// the list changes.
    /// </summary>
    void Keep() { threads.AddRange(Server.Clients.Cast<ConnectedClient>().Select(c => c.receiveThread)); }
    /// <summary>
    /// Play's Dispose runs first and shuts the game's server and client. Each recorded thread then
    /// gets up to 2 seconds to end before the test's own sockets close.
    /// </summary>
    public override void Dispose()
    {
        Keep();
        base.Dispose();
        client.receiveThread?.Abort();
        foreach (Thread t in threads.Append(client.receiveThread)) t?.Join(2000);
        peer?.Close();
        server?.Stop();
    }

    void Send(string m) { var b = Encoding.UTF8.GetBytes(m); peer.GetStream().Write(b, 0, b.Length); }
    /// <summary>
    /// Reads only bytes already buffered and never waits, so an early call returns the earlier
    /// text.
    /// </summary>
    string Got()
    {
        var b = new byte[65536];
        while (peer.Available > 0) got.Write(b, 0, peer.GetStream().Read(b, 0, b.Length));
        return Encoding.UTF8.GetString(got.ToArray());
    }
    static bool Until(Func<bool> ok, string step = "tick")
    {
        // Makes at most 100 tries with 20 ms of sleep each. The last ok() decides the result, so a
        // success on the final try still counts.
        for (int i = 0; i < 100 && !ok(); i++) { Thread.Sleep(20); Do(step); }
        return ok();
    }
    void Host(string rounds = "10")
    {
        Do("Menu creat");
        peer = new TcpClient("127.0.0.1", 4399);
        // The game greets each new connection with server|ison, and that must be the whole stream
        // before setup goes on.
        Assert.True(Until(() => Got() == "server|ison", ""));
        // The map key is saved as desert, but the dropdown is set to option 1. The later beg names
        // town.
        Do("Menu SetPendingKey map", "Menu SaveSetting desert", "set MapDropdown Dropdown.value 1", "set RoundInput InputField.text " + rounds, "Menu PlayGame");
    }
    void Join()
    {
        server = new TcpListener(IPAddress.Loopback, 4399);
        server.Start();
        Do("set IpInput InputField.text 127.0.0.1", "Menu JoinServer IpInput");
        // Poll's timeout is in microseconds, so 2,000,000 waits up to 2 seconds for the game's
        // connect.
        Assert.True(server.Server.Poll(2000000, SelectMode.SelectRead));
        peer = server.AcceptTcpClient();
        Assert.True(Until(() => Got() == "messge|127.0.0.1加入", ""));
    }
    /// <summary>
    /// Waits for the game's client to hold exactly this text, then runs one frame so the match code
    /// acts on it.
    /// </summary>
    void Feed(string m) { Send(m); Assert.True(Until(() => client.lastMessage == m, "")); Do("tick"); }

    [Fact]
    public void HostCreatesLobbyGetsJoinAndChatAndDisconnects()
    {
        Do("Menu creat");
        Assert.Equal("系统：创建成功\n您的IP为127.0.0.1", Get("ChatLog", "Text.text"));
        Assert.Equal("sever", Lobby.NetworkRole);
        peer = new TcpClient("127.0.0.1", 4399);
        Send("messge|Bob加入");
        Assert.True(Until(() => Get("ChatLog", "Text.text").EndsWith("\nBob加入")));
        Do("set ChatInput InputField.text hello there", "Menu SendChat ChatInput");
        // A chat line goes to the log, leaves the input empty, and reaches the peer as
        // say|name:text straight after the greeting.
        Assert.True(Until(() => Get("ChatLog", "Text.text").EndsWith("\nBob加入\nRook:hello there") && Got() == "server|isonsay|Rook:hello there"));
        Assert.Equal("", Get("ChatInput", "InputField.text"));
        // Records the thread while the connected client is still listed.
        Keep();
        Do("Menu Disconnect");
        Assert.Equal("成功关闭服务器", Get("ChatLog", "Text.text"));
        Assert.Equal("", Lobby.NetworkRole);
        // Closing sends severoff, clears the role and frees the port, so a new connect throws.
        Assert.True(Until(() => Got().EndsWith("severoff")));
        Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 4399));
        Do("Menu creat");
        Assert.Equal("sever", Lobby.NetworkRole);
    }

    [Fact]
    public void HostDropsClosedPeersAndGivesNewOnesTheirOwnIds()
    {
        Do("Menu creat");
        Func<string> ids = () => string.Join(",", Server.Clients.Cast<ConnectedClient>().Select(c => c.id));
        var a = new TcpClient("127.0.0.1", 4399);
        var b = new TcpClient("127.0.0.1", 4399);
        // Id 0 is listed before any peer connects. A closed peer is dropped and the next peer gets
        // 3, so ids are not reused.
        Assert.True(Until(() => ids() == "0,1,2", ""));
        a.Close();
        Assert.True(Until(() => ids() == "0,2", ""));
        peer = new TcpClient("127.0.0.1", 4399);
        Assert.True(Until(() => ids() == "0,2,3", ""));
        b.Close();
        Assert.True(Until(() => ids() == "0,3", ""));
    }

    [Fact]
    public void HostStartsMatchWithIdsForEveryPlayer()
    {
        Host("7");
        // As host, PlayGame sends beg|town|rounds|1 and saves team gr, wdid 0 and pvp mode.
        Assert.True(Until(() => Got().Contains("beg|town|7|1")));
        Assert.True(Until(() => Get("Online", "GameObject.activeSelf") == "True"));
        Do("tick");
        string prefs = Do("prefs");
        foreach (string p in new[] { "zy=gr", "ms=pvp", "wdid=0", "map=town", "rtsx=7", "bl=0", "gr=0" }) Assert.Contains(p, prefs);
        Assert.Equal("保卫者", Get("Player", "Soldier.Team"));
        Assert.Equal("7", Get("RoundLimit", "Text.text"));
    }

    [Fact]
    public void OnlineHostAndPeerFollowEachOther()
    {
        Host();
        Assert.True(Until(() => Got().Contains("|standidle|null|0")));
        // Splitting on "move|" gives one field list per move. The last list with 7 fields and id 0
        // is the host's own, and its field 2 is z, about 20.
        string[] me = Got().Split(new[] { "move|" }, 0).Select(m => m.Split('|')).Last(p => p.Length == 7 && p[6] == "0");
        Assert.Equal(20f, float.Parse(me[2]), 1);
        Assert.Equal("False", Get("Ghost", "Soldier.fire"));
        // Each try resends the move. Fields 0 to 2 place the Ghost at (3,0,10), and crouchfire
        // sets its fire flag.
        Assert.True(Until(() => { Send("move|3|0|10|0|crouchfire|null|1"); return Get("Ghost", "Transform.position") == "(3.00, 0.00, 10.00)" && Get("Ghost", "Soldier.fire") == "True"; }));
        // Field 5 carries an event. ky*40 leaves the player at 40 health and die*1 at 0, after
        // which the host sends a die move.
        Assert.True(Until(() => { Send("move|3|0|10|0|crouchfire|ky*40|1"); return Get("Player", "Soldier.Health") == "40"; }));
        Assert.True(Until(() => { Send("move|3|0|10|0|crouchfire|die*1|1"); return Get("Player", "Soldier.Health") == "0"; }));
        Assert.True(Until(() => Got().Contains("|die|null|0")));
    }

    [Fact]
    public void OnlineClientSendsItsHitsAndKill()
    {
        Join();
        Feed("beg|town|5|1");
        Assert.True(Until(() => Get("Bootstrap", "GameObject.activeSelf") == "False"));
        Assert.Equal("True", On("Online"));
        Do("tick", "UI TriggerAction c1");
        // The client sends a ky message for each hit and then die*1. The split into 3 or 4 pieces
        // means 2 or 3 hits, the first between 58 and 75.
        Assert.True(Until(() => Got().Contains("|die*1|1")));
        string[] ky = Got().Split(new[] { "|ky*" }, 0);
        Assert.InRange(int.Parse(ky[1].Split('|')[0]), 58, 75);
        Assert.InRange(ky.Length, 3, 4);
        Assert.True(Num("Ghost", "Soldier.Health") <= 0);
        // A peer move with drfh restores the Ghost to 100 health at the sent position.
        Feed("move|1|0|20|0|standidle|drfh|0");
        Assert.Equal("100", Get("Ghost", "Soldier.Health"));
        Assert.Equal("(1.00, 0.00, 20.00)", Get("Ghost", "Transform.position"));
    }

    [Fact]
    public void ClientStartsOnlyOnAWellFormedBeg()
    {
        Do("set IpInput InputField.text 127.0.0.1", "Menu JoinServer IpInput");
        Join();
        Assert.Equal("client", Lobby.NetworkRole);
        Do("Menu PlayGame");
        // A three-field beg and one without bars are ignored, so the menu stays and no mode is
        // saved. PlayGame as client sent no beg.
        Feed("beg|town|5");
        Feed("begtown51");
        Do("tick 3");
        Assert.Equal("True", Get("Menu", "GameObject.activeSelf"));
        Assert.DoesNotContain("ms=", Do("prefs"));
        Assert.DoesNotContain("beg", Got());
        // A four-field beg saves the client prefs with team bl and wdid 1.
        Feed("beg|town|5|1");
        Do("tick 3");
        string prefs = Do("prefs");
        foreach (string p in new[] { "zy=bl", "ms=pvp", "wdid=1", "map=town", "rtsx=5" }) Assert.Contains(p, prefs);
        Assert.Equal("潜伏者", Get("Player", "Soldier.Team"));
        peer.Close();
        // Closing the peer ends the client's receive thread within 2 seconds.
        Assert.True(client.receiveThread.Join(2000));
    }

    [Fact]
    public void HostIgnoresBadRoundsAndMessagesWithoutBar()
    {
        Host("abc");
        // A rounds value of abc still goes out in beg, but the host stays in the menu and saves no
        // mode.
        Assert.True(Until(() => Got().EndsWith("beg|town|abc|1")));
        Do("tick 5");
        Assert.Equal("True", Get("Menu", "GameObject.activeSelf"));
        Assert.DoesNotContain("ms=", Do("prefs"));
        Send("say");
        // A message without '|' is stored as LastMessage but neither shown in chat nor relayed.
        Assert.True(Until(() => Server.LastMessage == "say", ""));
        Do("tick 3");
        Send("say|Bob:hi");
        Assert.True(Until(() => Get("ChatLog", "Text.text").EndsWith("\nBob:hi") && Got().EndsWith("say|Bob:hi")));
        // The stream holds only the greeting, the beg and the relayed say line.
        Assert.Equal("server|isonbeg|town|abc|1say|Bob:hi", Got());
    }
}
