using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

/// <summary>
/// Achievement table, keys "1" to "N"; 50 plus the points of the achieved ones is the clear rate.
/// </summary>
public class AchievementData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string achievement_key;      //実績キー
    public string android_id = string.Empty;     //Google Play の実績ID
    public string title = string.Empty;      //実績名
    public string point = string.Empty;      //達成率に足す点数
    public string hint = string.Empty;     //クリア画面に出すヒント
  }

  public List<Param> list = new List<Param>();
}
