/// <summary>
/// In Start, radius becomes half the viewport width, truncated to an int. On_Move clamps a dragged
/// handle to that circle: with width 200 the radius is 100, and a handle at (120,0) becomes
/// (100,0).
/// </summary>
public class Joystick : UnityEngine.MonoBehaviour
{
    public UnityEngine.RectTransform rectT_Viewport;
    public UnityEngine.RectTransform rectT_Joy;
    public int radius;
    public UiManager uiManager;
    void Start()
    {
        radius = (int)rectT_Viewport.sizeDelta.x / 2;
    }
 
    public void On_Move(UnityEngine.RectTransform rect_)
    {
        if (rect_.anchoredPosition.magnitude>radius)
        {
            rect_.anchoredPosition = rect_.anchoredPosition.normalized * radius;
        }
    }
 
}
