/// <summary>
/// Counts down fuseFrames once per physics step and plays the tick clip every 60 steps. When
/// countdownLabel is not empty, it also writes the remaining seconds to UiManager.main.fps[4]. When
/// the fuse runs out, it plays the explosion clip, deals 100 damage to every Soldier whose Team
/// differs from team, and destroys itself.
/// </summary>
public class Bomb : UnityEngine.MonoBehaviour
{
    public string team;
    public UnityEngine.AudioClip booms;
    public UnityEngine.AudioClip didi;
    UnityEngine.AudioSource audioSource;
    public int fuseFrames;
    public string countdownLabel;
    int frameCounter;
    int secondsLeft;
    void Start()
    {
        audioSource = GetComponent<UnityEngine.AudioSource>();
        // Integer division drops the remainder, so 1800 frames gives 30 seconds and 130 frames
        // gives 2.
        secondsLeft = fuseFrames / 60;

    }


    void FixedUpdate()
    {
        fuseFrames--;
        frameCounter++;
        if (frameCounter >= 60)
        {
            frameCounter = 0;
            audioSource.PlayOneShot(didi);
            if (countdownLabel != string.Empty)
            {
                secondsLeft--;
                UiManager.main.fps[4].text = countdownLabel + secondsLeft.ToString()+"秒";

            }
        }
        if (fuseFrames <= 0)
        {
            audioSource.PlayOneShot(booms);
            foreach (Soldier i in UnityEngine.GameObject.FindObjectsOfType<Soldier>() )
            {
                if (i.Team != team)
                {
                    i.TakeDamage(100);
                }
            }
            // Stops further FixedUpdate calls, because Destroy only takes effect at the end of the
            // frame.
            enabled = false;
            Destroy(this.gameObject);
        }
    }
}
