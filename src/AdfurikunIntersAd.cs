/*
 * Serializable interstitial-ad settings: display frequency and maximum count, per-platform app
 * IDs, and the texts that differ between platforms.
 */
using UnityEngine;
using System;

[Serializable]
public class AdfurikunIntersAd {

  // 表示頻度
  public int frequency;

  // 最大表示回数
  public int max;

  // iPhone
  public string iPhoneAppID;
  // Android
  public string androidAppID;

  // iPhone, Androidの差分
  public string titleBarText;
  public string intersadButtonName;
  public string customButtonName;
}
