/*
 * Fires the ghost event once, when this object becomes visible after the ghost flag is set and
 * before the end flag.
 */
using UnityEngine;

public class OpeRoomGhostView : MonoBehaviour 
{
    void OnBecameVisible()
    {
        Debug.Log("OnBecameVisible");
        if (GameData.GetInstance().GetEventFlg("FLG_OPE_ROOM_BED_GHOST") && !GameData.GetInstance().GetEventFlg("FLG_OPE_ROOM_BED_GHOST_END"))
        {
            // The event is named after this GameObject.
            GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, false);
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            Destroy(GameObject.Find("View/Lamp"));
            // Removing the lamp and this object stops the event from firing again.
            Destroy(gameObject);
        }
    }
}
