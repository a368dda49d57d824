/*
 * A static TCP client. Connect opens the socket and starts a receive thread. That thread stores
 * each received read in lastMessage, replacing any unread one, and the main thread polls and
 * clears it in gameclient. Receive stops on a zero-length read or an exception. Disconnect sends
 * "tuichu" before closing. A non-null socket is how other code tells that a connection exists.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class clienf : MonoBehaviour
{
}



public class client
{
    
    public static string lastMessage = string.Empty;
    public static Socket socket ;
    public static bool connected ;
    public static bool stoprecv = false;
    public static Thread receiveThread;
    public static ThreadStart receiveStart ;
    public static void Connect(IPAddress ip, int port)
    {
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        try
        {
            connected = true;
            socket.Connect(new IPEndPoint(ip, port));

        }

        catch 
        {
            // On failure the socket is closed and reset to null, so later socket != null checks
            // report no connection.
            connected = false;
            socket.Close();
            socket = null;
            return;
        }
        receiveThread = new Thread(Receive);
        // A foreground thread, so it keeps the process running until Receive returns.
        receiveThread.IsBackground = false;
        receiveThread.Start();
    }
    public static void ClientSendMsg(byte[] data)
    {
        socket.Send(data);
    }

    public static void Disconnect()
    {
  
        socket.Send(Encoding.UTF8.GetBytes("tuichu"));
        socket.Disconnect(false);
        receiveThread.Abort();
        socket.Close();
        socket = null;
    }
    public static void Receive()
    {

        while(true)
        {
            
        try { 
            // Each read uses a new 1 MiB buffer, so one message is at most that many bytes.
            byte[] data = new byte[1048576];
                int length = socket.Receive(data);
                if (length == 0) break;
             // While stoprecv is true, received data is discarded.
             if(!stoprecv) lastMessage = Encoding.UTF8.GetString(data, 0, length);
            }
            catch { 
                break;
            }
        }}
}
