/*
 * Drives a three-color code panel. Its prev and next buttons move the red, green and blue dials
 * between 0 and 10 and slide the matching marker. The SET button compares the three values with
 * two codes. Every button first passes CheckPower, which needs the mortuary light flag and shuts
 * the panel once the mannequin code has succeeded. A correct mannequin code reveals the key, and a
 * second code briefly shows EventDisplay and grants achievements.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using Uniject;

using UniRx;
using TouchScript; 
using TouchScript.Gestures;
using TouchScript.Hit;


public class XControlView : MonoBehaviour
{
	//SerializedFieldがいいらしい
	[SerializeField] GameObject RedMemory;
	[SerializeField] GameObject GreenMemory;
	[SerializeField] GameObject BlueMemory;
	[SerializeField] GameObject Key;
    [SerializeField] private GameObject EventDisplay;

	/// <summary>
	/// Dial values start at 0, and the buttons keep them from 0 to 10.
	/// </summary>
	private int red_mem;
	private int green_mem;
	private int blue_mem;

	/// <summary>
	/// Returns false without feedback once the mannequin code is solved. With the light off, it
	/// plays a sound and shows the no-power text before returning false.
	/// </summary>
	bool CheckPower ()
	{
		if (GameData.GetInstance ().GetEventFlg ("FLG_X_CONTROLL_MANNEQUIN")) {
			return false;
		}

		if (!GameData.GetInstance().GetEventFlg("FLG_MORTUARY_LIGHT_ON"))
		{
			SoundController.GetInstance().PlaySEWithVolume("53",0.5f);
			GameObject.Find("Manager").GetComponent<EventController>().SetEvent("TEXT_X_CONTROLL_NOT_POWER",false);
			GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
		}
		//電源が入っているかチェック
		return GameData.GetInstance().GetEventFlg("FLG_MORTUARY_LIGHT_ON");
	}

	//デクリメントボタン
	public void PushPrevButton(string color)
	{
		//動きがない場合は何もしない
		if (!CheckPower())
		{
			return;
		}
		// The click plays even at a limit, or when the color isn't exactly Red, Green or Blue,
		// though nothing moves then.
		SoundController.GetInstance().PlaySEWithVolume("55",1);
		//ボタンによって処理を変える
		//赤
		if (color.Equals("Red"))
		{
			if (0 < red_mem) {
				red_mem--;
				// Marker x is -204 plus 41 per step: 0 gives -204, 4 gives -40, 10 gives 206.
				RedMemory.transform.SetLocalPositionX(-204 + (41 * red_mem));
			}
		}
		//緑
		else if(color.Equals("Green"))
		{
			if (0 < green_mem) {
				green_mem--;
				GreenMemory.transform.SetLocalPositionX(-204 + (41 * green_mem));
			}
		}
		//青
		else if(color.Equals("Blue"))
		{
			if (0 < blue_mem) {
				blue_mem--;
				BlueMemory.transform.SetLocalPositionX(-204 + (41 * blue_mem));
			}
		}
	}

	//インクリメントボタン
	public void PushNextButton(string color)
	{
		//動きがない場合は何もしない
		if (!CheckPower())
		{
			return;
		}
		SoundController.GetInstance().PlaySEWithVolume("55",1);
		//ボタンによって処理を変える
		//赤
		if (color.Equals("Red"))
		{
			// 10 is the upper limit, matching the 0 floor of the prev button.
			if (red_mem < 10) {
				red_mem++;
				RedMemory.transform.SetLocalPositionX(-204 + (41 * red_mem));
			}
		}
		//緑
		else if(color.Equals("Green"))
		{
			if (green_mem < 10) {
				green_mem++;
				GreenMemory.transform.SetLocalPositionX(-204 + (41 * green_mem));
			}
		}
		//青
		else if(color.Equals("Blue"))
		{
			if (blue_mem < 10) {
				blue_mem++;
				BlueMemory.transform.SetLocalPositionX(-204 + (41 * blue_mem));
			}
		}
	}

	//SETボタン
	public void PushDecision()
	{
		//動きがない場合は何もしない
		if (!CheckPower())
		{
			return;
		}
		Animator anim = GetComponent<Animator>();
		// Restarts the press animation from its first frame on every SET.
		anim.Play("Anim_x_controll", 0, 0.0f);

		SoundController.GetInstance().PlaySEWithVolume("57",1);
		//旧式の場合
		if (red_mem == 4 && green_mem == 7 && blue_mem == 2) {
			//マネキンを設置していた場合
			if (GameData.GetInstance ().GetEventFlg ("FLG_MANNEQUIN_PUT")) {
				// This runs only for 4-7-2 with the mannequin placed. Without the mannequin, 4-7-2
				// does nothing more and does not even hide EventDisplay.
				Key.SetActive (true);
				// Once this flag is set, CheckPower rejects all later presses, which locks the
				// panel.
				GameData.GetInstance ().SetEventFlg ("FLG_X_CONTROLL_MANNEQUIN");
				// The completion text follows one second after the key appears.
				Observable.Timer(System.TimeSpan.FromSeconds(1.0f)).Subscribe(_ =>
				{
					DisplayCompleteMsg();
				});
			}
		}
		//新式の場合
		else if (red_mem == 5 && green_mem == 2 && blue_mem == 1) {
			// The 5-2-1 code can repeat, so each entry shows EventDisplay for 3 seconds and
			// submits the achievements again.
			EventDisplay.SetActive(true);
			//mocap起動音
			SoundController.GetInstance().PlaySEWithVolume("22",1);
			Observable.Timer(System.TimeSpan.FromSeconds(3.0f)).Subscribe(_ =>
				{
					EventDisplay.SetActive(false);
				});
			//アチーブメント
			GameObject.Find("Manager").GetComponent<EventController>().SetAchievementInNotEvent("4");
			GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("5");
			// When vibration is enabled, both the Unity and the plugin vibration fire.
			if (GameData.GetInstance().IsVIBRATE)
			{
				Handheld.Vibrate ();
				VibrateScript.vibrate(1);
			}
		}
		//コードが間違っていた場合
		else
		{
			// Any other combination hides EventDisplay in case an earlier 5-2-1 left it showing.
			EventDisplay.SetActive(false);
		}
	}

	/// <summary>
	/// Queues the completion text on the Manager's EventController and starts it.
	/// </summary>
	void DisplayCompleteMsg()
	{
		GameObject.Find("Manager").GetComponent<EventController>().SetEvent("TEXT_X_CONTROLL_COMPLETE", false);
		GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
	}
}
