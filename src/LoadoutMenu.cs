/*
 * Runs the pre-game menu: choosing and saving a three-item bag, adding AI entries to two team
 * lists, and starting a match. A bag is stored in PlayerPrefs under "bag" plus a bag id, as three
 * item names joined by '|'. LoadBag and AssignItem both redraw the slot icons and labels by
 * finding each item name as a child of Slots[8]. PlayGame either sends a start message over the
 * socket, or writes the chosen counts, mode, map and round limit to PlayerPrefs and loads scene 1,
 * where UiManager reads them back. SetPendingKey must run before SaveSetting, which writes to that
 * key.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Text;

public class LoadoutMenu : MonoBehaviour
{
    /// <summary>
    /// ambusherCount and defenderCount count the entries added under Slots[1] and Slots[0]. The Add
    /// methods cap each at 3, cutbl and cutgr lower them, and PlayGame saves them as "bl" and "gr".
    /// </summary>
    private int ambusherCount=0;
    private int defenderCount=0;
    public GameObject[] Slots;
    /// <summary>
    /// Key that SaveSetting writes to; it stays empty until SetPendingKey runs.
    /// </summary>
    private string pendingKey=string.Empty;
    public InputField RoundInput;
    public string[] ModeNames;
    public string[] map;
    /// <summary>
    /// Item names of the current bag in slot order. LoadBag replaces the array with the split of
    /// the saved string, so its length follows that string.
    /// </summary>
    public string[] BagItems=new string[3];
    public Dropdown []xial;
    public GameObject TutorialPanel;
    public string nowbag;
    public Text[] SlotLabels;
    /// <summary>
    /// Index into BagItems that AssignItem overwrites. It must stay within the array, or the
    /// assignment throws before anything is saved.
    /// </summary>
    public int ActiveBagSlot;
    public void SetActiveBagSlot(int slot){
        ActiveBagSlot=slot;
    }
    public void AssignItem(GameObject item){
        // The whole bag is saved right after each change, so the stored string always lists every
        // slot in order under the bag id set by LoadBag.
        BagItems[ActiveBagSlot] = item.name;
        PlayerPrefs.SetString("bag"+nowbag,BagItems[0] + "|"+BagItems[1]+"|"+BagItems[2]);
         // If an item name has no matching child under Slots[8], Find returns null and the call
         // throws. The empty catch then skips the rest of the refresh, leaving later slots showing
         // old icons.
         try
        {
            // Index 1 takes the second Image found under the matching child, counting the child
            // itself if it has an Image.
            Slots[4].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[0]).GetComponentsInChildren<Image>()[1].sprite;
            SlotLabels[0].text=Slots[8].transform.Find(BagItems[0]).GetComponentInChildren<Text>().text;
            Slots[5].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[1]).GetComponentsInChildren<Image>()[1].sprite;
            SlotLabels[1].text=Slots[8].transform.Find(BagItems[1]).GetComponentInChildren<Text>().text;
            Slots[6].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[2]).GetComponentsInChildren<Image>()[1].sprite;
            SlotLabels[2].text=Slots[8].transform.Find(BagItems[2]).GetComponentInChildren<Text>().text;
            // Slots[7] and SlotLabels[3] repeat the first bag item.
            Slots[7].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[0]).GetComponentsInChildren<Image>()[1].sprite;
            SlotLabels[3].text=Slots[8].transform.Find(BagItems[0]).GetComponentInChildren<Text>().text;
        }
        catch
        {

        }
    }
    public void LoadBag(string bag)
    {

        string saved = PlayerPrefs.GetString("bag"+bag);
        // An unset key returns an empty string, so a bag that was never saved gets the three-name
        // default written back and used.
        if (saved == string.Empty)
        {
            PlayerPrefs.SetString("bag"+bag, "m4a1ls|xl|kukri_beast");
            saved = "m4a1ls|xl|kukri_beast";
        }
        // nowbag is set before any AssignItem call, which saves under "bag" plus nowbag.
        nowbag=bag;
        BagItems= saved.Split('|');

        try
        {
            Slots[4].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[0]).GetComponentsInChildren<Image>()[1].sprite;
            SlotLabels[0].text=Slots[8].transform.Find(BagItems[0]).GetComponentInChildren<Text>().text;
            Slots[5].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[1]).GetComponentsInChildren<Image>()[1].sprite;
             SlotLabels[1].text=Slots[8].transform.Find(BagItems[1]).GetComponentInChildren<Text>().text;
            Slots[6].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[2]).GetComponentsInChildren<Image>()[1].sprite;
             SlotLabels[2].text=Slots[8].transform.Find(BagItems[2]).GetComponentInChildren<Text>().text;
            Slots[7].GetComponent<Image>().sprite = Slots[8].transform.Find(BagItems[0]).GetComponentsInChildren<Image>()[1].sprite;
             SlotLabels[3].text=Slots[8].transform.Find(BagItems[0]).GetComponentInChildren<Text>().text;
        }
        catch
        {

        }
    }
    void Start()
    {
        PlayerPrefs.SetString("zy","gr");
        // A "vec" value below 1 means the tutorial panel was never shown; setting it to 1 limits
        // the panel to the first start.
        if(PlayerPrefs.GetInt("vec")  < 1){
            TutorialPanel.SetActive(true);
            PlayerPrefs.SetInt("vec",1);
        }
        LoadBag("1");
    }
    public void PlayGame()
    {

        // A "client" role returns without doing anything. A "sever" role sends "beg|map|rounds" to
        // the socket. Any other role starts a local match.
        if (Lobby.NetworkRole == "client") { return;}
        if (Lobby.NetworkRole == "sever")
        {
            //开始游戏
              client.socket.Send(UTF8Encoding.UTF8.GetBytes("beg|" +map[xial[0].value]+"|"+RoundInput.text));
        }
        else
        {
            PlayerPrefs.SetInt("bl",ambusherCount);
        PlayerPrefs.SetInt("gr",defenderCount);
        PlayerPrefs.SetString("ms",ModeNames[xial[1].value]);
        PlayerPrefs.SetString("map",map[xial[0].value]);
        // Convert.ToInt32 throws a FormatException on empty or non-numeric round text, so the
        // scene is not loaded.
        PlayerPrefs.SetInt("rtsx",System.Convert.ToInt32(RoundInput.text));
        // Scene 1 loads only after every setting is written, because UiManager reads them in its
        // Start and Update.
        SceneManager.LoadScene(1);
        }
    }
    public void SetPendingKey(string s)
    {
        pendingKey = s;
    }
    public void SaveSetting(string s)
    {
        PlayerPrefs.SetString(pendingKey, s);
    }
    public void AddAmbusher(GameObject template)
    {
        // Each list takes at most three entries; at a count of 3 the click is ignored.
        if (ambusherCount < 3)
        {
            GameObject g = Instantiate(template, Slots[1].transform);
            g.SetActive(true);
            // Sibling index 0 puts the new entry first under its parent.
            g.transform.SetSiblingIndex(0);
            ambusherCount++;
            
        }
    }
    public void AddDefender(GameObject template)
    {
        if (defenderCount < 3)
        {
            GameObject g = Instantiate(template, Slots[0].transform);
            g.SetActive(true);
            g.transform.SetSiblingIndex(0);
            defenderCount++;
            

        }
    }
    public void cutbl(GameObject entry)
    {
        // The count drops with no floor. The caller must pass an entry from the matching list.
        Destroy(entry);
        ambusherCount--;
    }
    public void cutgr(GameObject entry)
    {
        Destroy(entry);
        defenderCount--;
    }
}
