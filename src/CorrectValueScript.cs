/*
 * Checks the puzzle: if each child carrying SnappingUnits reports its correct position (children
 * without it are skipped), it sets the clear flag, submits an achievement and starts the end event
 * through the Manager object.
 */
using UnityEngine;

public class CorrectValueScript : MonoBehaviour {
  [SerializeField]
  private GameObject canvas;
  public bool dragObject = false;

  public void CheckCorrect(){
    // Once the flag is set, calls return at once and the clear steps don't repeat.
    if (GameData.GetInstance().GetEventFlg ("FLG_MORTUARY_CLEAR_PUZZLE")) {
      return;
    }
    bool isCorrect = true;
    foreach (Transform child in transform) {
      if ((null != child.gameObject.GetComponent<SnappingUnits>())
      && !child.gameObject.GetComponent<SnappingUnits>().IsCollectPosition ()) {
        isCorrect = false;
        break;
      }
    }
    if (isCorrect) {
            GameData.GetInstance().SetEventFlg("FLG_MORTUARY_CLEAR_PUZZLE");
            GameObject.Find ("Manager").GetComponent<EventController> ().SubmitAchievementInNotEvent ("11");
            GameObject.Find("Manager").GetComponent<EventController>().SetEvent("EVENT_PUZZLE_END", false);
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
    } else {
      Debug.Log ("NGNGNG");
    }
  }
}
