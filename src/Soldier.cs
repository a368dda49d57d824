/*
 * Controls one soldier, the player or an AI unit. Each fixed tick an AI raycasts from the centre
 * of its own camera. A visible enemy in range stops it and, once fire is set, is damaged or, for
 * converted shooters, converted. Otherwise a NavMeshAgent chases Target, holds still or patrols.
 * Fall speed builds while the CharacterController is airborne and becomes landing damage in
 * OnControllerColliderHit. TakeDamage updates the player's UI or the AI's animation.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class Soldier : MonoBehaviour
{
    public int Health = 100;
    public string Team = "保卫者";
    public float AttackRange = 1000;
    /// <summary>
    /// Health a converted victim is given; it is copied on, so converts convert others with the
    /// same value.
    /// </summary>
    public int ConvertedHealth = 100;
    /// <summary>
    /// Scaled by 0.75 to 1.25 and truncated per shot, so 34 deals 25 to 42.
    /// </summary>
    public int Damage = 34;
    public static Soldier main;//全局用
    public UiManager Ui;
    public CharacterController Controller;
    public GameObject next;//碰撞到角色
    public AudioClip HurtSound;//受伤声音
    public bool IsPlayer;
    public Animator BodyAnimator;//动画状态
    public UnityEngine.AI.NavMeshAgent NavAgent;
    public Camera myca;
    public  GameObject[] ImpactEffects;
    public AudioClip FireSound;//枪声
    public AudioSource AudioPlayer;
    public AudioClip DeathSound;
    public GameObject Target;//目标
    public Vector3 back;//返回位置
    public GameObject SpareObject;
    public GameObject SecondaryObject;
    /// <summary>
    /// Grows while airborne and is turned into landing damage above 5.
    /// </summary>
    float fallSpeed;
    int footstepIndex;
    /// <summary>
    /// Set by SoldierEvents.EnableFire and consumed by one shot, so shots follow that call rather
    /// than every tick.
    /// </summary>
    public bool fire;
    /// <summary>
    /// While true the AI neither aims nor moves.
    /// </summary>
    public bool inter;
    public bool IsConverted;//传染
    public GameObject CurrentWeapon;
    public bool HasPatrolPoint;
    public Vector3 PatrolPoint;
    public bool DestroyOnDeath;
    public AudioClip CurrentFireSound;
    public bool WalkForward;
    public bool IsStationary;
    public bool IsSpecial;
    public bool IsTargetImmune;//锁定目标
    public bool Disabled;
    // Use this for initialization
    void Start()
    {
        // Non-players record their spawn point, take Ui from Bootstrap and pick a Target. The
        // first one to start becomes player2Object, is deactivated and targets player1Object.
        // Later ones target player1Object if their team differs from main's, else player2Object,
        // so the player's Start must already have run.
        if (!IsPlayer)
        {
            back = transform.position;
                if (Bootstrap.player2Object == null)
                {
                    Bootstrap.player2Object = gameObject;
                    gameObject.SetActive(false);
                Target = Bootstrap.player1Object;
            }
                else
                {
                    if (Team != main.Team)
                    {
                        Target = Bootstrap.player1Object;
                    }
                    else
                    {
                        Target = Bootstrap.player2Object;
                    }

                }
                        Ui = Bootstrap.uiObject.GetComponent<UiManager>();
            Debug.Log(Bootstrap.player1Object.name);

        }
        else
        {
            main = this;
        }
    }
    /// <summary>
    /// For an AI the model is spawned under this soldier and its Animator replaces the old body's,
    /// with its SoldierEvents pointed back here; for the player it sets up the 生化 HUD and loads
    /// guns by the model's name.
    /// </summary>
    public void ApplyModel(GameObject model,AudioClip sound){
        AudioPlayer.PlayOneShot(sound);
        CurrentFireSound = sound;
        CurrentWeapon = model;
        if(!IsPlayer){
            GameObject w = Instantiate (model ,transform ,false);
            w.gameObject.SetActive(true);
            BodyAnimator.gameObject.SetActive(false);
            BodyAnimator = w.GetComponent<Animator>();
            w.GetComponent<SoldierEvents>().Owner = this;
        }else{
            生化.main.Portraits[0].sprite = 生化.main.Sprites[0];
            生化.main.Portraits[1].sprite = 生化.main.Sprites[1];
            生化.RefreshCounts();
             生化.main.ZombieSpawner.SetActive(true);
            Gun.LoadGuns(model.name);
            UiManager.main.BagIcons[3].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Clears every animation bool the AI uses so the caller can set exactly one state; the
    /// player's animator is left alone.
    /// </summary>
    public void ResetAnimations()
    {
        if (!IsPlayer)
        {
            BodyAnimator.SetBool("crouchrun", false);
            BodyAnimator.SetBool("crouchidle", false);
            BodyAnimator.SetBool("crouchfire", false);
            BodyAnimator.SetBool("standrun", false);
            BodyAnimator.SetBool("standfire", false);
            BodyAnimator.SetBool("standidle", false);
            BodyAnimator.SetBool("jump", false);
            BodyAnimator.SetBool("die", false);
            BodyAnimator.SetBool("standzd", false);
            BodyAnimator.SetBool("crouchzd", false);
        }
    }
    /// <summary>
    /// Keeps Target if it is an enemy soldier within 2 units; otherwise picks the closest enemy
    /// Soldier under 1000 units away. Enemies at 300 and 80 units select the one at 80; with none
    /// found, Target stays as it was.
    /// </summary>
    public void FindNearestEnemy()
    {
        //判断目标

        GameObject nearest = Target;
        if (Vector3.Distance(transform.position, Target.transform.position) < 2 && Target.gameObject != gameObject && Target.GetComponent<Soldier>().Team != Team)
        {
            return;
        }
        float nearestDistance = 1000;
                foreach (Soldier  soldier in FindObjectsOfType<Soldier>())
                {
                    if (soldier.Team != Team && soldier.gameObject != gameObject)
                    {
                        float distance = Vector3.Distance(transform.position, soldier.transform.position);
                        if (distance < nearestDistance)
                        {
                            nearestDistance = distance;
                            nearest = soldier.gameObject;
                        }
                    }
                }
                    Target = nearest.gameObject;
            
    }
    void FixedUpdate()
    {
        if (IsPlayer)
        {
            //主角
            if (Controller.isGrounded && Ui.jumptim < 1)
            {
                Debug.Log("s");
                UiManager.jump = false;
            }
        }
        // With the lock toggle on, every AI stops its agent and returns before any aiming,
        // movement or fall tracking.
        if (Ui.OptionToggle.isOn && !IsPlayer)//如果选中锁定目标跳出
        {
            //停止
                if (NavAgent.enabled)
                {
                    NavAgent.enabled = false;
                }
                return;
            

        }
        if (!IsPlayer && !NavAgent.enabled)
        {
            lookat();
        }
        // A deactivated target, such as a unit hidden by sethp, triggers a fresh search.
        if (!IsPlayer && Target != null && !Target.activeSelf)
        {
            FindNearestEnemy();
        }

        if (Health > 0 && !IsPlayer && !inter)
        {
            if (!NavAgent.enabled)//旋转问题修复
            {
                NavAgent.enabled = true;
                myca.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            // The AI aims with the centre of its own camera, so whatever that ray hits first is
            // what it can shoot.
            Ray ray = myca.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {

                //射击判断

                if (hit.transform.GetComponent<Soldier>() != null && hit.transform.GetComponent<Soldier>().Team != Team && hit.distance < AttackRange)
                {
                    // Stopping the agent keeps the soldier in place while it fires.
                    NavAgent.enabled = false;
                    ResetAnimations();
                    BodyAnimator.SetBool("standfire", true);
                    if (fire)
                    {
                        fire = false;
                        Soldier victim = hit.transform.gameObject.GetComponent<Soldier>();
                        if (victim != null)
                        {

                            if (!IsConverted)
                            {
                                if (victim.Health > 0)
                                {

                                    int damage = (int)(Damage * UnityEngine.Random.Range(0.75f, 1.25f));
                                    // An attacked soldier turns on its attacker unless it is
                                    // target-immune or already targeting it, in which case it
                                    // searches again.
                                    if (!victim.IsTargetImmune && victim.Target != gameObject)
                                    {
                                        victim.Target = gameObject;
                                    }
                                    else
                                    {
                                        victim.FindNearestEnemy();
                                    }
                                    victim.TakeDamage(damage);
                                    AudioPlayer.PlayOneShot(FireSound);
                                    // Kills are tallied by the shooter's team, and the kill feed
                                    // uses a fixed name when the victim is the player.
                                    if (victim.Health <= 0)
                                    {
                                        if(victim.IsPlayer){//杀多少人记录
                                            Ui.DeathCount++;
                                        }
                                        if(Team == "保卫者"){
                                            Ui.DefenderCount ++;
                                        }
                                        if(Team == "潜伏者"){
                                            Ui.AmbusherCount ++;
                                        }
                                        if(hit.transform.GetComponent<Soldier>().IsPlayer){
                                            Ui.ShowKillFeed(gameObject.name,"Rook");
                                        }else{
                                            Ui.ShowKillFeed(gameObject.name,hit.transform.gameObject.name);
                                        }
                                this.Ui.RefreshScoreboard();

                                    }
                                }
                            }else
                            {
                                // Conversion hands the victim this soldier's team, weapon model,
                                // health settings and flags. TakeDamage(0) then plays its hurt
                                // reaction without lowering the freshly set health.
                                if(hit.distance < AttackRange){
                                    Debug.Log(hit.distance);                        
                                Debug.Log(gameObject.name);   

                                        Debug.Log(victim);   
                                    victim.Team = Team;
                                    victim.ApplyModel(CurrentWeapon,CurrentFireSound);
                                    victim.Health = ConvertedHealth;
                                    victim.AttackRange = AttackRange;
                                    victim.ConvertedHealth = ConvertedHealth;
                                    victim.IsConverted = true;
                                    victim.IsTargetImmune = IsTargetImmune;
                                    victim.IsSpecial = IsSpecial;
                                    if (victim.NavAgent != null){
                                        victim.NavAgent.enabled = true;
                                    }

                                    victim.FindNearestEnemy();
                                    victim.IsStationary = IsStationary;
                                    FindNearestEnemy();
                                    victim.TakeDamage(0);
                                }
                            }
                            // Mode counters are refreshed after every shot that reaches a Soldier.
                            if (生化.main != null)
                            {
                                生化.RefreshCounts();
                            }

                            if (歼灭.main != null)
                            {
                                歼灭.main.RefreshCounts();
                           }
                        }
                        else
                        {
                            GameObject impact = Instantiate(ImpactEffects[0]);
                            impact.transform.position = hit.point;
                            impact.transform.rotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, 0);
                            impact.transform.position -= impact.transform.rotation * new Vector3(0, 0.0175f, 0.0175f);
                            impact.SetActive(true);
                        }
                    }
                }
                else
                {
                    if (!NavAgent.enabled)
                    {

                            NavAgent.enabled = true;

                    }
                        //自动寻路
                        if (!IsPlayer && !inter)
                        {
                            // Without a patrol point the AI chases Target or, if stationary,
                            // stands and faces it. With one it heads to PatrolPoint, or with
                            // WalkForward steers one unit ahead every tick and so keeps walking.
                            if (!HasPatrolPoint)
                            {
                            if (!IsStationary)
                            {
                            NavAgent.SetDestination(Target.transform.position);
                            }else{
                               NavAgent.enabled = false;
                        lookat();
                            }
                        }
                            else
                            {
                                if (!WalkForward)
                                {
                                    if (transform.position != PatrolPoint)
                                    {
                                        NavAgent.SetDestination(PatrolPoint);
                                    }

                                }
                                else
                                {
                                    NavAgent.SetDestination(transform.position + transform.rotation * new Vector3(0, 0, 1));
                                }
                            }
                        }
                    // Footstep clips play one after another and wrap: with three clips the order
                    // is 0, 1, 2, 0.
                    if (!AudioPlayer.isPlaying)
                    {
                        AudioPlayer.PlayOneShot(Ui.FootstepClips[footstepIndex]);
                        footstepIndex++;
                        if (footstepIndex >= Ui.FootstepClips.Length)
                        {
                            footstepIndex = 0;
                        }
                    }

                    
                    // Setting standrun only when it is off keeps ResetAnimations from restarting
                    // the run state every tick.
                    if(!BodyAnimator.GetBool("standrun")){
                         ResetAnimations();
                    BodyAnimator.SetBool("standrun", true);

                    }
                    
                }

            }

        }
        if (Controller != null)
        {
            // On the first airborne tick after contact next is still set, so fallSpeed restarts at
            // 0. Each tick then adds half of gravity times the step: 9.81 × 0.02 / 2 ≈ 0.098,
            // passing 5 after 51 ticks.
            if (!Controller.isGrounded)
            {
                if (next != null)
                {
                    fallSpeed = 0;

                }

                next = null;

                fallSpeed += -Physics.gravity.y * Time.fixedDeltaTime / 2;
            }
        }

    }
    /// <summary>
    /// Faces Target around the vertical axis only: pitch and roll are zeroed after LookAt.
    /// </summary>
    public void lookat()
    {
        transform.LookAt(Target.transform);
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
    }
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        //碰撞记录
        if (next == null)
        {
            if (IsPlayer)
            {
                Ui.juax = false;
            }
            if (fallSpeed > 5)
            {
                // Landing at fallSpeed 6.4 deals ((int)6.4 - 2) × 2 = 8.
                TakeDamage(((int)fallSpeed - 2) * 2);
                fallSpeed = 0;
            }
            if (IsPlayer)
            {
                Ui.Speaker.PlayOneShot(Ui.FootstepClips[0]);
            }

        }

        next = hit.gameObject;
    }
    /// <summary>
    /// Clears the ss flag that TakeDamage sets on the player's own Animator.
    /// </summary>
    public void offyt()
    {
        GetComponent<Animator>().SetBool("ss", false);
    }
    public void TakeDamage(int damage)
    {
        // UiManager.main.ssdy plays on every call, including zero damage and invulnerable hits.
        AudioPlayer.PlayOneShot(UiManager.main.ssdy);
        //教程无敌判断
        if (IsPlayer && Ui.InvulnerableTicks > 0)
        {
            Ui.HealthText.text = Convert.ToString(Health);
            Ui.HealthBar.value = Health;
            return;
        }
        if (IsPlayer)
        {
            if (Ui.SoundToggle.isOn)//玩家无敌
            {
                return;
            }
        }
        // Health is clamped at 0 only for the player; an AI can go negative.
        Health -= damage;
        if (IsPlayer)
        {

            // Zero damage, as after a conversion, skips the hurt sound.
            if (damage != 0)
            {
                Ui.Speaker.PlayOneShot(HurtSound);
            }
            // Player death shows panel 0, hides panel 1, stops movement by disabling the
            // controller and hides all weapons.
            if (Health <= 0)
            {
                Ui.Panels[0].SetActive(true);
                Ui.Panels[1].SetActive(false);
                Health = 0;
                Controller.enabled = false;
                Ui.HideAllWeapons();
                Ui.Level = 0;
                Ui.Speaker.PlayOneShot(DeathSound);
            }
            else
            {
                GetComponent<Animator>().SetBool("ss", true);
                if (Target != null)
                {
                    // The indicator turns by the yaw difference: a target at 90° while facing 30°
                    // rotates it by 60°.
                    Ui.BoxPanel.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, Target.transform.eulerAngles.y - transform.eulerAngles.y);
                    Ui.BoxPanel.SetActive(true);
                }
            }
            Ui.HealthText.text = Convert.ToString(Health);
            Ui.HealthBar.value = Health;
        }
        else
        {
            // A dead AI loses its collider, so raycasts pass through it, and stops its agent;
            // SoldierEvents.sethp re-enables the collider.
            if (Health <= 0)
            {
                ResetAnimations();
                NavAgent.enabled = false;
                GetComponent<CapsuleCollider>().enabled = false;
                BodyAnimator.SetBool("die", true);

            }
            else
            {

                Debug.Log("sd");
                BodyAnimator.SetBool("ss", true);

            }
        }

    }
}
