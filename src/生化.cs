/*
 * Mode component for an infection round. Start turns every soldier into a "佣兵" wanderer with a
 * random patrol point and no respawn. FixedUpdate counts ten 60-step stages with a hint text and a
 * sound. It then converts Bootstrap.player2Object into a high-health "僵尸" that all others target.
 * After that, it sets AmbusherCount to 999 once either side has no survivors, ending the round
 * through UiManager. RefreshCounts writes both living counts to the score texts and raises
 * mercenary damage as mercenaries fall.
 */
using UnityEngine;

public class 生化 : MonoBehaviour
{
    public int time=60;
    public GameObject ZombieModel;
    public int InfectionStage;
    public Sprite TitleSprite;
    /// <summary>
    /// Static counts set by RefreshCounts; FixedUpdate reads them after stage 10.
    /// </summary>
    public static int ZombieCount=0;
    public static int MercenaryCount=0;
    public GameObject ZombieSpawner;
    public static 生化 main;
    public Sprite [] Sprites;

    public UnityEngine.UI.Image[] Portraits;
    public GameObject AlertPanel;
    public AudioClip[] CountdownClips;
    public UnityEngine.UI.Text HintText;
    public AudioClip GrowlClip;
    public AudioClip[] win;
    /// <summary>
    /// Soldier count at Start, the baseline for counting fallen mercenaries.
    /// </summary>
    private int initialCount=0;
    void Start()
    {
       UiManager.main.RoundLimit=999;
        main=this;
        Bootstrap.main.roleImage.sprite=TitleSprite;
        UiManager.main.end.text="0/1";
        UiManager.scoreboardEnabled=false;
        foreach(Soldier x in FindObjectsOfType<Soldier>()){
            initialCount++;
            x.Team="佣兵";
            x.Target=x.gameObject;
            x.HasPatrolPoint=true;
            // The int overload of Random.Range excludes its max, so x lands in -150..149 and z in
            // -180..129.
            x.PatrolPoint=new Vector3(Random.Range(-150,150),x.transform.position.y,Random.Range(-180,130));
            x.DestroyOnDeath=true;
            x.WalkForward=true;
            x.transform.eulerAngles=new Vector3(0,Random.Range(0,360),0);
        }
        MercenaryCount=initialCount;
        RefreshCounts();
    }
    public static void RefreshCounts(){
        // fallen is the start count minus the survivors from the last refresh. For example, 10 at
        // start and 7 last time gives 3, so damage is 34+15=49.
        int fallen=main.initialCount-MercenaryCount;
         MercenaryCount=0;
        ZombieCount=0;
        foreach(Soldier x in FindObjectsOfType<Soldier>()){
            if(x.Team=="佣兵"&&x.Health>0){
                MercenaryCount++;
                x.Damage=34+fallen*5;
            }
            if(x.Team=="僵尸"&&x.Health>0){
                ZombieCount++;
            }
        }
        UiManager.main.fps[1].text=MercenaryCount.ToString();
        UiManager.main.fps[2].text=ZombieCount.ToString();
    }
    void FixedUpdate()
    {
        if(InfectionStage<10){
        time--;
        if(time<=0){
            time=60;
            InfectionStage++;
            // The hint counts down: stage 1 shows 10, stage 9 shows 2.
            HintText.text="距离幽灵出现还有"+(11-InfectionStage).ToString()+"秒";
            // The clip index is stage minus 1, and stage 10 plays index 9, so CountdownClips needs
            // ten entries.
            UiManager.main.Speaker.PlayOneShot(CountdownClips[InfectionStage-1]);
            if(InfectionStage>=10){
                HintText.text=string.Empty;
                Soldier m=Bootstrap.player2Object.GetComponent<Soldier>();
                m.ApplyModel(ZombieModel,GrowlClip);
                m.AttackRange=1.5f;
                m.ConvertedHealth=2000;
                m.Health=6000;
                m.Team="僵尸";
                m.IsConverted=true;
                m.HasPatrolPoint=false;
                m.FindNearestEnemy();
                
                m.IsSpecial=true;
                m.IsTargetImmune=true;
                // Every other soldier becomes a stationary "佣兵" aimed at the converted unit.
                foreach(Soldier x in FindObjectsOfType<Soldier>()){
                    x.HasPatrolPoint=false;
                    if(x!=m){
                        x.Team="佣兵";
                        x.Target=m.gameObject;
                        x.IsStationary=true;
                    }
                }
                RefreshCounts();
            }
        }
        }else{
            if(MercenaryCount<=0){
                UiManager.main.WinClip=win[0];
                UiManager.main.win.GetComponent<UnityEngine.UI.Image>().sprite=Sprites[2];
                UiManager.main.AmbusherCount=999;
            }
            // Both checks can apply in one step; the second then overwrites the clip and sprite.
            if(ZombieCount<=0){
                UiManager.main.WinClip=win[1];
                UiManager.main.win.GetComponent<UnityEngine.UI.Image>().sprite=Sprites[3];
                UiManager.main.AmbusherCount=999;
            }
        }
    }
}
