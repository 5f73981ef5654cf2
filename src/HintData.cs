using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

/// <summary>
/// Hint table, one Param per hint no.
/// </summary>
public class HintData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string no;       //ヒント番号
    public string place_name = string.Empty;     //表示する場所 (空なら全部)
    /// <summary>
    /// One empty element or no entry means every scene.
    /// </summary>
    public string[] scene_name = new string[] { string.Empty };      //表示するシーン (空の要素なら全部、書かなければ全部)
    public string no_flg_name = string.Empty;      //このフラグが立ったら表示しない
    public string exist_flg_name = string.Empty;     //このフラグ(装備アイテム)があるときだけ表示
    public string title = string.Empty;      //タイトル
    public string content = string.Empty;      //内容
    /// <summary>
    /// This is text; GameData.GetHintMagatama hands it on unparsed.
    /// </summary>
    public string magatama = string.Empty;     //解放に必要な勾玉の数
  }

  public List<Param> list = new List<Param>();
}
