using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

/// <summary>
/// Debug table: the flags, items and archives to preset for a scene key of the debug list.
/// </summary>
public class DBGData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string event_key;      //シーンキー
    public string[] flg_array = new string[0];     //立てるフラグ
    public string[] item_flg_array = new string[0];      //持たせるアイテム・アーカイブ
  }

  public List<Param> list = new List<Param>();
}
