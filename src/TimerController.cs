using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Turns adverts back on once RECOVERY_TIME (900 seconds, fifteen minutes) has passed since the
/// last advert.
/// </summary>
public class TimerController : MonoBehaviour
{
	private float RECOVERY_TIME = 900f;
	private float second;
	private float start_time;
	public bool isCalculate;
	
	// Use this for initialization
	void Start ()
	{
		start_time = Time.time;

		CalculateRocoveryTime();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!isCalculate){
			return;
		}

		// -1 marks the recovery as done, so the flags are set once per cycle until SetRecoveryTime
		// restarts it.
		if(second != -1){
			second = Time.time - start_time;
			
			if(RECOVERY_TIME < second){
				GameData.GetInstance().IsDisplayAds = true;
				GameData.GetInstance().IsDisplayAdsPop =true;
				second = -1;
			}
		}
	}

	public void SetRecoveryTime()
	{
		start_time = Time.time;
		second = Time.time - start_time;
	}

	public void CalculateRocoveryTime()
	{
		// Measured from the stored advert time in wall-clock time, so time spent with the app
		// closed also counts.
		second = (float)(DateTime.Now - GameData.GetInstance().ADsTime).TotalSeconds;
		// Update counts on from this, so only the rest of the 900 seconds is waited.
		start_time = Time.time - second;
		if(RECOVERY_TIME < second){
			
			GameData.GetInstance().IsDisplayAds = true;
			GameData.GetInstance().IsDisplayAdsPop =true;
			second = -1;
		}
		isCalculate = true;
	}
}
