using UnityEngine;

/// <summary>
/// Shows the interstitial ad, then goes on with what waits for it: 1 the map's move, 2 closing the
/// popup, 0 nothing.
/// </summary>
public class AdfrikunScript : MonoBehaviour
{
    public void ShowAdfurikunIntersAd(int no)
    {
        // 広告が閉じたら続きを行う
        AdfurikunInterstitial.Show(() => OnIntersAdClose(no));
    }

    private void OnIntersAdClose(int no)
    {
        if (1 == no)
        {
            // MapScript.MoveScene は private なので SendMessage で呼ぶ
            GameObject.Find("MapPop").SendMessage("MoveScene", GameData.GetInstance().SceneString);
        }
        else if (2 == no)
        {
            GameObject.Find("Canvas").GetComponent<UIController>().ClosePopupAfterAds();
        }
    }
}
