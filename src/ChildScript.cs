/*
 * On the third time the object comes into view in the bin scene, it starts the event named after
 * the object and destroys itself.
 */
using UnityEngine;

public class ChildScript : MonoBehaviour {

	private bool _isRendered;

    private bool isScene;

    /// <summary>
    /// Until this runs, isScene stays false and OnBecameVisible counts nothing.
    /// </summary>
    void SetTouchInScene(){
        if(GameData.GetInstance().SceneString != "SCENE_EXAMINATION_ROOM_BIN") {
            this.isScene = false;
        } else {
            this.isScene = true;
            
        }
    }

	void OnBecameInvisible(){
		_isRendered = false;
	}

	void OnBecameVisible(){
		if(!_isRendered && isScene) {
			display_count ++;
			if(3 <= display_count){
				GameObject.Find("Manager").GetComponent<EventController>().SetEvent(this.transform.name, true);
				GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
				Object.Destroy(this.gameObject);
			}
		}
	}

	public int display_count;
}
