/// <summary>
/// Destroys its GameObject when time, decremented every FixedUpdate, reaches exactly zero.
/// </summary>
public class Lifetime : UnityEngine.MonoBehaviour
{
    public int time;

    void FixedUpdate()
    {
        time--;
        if (time == 0)
        {
            Destroy(this.gameObject);
        }
    }
}
