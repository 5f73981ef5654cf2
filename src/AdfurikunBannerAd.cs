/*
 * Serializable banner-ad settings: screen position, transition style, visibility and per-platform
 * app IDs; it holds data only and has no behaviour.
 */
using UnityEngine;
using System;

[Serializable]
public class AdfurikunBannerAd {

  /// <summary>
  /// The explicit enum numbers keep serialized values stable if entries are reordered or new ones
  /// are inserted.
  /// </summary>
  public enum Position {
    TOP = 0,
    BOTTOM = 1
  }

  public enum AndroidTransition {
    NOTHING = 0, // 指定しない
    RANDOM = 1, // ランダムで選出
    SLIDE_FROM_RIGHT = 2,   // スライドで右から切り替えます。
    SLIDE_FROM_LEFT = 3,    // スライドで左から切り替えます。
    SLIDE_FROM_TOP = 4,   // スライドで上から切り替えます。
    SLIDE_FROM_BOTTOM = 5,  // スライドで下から切り替えます。
    FADEIN_FADEOUT = 6    // フェードイン・フェードアウト
  }

  // 表示位置
  public Position position;

  // クロスフェード方法
  public AndroidTransition transition;

  // 表示状態
  public bool visible;

  // iPhone
  public string iPhoneAppID;
  // Android
  public string androidAppID;
}
