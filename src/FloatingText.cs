using UnityEngine;
using UnityEngine.UI;
public class FloatingText : MonoBehaviour
{
    float djs = 60;
    public string Message;
    public Text Label;
    public Image LabelImage;
    public RectTransform ContentRect;
    void Start()
    {
        if (Label != null)
        {
            Label.text = Message;
            ContentRect.anchoredPosition = new Vector3(UnityEngine.Random.Range(20, 50), UnityEngine.Random.Range(-10, -50), 0);
        }
    }

    void FixedUpdate()
    {
        djs--;
        if (Label != null)
        {
            Color dk = Label.color;
            dk.a = (255 - (120 - djs)) / 255;
            Label.color = dk;
        }
        else
        {
            Color dk = LabelImage.color;
            dk.a = (200 - (120 - djs)) / 255;
            LabelImage.color = dk;
        }
        if (djs <= 1)
        {
            Destroy(gameObject);
        }
    }
}
