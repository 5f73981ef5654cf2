/*
 * Re-enables touch and UI input in GameData, then destroys its own game object; PlaySE plays a
 * named sound at full volume.
 */
using UnityEngine;

public class BlindfoldScript : MonoBehaviour {

	/// <summary>
	/// 画面から消える
	/// </summary>
	public void DestroyObject(){
        Debug.Log("DestroyObject");
        GameData.GetInstance().CanTouchFlg = true;
        GameData.GetInstance().CanPushUIFlg = true;
        Destroy(this.gameObject);
    }

    public void PlaySE(string se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1.0f);
    }
}
