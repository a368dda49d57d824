/// <summary>
/// Each frame moves rectPlayer by a tenth of the joystick handle offset. A handle at (50,0) moves
/// it 5 units per frame.
/// </summary>
public class ShiYong_YaoGan : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEngine.RectTransform rectPlayer;   // 读取出玩家物体的 位置属性
    [UnityEngine.SerializeField]
    private Joystick yaoGan_C;   // 读取出摇杆脚本的 到达位置属性
    void Update()
    {
        rectPlayer.anchoredPosition += yaoGan_C.rectT_Joy.anchoredPosition / 10;
    }
}
