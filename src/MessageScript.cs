/*
 * Hides the message only while UI input is allowed.
 */
using UnityEngine;

public class MessageScript : MonoBehaviour {

    public void NotActiveMessage()
    {
        if (GameData.GetInstance().CanPushUIFlg)
        {
            gameObject.SetActive(false);
        }
    }
}
