/*
 * Runs the in-match HUD and the local player. On start it loads bag "1" into the guns. Each
 * FixedUpdate it does one of three things: runs the end-of-round countdown, handles death, respawn
 * and spectating, or moves the player from the on-screen stick, jump and crouch state. Update
 * spawns AI soldiers once from the "gr" and "bl" counts the menu left, and enables the mode
 * component named by "ms". The static main is set in Start and used by the mode components 歼灭 and
 * 生化. They write the score texts and raise DefenderCount or AmbusherCount to 999, which ends the
 * round when compared with RoundLimit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class UiManager : MonoBehaviour
{
    public UnityEngine.GameObject fpsmen;
    public UnityEngine.RectTransform leida;
    public UnityEngine.GameObject fpsca;
    public UnityEngine.CharacterController MoveController;
    public UnityEngine.RectTransform StickKnob;
    /// <summary>
    /// jump is static and stays true through the upward phase. When jumptim reaches 0, juax is set
    /// and marks the falling phase.
    /// </summary>
    public static bool jump=false;
    /// <summary>
    /// These fields drive the crouch animation in FixedUpdate. IsStanding becomes true when the
    /// controller height hits 0 and false when it hits 2.
    /// </summary>
    public bool IsStanding;
    public bool IsHeightAnimating;
    public bool juax;
    public float HeightStep;
    public Gun CurrentGun;
    public UnityEngine.UI.Toggle RelativeMoveToggle;
    public UnityEngine.UI.Slider LookSensitivity;
    public UnityEngine.GameObject HelpPanel;
    public string[] handname;
    public string[] TeamNames;
    public UnityEngine.UI.Dropdown HandDropdown;
    public UnityEngine.UI.Dropdown SkinDropdown;
    public UnityEngine.AudioSource Speaker;
    public UnityEngine.AudioClip[] FootstepClips;
    public UnityEngine.AudioClip jumps;
    private Vector3 moveDelta=Vector3.zero;
    public Text HealthText;
    public Slider HealthBar;
    public Toggle WeaponToggle;
    public int jumptim=10;
    public GameObject FloatingTextPrefab;
    public Text dfname;
    public Text ScoreText;
    public Image PreviewImage;
    public Gun[] Weapons;
    public badge Emblem;
    /// <summary>
    /// timer builds up deltaTime until a full second; Uptime rolls seconds into minutes and minutes
    /// into hours.
    /// </summary>
    private float timer = 0;  //计时器
    private int hours = 0;
    private int minutes = 0;
    private int seconds = 0;
    public Text time;
    /// <summary>
    /// Knob position from the previous RotateView call; each call turns by the difference from it.
    /// </summary>
    Vector2 lastLookPosition=new Vector2(0,0);
    public int Level ;
    public GameObject[] Panels;
    public Toggle OptionToggle;
    public Text[] fps;
    /// <summary>
    /// Both counts are compared with RoundLimit in FixedUpdate; a mode component can set either to
    /// 999 to end the round.
    /// </summary>
    public int DefenderCount;
    public int AmbusherCount;
    private Slider respawnSlider;
    private int footstepIndex = 0;
    /// <summary>
    /// Starts at -1 so that the first NextWeapon call in Start equips index 0.
    /// </summary>
    public int WeaponIndex=-1;
    public Soldier LocalUnit;
    public GameObject[] map;
    public GameObject win;
    public AudioClip WinClip;
    public GameObject EndPanel;
    public Text KillText;
    public int kill;
    public int DeathCount;
    public Text end;
    /// <summary>
    /// Physics steps left before a respawn. It counts down from 180 while the player is dead.
    /// </summary>
    public int RespawnCountdown=180;
    public string ReserveName;
    public int RoundLimit;
    /// <summary>
    /// Zero until a round is decided, then 180 physics steps until the end panel shows.
    /// </summary>
    private int endCountdown;
    public Vector3 [] SavedPositions=new Vector3[2];
    public bool first=true;
    public bool firez;
    public static UiManager main;
    public bool ForceWin;
    private Camera spectatorCamera=new Camera();
    /// <summary>
    /// While above zero, the local unit's health is reset to 100 on each physics step. A respawn
    /// sets it to 300.
    /// </summary>
    public int InvulnerableTicks;
    private long mFrameCount = 0;
    /// <summary>
    /// A value of 0 marks the FPS counter as not started.
    /// </summary>
    private long mLastFrameTime = 0;
    private static long mLastFps = 0;
    public GameObject BoxPanel;
    public GameObject BoxDetailPanel;
    public GameObject BoxPanelTwo;
    public GameObject ChestPanel;
    public GameObject ChestPanelTwo;
    public AudioClip ssdy;
    public GameObject[] Decoys;
    public string SavedLoadout;
    public Text[] ObjectiveTexts;
    public Image[] BagIcons;
    public string[] ainame;
    /// <summary>
    /// Makes sure FollowRandomSurvivor runs only once per death when the unit is not respawned.
    /// </summary>
    private bool isSpectating;
    /// <summary>
    /// Clear flags of the main camera at start; they are copied onto the camera of the soldier
    /// being spectated.
    /// </summary>
    private CameraClearFlags defaultClearFlags;
    public Sprite falde;
    public AudioClip WinSound;
    public Toggle SoundToggle;
    // Use this for initialization
    void Start()
    {
        // Mode components are enabled later, from Update, so their Start runs after this line and
        // can read main.
        main = this;
        LoadBag("1");
        // Both saved positions start at the player's spawn position. SpawnUnit places same-team
        // units there and a respawn restores it.
        SavedPositions[0]=fpsmen.transform.localPosition;
        SavedPositions[1]=SavedPositions[0];
        NextWeapon();
        respawnSlider=Panels[0].GetComponent<Slider>();
        LocalUnit=fpsmen.GetComponent<Soldier>();
        Debug.Log(PlayerPrefs.GetInt("rtsx"));
        // If "rtsx" was never written, GetInt returns 0. Then RoundLimit <= count holds and the
        // round ends on the first physics step.
        RoundLimit=PlayerPrefs.GetInt("rtsx");
        end.text=RoundLimit.ToString();
        defaultClearFlags=Camera.main.clearFlags;
    }
    /// <summary>
    /// Switches field of view between 60 and a zoomed 10, showing Panels[9] while zoomed. Any value
    /// other than exactly 60 switches back to 60.
    /// </summary>
    public void ToggleZoom(){
        if(Camera.main.fieldOfView==60){
            UiManager.main.Panels[9].SetActive(true);
        Camera.main.fieldOfView=10;
        }else{
            UiManager.main.Panels[9].SetActive(false);
        Camera.main.fieldOfView=60;
        }
    }
    /// <summary>
    /// Hides every map object, then shows the one at the dropdown's index.
    /// </summary>
    public void seletmap(Dropdown x){
        foreach (GameObject j in map){
            j.SetActive(false);
        }
        map[x.value].SetActive(true);
    }
    /// <summary>
    /// Gun.LoadGuns gets the raw saved bag string. The icons then read Weapons[0] to [2], so
    /// Weapons needs at least three entries.
    /// </summary>
    public void LoadBag(string d){
        Gun.LoadGuns(PlayerPrefs.GetString("bag"+d));
        BagIcons[0].sprite=Weapons[0].crosshairAlt;
        BagIcons[1].sprite=Weapons[1].crosshairAlt;
        BagIcons[2].sprite=Weapons[2].crosshairAlt;
    }
    // Update is called once per frame
    void Update() {
        // first is true only until the first Update, so spawning runs once. Names are taken from
        // ainame in order, defenders first. For example, "gr" 2 and "bl" 3 use ainame[0] to [4],
        // so ainame must hold at least the sum.
        if(first==true)        {
            int x=0;
            for(int i=1;i<=PlayerPrefs.GetInt("gr");i++){
                GameObject g=SpawnUnit("保卫者");
                g.name=ainame[x];
                x++;
            }
            for(int i=1;i<=PlayerPrefs.GetInt("bl");i++){
                GameObject g=SpawnUnit("潜伏者");
                g.name=ainame[x];
                 x++;
            }
            first=false;
        }
        // The mode checks run every frame and enable the component again each time. "sh" enables
        // biochem itself; "jm" and "bp" enable its 歼灭 component.
        if(PlayerPrefs.GetString("ms")=="sh"){
            Bootstrap.main.biochem.enabled=true;
        }
        if(PlayerPrefs.GetString("ms")=="jm"){
            Bootstrap.main.biochem.GetComponent<歼灭>().enabled=true;
        }
        if(PlayerPrefs.GetString("ms")=="bp"){
            Bootstrap.main.biochem.GetComponent<歼灭>().enabled=true;
        }
        UpdateTick();
        fps[0].text="FPS:"+mLastFps;
    }
    void UpdateTick() {
        mFrameCount++;
       
        // DateTime ticks are 100 ns each, so TickToMilliSec divides by 10000.
        long tick = TickToMilliSec(System.DateTime.Now.Ticks);
        
        // The first call only records the start time.
        if (mLastFrameTime == 0) {
            mLastFrameTime = TickToMilliSec(System.DateTime.Now.Ticks);
            
        }
        // mLastFps is frames divided by elapsed seconds. For example, 120 frames over 2000 ms gives 60.
        if (tick - mLastFrameTime >= 1000) {
            mLastFps =
                (long)((mFrameCount * 1.0f) / ((tick - mLastFrameTime) / 1000.0f));
            mFrameCount = 0;
            mLastFrameTime = tick;
        }
    }
    /// <summary>
    /// Clones Bootstrap.player2Object and sets its team. Units on the local player's team start at
    /// SavedPositions[0] and target the template. Others keep the back position copied from the
    /// template. The team's body model then replaces the default animator.
    /// </summary>
    public GameObject SpawnUnit(string team){
        GameObject g=Instantiate(Bootstrap.player2Object);
        
        Soldier m=g.GetComponent<Soldier>();
        m.Team=team;
        // Fetched again if it is null, so the team comparison below has a unit to compare with.
        if(LocalUnit==null){
            LocalUnit=fpsmen.GetComponent<Soldier>();
        }
        if(team==LocalUnit.Team){
            g.transform.position=SavedPositions[0];
        g.transform.rotation=transform.rotation;
        m.back=SavedPositions[0];
        m.Target=Bootstrap.player2Object;
        }else{
            g.transform.position=m.back;
        }
       
        // Only the two team strings swap the default body Animator for SpareObject or
        // SecondaryObject; any other team keeps the default body.
        if(team=="潜伏者"){
            m.BodyAnimator.gameObject.SetActive(false);
            m.SpareObject.gameObject.SetActive(true);
            m.BodyAnimator=m.SpareObject.GetComponent<Animator>();
        }
        if(team=="保卫者"){
            m.BodyAnimator.gameObject.SetActive(false);
            m.SecondaryObject.gameObject.SetActive(true);
            m.BodyAnimator=m.SecondaryObject.GetComponent<Animator>();
        }
        // Moves the template back to its own back position.
        Bootstrap.player2Object.transform.position=Bootstrap.player2Object.GetComponent<Soldier>().back;
        // The clone is activated only after all its setup is done.
        g.SetActive(true);
        return g;
    }
    public void ToggleBagPanel(){
        if(Panels[5].activeSelf==false){
            Panels[5].SetActive(true);
        }else{
            Panels[5].SetActive(false);
        }
    }
    public static bool scoreboardEnabled=true;
    /// <summary>
    /// The mode components clear scoreboardEnabled and write these fields themselves. fps[1] always
    /// shows the local player's team.
    /// </summary>
    public void RefreshScoreboard(){
        if(scoreboardEnabled==false){
            return;
        }
        // If the local team matches neither string, both texts keep their previous values.
        if(LocalUnit.Team=="保卫者"){
        fps[1].text=System.Convert.ToString(DefenderCount);
        fps[2].text=System.Convert.ToString(AmbusherCount);
        }
        if(LocalUnit.Team=="潜伏者"){
            fps[1].text=System.Convert.ToString(AmbusherCount);
            fps[2].text=System.Convert.ToString(DefenderCount);
        }
    }
    /// <summary>
    /// For example, 20,000,000 ticks gives 2000 ms.
    /// </summary>
    public static long TickToMilliSec(long tick) {
        return tick / System.TimeSpan.TicksPerMillisecond;
    }
    /// <summary>
    /// SavedPositions has two entries, so d must be 0 or 1.
    /// </summary>
    public void SavePosition(int d){
        SavedPositions[d]=fpsmen.transform.localPosition;
    }
    public void RestorePosition(int d){
        fpsmen.transform.localPosition=SavedPositions[d];
    }
    /// <summary>
    /// Wraps around. With three weapons, index 2 becomes 3 and then resets to 0.
    /// </summary>
    public void NextWeapon(){
        WeaponIndex++;
        if(WeaponIndex>=Weapons.Length){
            WeaponIndex= 0;
        }
        EquipWeapon(WeaponIndex);
    }
    public void ShowKillFeed(string killer,string victim){
        // The template needs at least two Text children, which get killer then victim.
        GameObject g=Instantiate(Panels[3],Panels[2].transform);
        g.GetComponentsInChildren<Text>()[0].text=killer;
        g.GetComponentsInChildren<Text>()[1].text=victim;
        g.SetActive(true);
    }
    public void EquipWeapon(int id){
        // All weapons are hidden first, so only Weapons[id] stays active.
        HideAllWeapons();
        Weapons[id].gameObject.SetActive(true);
        Weapons[id].Equip();
    }
    public void SetWeaponSpeed(float speed){
        // Uses WeaponIndex, which only NextWeapon updates; a direct EquipWeapon call leaves it
        // unchanged.
        Weapons[WeaponIndex].animator.speed=speed;
    }
    public void HideAllWeapons(){
        foreach (Gun x in Weapons){
            x.gameObject.SetActive(false);
        }
    }
    public void SwapSkin(){
        if(CurrentGun==null){
            return;
        }
        CurrentGun.shellObject.SetActive(false);
        // The child name is the hand name followed by the skin name. If no child matches, Find
        // returns null and .gameObject throws. The catch keeps the old shell, which the next line
        // shows again.
        string g=handname[HandDropdown.value]+TeamNames[SkinDropdown.value];
        try{
            CurrentGun.shellObject=CurrentGun.transform.Find(g).gameObject;
        }catch{

        }
        CurrentGun.shellObject.SetActive(true);
    }
    public void SpawnFloatingText(int x){
        GameObject floating=Instantiate(FloatingTextPrefab,this.transform);
        // Shows the amount as negative; for example, 25 becomes "-25".
        floating.GetComponent<FloatingText>().Message="-"+System.Convert.ToString(x);
        floating.SetActive(true);
    }
    public void ResetFire(){
        firez=false;
        CurrentGun.ResetPose();
    }
    public void ApplyMovement(){
        if(RelativeMoveToggle.isOn==true){
            // In relative mode the stick vector is turned by camera pitch and body yaw and divided
            // by 1000. Otherwise it is turned by body rotation only and divided by 500. For
            // example, a knob at (50,0) in the second mode moves 0.1 units sideways per step.
            moveDelta=Quaternion.Euler(fpsca.transform.localEulerAngles.x,fpsmen.transform.localEulerAngles.y,0)*new Vector3(StickKnob.localPosition.x,0,StickKnob.localPosition.y)/1000;
        
        }else{
        moveDelta = fpsmen.transform.rotation * new Vector3(StickKnob.localPosition.x,0,StickKnob.localPosition.y) / 500f;
        }
        // A dead zone of 0.5 on either axis separates walking from standing still.
        if (StickKnob.localPosition.x > 0.5 || StickKnob.localPosition.y > 0.5|| StickKnob.localPosition.x < -0.5|| StickKnob.localPosition.y < -0.5){
            // A footstep plays only when the speaker is silent and Soldier.next is set. The clips
            // cycle in order.
            if(!Speaker.isPlaying){
                if(fpsmen.GetComponent<Soldier>().next!=null){
                Speaker.PlayOneShot(FootstepClips[footstepIndex]);
                footstepIndex++;
                if(footstepIndex>=FootstepClips.Length){
                    footstepIndex=0;
                }
                }
            }
            if(CurrentGun!=null){
                // The run animation starts only when none of the c1, b1, beg or run flags is set.
                if(!CurrentGun.animator.GetBool("c1")&&!CurrentGun.animator.GetBool("b1")&&!CurrentGun.animator.GetBool("beg")&&!CurrentGun.animator.GetBool("run")){
                    CurrentGun.ResetPose();
                    CurrentGun.animator.SetBool("run",true);
                }
            }
            
        }else{
            if(CurrentGun!=null){
                // When idle, the pose is reset unless an action flag is set.
                if(!CurrentGun.animator.GetBool("c1")&&!CurrentGun.animator.GetBool("b1")&&!CurrentGun.animator.GetBool("beg"))
                {
                    CurrentGun.ResetPose();
                }
            }
        }
    }
    public void RotateView(RectTransform knob){
        // Yaw comes from horizontal drag and pitch from vertical drag, each a tenth of the delta
        // times the sensitivity. For example, 30 px to the right at sensitivity 1 turns 3 degrees.
        fpsmen.transform.localEulerAngles = new Vector3(0,  fpsmen.transform.localEulerAngles.y + ((knob.anchoredPosition - lastLookPosition).x / 10) * LookSensitivity.value,0);
        fpsca.transform.localEulerAngles = new Vector3(fpsca.transform.localEulerAngles.x - ((knob.anchoredPosition - lastLookPosition).y / 10) * LookSensitivity.value, 0, 0);
        lastLookPosition= knob.anchoredPosition;
    }
    public void jumap(){
        // A jump starts only when neither the rise nor the fall phase is active. It rises for 20
        // physics steps, and if IsStanding it also starts the height animation upward.
        if(jump==false){
            if(juax==false){
                Speaker.PlayOneShot(jumps);
                jump = true;
                jumptim=20;
                if(IsStanding==true){
                    HeightStep=0.1f;
                    IsHeightAnimating=true;
                }
            }
        }
    }
    public void ToggleHelp(){
        if(HelpPanel.activeSelf==true){
            HelpPanel.SetActive(false);
        }else{
            HelpPanel.SetActive(true);
        }
    }
    public void Crouch(){
        // Starts growing or shrinking the controller by 0.1 per physics step. If the animation is
        // already running, it reverses direction instead.
        if(IsHeightAnimating==false){
        if(IsStanding==true){
        HeightStep=0.1f;
        IsHeightAnimating=true;
        }else{
            HeightStep=0-0.1f;
            IsHeightAnimating=true;
        }
        }else{
            HeightStep=0-HeightStep;
        }
    }
    public void TriggerAction(string action){
        if(CurrentGun!=null){
            // The pose is reset before the new flag is set, so flags don't stack. "c1" also calls
            // OnEmpty, and firez stays set until ResetFire.
            CurrentGun.ResetPose();
            CurrentGun.animator.SetBool(action,true);
            if(action=="c1"){
                CurrentGun.OnEmpty();
            }
            firez=true;
        }
    }
    /// <summary>
    /// Called from FixedUpdate while alive. Resetting timer to 0 instead of subtracting 1 drops any
    /// leftover fraction of a second.
    /// </summary>
    public void Uptime() {
        timer += Time.deltaTime; //自上一帧后，每帧经过的时间


        if (timer >= 1) {
            seconds++;
            timer = 0;
        }

        if (seconds >= 60) {
            minutes++;
            seconds = 0;
        }

        if (minutes >= 60) {
            hours++;
            minutes = 0;
        }

        if (hours >= 99) hours = 0;

        // Only arguments 1 and 2 are formatted, so hours are counted but not shown; 1 h 2 min 5 s
        // shows "02:05".
        time.text = string.Format("{1:D2}:{2:D2}", hours, minutes, seconds);
        // Each WASD key pushes the knob to ±50 on one axis. This method never recenters the knob.
        if(Input.GetKey("w")){
            StickKnob.anchoredPosition=new Vector2(StickKnob.anchoredPosition.x,50);
        }
        if(Input.GetKey("a")){
            StickKnob.anchoredPosition=new Vector2(-50,StickKnob.anchoredPosition.y);
        }
        if(Input.GetKey("s")){
            StickKnob.anchoredPosition=new Vector2(StickKnob.anchoredPosition.x,-50);
        }
        if(Input.GetKey("d")){
            StickKnob.anchoredPosition=new Vector2(50,StickKnob.anchoredPosition.y);
        }
        if(Input.GetKey(KeyCode.Space)){
            jumap();
        }

    }
    void FixedUpdate()
    {
        // Invulnerability keeps health at 100 until the tick count runs out.
        if(InvulnerableTicks>0){
            InvulnerableTicks--;
            LocalUnit.Health=100;
        }
        if(endCountdown>0){
            endCountdown--;
            if(endCountdown==0){
                fpsmen.SetActive(false);
                EndPanel.SetActive(true);
                KillText.text=kill.ToString()+"/"+DeathCount.ToString();
               // Disabling the component stops its Update and FixedUpdate, so the end panel state
               // is final.
               this.enabled=false;
               return;
            }
        }
        // && binds tighter than ||, so the count tests apply only when endCountdown is 0, but
        // ForceWin always triggers. For example, RoundLimit 5 and AmbusherCount 5 trigger once;
        // endCountdown then becomes 180, which blocks any repeat.
        if(endCountdown==0&&RoundLimit<=AmbusherCount||endCountdown==0&&RoundLimit<=DefenderCount||ForceWin==true){
            ForceWin=false;
            Debug.Log(RoundLimit);
            win.SetActive(true);
            // If the opposing team reached the limit, the falde sprite and WinSound play;
            // otherwise WinClip plays.
            if(RoundLimit<=AmbusherCount&&LocalUnit.Team=="保卫者"||RoundLimit<=DefenderCount&&LocalUnit.Team=="潜伏者"){
                win.GetComponent<Image>().sprite=falde;
                Speaker.PlayOneShot(WinSound);
            }else{
                Speaker.PlayOneShot(WinClip);
            }
            endCountdown=180;
        }else{
            if(LocalUnit==null){
            LocalUnit=fpsmen.GetComponent<Soldier>();
        }
        if(LocalUnit.Health<=0){
           
            // Shows steps elapsed since death; after 60 steps the slider reads 60.
            respawnSlider.value=180-RespawnCountdown;
            RespawnCountdown--;
            // Zoom is cleared while dead.
            main.Panels[9].SetActive(false);
            Camera.main.fieldOfView=60;
            // Mode counts are refreshed on every dead step so that eliminations register.
            if(生化.main!=null){
                生化.RefreshCounts();
            }
            if(歼灭.main!=null){
                歼灭.main.RefreshCounts();
            }
            // The mode components set DestroyOnDeath, so the player spectates a survivor instead
            // of respawning.
            if(RespawnCountdown<=0&&LocalUnit.DestroyOnDeath==true&&isSpectating==false){
                
                isSpectating=true;
                FollowRandomSurvivor();
            }
            // A respawn restores health, grants 300 invulnerable steps, reloads the SavedLoadout
            // guns and returns the player to SavedPositions[0].
            if(RespawnCountdown<=0&&LocalUnit.DestroyOnDeath==false){
                BagIcons[3].gameObject.SetActive(true);
                Panels[0].SetActive(false);
                Panels[1].SetActive(true);
                RespawnCountdown=180;
                LocalUnit.Health=100;
                InvulnerableTicks=300;
                LocalUnit.TakeDamage(0);
                MoveController.enabled=true;
                Gun.LoadGuns(SavedLoadout);
                RestorePosition(0);
            }
        }else{
        Uptime();
        
        
         Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
        RaycastHit hit;
        // The center ray names any soldier under the crosshair. If the ray hits nothing, dfname
        // keeps its previous text.
        if (Physics.Raycast(ray, out hit)){
            if(hit.transform.GetComponent<Soldier>()!=null){
                dfname.text=hit.transform.name;
            }else{
                dfname.text=string.Empty;
            }
        }
        if(IsHeightAnimating==true){
            // Height changes by HeightStep while the center shifts by -HeightStep/5. Both are
            // clamped at 0 and 2; for example, ten steps of +0.1 from 1 reach 2.
            MoveController.height=MoveController.height+HeightStep;
            MoveController.center=new Vector3(0,MoveController.center.y-HeightStep/5,0);
            if(MoveController.height>=2)
            {
                MoveController.height=2;
                MoveController.center=new Vector3(0,0,0);
                IsStanding=false;
                IsHeightAnimating=false;
            }
            if(MoveController.height<=0){
                MoveController.height=0;
                IsStanding=true;
                IsHeightAnimating=false;
            }
        }
        ApplyMovement();
        if (jump==false&&juax==false)
        {
            // Half a step of gravity is added only in non-relative mode when not jumping.
            if (RelativeMoveToggle.isOn == false)
            {
                moveDelta = moveDelta + (Physics.gravity * Time.fixedDeltaTime) / 2;
            }
        }else{
            if(jump==true){
                // Upward speed grows as jumptim falls, from 0.035 at jumptim 20 to 0.073 at
                // jumptim 1. At 0 the fall phase begins at a fixed -0.06 per step.
                moveDelta=moveDelta+new Vector3(0,0.035f+(20-jumptim)*0.002f,0);
                jumptim--;
                if(jumptim==0){
                jump=false;
                juax=true;
                }
            }else{
                moveDelta=moveDelta-new Vector3(0,0.06f,0);
            }
        }
        fpsmen.transform.position = fpsmen.transform.position + moveDelta;
        MoveController.Move(moveDelta);
        // moveDelta is cleared so the next step starts from stick input alone.
        moveDelta = Vector3.zero;
        // The radar turns with the player's yaw.
        leida.eulerAngles=new Vector3(0,0,fpsmen.transform.eulerAngles.y);
        }
        }
    }
    /// <summary>
    /// Collects every living soldier, picks one at random, shows its name and switches rendering to
    /// its camera. The previous camera is disabled: the main camera if spectatorCamera is null,
    /// otherwise the last one spectated. With no survivors, nothing changes.
    /// </summary>
    public void FollowRandomSurvivor(){
        System.Collections.ArrayList survivors=new System.Collections.ArrayList();
        foreach(Soldier x in FindObjectsOfType<Soldier>()){
            if(x.Health>0){
                survivors.Add(x);
            }
        }
        if(survivors.Count!=0){
        int pick=Random.Range(0,survivors.Count);
        Panels[6].SetActive(true);
        fps[3].text=((Soldier)(survivors[pick])).name;
        ((Soldier)(survivors[pick])).myca.clearFlags=defaultClearFlags;
        if(spectatorCamera==null){
            Camera.main.enabled=false;
        }else{
            spectatorCamera.enabled=false;
        }
        ((Soldier)(survivors[pick])).myca.enabled=true;
        spectatorCamera=((Soldier)(survivors[pick])).myca;
        }
    }
}
