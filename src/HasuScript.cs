/*
 * Swings one object about its X axis between fixed angles, and counts swings made by tilting the
 * device to start a lamp-fall event. Start caches the object's Euler angles. Update then does one
 * of three things: it reacts to the space key, steers X from the device's horizontal tilt, or lets
 * X drift by itself. It writes only X back; Y and Z stay as cached. OnWillRenderObject sets a flag
 * when the main camera draws the object, and Update clears it at its end, so space and tilt input
 * are ignored unless the object was last drawn.
 */
using UnityEngine;

public class HasuScript : MonoBehaviour {

    [SerializeField]
    private GameObject RotateObject;
    private float x = 0;
    private float y = 0;
    private float z = 0;
    public float ySpeed = 250f;
    /// <summary>
    /// Despite their names, these two limits are compared against x, inside the 210 to 330 range
    /// that ClampAngle keeps it in.
    /// </summary>
    public float yMinLimit = 230f;
    public float yMaxLimit = 310f;
    private bool flg = false;
    private bool end_flg = false;
    private bool _isRendered = false;
    private int max_count = 0;
    /// <summary>
    /// Records the side of the last limit reached: 0 before any, LEFT after reaching yMaxLimit,
    /// RIGHT after reaching yMinLimit.
    /// </summary>
    private int accele_way = 0;
    private int LEFT = 1;
    private int RIGHT = 2;

    void Start () {
        x = RotateObject.transform.eulerAngles.x;
        y = RotateObject.transform.eulerAngles.y;
        z = RotateObject.transform.eulerAngles.z;
    }

    void Update () {

        if (Input.GetKeyDown("space"))
        { 
            if (!_isRendered) {
                return ;
            }
            if (GameData.GetInstance().GetEventFlg("FLG_LAMP_KEY"))
            {
                return;
            }
            end_flg = true;
            GameObject.Find("Manager").GetComponent<EventController>().SetEvent("EVENT_LAMP_FALL_KEY",false);
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
        } 
        else if (0.2f < Input.acceleration.x || Input.acceleration.x < -0.2f )
        {
            if (!_isRendered)
            {
                return;
            }
            // Tilt beyond ±0.2 moves x against the tilt; at acceleration.x 0.5 and a 0.02 s frame,
            // x falls by 1 degree.
            x -= 100 * Time.deltaTime * Input.acceleration.x;
            x = ClampAngle(x, 210, 330);
        
            if (yMaxLimit <= x) {
                flg = false;
            } else if (x <= yMinLimit) {
                flg = true;
            }

            // max_count rises only when x reaches the opposite limit from last time, so reaching
            // 310, then 230, then 310 gives a count of 3 and starts the event below.
            if (yMaxLimit <= x)
            {
                if (accele_way == 0)
                {
                    accele_way = LEFT;
                    max_count++;
                }
                else if (RIGHT == accele_way)
                {
                    max_count++;
                    accele_way = LEFT;
                }
            }
            else if (x <= yMinLimit)
            {
                if (accele_way == 0)
                {
                    accele_way = RIGHT;
                    max_count++;
                }
                else if (LEFT == accele_way)
                {
                    max_count++;
                    accele_way = RIGHT;
                }
            }

            if (2 < max_count && !GameData.GetInstance().GetEventFlg("FLG_LAMP_KEY"))
            {
                end_flg = true;
                GameObject.Find("Manager").GetComponent<EventController>().SetEvent("EVENT_LAMP_FALL_KEY", false);
                GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            }

            Quaternion rotation = Quaternion.Euler(x, y, z);
            RotateObject.transform.rotation = rotation;
        }
        else
        {
            // Without tilt, x drifts at 5 degrees per second, but a frame that starts at or past a
            // limit moves it at 100 per second back toward the middle.
            if (yMaxLimit <= x)
            {
                ySpeed = 100f;
            }
            else if (x <= yMinLimit)
            {
                ySpeed = 100f;
            }
            else
            {
                ySpeed = 5f;
            }

            if (flg) {
                x += ySpeed * Time.deltaTime;
            } else {
                x -= ySpeed * Time.deltaTime;
            }
            x = ClampAngle(x, 210, 330);
        
            if (yMaxLimit <= x) {
                flg = false;
            } else if (x <= yMinLimit) {
                flg = true;
            }

            Quaternion rotation = Quaternion.Euler(x, y, z);
            RotateObject.transform.rotation = rotation;
        }
        _isRendered = false;
    }
 
     /// <summary>
     /// Wraps by at most one turn when the angle is beyond ±360, then clamps; a start angle of 0
     /// becomes 210 on the first frame.
     /// </summary>
     private float ClampAngle (float angle, float min, float max) {
         if (angle < -360)
             angle += 360;
         if (angle > 360)
             angle -= 360;
         return Mathf.Clamp (angle, min, max);
     }

    void OnWillRenderObject()
    {
        if (Camera.current.tag != "MainCamera") {
            return;
        }
        _isRendered = true;
    }
}
