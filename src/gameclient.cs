/*
 * Each FixedUpdate sends the local soldier's state as "move|x|y|z|yaw|now|event|id" through
 * client.socket, so client.socket must be set before this component runs. When a server socket
 * exists, "move" messages it received are forwarded to other connections, using the sender id in
 * field 7. Messages from the client socket drive the second soldier through ApplyRemoteMove.
 * pendingEvent is queued by Gun after hits and is sent in exactly one message before resetting to
 * "null".
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class gameclient : MonoBehaviour
{
    public Soldier localUnit;
    public UiManager uiManager;
    public Soldier remoteUnit;
    public RectTransform moveStick;
    public string playerId;
    void Start()
    {
        localUnit = Bootstrap.player1Object.GetComponent<Soldier>();
        uiManager = Bootstrap.uiObject.GetComponent<UiManager>();
        remoteUnit = Bootstrap.player2Object.GetComponent<Soldier>();
        // Marks the second soldier as network-driven, which Gun checks before queuing events. Its
        // NavAgent is disabled so received positions move it.
        remoteUnit.inter = true;
        remoteUnit.NavAgent.enabled = false;
        playerId = PlayerPrefs.GetString("wdid");
    }


   /// <summary>
   /// "null" is the no-event marker, because the field is always present in a message.
   /// </summary>
   public static string pendingEvent = "null";
    void FixedUpdate()
    {
        SendState();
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
            Debug.Log(Server.LastMessage);
            // Messages with fewer than two '|' fields are dropped.
            if (parts.Length > 1)
            {

            }
            else
            {
                Server.LastMessage = string.Empty;
                return;
            }
            if (parts[0]== "move")
            {
                Debug.Log(parts[7]);
                Server.SendToOthers(System.Convert.ToInt32(parts[7]), Server.LastMessage);



            }
            // Clearing the message stops it from being forwarded again in the next step.
            Server.LastMessage = string.Empty;
             

           }

        if (client.socket != null && client.lastMessage!= string.Empty)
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
            if (parts[0] == "move")
            {
                // Fields 1 to 4 are position and yaw, 5 is the animation state and 6 is the event.
                ApplyRemoteMove(new Vector3(System.Convert.ToSingle(parts[1]), System.Convert.ToSingle(parts[2]), System.Convert.ToSingle(parts[3])), System.Convert.ToSingle(parts[4]), parts[5], parts[6]);
            }
            client.lastMessage = string.Empty;
        }
    }
   public void ApplyRemoteMove(Vector3 position, float yaw, string now,string eventData)
    {
        Soldier remote = Bootstrap.player2Object.GetComponent<Soldier>();

        remote.gameObject.transform.position = position;
        remote.gameObject.transform.localEulerAngles = new Vector3(0, yaw, 0);
        if (eventData != string.Empty && eventData !="null")
        {
            string[] parts = eventData.Split('*');
            Debug.Log(parts);
            // "ky*N" sets local health to N, the value the sender computed after hitting this
            // player.
            if(parts[0]=="ky")
            {
                localUnit.Health = System.Convert.ToInt16(parts[1]);
            }
            if(parts[0] == "die")
            {
                localUnit.Health = 0;

            }


            // "drfh" clears the pending event and restores the remote soldier to 100 health.
            if (parts[0] == "drfh")
            {
                pendingEvent = "null";
                remote.Health = 100;

            }

        }
       
            // The animator is reset only when that state's bool is not already set, so a repeated
            // state leaves it untouched.
            if (now != string.Empty && (!remote.BodyAnimator.GetBool(now)))
            {
                remote.ResetAnimations();
                remote.BodyAnimator.SetBool(now, true);
            }
    }


    public void SendState()
    {

        string now = string.Empty;
        if (localUnit.Health <= 0 || UiManager.jump)
        {
            // When both conditions hold, the jump check runs second, so "jump" wins over "die".
            if( localUnit.Health <=0)
            {
                now = "die";


            }

            if (UiManager.jump)
            {
                now = "jump";


            }
        }
        else
        {
            // IsStanding true yields "crouch". Run takes priority over fire, so a soldier standing
            // (IsStanding false) with the stick at (0.9,0) while firing sends "standrun".
            if (uiManager.IsStanding) { now = "crouch"; } else { now = "stand"; }

            bool idle = true;
            // The stick counts as moving beyond 0.8 anchored units on either axis.
            if (moveStick.anchoredPosition.x > 0.8 || moveStick.anchoredPosition.x < -0.8 || moveStick.anchoredPosition.y > 0.8 || moveStick.anchoredPosition.y < -0.8)//输入值判断
            {
                now += "run";
                idle = false;
            }
           

            if (uiManager.firez && idle)
            {

                now += "fire";
                idle = false;
            }
            if (idle)
            {
                now += "idle";
            }
        }
        string s = "move";
        s += "|" + localUnit.transform.position.x;
        s += "|" + localUnit.transform.position.y;
        s += "|" + localUnit.transform.position.z;
        s += "|" + localUnit.transform.localEulerAngles.y;
        s += "|" + now;
        s += "|" + pendingEvent;
        // Resetting the event means it is sent in exactly one message.
        pendingEvent = "null";
        s += "|" + playerId;
        client.socket.Send(Encoding.UTF8.GetBytes(s));
        
    }
}
