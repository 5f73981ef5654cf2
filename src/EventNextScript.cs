/*
 * On start, advances the Manager's EventController by calling SetEventNo.
 */
using UnityEngine;

public class EventNextScript : MonoBehaviour {
	void Start () {
		GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
	}
}
