/*
 * Shows one floor map at a time and lets the player cycle floors. Tapping a place picks the
 * highest-numbered scene whose decision flag is set for that place.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapScript : MonoBehaviour {

    /// <summary>
    /// Floor indexes: B1 = 0, F1 = 1, F2 = 2. Prev and Next wrap across this range.
    /// </summary>
    int B1 = 0;
    int now_floor_num = 1;
    int F1 = 1;
    int F2 = 2;

    void Start()
    {
        string prefab_name = GameData.GetInstance().GetNowMapFloor();

        GameObject work = Instantiate(Resources.Load<GameObject>("Prefab/UI/MAP_" + prefab_name), Vector3.zero, Quaternion.identity);

        work.transform.SetParent(transform, false);
        work.name = "MAP_" + prefab_name;

        // Disables the button for the player's current place so it cannot be chosen.
        transform.FindChild("MAP_" + prefab_name + "/" + GameData.GetInstance().GetNowPlaceKey()).GetComponent<Button>().interactable = false;

        // A floor name other than these three keeps the default index of 1, which is F1.
        if (prefab_name.Equals("F1"))
        {
            now_floor_num = F1;
        }
        else if (prefab_name.Equals("F2"))
        {
            now_floor_num = F2;
        }
        else if (prefab_name.Equals("B1"))
        {
            now_floor_num = B1;
        }
    }

    public void PushPrevButton()
    {
        Destroy(transform.FindChild("MAP_" + GetFloorString()).gameObject);

        --now_floor_num;
        // Wraps downward: from B1, 0 - 1 = -1 < 0, so the map goes to F2.
        if (now_floor_num < B1)
        {
            now_floor_num = F2;
        }

        CreateFloorPrefab();
    }

    public void PushNextButton()
    {
        Destroy(transform.FindChild("MAP_" + GetFloorString()).gameObject);

        ++now_floor_num;
        // Wraps upward: from F2, 3 > 2, so the map goes to B1.
        if (F2 < now_floor_num)
        {
            now_floor_num = B1;
        }

        CreateFloorPrefab();
    }

    string GetFloorString()
    {
        if (F1 == now_floor_num)
        {
            return "F1";
        }
        else if (F2 == now_floor_num)
        {
            return "F2";
        }
        else if (B1 == now_floor_num)
        {
            return "B1";
        }

        // An index outside the three floors gives an empty name.
        return string.Empty;
    }

    void CreateFloorPrefab()
    {
        string prefab_name = GetFloorString();
        GameObject work = Instantiate(Resources.Load<GameObject>("Prefab/UI/MAP_" + prefab_name), Vector3.zero, Quaternion.identity);
        work.transform.SetParent(transform, false);
        work.name = "MAP_" + prefab_name;

        // The current place may be on another floor, so the check avoids a null reference.
        if (null != transform.FindChild("MAP_" + prefab_name + "/" + GameData.GetInstance().GetNowPlaceKey()))
        {
            transform.FindChild("MAP_" + prefab_name + "/" + GameData.GetInstance().GetNowPlaceKey()).GetComponent<Button>().interactable = false;
        }
    }

    public void MovePlace(string place_name)
    {
        Dictionary<int, string> place_scene_array = GameData.GetInstance().GetPlaceSceneArray(place_name);
        // Keys are sorted in descending order. For scene keys {1, 3, 5} the order is 5, 3, 1, and
        // the first flagged scene wins.
        List<int> sort_list = new List<int>(place_scene_array.Keys);
        sort_list.Sort();
        sort_list.Reverse();

        // DiagnosisPlace is set only on the first move, while it is still empty.
        if (string.Empty == GameData.GetInstance().DiagnosisPlace)
        {
            GameData.GetInstance().DiagnosisPlace = place_name;
        }

        foreach (int scene_no in sort_list)
        {
            if (GameData.GetInstance().IsSceneDecisionFlg(place_scene_array[scene_no]))
            {
                GameData.GetInstance().SceneString = place_scene_array[scene_no];
                // Stores the chosen scene and shows an interstitial ad; no scene is loaded here.
                GameObject.Find("AdfurikunUtility").GetComponent<AdfrikunScript>().ShowAdfurikunIntersAd(1);
                return;
            }
        }
    }

    void MoveScene(string scene_name)
    {
		SoundController.GetInstance().PlaySEWithVolume("28", 1f);
        GameData.GetInstance().SceneString = scene_name;
        GlobalObject.LoadLevelWithString("test", "game");
    }

    public void CloseMapPopup()
    {
        GameObject.Find("Canvas").GetComponent<UIController>().ClosePopup(true);
    }

    public void PlaySE(string se_name)
    {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1f);
    }
}
