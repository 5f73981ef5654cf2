/*
 * Re-enables UI input, then loads the title through GlobalObject.
 */
using UnityEngine;

public class LoadScript : MonoBehaviour {

	void Start () {
        GameData.GetInstance().CanPushUIFlg = true;

        GlobalObject.LoadLevelWithString("test", "title");
	}

}
