/*
 * Sends the tapped floor button's place name to the MapScript on its parent.
 */
using UnityEngine;

public class MapFloorScript : MonoBehaviour {

    public void PushFloorButton(string place_name)
    {
        transform.parent.GetComponent<MapScript>().MovePlace(place_name);
    }
}
