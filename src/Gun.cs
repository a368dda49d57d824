using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Gun : UnityEngine.MonoBehaviour
{


    public UnityEngine.Animator animator;
    public UnityEngine.GameObject shellObject;
    public float baseSpeed = 1;
    public UnityEngine.AudioClip[] fireSounds;
    public UiManager uiManager;
    public float[] ranges;
    public int[] damages;
    public int[] hitEffectIndex;
    public UnityEngine.AudioClip[] hity;
    public UnityEngine.Sprite crosshair;
    public string namel;
    public int magazine;
    public int reserve;
    public int magazineSize;
    public int maxReserve;
    public UnityEngine.Sprite crosshairAlt;
    public bool unlimitedAmmo;
    public bool showReticle = true;
    public bool scopeEnabled = false;



    public static void lodgun(string wq2) {
        foreach (Gun i in UiManager.main.qlb)
        {
            Destroy(i.gameObject);
        }
      

        string wq = wq2 + Bootstrap.main.wgun;
        UiManager.main.xgun = wq;
        string[] qw  = wq.Split('|');
        Debug.Log(qw[0]);
        UiManager.main.qlb= new Gun[qw.Length];

        int zxh = 0;
        foreach (string i in qw)
        {

            UiManager.main.qlb[zxh] = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Guns/" + i), Camera.main.transform, false)).GetComponent<Gun>();
            UiManager.main.qlb[zxh].animator = UiManager.main.qlb[zxh].GetComponent<Animator>();
            UiManager.main.qlb[zxh].uiManager = UiManager.main;
            zxh++;

        }
        UiManager.main.dzdwq(0);
    }

    




    public void ResetIfNotNamed(string sd)
    {
        if (Soldier.main.next.name == sd)
        {
            return;
        }
        ResetPose();
    }

    

    public void SpawnProjectile(string dcqdx)
    {
        if(dcqdx!=null)
        {
            UnityEngine.Object.Instantiate(Resources.Load("Guns/" + dcqdx), Soldier.main.transform.position + Soldier.main.transform.rotation*new Vector3(0,0,1),Quaternion.Euler(new Vector3(-90,0,0)));
           
            magazine--;

        }

    }
    public void Reload()
    {

        if(reserve <1)
        {
        return;
        }
        if(magazine>0)
        {
            reserve += magazine;
            magazine = 0;
        }
        if (reserve >= magazineSize)
        {
            reserve -=magazineSize ;
            magazine = magazineSize;
        }
        else
        {
            magazine = reserve;
            reserve = 0;
        }
        ResetPose();
        UiManager.main.zdtb[0].text = magazine.ToString();
        UiManager.main.zdtb[1].text = reserve.ToString(); 

    }
    public void ResetPose()
    {
        uiManager.ylt.color = UnityEngine.Color.white;
        if (animator.GetBool("run"))
        {
            animator.SetBool("run", false);

        }

        if (animator.GetBool("c1"))
        {
            animator.SetBool("c1", false);

        }

        if (animator.GetBool("b1"))
        {
            animator.SetBool("b1", false);

        }
        if (animator.GetBool("beg"))
        {
            animator.SetBool("beg", false);

        }
        if (animator.GetBool("zd"))
        {
            animator.SetBool("zd", false);

        }
        animator.speed = baseSpeed;
    }

  
    public void PlayFireSound(int id)
    {
        uiManager.yx.PlayOneShot(fireSounds[id]);
    }

    public void Equip()
    {
        if (animator==null)
        {
            animator = GetComponent<Animator>();
        }
        UiManager.main.qwt[8].SetActive(showReticle);
        UiManager.main.qwt[7].SetActive(scopeEnabled);
        UiManager.main.qwt[10].SetActive(scopeEnabled);
        UiManager.main.qwt[9].SetActive(false);
        Camera.main.fieldOfView = 60;
        uiManager.dh.text = namel;
        uiManager.ylt.sprite = crosshair;
        animator.speed = baseSpeed;
        uiManager.sd = this;
        animator.SetBool("beg", true);
        uiManager.xzs();
        UiManager.main.zdtb[0].text = magazine.ToString();
        UiManager.main.zdtb[1].text = reserve.ToString(); 
    }

    public void ResetSpeed()
    {
        animator.speed = baseSpeed;
    }

    public void SetSpeed(float s)
    {
        animator.speed =s;
    }

    public void OnEmpty()
    {
        if (magazine <=0)
        {
            this.ResetPose();
            UiManager.main.fire("zd");

        }

    }




    public void Trigger(string czx)
    {
            animator.SetBool(czx,false);
       
            animator.SetBool(czx, true);
     
    }


    public void Shoot(int id)
    {
        
        UiManager.main.bbtp[3].gameObject.SetActive(false);

        Ray ray = Camera.main.ScreenPointToRay(new UnityEngine.Vector3(Screen.width / 2, Screen.height / 2, 0));
        RaycastHit hitInfo;

        if (Physics.Raycast(ray, out hitInfo))
        {
            if(uiManager.ylt.color == UnityEngine.Color.yellow)
            {
                uiManager.ylt.color = UnityEngine.Color.white;
            }
            else { uiManager.ylt.color = UnityEngine.Color.yellow; }
            if(!unlimitedAmmo && id == 0 && !UiManager.main.wxlb.isOn)
            {

            magazine--;
            UiManager.main.zdtb[0].text = magazine.ToString();
            UiManager.main.zdtb[1].text = reserve.ToString();
            }
            Debug.Log(hitInfo.transform.name);

            if (hitInfo.distance <=  ranges[id])
            {



              Soldier target =   hitInfo.transform.gameObject.GetComponent<Soldier>();
                if (target != null &&target.Team != uiManager.me2.Team)
                {
                    if (!uiManager.me2.IsConverted)
                    {
                        if (target.Health > 0)
                        {

                       
                        int damage = (int)(damages[id] * UnityEngine.Random.Range(0.75f,1.25f));

                        if (target.Target != (GameObject)  uiManager.fpsmen.gameObject)
                        {
                            target.Target = uiManager.fpsmen.gameObject;
                        }

                        target.TakeDamage(damage);
                            if (target.inter)
                            {
                                gameclient.pendingEvent = "ky*" + target.Health;
                            }
                            if ( target.Health<= 0)
                        {
                            uiManager.kill++;
                            if (uiManager.me2.Team == "保卫者")
                            {
                                    uiManager.gr++;
                                    

                            }
                                if (uiManager.me2.Team == "潜伏者")
                                {
                                    uiManager.bl++;


                                }
                                uiManager.f5();

                            uiManager.l++;
                            uiManager.xszg("JUG CF", hitInfo.transform.gameObject.name);
                            if (uiManager.l>6)
                            {
                                uiManager.l = 6;
                            }
                            uiManager.bg.LoadStep(uiManager.l-1);
                                if (target.inter)
                                {
                                    gameclient.pendingEvent = "die*1";
                                }
                            Instantiate(UiManager.main.lxtb, UiManager.main.bx2b.transform, false).SetActive(true);



                             }
                        uiManager.xxb(damage);
                        if (target.Team == "僵尸")
                        {
                            Instantiate(UiManager.main.lxtb2, UiManager.main.bxbd.transform, false).SetActive(true);
                        }
                        }
                    }
                    else
                    {
                            target.Team = uiManager.me2.Team;
                            target.ApplyModel(uiManager.me2.CurrentWeapon, uiManager.me2.CurrentFireSound);
                            target.Health = uiManager.me2.ConvertedHealth;
                            target.AttackRange = uiManager.me2.AttackRange;
                            target.ConvertedHealth = uiManager.me2.ConvertedHealth;
                            target.IsConverted = true;
                            target.IsTargetImmune = uiManager.me2.IsTargetImmune;
                            target.IsSpecial = uiManager.me2.IsSpecial ;
                            target.FindNearestEnemy();
                            target.IsStationary = uiManager.me2.IsStationary;
                            if(target.NavAgent!=null) target.NavAgent.enabled = true;
                           生化.tj();
                    }
                }
                else
                {
                        GameObject effect = UnityEngine.Object.Instantiate(UiManager.main.dhs[hitEffectIndex[id]]);
                        effect.transform.position =  hitInfo.point;
                        effect.transform.rotation = Quaternion.Euler(uiManager.fpsca.transform.localEulerAngles.x, uiManager.fpsmen.transform.localEulerAngles.y,0);
                        effect.transform.position = effect.transform.position - effect.transform.rotation * new Vector3(0 , 0.0175f,  0.0175f);
                        effect.SetActive(true);
                        uiManager.yx.PlayOneShot(hity[id]);
                }

               
                }
         
        }
    }
}
