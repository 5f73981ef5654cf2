/*
 * Spawns a short-lived effect wherever this object's tap gesture fires. It hooks the TapGesture's
 * Tapped event in Start and unhooks it in OnDestroy. Each tap is turned into a world point through
 * this object's Camera, and the effect prefab is instantiated there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Uniject;

using TouchScript; 
using TouchScript.Gestures;
using TouchScript.Hit;


public class TouchEffect : MonoBehaviour
{
	public GameObject Effect01;

	UIController controller; //UIコントローラー

	// Use this for initialization
	void Start () {
		this.GetComponent<TapGesture>().Tapped += TouchEvent;
	}

	void OnDestroy() 
	{
		// Removes the handler added in Start, so a destroyed object no longer receives taps.
		GetComponent<TapGesture>().Tapped -= TouchEvent;
	}

	//画面タップ用
	public void TouchEvent (object sender, System.EventArgs e)
	{
		var tap = sender as TapGesture;
		ITouchHit hit;
		tap.GetTargetHitResult(out hit);

		//エフェクト用オブジェクト情報
		Vector3 worldPosition = new Vector3 (); //ワールド座標でのタップ箇所
		GameObject effect_obj; //エフェクトオブジェクト情報

		//エフェクト生成
		worldPosition = this.GetComponent<Camera>().ScreenToWorldPoint (new Vector3 (tap.ScreenPosition.x, tap.ScreenPosition.y, 5.0f));
		// The spawn point comes from the tap's screen position placed 5 units in front of this
		// object's camera, so the component must sit on an object that has a Camera.
		effect_obj = Instantiate (Effect01, worldPosition, Quaternion.identity);
		// Each effect removes itself 0.4 seconds after it spawns.
		Destroy (effect_obj, 0.4f);

	}


}
