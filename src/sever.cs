using System;
using System.Collections;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using UnityEngine;
using System.Text;
using UnityEngine.UI;
public class sever
{
    public static Socket ServerSocket;
    public static ArrayList Clients = ArrayList.Synchronized(new ArrayList());
    public static string opsc;
    public static cliens clien;
    static Thread myThread;
    static ThreadStart listenStart;
    static ParameterizedThreadStart receiveStart;
    // Use this for initialization
    void Start()
    {
        creteserver();
    }

    void Update()
    {

    }
    public static string GetIPAddress()
    {

        string strMac = string.Empty;
        string name = Dns.GetHostName();
        IPAddress[] ipadrlist = Dns.GetHostAddresses(name);
        foreach (IPAddress ipa in ipadrlist)
        {
            // Only IPv4 can be bound below; a loopback address is taken only when nothing else is.
            if (ipa.AddressFamily != AddressFamily.InterNetwork || IPAddress.IsLoopback(ipa) && strMac != string.Empty) continue;
            string address = ipa.ToString();

            for (int i = 0; i < address.Length; i++)
            {
                if ((address[i] >= '0' && address[i] <= '9') || address[i] == '.')
                {
                    strMac = (address);

                }
            }
        }
        return strMac;
    }
    public static void sendallthamme(int ids,string sd)
    {
        object[] ae = Clients.ToArray();
        foreach (cliens r in ae)
        {
            if (r.id != ids)
            {
                r.Connection.Send(System.Text.Encoding.UTF8.GetBytes(sd));
            }
        }
    }
    public static string offsever()
    {
        string result;
        try
        {


            if (Clients.Count > 0)
            {
                object[] ae = Clients.ToArray();
                foreach (cliens aj in ae)
                {
                    try { aj.Connection.Send(System.Text.Encoding.UTF8.GetBytes("severoff")); } catch { }
                    aj.reciveThread.Abort();
                    aj.Connection.Close();

                }
                Clients.Clear();
            }
            ServerSocket.Close();
            myThread.Abort();
            result = ("成功关闭服务器");
        }
        catch
        {
            result = ("关闭失败服务器");
        }
        return result;
    }
    public static string creteserver()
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
            myThread = new Thread(ListenClientConnect);
            result = ("系统：创建成功");

            myThread.Start();
        }
        catch
        {
            result = ("系统：创建失败");
        }
        return result;
    }
    public static string GetPlayerList(){
        string as2 = "list";
        object[] ae = Clients.ToArray();
        foreach (cliens aj in ae)
                    {
                        as2 += "|" + aj.name;
                        if (aj.MatchState >= 0)
                        {
                            as2 += "(游戏中)";
                        }
                    }
                    return as2;

    }
    public static void qunfs(string nr, bool id)
    {
                   
                object[] ae = Clients.ToArray();
                foreach (cliens aj in ae)
                {
                    if(!id){
                    aj.Connection.Send(System.Text.Encoding.UTF8.GetBytes(nr));
                    }else{
                     aj.Connection.Send(System.Text.Encoding.UTF8.GetBytes(nr + "|" + aj.id));
                    }
                }

        }
    static void ListenClientConnect()
    {
        while (true)
        {
            cliens newClient = new cliens();
            Socket clientSocket = ServerSocket.Accept();
            newClient.Connection = clientSocket;

            clientSocket.Send(System.Text.Encoding.UTF8.GetBytes("server|ison"));
            newClient.reciveThread = new Thread(ReciveMessage);
            object[] ae = Clients.ToArray();
            newClient.id = ae.Length > 0 ? ((cliens)ae[ae.Length - 1]).id + 1 : 0;
            newClient.reciveThread.Start(newClient);
            Clients.Add(newClient);
        }
    }
    public static void ReciveMessage(object clientSocket)
    {
        cliens ae = (cliens)clientSocket;
        Socket myClientSocket = ae.Connection;

        while (true)
        {
            

            try
            {
                int receiveNumber = ae.Connection.Receive(ae.m_DataBuffer);
                // Zero bytes: the client closed its side, so it leaves as on an error.
                if (receiveNumber == 0) throw new SocketException((int)SocketError.Disconnecting);
                opsc = System.Text.Encoding.UTF8.GetString(ae.m_DataBuffer, 0, receiveNumber);
                clien = ae;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                if (!Clients.Contains(ae))
                {
                    break;
                }
                ae.Connection.Shutdown(SocketShutdown.Both);
                ae.Connection.Close();
                Clients.Remove(ae);

                Console.WriteLine("zk");
                break;

            }
        }
    }
}
