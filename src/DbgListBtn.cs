/*
 * Debug list button that jumps straight to a scene: PushButton stores scene_key as the current
 * scene, wipes flag and item state and the equipped item, replays every DBGData row whose
 * event_key matches, then stops environmental BGM and loads the level last.
 */
using UnityEngine;
using UnityEngine.UI;

public class DbgListBtn : MonoBehaviour {

    public string scene_key;
    public void PushButton()
    {

        GameData.GetInstance().SceneString = scene_key;

        GameData.GetInstance().InitFlgData();
        GameData.GetInstance().InitItemData();
        GameData.GetInstance().SetItem = string.Empty;

        var dbgdata = Resources.Load<DBGData>("Xml/Data/DBGData");

        foreach (var data in dbgdata.list)
        {
            if (scene_key.Equals(data.event_key))
            {
                for (int i = 0; i < data.flg_array.Length; i++)
                {
                    GameData.GetInstance().SetEventFlg(data.flg_array[i]);
                }

                for (int i = 0; i < data.item_flg_array.Length; i++)
                {
                    // Entries starting with "archive" go to the archive set, other non-empty
                    // entries become owned items, and empty entries are skipped.
                    if (data.item_flg_array[i].StartsWith("archive"))
                    {
                        GameData.GetInstance().SetArchiveGet(data.item_flg_array[i]);
                    }
                    else if(string.Empty != data.item_flg_array[i])
                    {
                        GameData.GetInstance().SetItemGet(data.item_flg_array[i]);
                    }
                }
            }
        }
        SoundController.GetInstance().StopEnvironmentalBGM();
        GlobalObject.LoadLevelWithString("test", "game");
    }
}
