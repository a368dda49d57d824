/*
 * Gun components live on prefabs loaded from Resources/Guns and parented to the main camera. They
 * share their state with the UI through UiManager.main. LoadGuns rebuilds UiManager.main.Weapons
 * from a '|' loadout and equips slot 0. Equip makes a gun CurrentGun and pushes its crosshair,
 * name, scope panels and ammo counts to the UI. Shoot, PlayFireSound and the hit logic take a
 * fire-mode id that indexes the parallel arrays ranges, damages, hitEffectIndex, hity and
 * fireSounds. magazine and reserve are mirrored in ObjectiveTexts[0] and ObjectiveTexts[1] after
 * reloads and counted shots. ResetPose clears the animator bools set by Equip, Trigger and
 * movement.
 */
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



    /// <summary>
    /// The old weapon objects are destroyed before the array is replaced, so only the new loadout
    /// remains under the camera. For example, guns "ak|m4" plus wgun "|c4" gives three weapons.
    /// </summary>
    public static void LoadGuns(string guns) {
        foreach (Gun i in UiManager.main.Weapons)
        {
            Destroy(i.gameObject);
        }
      

        string loadout = guns + Bootstrap.main.wgun;
        UiManager.main.SavedLoadout = loadout;
        string[] names  = loadout.Split('|');
        Debug.Log(names[0]);
        UiManager.main.Weapons= new Gun[names.Length];

        int index = 0;
        foreach (string i in names)
        {

            // Passing false keeps the prefab's local position and rotation relative to the camera.
            // The cast needs a matching prefab under Resources/Guns.
            UiManager.main.Weapons[index] = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Guns/" + i), Camera.main.transform, false)).GetComponent<Gun>();
            // The animator and uiManager are cached here, before Equip or ResetPose use them.
            UiManager.main.Weapons[index].animator = UiManager.main.Weapons[index].GetComponent<Animator>();
            UiManager.main.Weapons[index].uiManager = UiManager.main;
            index++;

        }
        // Slot 0 is the first name in the loadout.
        UiManager.main.EquipWeapon(0);
    }

    




    public void ResetIfNotNamed(string objectName)
    {
        // The pose is left alone while Soldier.main.next has the given name, and reset otherwise.
        if (Soldier.main.next.name == objectName)
        {
            return;
        }
        ResetPose();
    }

    

    /// <summary>
    /// Spawns the resource one unit in front of Soldier.main, tipped -90 degrees about X, and uses
    /// one magazine round. A null name does nothing.
    /// </summary>
    public void SpawnProjectile(string resourceName)
    {
        if(resourceName!=null)
        {
            UnityEngine.Object.Instantiate(Resources.Load("Guns/" + resourceName), Soldier.main.transform.position + Soldier.main.transform.rotation*new Vector3(0,0,1),Quaternion.Euler(new Vector3(-90,0,0)));
           
            magazine--;

        }

    }
    /// <summary>
    /// Worked example with magazineSize 30: magazine 5 and reserve 40 become 0 and 45, then 30 and
    /// 15. Magazine 5 and reserve 10 end as 15 and 0. With an empty reserve nothing changes, not
    /// even the pose.
    /// </summary>
    public void Reload()
    {

        if(reserve <1)
        {
        return;
        }
        if(magazine>0)
        {
            // Returning the partial magazine to the reserve first means its rounds are kept in the
            // refill.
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
        UiManager.main.ObjectiveTexts[0].text = magazine.ToString();
        UiManager.main.ObjectiveTexts[1].text = reserve.ToString(); 

    }
    /// <summary>
    /// Clears the five animator bools and restores baseSpeed. It also sets the crosshair tint back
    /// to white, undoing the hit flash from Shoot.
    /// </summary>
    public void ResetPose()
    {
        uiManager.PreviewImage.color = UnityEngine.Color.white;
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
        uiManager.Speaker.PlayOneShot(fireSounds[id]);
    }

    /// <summary>
    /// The animator is fetched lazily, for a gun that was not set up through LoadGuns.
    /// </summary>
    public void Equip()
    {
        if (animator==null)
        {
            animator = GetComponent<Animator>();
        }
        // Panels 7 and 10 follow scopeEnabled and panel 8 follows showReticle. Panel 9 is always
        // hidden and the field of view returns to 60.
        UiManager.main.Panels[8].SetActive(showReticle);
        UiManager.main.Panels[7].SetActive(scopeEnabled);
        UiManager.main.Panels[10].SetActive(scopeEnabled);
        UiManager.main.Panels[9].SetActive(false);
        Camera.main.fieldOfView = 60;
        uiManager.ScoreText.text = namel;
        uiManager.PreviewImage.sprite = crosshair;
        animator.speed = baseSpeed;
        uiManager.CurrentGun = this;
        animator.SetBool("beg", true);
        uiManager.SwapSkin();
        UiManager.main.ObjectiveTexts[0].text = magazine.ToString();
        UiManager.main.ObjectiveTexts[1].text = reserve.ToString(); 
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
        // Resets the pose and hands the "zd" action to the UI only when the magazine is at or
        // below zero.
        if (magazine <=0)
        {
            this.ResetPose();
            UiManager.main.TriggerAction("zd");

        }

    }




    public void Trigger(string action)
    {
            // Whatever the bool's previous value, the parameter ends up true.
            animator.SetBool(action,false);
       
            animator.SetBool(action, true);
     
    }


    public void Shoot(int id)
    {
        
        UiManager.main.BagIcons[3].gameObject.SetActive(false);

        // The ray passes through the centre of the screen, where the crosshair is.
        Ray ray = Camera.main.ScreenPointToRay(new UnityEngine.Vector3(Screen.width / 2, Screen.height / 2, 0));
        RaycastHit hitInfo;
        // Only mode 0 uses ammo, and not when unlimitedAmmo is set or WeaponToggle is on.
        if(!unlimitedAmmo && id == 0 && !UiManager.main.WeaponToggle.isOn)
        {

        magazine--;
        UiManager.main.ObjectiveTexts[0].text = magazine.ToString();
        UiManager.main.ObjectiveTexts[1].text = reserve.ToString();
        }

        if (Physics.Raycast(ray, out hitInfo))
        {
            // Each raycast hit flips the crosshair tint between yellow and white, so successive
            // hits flash it.
            if(uiManager.PreviewImage.color == UnityEngine.Color.yellow)
            {
                uiManager.PreviewImage.color = UnityEngine.Color.white;
            }
            else { uiManager.PreviewImage.color = UnityEngine.Color.yellow; }
            Debug.Log(hitInfo.transform.name);

            // Hits beyond ranges[id] have no further effect.
            if (hitInfo.distance <=  ranges[id])
            {



              Soldier target =   hitInfo.transform.gameObject.GetComponent<Soldier>();
                // Only Soldiers on another team take the damage or conversion path. Same-team
                // Soldiers and other colliders get an impact effect instead.
                if (target != null &&target.Team != uiManager.LocalUnit.Team)
                {
                    // A converted local unit does not deal damage. Its hits turn the target to its
                    // own side.
                    if (!uiManager.LocalUnit.IsConverted)
                    {
                        if (target.Health > 0)
                        {

                       
                        // Damage is scaled by a random factor from 0.75 to 1.25, then truncated. A
                        // base of 40 gives 30 to 50.
                        int damage = (int)(damages[id] * UnityEngine.Random.Range(0.75f,1.25f));

                        // The hit soldier's Target becomes the local fpsmen object.
                        if (target.Target != uiManager.fpsmen.gameObject)
                        {
                            target.Target = uiManager.fpsmen.gameObject;
                        }

                        target.TakeDamage(damage);
                            if (target.inter)
                            {
                                // For a network-driven target, the new health is queued in
                                // pendingEvent. gameclient.SendState sends it with the next move
                                // message, and the receiver sets its own health to that value.
                                gameclient.pendingEvent = "ky*" + target.Health;
                            }
                            // Kill handling raises the kill count, the team counter for the local
                            // unit's team and Level.
                            if ( target.Health<= 0)
                        {
                            uiManager.kill++;
                            if (uiManager.LocalUnit.Team == "保卫者")
                            {
                                    uiManager.DefenderCount++;
                                    

                            }
                                if (uiManager.LocalUnit.Team == "潜伏者")
                                {
                                    uiManager.AmbusherCount++;


                                }
                                uiManager.RefreshScoreboard();

                            uiManager.Level++;
                            uiManager.ShowKillFeed("JUG CF", hitInfo.transform.gameObject.name);
                            // Level is capped at 6, so the Emblem step passed to LoadStep stays
                            // between 0 and 5. For example, Level 6 rises to 7, is capped back to
                            // 6, and LoadStep(5) is called.
                            if (uiManager.Level>6)
                            {
                                uiManager.Level = 6;
                            }
                            uiManager.Emblem.LoadStep(uiManager.Level-1);
                                if (target.inter)
                                {
                                    // Replaces the queued "ky*" event, so the remote side receives
                                    // a death rather than a health value.
                                    gameclient.pendingEvent = "die*1";
                                }
                            Instantiate(UiManager.main.ChestPanel, UiManager.main.BoxPanelTwo.transform, false).SetActive(true);



                             }
                        // Every hit on a live target shows a floating number, whether or not it
                        // killed.
                        uiManager.SpawnFloatingText(damage);
                        if (target.Team == "僵尸")
                        {
                            Instantiate(UiManager.main.ChestPanelTwo, UiManager.main.BoxDetailPanel.transform, false).SetActive(true);
                        }
                        }
                    }
                    else
                    {
                            // Conversion copies the local unit's team, model, health, range and
                            // flags onto the target, then has it find its nearest enemy.
                            target.Team = uiManager.LocalUnit.Team;
                            target.ApplyModel(uiManager.LocalUnit.CurrentWeapon, uiManager.LocalUnit.CurrentFireSound);
                            target.Health = uiManager.LocalUnit.ConvertedHealth;
                            target.AttackRange = uiManager.LocalUnit.AttackRange;
                            target.ConvertedHealth = uiManager.LocalUnit.ConvertedHealth;
                            target.IsConverted = true;
                            target.IsTargetImmune = uiManager.LocalUnit.IsTargetImmune;
                            target.IsSpecial = uiManager.LocalUnit.IsSpecial ;
                            target.FindNearestEnemy();
                            target.IsStationary = uiManager.LocalUnit.IsStationary;
                            // Re-enables the NavAgent when there is one, such as a network-driven
                            // soldier that had its agent turned off.
                            if(target.NavAgent!=null) target.NavAgent.enabled = true;
                           生化.RefreshCounts();
                    }
                }
                else
                {
                        // The impact effect is a copy of Decoys[hitEffectIndex[id]] placed at the
                        // hit point. It is turned to the camera's pitch and the player's yaw.
                        GameObject effect = UnityEngine.Object.Instantiate(UiManager.main.Decoys[hitEffectIndex[id]]);
                        effect.transform.position =  hitInfo.point;
                        effect.transform.rotation = Quaternion.Euler(uiManager.fpsca.transform.localEulerAngles.x, uiManager.fpsmen.transform.localEulerAngles.y,0);
                        // Moves the effect 0.0175 units back along its rotated forward axis and
                        // down along its up axis.
                        effect.transform.position = effect.transform.position - effect.transform.rotation * new Vector3(0 , 0.0175f,  0.0175f);
                        effect.SetActive(true);
                        uiManager.Speaker.PlayOneShot(hity[id]);
                }

               
                }
         
        }
    }
}
