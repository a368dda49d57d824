/*
 * Popup component that writes a message into its Text child and can hide or destroy its own
 * GameObject.
 */
using UnityEngine;

public class MessagePopup : MonoBehaviour
{
    public GameObject MessageText;
    public void Hide(){
        gameObject.SetActive(false);
    }
    public void DestroySelf(){
        Destroy(gameObject);
    }
    public void SetMessage(string s){
        MessageText.GetComponent<UnityEngine.UI.Text>().text=s;
    }
}
