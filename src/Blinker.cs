using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While on an object, shows and hides its Graphic in turn; removing it leaves the object shown.
/// </summary>
public class Blinker : MonoBehaviour
{
    // 点滅の間隔 (秒)
    public float interval = 0.5f;
    private float time;
    private Graphic graphic;

    void Awake()
    {
        graphic = GetComponent<Graphic>();
    }

    void Update()
    {
        time += Time.deltaTime;
        if (interval <= time && null != graphic)
        {
            time = 0f;
            graphic.enabled = !graphic.enabled;
        }
    }

    void OnDestroy()
    {
        if (null != graphic)
        {
            graphic.enabled = true;
        }
    }
}
