/*
 * ScriptableObject asset listing scene rows: camera settings, background texture, touchable
 * content, spawned prefab, room, movement conditions, and per-scene BGM name and volume.
 */
using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

public class SceneData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string scene_key;      //シーンキー
    public int scene_no;        //シーンの番号(動く先判定用)
    /// <summary>
    /// For example, height 2 and length 2 give 2*atan(0.5)/π*180 ≈ 53.13, which the int field
    /// stores as about 53.
    /// </summary>
    public int camera_fov;      //カメラのGetFovの値、Fov=(2* Mathf.Atan(高さ/2 / シーン長さ) ) / PI * 180
    public string texture_name;     //背景になっているテクスチャ
    public int camera_rotate;     //どっちを見ているか
    public string scene_content;    //シーンのコンテンツ、ここに書き込んだ画像がタッチできる範囲になる
    public string touch_prefab;     //このシーンで出現させるPrefab名
    public string prefab_pass;      //出現させるに当たっての位置
    public string room_name;      //どの部屋にいるか
    public string event_key;      //シーン移動に必要なイベントが存在した際の条件
    public string scene_decisioin_flg;    //シーン移動に必要な判定フラグ
    public string bgm_name;       //BGM名（拡張子なし）
    public float bgm_vol;       //一応個々に音調整できるように
  }

  public List<Param> list = new List<Param>();
}
