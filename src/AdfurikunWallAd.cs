/*
 * Serializable wall-ad settings: a background theme choice plus iPhone and Android app IDs.
 */
using UnityEngine;
using System;

[Serializable]
public class AdfurikunWallAd {

  public enum WallAdTheme{
    RANDOM = 0,
    DARK = 1,
    LIGHT = 2
  }

  // 背景画像のテーマ
  public WallAdTheme theme;

  // iPhone
  public string iPhoneAppID;
  // Android
  public string androidAppID;
}
