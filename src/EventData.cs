using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

/// <summary>
/// Event script table: the rows of one event_key run in order of no (from 1).
/// </summary>
public class EventData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string event_key;      //イベントキー
    public int no;        //イベント内の順番
    public string event_content = string.Empty;    //行の種類 (define.EVE_*)
    public string content = string.Empty;      //内容
    public string other = string.Empty;      //補足
  }

  public List<Param> list = new List<Param>();
}
