/*
 * Save-state record whose field initialisers are the defaults for a fresh game: currency counters,
 * progress values, the current scene and equipped item, audio and vibration toggles, and
 * string-keyed bool maps for flags, items, archive entries, hints, read files and achievements.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;
public class SaveData
{
    public int free_magatama;
    public int pay_magatama;
    // メールデータ
    public int mail_no;
    public DateTime ads_time;
    public int clear_count;

    public string scene = "SCENE_OP";
    public string set_item = string.Empty;

    public bool isBGM = true;
    public bool isSE = true;
    public bool isVIBRATE = true;

    public string diagnosisPlace = string.Empty;

    /// <summary>
    /// Every map starts empty rather than null on a new instance.
    /// </summary>
    public Dictionary<string, bool> event_flg_data = new Dictionary<string, bool>();

    public Dictionary<string, bool> has_item_data = new Dictionary<string, bool>();

    public Dictionary<string, bool> has_archive_data = new Dictionary<string, bool>();

    public Dictionary<string, bool> used_hint = new Dictionary<string, bool>();

    public Dictionary<string, bool> read_file = new Dictionary<string, bool>();

    public Dictionary<string, bool> is_achievement = new Dictionary<string, bool>();

    public bool isDisplayAds = true;
}
