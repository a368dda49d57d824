/*
 * Holds one accepted server connection: its socket, receive thread, 1024-byte receive buffer,
 * assigned id, and the name and MatchState read when listing players.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
public class ConnectedClient
{
    public Thread receiveThread;
    public IPAddress RemoteIp;
    public Socket Connection;
    public int id;
    public string name;
    bool ks;
    public string mapid;
    public byte[] m_DataBuffer = new byte[1024];
    public int MatchState = -1;
    public string map = string.Empty;
}
