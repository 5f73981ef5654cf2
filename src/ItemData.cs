/*
 * ScriptableObject asset holding item rows; each row has a key, names, a use-event array, an
 * optional combination partner with its result name, a delete-on-match flag and a follow-up event.
 */
using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

public class ItemData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string item_key;       // 取得するアイテムID
    public string item_content;       // 取得アイテム名
    public string item_name;        //取得アイテム名
    public string[] use_event_array;     // 必要アイテム
    public string match_item;       // 組み合わせアイテム
    public string matched_item_name;      // 組み合わせ後アイテム名
    public bool isDeleteInMatch;   // 組み合わせ後、アイテムを消すかどうか
    public string match_event;      // 必要アイテム消費後に

  }

  public List<Param> list = new List<Param>();
}
