/*
 * Shows a short-lived label or image that fades over 59 fixed updates and then destroys its own
 * GameObject; when Label is set it shows Message, otherwise LabelImage fades.
 */
using UnityEngine;
using UnityEngine.UI;
public class FloatingText : MonoBehaviour
{
    float framesLeft = 60;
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
        framesLeft--;
        if (Label != null)
        {
            Color color = Label.color;
            // framesLeft is a float, so this divides in floating point: after the first tick (59)
            // alpha is 194/255, about 0.76, falling to 136/255 at 1, the tick that destroys the
            // object.
            color.a = (255 - (120 - framesLeft)) / 255;
            Label.color = color;
        }
        else
        {
            Color color = LabelImage.color;
            color.a = (200 - (120 - framesLeft)) / 255;
            LabelImage.color = color;
        }
        if (framesLeft <= 1)
        {
            Destroy(gameObject);
        }
    }
}
