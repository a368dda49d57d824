/*
 * Mode component that turns off respawning for every soldier and shows living soldiers per team as
 * the score. Start raises RoundLimit to 999 and disables UiManager's scoreboard. RefreshCounts,
 * also called by UiManager while the player is dead, sets the surviving side's count to 999 once
 * the other side has none alive, which ends the round.
 */
using UnityEngine;

public class 歼灭 : MonoBehaviour
{
    public GameObject BombObject;
    public static 歼灭 main;
    void Start()
    {
        UiManager.main.RoundLimit=999;
        main=this;
        UiManager.main.end.text="0/1";
        UiManager.scoreboardEnabled=false;
        foreach(Soldier x in FindObjectsOfType<Soldier>()){
                x.DestroyOnDeath=true;
        }
        RefreshCounts();
    }
    public void RefreshCounts(){
         int ambushers=0;
        int defenders=0;
        foreach(Soldier x in FindObjectsOfType<Soldier>()){
            if(x.Team=="潜伏者"&&x.Health>0)ambushers++;
            if(x.Team=="保卫者"&&x.Health>0)defenders++;
        }
        if(Soldier.main.Team=="潜伏者"){
            UiManager.main.fps[1].text=ambushers.ToString();
            UiManager.main.fps[2].text=defenders.ToString();
        }else{
            UiManager.main.fps[1].text=defenders.ToString();
            UiManager.main.fps[2].text=ambushers.ToString();
        }
        if(ambushers==0)
        UiManager.main.DefenderCount=999;
        if(defenders==0)
        UiManager.main.AmbusherCount=999;
    }
}
