/*
 * Plays ambient sound effects at random intervals that depend on the current place in GameData.
 * Start seeds the countdown, and Update counts it down each frame. When the countdown runs out,
 * Update sets the next delay (SetRundomSec, or a fixed 60 seconds in the Lobby) and then PlaySound
 * picks a clip for the place.
 */
using UnityEngine;

public class RandomSoundManager : MonoBehaviour
{
	public float sec;
    // Use this for initialization
    void Start()
	{
		SetRundomSec();
     }
	
	// Update is called once per frame
	void Update()
	{
		// A negative sec stops the countdown, so setting this public field below zero from outside
		// pauses the sounds. A sec of exactly zero still counts down and fires on the next frame.
		if (0 <= sec){
			sec -= Time.deltaTime;

			if (sec <= 0){
				sec = -1;
				// The next delay is set before the sound plays. In the Lobby, the first delay from
				// Start is 10 seconds and each later one is 60. For example, with sec at 0.01 and
				// a 0.02 frame, sec drops to -0.01 and is reset in the same frame.
				if (GameData.GetInstance().GetNowPlaceKey().Equals("Lobby")){
					sec = 60;
				} else{
					SetRundomSec();
				}
				PlaySound();
			}
		}
	}
	

	private void SetRundomSec()
	{
		if (GameData.GetInstance().GetNowPlaceKey().Equals("Lobby")) {
			// Range with equal bounds returns that bound, so this is always 10 seconds.
			sec = UnityEngine.Random.Range (10f, 10f);
		} else if (GameData.GetInstance().GetEventFlg("FLG_MORTUARY_LIGHT_ON")) {
			sec = UnityEngine.Random.Range (15f, 30f);
		} else {
			sec = UnityEngine.Random.Range (30f, 60f);
		}
	}

	private void PlaySound()
	{
		Debug.Log("Place " + GameData.GetInstance().GetNowPlaceKey());
		if (GameData.GetInstance().GetNowPlaceKey().Equals("HospitalRoom")){
			// The int overload of Range excludes its upper bound, so this gives 0 or 1. Places not
			// listed below play nothing.
			int no = UnityEngine.Random.Range (0, 2);
			if (no == 0){
				SoundController.GetInstance().PlayRandumSEWithVolume("144", 0.3f);
			} else {
				SoundController.GetInstance().PlayRandumSEWithVolume("37", 0.3f);
			}
		} else if (GameData.GetInstance().GetNowPlaceKey().Equals("ExaminationRoom")) {
			int no = UnityEngine.Random.Range (0, 3);
			if (no == 0){
				SoundController.GetInstance().PlayRandumSEWithVolume("145", 0.3f);
			} else if (no == 1){
				SoundController.GetInstance().PlayRandumSEWithVolume("90", 0.1f);
			} else {
				SoundController.GetInstance().PlayRandumSEWithVolume("146", 0.3f);
			}
		} else if (GameData.GetInstance().GetNowPlaceKey().Equals("OpeRoom")) {
			int no = UnityEngine.Random.Range (0, 3);
			if (no == 0){
				SoundController.GetInstance().PlayRandumSEWithVolume("13", 0.1f);
			} else if (no == 1){
				SoundController.GetInstance().PlayRandumSEWithVolume("9", 0.1f);
			} else {
				SoundController.GetInstance().PlayRandumSEWithVolume("147", 0.3f);
			}
		} else if (GameData.GetInstance().GetNowPlaceKey().Equals("StaffRoom")) {
			SoundController.GetInstance().PlayRandumSEWithVolume("17", 0.1f);
		} else if (GameData.GetInstance().GetNowPlaceKey().Equals("Mortuary")) {
			int no = UnityEngine.Random.Range (0, 2);
			if (no == 0){
				SoundController.GetInstance().PlayRandumSEWithVolume("148", 0.3f);
			} else {
				SoundController.GetInstance().PlayRandumSEWithVolume("106", 0.1f);
			}
		} else if (GameData.GetInstance().GetNowPlaceKey().Equals("Lobby")) {
			SoundController.GetInstance().PlayRandumSEWithVolume("15", 0.15f);
		} else if (GameData.GetInstance().GetNowPlaceKey().Equals("WC")) {
			int no = UnityEngine.Random.Range (0, 2);
			if (no == 0){
				SoundController.GetInstance().PlayRandumSEWithVolume("144", 0.3f);
			} else {
				SoundController.GetInstance().PlayRandumSEWithVolume("149", 0.1f);
			}
		}
	}
}
