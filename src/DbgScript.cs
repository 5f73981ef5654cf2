/*
 * Builds the debug scene list: SetList shows the scroll view, indexes SceneData rows by scene_key,
 * and adds one prefab entry per key, wiring its DbgListBtn and label so that a tap jumps to that
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DbgScript : MonoBehaviour
{
    [SerializeField]
    private RectTransform prefab; // List要素のプレハブを設定するフィールド
    [SerializeField]
    private GameObject scroll; // Scroll要素を設定するフィールド

    public void SetList()
    {
        this.scroll.SetActive(true);

        SceneData scenedata = Resources.Load<SceneData>("Xml/Data/SceneData");

        Dictionary<string, SceneData.Param> scene_dic = new Dictionary<string, SceneData.Param>();

        foreach (var data in scenedata.list)
        {
            // Dictionary.Add throws on a repeated scene_key, so each key must appear only once in
            // SceneData.
            scene_dic.Add(data.scene_key, data);
        }

        foreach (var key in scene_dic.Keys)
        {
            //prefab(onj) 生成
            RectTransform item = Instantiate<RectTransform>(this.prefab);
            //生成したObj(item)をscroll(親) のcontentに設定
            item.SetParent(this.scroll.transform.FindChild("Content").transform, false);
            item.GetComponent<DbgListBtn>().scene_key = key;
            Text txt = item.GetComponentInChildren<Text>();
            txt.text = scene_dic[key].scene_content;
        }
    }
}
