using UnityEngine;

public class 歼灭 : MonoBehaviour
{
    public GameObject BombObject;
    public static 歼灭 main;
    void Start()
    {
        // With a limit of 999, the round ends only when RefreshCounts sets a count to 999, which
        // means a team has no living soldiers.
        UiManager.main.RoundLimit=999;
        main=this;
        UiManager.main.end.text="0/1";
        UiManager.sfsxb=false;
        foreach(Soldier x in FindObjectsOfType<Soldier>()){
                x.DestroyOnDeath=true;
        }
        RefreshCounts();
    }
    public void RefreshCounts(){
         int yb=0;
        int js=0;
        foreach(Soldier x in FindObjectsOfType<Soldier>()){
            if(x.Team=="潜伏者"&&x.Health>0)yb++;
            if(x.Team=="保卫者"&&x.Health>0)js++;
        }
        if(Soldier.main.Team=="潜伏者"){
            UiManager.main.fps[1].text=yb.ToString();
            UiManager.main.fps[2].text=js.ToString();
        }else{
            UiManager.main.fps[1].text=js.ToString();
            UiManager.main.fps[2].text=yb.ToString();
        }
        // No living 潜伏者 means a DefenderCount win.
        if(yb==0)
        UiManager.main.DefenderCount=999;
        if(js==0)
        UiManager.main.AmbusherCount=999;
    }
}
