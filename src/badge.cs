/// <summary>
/// Plays a scripted overlay for one step. LoadStep(id) plays sounds[id], sets the sprites, loads
/// scriptFiles[id] as CRLF-separated command lines and restarts at the first line. FixedUpdate runs
/// up to two lines per physics step until a #wait sets a delay, then counts the delay down. After
/// the last line it hides all three images and marks the script finished. #point, #size and #color
/// only store values, which the next #show applies to the image it reveals.
/// </summary>
public class badge : UnityEngine.MonoBehaviour
{
    public string[] lines;
    public int delayFrames;//等待
    public UnityEngine.UI.Image[] images;
    public int currentIndex;
    public UnityEngine.RectTransform currentRect;
    public UnityEngine.Color pendingColor;
    public UnityEngine.Vector2 pendingSize;
    public UnityEngine.Vector2 pendingPoint;
    public UnityEngine.Sprite[] primarySprites;
    public UnityEngine.Sprite[] secondarySprites;
    public UnityEngine.TextAsset[] scriptFiles;
    public UnityEngine.AudioClip[] sounds;
    public UnityEngine.AudioSource audioSource;
    /// <summary>
    /// -1 means the script has not started. -2 means it has finished, which stops FixedUpdate from
    /// advancing until the next LoadStep.
    /// </summary>
    public int lineIndex=-1;
    /// <summary>
    /// Index 0 marks a pending colour, 1 a pending size and 2 a pending position.
    /// </summary>
    bool[] pendingFlags = new bool[3];

    public void LoadStep(int id)
    {
        audioSource.PlayOneShot(sounds[id]);
        images[0].sprite =primarySprites[id];
        // A null secondary sprite leaves images[2] showing its current sprite.
        if (secondarySprites[id] != null)
        {
            images[2].sprite =secondarySprites[id];
        }
        lines = scriptFiles[id].text.Split(new[] { "\r\n" }, System.StringSplitOptions.None);
        lineIndex  = -1;
        delayFrames = 0;
    }
    void FixedUpdate()
    {
        if (delayFrames == 0 && lineIndex != -2)
        {
            lineIndex++;
            if (lineIndex >= lines.Length)
            {
                images[0].gameObject.SetActive(false);
                images[1].gameObject.SetActive(false);
                images[2].gameObject.SetActive(false);
                lineIndex = -2;
                return;
            }
            RunCommand(lines[lineIndex]);
            // After a #wait the second line is not run in this step, so the delay begins counting
            // on the next one.
            if (delayFrames != 0) return;
            lineIndex++;
            if (lineIndex >= lines.Length)
            {
                images[0].gameObject.SetActive(false);
                images[1].gameObject.SetActive(false);
                images[2].gameObject.SetActive(false);
                lineIndex = -2;
                return;
            }
            RunCommand(lines[lineIndex]);
        }
        else
        {
            delayFrames--;
        }
    }



    public void RunCommand(string line)
    {
        string[] parts = line.Split(' ');
        if(parts[0]== "#show")
        {
            // Non-digits are stripped and the number is 1-based, so "img2" selects images[1].
            parts[1] = System.Text.RegularExpressions.Regex.Replace(parts[1], "[^0-9]+", string.Empty);
            currentIndex = System.Convert.ToInt16(parts[1])-1;
            currentRect = images[currentIndex].GetComponent<UnityEngine.RectTransform>();
            images[currentIndex].gameObject.SetActive(true);
            // Pending values are applied and then cleared, so they affect only this #show.
            if (pendingFlags[2])
            {
                currentRect.anchoredPosition = pendingPoint;
            }
            if (pendingFlags[1])
            {
                currentRect.sizeDelta = pendingSize;

            }
            if (pendingFlags[0])
            {
                images[currentIndex].color = pendingColor;

            }
            pendingFlags[0] = false;
            pendingFlags[1] = false;
            pendingFlags[2] = false;
        }
        if(parts[0]== "#point")
        {
            pendingPoint = ParseVector( parts[1]);
            pendingFlags[2] = true;

        }
        if(parts[0]== "#close")
        {
            images[System.Convert.ToInt16(System.Text.RegularExpressions.Regex.Replace(parts[1], "[^0-9]+", string.Empty))-1].gameObject.SetActive(false);
        }
        if(parts[0]== "#size")
        {
            pendingSize = ParseVector(parts[1]);
            pendingFlags[1] = true;
        }
        if(parts[0]== "#color")
        { 
            pendingColor = ParseColor(parts[1]);
            pendingFlags[0] = true;
        }
        if(parts[0]== "#wait")
        {
            // Converts milliseconds to frames at 60 per second: "#wait 500" gives 30 frames.
            delayFrames = System.Convert.ToInt16(parts[1]) * 60 / 1000;


        }
        
        }


    public UnityEngine.Color ParseColor(string text)
    {
        // Only the alpha comes from the text, as the fourth value over 255. "255,0,0,128" keeps
        // the current RGB and sets alpha to about 0.5. The RGB is taken from the image at
        // currentIndex when the line is parsed.
        UnityEngine.Color color = images[currentIndex].color;
        string[] parts = text.Split(',');
       color.a =    System.Convert.ToSingle(parts[3]) / 255; 
        return color;
    }

    public UnityEngine.Vector2 ParseVector(string text)
    {
        UnityEngine. Vector2 vector;
        vector = new UnityEngine.Vector2();
        string[] parts = text.Split(',');
        // Both components are parsed as 16-bit integers, so "100,-50" gives (100,-50).
        vector.x = System.Convert.ToInt16(parts[0]);
        vector.y = System.Convert.ToInt16(parts[1]);
        return vector;
    }
}
