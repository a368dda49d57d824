/*
 * Drives the lobby chat and the start of networked matches through the Server and client statics.
 * Buttons call creat, JoinServer, Disconnect and SendChat. FixedUpdate polls the single message
 * slots that the receive threads fill, handles at most one server-side and one client-side message
 * per tick, and clears each slot. A host also connects as a client to its own server, so both
 * roles receive the broadcast chat and match-start messages. A match-start message stores its
 * settings in PlayerPrefs before loading scene 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Net;
public class Lobby : MonoBehaviour
{
    public Text ChatLog;
    public InputField namec;
    /// <summary>
    /// Set to "sever" by creat and "client" by JoinServer, and cleared by Disconnect; a match start
    /// uses it to pick this side's team.
    /// </summary>
    public static string NetworkRole = string.Empty;
    /// <summary>
    /// Starts the server, shows its status and address, then reconnects the local client to that
    /// same address on port 4399 so the host also receives everything the server broadcasts.
    /// </summary>
    public void creat()
    {
        ChatLog.text = Server.CreateServer() + "\n您的IP为" + Server.GetIPAddress();
        if (client.socket != null)
        {
            client.Disconnect();
        }
        client.Connect(IPAddress.Parse(Server.GetIPAddress()), 4399);
        NetworkRole = "sever";
    }
    /// <summary>
    /// Closes any server this instance hosts and any old client connection before connecting to the
    /// typed address; IPAddress.Parse throws on text that is not an address. The join notice
    /// reaches the host's chat log through the messge command.
    /// </summary>
    public void JoinServer(InputField d)
    {
        if (Server.ServerSocket != null)
        {
            Disconnect();
        }
        if (client.socket != null)
        {
            client.Disconnect();
        }
        client.Connect(IPAddress.Parse(d.text), 4399);
        client.socket.Send(System.Text.Encoding.UTF8.GetBytes("messge|" + Server.GetIPAddress() + "加入"));
        NetworkRole = "client";
    }
    public void Disconnect()
    {
        if (Server.ServerSocket != null)
            ChatLog.text = Server.CloseServer();
        if (client.socket != null)
        {
            client.Disconnect();
        }
        NetworkRole = string.Empty;
    }
    void FixedUpdate()
    {
        // LastMessage starts null, which passes this test; Split then throws and the catch resets
        // the slot to empty. Returning from either early exit also skips the client check until
        // the next tick.
        if (Server.ServerSocket != null && Server.LastMessage != string.Empty)
        {
            string[] parts;
            try
            {
                parts = Server.LastMessage.Split('|');
            }
            catch
            {
                Server.LastMessage = string.Empty;
                return;
            }

            // Messages are command|payload; one without a '|' carries no payload and is dropped.
            if (parts.Length > 1)
            {

            }
            else
            {
                Server.LastMessage = string.Empty;
                return;
            }
            if (parts[0] == "messge")//文本接收
            {
                ChatLog.text += "\n" + parts[1];
            }
            if (parts[0] == "join")
            {
                ChatLog.text += "\n" + Server.LastSender.RemoteIp.ToString() + "加入游戏";
            }
            // say and beg are relayed to every connected client, the host's own client included;
            // beg gets each recipient's id appended.
            if (parts[0] == "say")
            {
                Server.Broadcast(Server.LastMessage,false);
            }
            if (parts[0] == "beg")
            {
                Server.Broadcast(Server.LastMessage, true);
            }
            Server.LastMessage = string.Empty;
        }
        if (client.socket != null && client.lastMessage != string.Empty)
        {
            string[] parts;
            try
            {
                parts = client.lastMessage.Split('|');
            }
            catch
            {
                client.lastMessage = string.Empty;
                return;
            }

            if (parts.Length > 1)
            {

            }
            else
            {
                client.lastMessage = string.Empty;
                return;
            }
            if (parts[0] == "say")
            {
                ChatLog.text += "\n" + parts[1];
            }
            int rounds;
            // Needs command, map, rounds and the id the server appended: "beg|m1|5" relayed to
            // client 2 arrives as "beg|m1|5|2", giving map m1, 5 rounds and wdid "2".
            if (parts[0] == "beg" && parts.Length > 3 && int.TryParse(parts[2], out rounds))
            {
                PlayerPrefs.SetInt("bl", 0);
                PlayerPrefs.SetInt("gr", 0);
                PlayerPrefs.SetString("map", parts[1]);
                // The joining side plays as bl and the host side as gr.
                if (NetworkRole == "client")
                {
                    PlayerPrefs.SetString("zy", "bl");
                }
                else
                {
                    PlayerPrefs.SetString("zy", "gr");
                }

                PlayerPrefs.SetInt("rtsx", rounds);

                PlayerPrefs.SetString("ms", "pvp");
                PlayerPrefs.SetString("wdid", parts[3]);
                Application.LoadLevel(1);
            }
            client.lastMessage = string.Empty;
        }
    }
    /// <summary>
    /// Online, the text goes to the server as say|name:text and shows up here only when the
    /// server's broadcast comes back. Offline, it is echoed locally and answered by a canned reply.
    /// </summary>
    public void SendChat(InputField s)
    {
        if (client.socket != null)
        {
            //联机状态
            client.socket.Send(System.Text.Encoding.UTF8.GetBytes("say|" + namec.text + ":" + s.text));
            s.text = string.Empty;
        }
        else
        {
            bool unanswered = true;

            ChatLog.text += "\n" + namec.text + ":" + s.text;
            // Keyword replies need an exact, case-sensitive match; unanswered stays true when none
            // matched.
            if (s.text == "你好" || s.text == "hi" || s.text == "HI" || s.text == "Hello" || s.text == "出来" || s.text == "滚出来")
            {
                ChatLog.text += "\n系统：你♂好♂";
                unanswered = false;
            }
            if (s.text == "Ass we can" || s.text == "van" || s.text == "♂"
                || s.text == "比利" || s.text == "哲学")
            {
                ChatLog.text += "\n系统：快去捡肥皂";
                unanswered = false;
            }
            if (s.text == "搞事" || s.text == "搞事情")
            {
                ChatLog.text += "\n系统：你先去吧";
                unanswered = false;
            }
            if (s.text == "汉克最帅" || s.text == "Rook最帅")
            {
                ChatLog.text += "\n系统：瞎说什么大实话";
                unanswered = false;
            }
            if (s.text == "你带把吗")
            {
                ChatLog.text += "\n系统：莫非你不带♂";
                unanswered = false;
            }
            if (s.text == "cylatix" || s.text == "谁是汉克")
            {
                ChatLog.text += "\n系统：天下最帅的人";
                unanswered = false;
            }
            if(s.text == "你是谁制造的"){
                ChatLog.text += "\n系统：一丢的♂遇上一丢♂，あ，就这样诞生了";
                unanswered = false;
            }
            if(s.text == "你是什么机器人" || s.text == "机器人" || s.text == "机器人？"){
                ChatLog.text += "\n系统：色情机器人";
                unanswered = false;
            }
            if(s.text == "苍老师" || s.text == "苍井空" || s.text == "小泽玛利亚"){
                                ChatLog.text += "\n系统：我不认识真的真的";
                unanswered = false;
            }
            if(unanswered)
            {
            // Range with int bounds excludes the maximum, so reply is 1 to 17 and each of the 17
            // branches below is equally likely.
            int reply = UnityEngine.Random.Range(1,18);
            if(reply == 1){
                ChatLog.text += "\n系统：" + s.text;
            }
            if(reply == 2){
                ChatLog.text += "\n系统：嘿嘿嘿";
            }
            if(reply == 3){
                ChatLog.text += "\n系统：" + s.text + "?";
            }
            if(reply == 4){
                ChatLog.text += "\n系统：呵呵";
            }
            if(reply == 5){
                ChatLog.text += "\n系统：汉克是不是最帅";
            }
            if(reply == 6){
                ChatLog.text += "\n系统：MDZZ";
            }
            if(reply == 7){
                ChatLog.text += "\n系统：Duang";
            }if(reply == 8){
                ChatLog.text += "\n系统：猜猜我都藏了啥";
            }
            if(reply == 9){
                ChatLog.text += "\n系统：色情";
            }
            if(reply == 10){
                ChatLog.text += "\n系统：哦";
            }
            if(reply == 11){
                ChatLog.text += "\n系统：哦，滚";
            }if(reply == 12){
                ChatLog.text += "\n系统：哈哈？";
            }
            if(reply == 13){
                ChatLog.text += "\n系统：我的火麒麟♂已经饥渴难耐";
            }
            if(reply == 14){
                ChatLog.text += "\n系统：你看灵狐妹子怎么样";
            }
            if(reply == 15){
                ChatLog.text += "\n系统：你知道刀锋是怎么萎的吗";
            }
            if(reply == 16){
                ChatLog.text += "\n系统：555";
            }
            if(reply == 17){
                ChatLog.text += "\n系统：" + s.text + "??";
            }

            }
        }
    }
}
