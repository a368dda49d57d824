/*
 * Runs the TCP chat server on this machine's IPv4 address, port 4399, entirely through static
 * state. CreateServer binds and starts a listener thread. Each accepted socket gets its own
 * receive thread, which writes every decoded message into the shared LastMessage/LastSender slot
 * for the lobby to poll. Broadcast and SendToOthers write out to the Clients list, and CloseServer
 * tears the connections and threads down again.
 */
using System;
using System.Collections;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using UnityEngine;
using System.Text;
using UnityEngine.UI;
public class Server
{
    public static Socket ServerSocket;
    /// <summary>
    /// Synchronized because the listener thread adds, receive threads remove and the main thread
    /// iterates; callers iterate over a ToArray copy.
    /// </summary>
    public static ArrayList Clients = ArrayList.Synchronized(new ArrayList());
    /// <summary>
    /// One slot for all connections: a message that arrives before the lobby clears the slot
    /// overwrites the unread one.
    /// </summary>
    public static string LastMessage;
    public static ConnectedClient LastSender;
    static Thread listenThread;
    static ThreadStart listenStart;
    static ParameterizedThreadStart receiveStart;
    // Use this for initialization
    void Start()
    {
        CreateServer();
    }

    void Update()
    {

    }
    public static string GetIPAddress()
    {

        string found = string.Empty;
        IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());
        foreach (IPAddress ipa in addresses)
        {
            // Only IPv4 can be bound below; a loopback address is taken only when nothing else is.
            if (ipa.AddressFamily != AddressFamily.InterNetwork || IPAddress.IsLoopback(ipa) && found != string.Empty) continue;
            string address = ipa.ToString();

            // Any IPv4 string contains digits, so each address that passes the filter replaces
            // found and the last one wins; with no IPv4 address the result stays empty.
            for (int i = 0; i < address.Length; i++)
            {
                if ((address[i] >= '0' && address[i] <= '9') || address[i] == '.')
                {
                    found = address;

                }
            }
        }
        return found;
    }
    public static void SendToOthers(int senderId,string message)
    {
        object[] peers = Clients.ToArray();
        foreach (ConnectedClient peer in peers)
        {
            if (peer.id != senderId)
            {
                peer.Connection.Send(System.Text.Encoding.UTF8.GetBytes(message));
            }
        }
    }
    public static string CloseServer()
    {
        string result;
        try
        {


            if (Clients.Count > 0)
            {
                object[] peers = Clients.ToArray();
                foreach (ConnectedClient peer in peers)
                {
                    // The shutdown notice is best effort, so a dead socket does not stop the rest
                    // of the teardown; any later exception gives the failure text instead.
                    try { peer.Connection.Send(System.Text.Encoding.UTF8.GetBytes("severoff")); } catch { }
                    peer.receiveThread.Abort();
                    peer.Connection.Close();

                }
                Clients.Clear();
            }
            ServerSocket.Close();
            listenThread.Abort();
            result = ("成功关闭服务器");
        }
        catch
        {
            result = ("关闭失败服务器");
        }
        return result;
    }
    public static string CreateServer()
    {

        string result;
        try
        {

            IPAddress ipAddress = IPAddress.Parse(GetIPAddress());
            ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            //绑定IP地址：端口
            ServerSocket.Bind(new IPEndPoint(ipAddress, 4399));
            //设定最多15个排队连接请求
            ServerSocket.Listen(15);
            // The listener thread is created and started only after Bind and Listen succeed.
            listenThread = new Thread(ListenClientConnect);
            result = ("系统：创建成功");

            listenThread.Start();
        }
        catch
        {
            result = ("系统：创建失败");
        }
        return result;
    }
    /// <summary>
    /// Builds list|name|name…, marking players whose MatchState is 0 or more: A (-1) and B (0) give
    /// "list|A|B(游戏中)".
    /// </summary>
    public static string GetPlayerList(){
        string list = "list";
        object[] peers = Clients.ToArray();
        foreach (ConnectedClient peer in peers)
                    {
                        list += "|" + peer.name;
                        if (peer.MatchState >= 0)
                        {
                            list += "(游戏中)";
                        }
                    }
                    return list;

    }
    public static void Broadcast(string message, bool withId)
    {
                   
                object[] peers = Clients.ToArray();
                foreach (ConnectedClient peer in peers)
                {
                    if(!withId){
                    peer.Connection.Send(System.Text.Encoding.UTF8.GetBytes(message));
                    }else{
                     // Appending the recipient's own id lets each client learn its id from the
                     // same message: "beg|m1" reaches client 3 as "beg|m1|3".
                     peer.Connection.Send(System.Text.Encoding.UTF8.GetBytes(message + "|" + peer.id));
                    }
                }

        }
    static void ListenClientConnect()
    {
        while (true)
        {
            ConnectedClient newClient = new ConnectedClient();
            Socket clientSocket = ServerSocket.Accept();
            newClient.Connection = clientSocket;

            clientSocket.Send(System.Text.Encoding.UTF8.GetBytes("server|ison"));
            newClient.receiveThread = new Thread(ReceiveMessage);
            object[] peers = Clients.ToArray();
            // Ids grow from the last listed client, so with ids 1 and 2 left after 0 disconnects
            // the next is 3; an empty list restarts at 0.
            newClient.id = peers.Length > 0 ? ((ConnectedClient)peers[peers.Length - 1]).id + 1 : 0;
            newClient.receiveThread.Start(newClient);
            Clients.Add(newClient);
        }
    }
    public static void ReceiveMessage(object connectedClient)
    {
        ConnectedClient peer = (ConnectedClient)connectedClient;

        while (true)
        {
            

            try
            {
                // Receive blocks for up to 1024 bytes, and whatever one call returns is decoded as
                // one message.
                int receiveNumber = peer.Connection.Receive(peer.m_DataBuffer);
                // Zero bytes: the client closed its side, so it leaves as on an error.
                if (receiveNumber == 0) throw new SocketException((int)SocketError.Disconnecting);
                LastMessage = System.Text.Encoding.UTF8.GetString(peer.m_DataBuffer, 0, receiveNumber);
                LastSender = peer;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // A peer no longer listed was already closed by CloseServer, so the thread just
                // ends.
                if (!Clients.Contains(peer))
                {
                    break;
                }
                peer.Connection.Shutdown(SocketShutdown.Both);
                peer.Connection.Close();
                Clients.Remove(peer);

                Console.WriteLine("zk");
                break;

            }
        }
    }
}
