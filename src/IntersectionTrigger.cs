/*
 * Relays trigger contacts to SnappingUnits: entry by a trigger collider sets intersecting, and any
 * exit clears it.
 */
using UnityEngine;

public class IntersectionTrigger : MonoBehaviour {

  private SnappingUnits snappingScript;
  private GameObject Target_Object;
  private bool Check_Flag;

  /// <summary>
  /// Call this before any trigger event fires; otherwise snappingScript is null.
  /// </summary>
  public void SetSnappingScript(SnappingUnits script){
    snappingScript = script;
  }

  void OnTriggerEnter(Collider other) {   //　他オブジェクトがTriggerに侵入したタイミングで実行

    if (other.isTrigger) {
      Debug.Log ("AAA");
      snappingScript.SetIntersecting (true);
    }
  }

  void OnTriggerExit(Collider other) // 他オブジェクトがTriggerから出たタイミングで実行
  {
    Debug.Log ("CCC");
    snappingScript.SetIntersecting (false);
  }
}
