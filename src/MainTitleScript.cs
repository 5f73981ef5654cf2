/*
 * Handles the title screen buttons: start, new game, settings, links, achievements and share.
 * Popups are instantiated from Resources and parented under FullImgCanvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainTitleScript : MonoBehaviour {

    public void PushStart()
    {
        Animator animator = GetComponent<Animator>();
        // Only plays the end animation; the switch to the game happens in StartGame.
        animator.Play("Anim_title_end", 0, 0f);
    }

    public void StartGame()
    {
        // Stops the title sound, removes TitleMain, then hands control to TitleController.
        SoundController.GetInstance().StopEnvironmentalBGM();
        Destroy(GameObject.Find("TitleMain"));
        GameObject.Find("TitleManager").GetComponent<TitleController>().ActiveGameManager();
    }

    public void PushNewGame()
    {
        GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefab/Title/NewGamePop"), Vector3.zero, Quaternion.identity);
        prefab.name = "NewGamePop";
        prefab.transform.SetParent(GameObject.Find("FullImgCanvas").transform, false);
    }

    public void PushConfig()
    {
        GameObject work = Instantiate(Resources.Load<GameObject>("Prefab/UI/ConfigPop"), Vector3.zero, Quaternion.identity);
        work.transform.SetParent(GameObject.Find("FullImgCanvas").transform, false);
        work.name = "ConfigPop";
    }

    public void PushPotalSite()
    {
        Application.OpenURL("http://portal.example/portal/public/index/?from=horror");
    }

    public void PushAchievement()
    {
        // Connects to Google Play Games first if needed, then opens the achievements UI.
        if (GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED)
        {
            GooglePlayConnection.Instance.Connect();
        }
        GooglePlayManager.Instance.ShowAchievementsUI();
    }

    public void PushShare()
    {
        GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefab/Title/SharePop"), Vector3.zero, Quaternion.identity);
        prefab.name = "SharePop";
        prefab.transform.SetParent(GameObject.Find("FullImgCanvas").transform, false);
    }

    public void PushLink()
    {
        Application.OpenURL("market://details?id=YOUR_APP_ID");
    }

    public void PlaySE(string se_name)
    {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1f);
    }
}
