/*
 * Ending-screen buttons: one opens the share popup on the full-image canvas, and the other resets
 * game data and returns to the opening through the "Black" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShareEDScript : MonoBehaviour {
	public void PushSelect(bool flg){
		if(flg){
			GameObject obj = Instantiate (Resources.Load<GameObject> ("Prefab/Title/SharePop"), new Vector3() , Quaternion.identity);
			obj.name = "SharePop";
			// Passing false keeps the prefab's local layout relative to the canvas instead of its
			// world position.
			obj.transform.SetParent(GameObject.Find ("FullImgCanvas").transform,false);
		}else{
			// The scene string is set before AllInit, in the same order ShareScript.PushTitle
			// uses.
			GameData.GetInstance().SceneString = "SCENE_OP";//引き継ぎ用
			GameData.GetInstance().AllInit();
			GlobalObject.LoadLevelWithString("Black",string.Empty);
		}
	}
	
	//SE再生
	public void PlaySE(string se_name){
		SoundController.GetInstance().PlaySEWithVolume(se_name,1);
	}
}
