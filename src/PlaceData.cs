/*
 * ScriptableObject asset listing places, each with a key, a display name and a floor, all stored
 * as strings.
 */
using UnityEngine;
using System.Collections.Generic;          //リストを使用する際に必要

public class PlaceData : ScriptableObject {
  [System.Serializable]
  public class Param {
    public string place_key;
    public string place_name;
    public string place_floor;
  }

  public List<Param> list = new List<Param>();
}
