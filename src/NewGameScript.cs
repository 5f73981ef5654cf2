/*
 * Confirms or cancels a new game from the title. Confirming resets all save data and the free
 * magatama data, changes the background, and starts the game after 0.5 seconds.
 */
using UnityEngine;
using UniRx;
using System;

public class NewGameScript : MonoBehaviour {

    public void PushBtn(bool flg)
    {
        if (flg)
        {
            GameData.GetInstance().AllInit();
            GameData.GetInstance().InitFreeMagatamaData();
            GameObject.Find("TitleManager").GetComponent<TitleController>().SetBackground();
            // The delay lets the background change show before the title is torn down.
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ => { StartGame(); });
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void StartGame()
    {
        SoundController.GetInstance().StopEnvironmentalBGM();
        Destroy(GameObject.Find("TitleMain"));
        GameObject.Find("TitleManager").GetComponent<TitleController>().ActiveGameManager();
        // Destroys the popup last, after the game manager is activated.
        Destroy(gameObject);
    }

    public void PlaySE(string se_name)
    {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1f);
    }
}
