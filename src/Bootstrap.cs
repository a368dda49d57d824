/*
 * Start publishes this instance and the player and UI roots through static fields, then loads the
 * scene named by the "map" PlayerPrefs key on top of the current one. Update does nothing for ten
 * calls. On the eleventh it performs a one-time handover: it hides itself, activates the player,
 * UI and second-player objects, and applies the "zy" role and "ms" mode settings. It then disables
 * itself. player2Object is static and is not assigned here, so it must already be set when that
 * handover runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bootstrap : UnityEngine.MonoBehaviour
{
    public static UnityEngine.GameObject player1Object;
    public static UnityEngine.GameObject player2Object;
    public static UnityEngine.GameObject uiObject;
    public UnityEngine.GameObject player1Root;
    public UnityEngine.GameObject uiRoot;
    public UnityEngine.UI.Dropdown team1Dropdown;
    public UnityEngine.UI.Dropdown team2Dropdown;
    public UnityEngine.UI.Image roleImage;
    public UnityEngine.Sprite roleSprite;
    int frameCount;
    public UnityEngine.GameObject inerm;
    public static Bootstrap main;
    public 生化 biochem;
    public string wgun;
    void Start()
    {

        main = this;
        player1Object = player1Root;
        uiObject = uiRoot;
        Application.LoadLevelAdditive(PlayerPrefs.GetString("map"));
        
       
    }
    public void ReturnToMenu()
    {
        Application.LoadLevel(0);
    }


    void Update()
    {
        frameCount++;
        // The handover waits ten Update calls, so the additive scene requested in Start has had
        // frames to load first.
        if (frameCount > 10)
        {
            if(PlayerPrefs.GetString("zy")=="bl"&& PlayerPrefs.GetString("ms") == "bp")
            {
                // Gun.LoadGuns appends wgun to the loadout string before splitting on '|'. "ak"
                // therefore becomes "ak|c4", which loads one extra weapon.
                wgun = "|c4";
            }
            frameCount = 0;
            this.gameObject.SetActive(false);
            player1Root.SetActive(true);
            uiRoot.SetActive(true);
            UiManager ui= uiObject.GetComponent<UiManager>();
            player2Object.SetActive(true);
            // For "gr" the local player joins 保卫者 and the bot joins 潜伏者. The player moves to
            // bot.back facing 180 degrees. The bot ends at ui.SavedPositions[0], because that
            // later assignment replaces the copied player position.
            if (PlayerPrefs.GetString("zy") == "gr")
            {
                team2Dropdown.value = 1;
                player1Object.GetComponent<Soldier>().Team = "保卫者";
             uiObject.GetComponent<UiManager>().SwapSkin();
                Soldier bot= player2Object.GetComponent<Soldier>();
                bot.Team = "潜伏者";
              player2Object.transform.position = player1Object.transform.localPosition;
                player2Object.transform.rotation = transform.rotation;

              player1Object.transform.position =bot.back;
                player1Object.transform.eulerAngles =new Vector3(0,180,0);


                player2Object.transform.position =   ui.SavedPositions[0];
                bot.BodyAnimator.gameObject.SetActive(false);
                bot.SpareObject.gameObject.SetActive(true);
                roleImage.sprite = roleSprite;
             
            }
            // A non-null client.socket means Connect succeeded, because a failed Connect resets
            // the socket to null.
            if (client.socket != null)
            {
                inerm.SetActive(true);
            }
            // Disabling the component keeps this block from running a second time.
            enabled = false;



        }

    }
}
