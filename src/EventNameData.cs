using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

/// <summary>
/// Tappable event table, one Param per tappable object (by its name), and the texts of TEXT_ keys.
/// </summary>
public class EventNameData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string event_name;     //タッチするオブジェクト名 (TEXT_キー)
    public string[] scene_array;      //タッチできるシーン
    public string start_flg = string.Empty;     //このフラグが立っていたらタッチできる
    public string start_not_flg = string.Empty;     //このフラグ(アイテム)があったらタッチできない
    public int touch_count;       //何回目のタッチで起動するか
    public string text = string.Empty;      //TEXT_キーのテキスト
  }

  public List<Param> list = new List<Param>();
}
