/*
 * Sits on a spawned soldier model and forwards its calls to Owner, the Soldier set by ApplyModel:
 * it caches the Animator, records the spawn point and toggles firing and animation flags.
 */
using UnityEngine;
public class SoldierEvents : MonoBehaviour
{
    public Soldier Owner;
    // Use this for initialization
    void Start()
    {
        CacheAnimator();
        Owner.back = Owner.transform.position;
    }
    public void CacheAnimator()
    {
        Owner.BodyAnimator = GetComponent<Animator>();
    }
    public void ResetAnimations()
    {
        Owner.ResetAnimations();
    }
    public void ReturnToSpawn()
    {
        Owner.transform.position = Owner.back;
    }
    public void EnableFire()
    {
        Owner.fire = true;
    }
    public void offss()
    {
        Owner.BodyAnimator.SetBool("ss", false);
    }
    /// <summary>
    /// Revives the owner with hp and its collider; for DestroyOnDeath units it instead hides the
    /// whole object and refreshes mode counts.
    /// </summary>
    public void sethp(int hp){

        if(!Owner.DestroyOnDeath){
            Owner.Health = hp;
            Owner.GetComponent<CapsuleCollider>().enabled = true;
        }else{
            Owner.gameObject.SetActive(false);
            if(生化.main != null){
                生化.RefreshCounts();
            }
            if(歼灭.main != null){
            歼灭.main.RefreshCounts();
            }
        }
    }
}
