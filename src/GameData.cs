/*
 * Holds the game's progress and its data tables in one object that is built when first asked for.
 * Building it loads the tables from Resources into dictionaries keyed by their key column. It then
 * reads the save JSON, or starts a fresh SaveData with the free magatama, and adds a false entry
 * for each table key the save lacks. Every setter of saved state rewrites the whole save file at
 * once, so callers never save by hand. The touch and UI locks and the ad flags live only in
 * memory. Most lookups of keys absent from a table return an empty string, null, zero or false
 * instead of throwing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using LitJson;

/// <summary>
/// The game's state: progress and settings kept in a SaveData, saved with LitJson under
/// Application.persistentDataPath + "/SaveData/" whenever they change and read back on the first
/// GetInstance; the input locks and ad flags are for the run only. Also reads the data tables.
/// </summary>
public class GameData
{
    // 新しいセーブの無料勾玉の数
    public const int FIRST_FREE_MAGATAMA = 3;

    /// <summary>
    /// Built on the first GetInstance and kept afterwards, so the tables and the save are read once
    /// per process.
    /// </summary>
    private static GameData instance;

    /// <summary>
    /// All persistent progress and settings; Save serializes this whole object, not just the field
    /// that changed.
    /// </summary>
    private SaveData save;

    /// <summary>
    /// Keyed by scene_key; when a key repeats in the table, the last row wins because rows are
    /// assigned by indexer.
    /// </summary>
    private Dictionary<string, SceneData.Param> scene_dic = new Dictionary<string, SceneData.Param>();
    /// <summary>
    /// Kept as the table's list and searched in order, so the first matching place is the one used.
    /// </summary>
    private List<PlaceData.Param> place_list = new List<PlaceData.Param>();
    private Dictionary<string, ItemData.Param> item_dic = new Dictionary<string, ItemData.Param>();
    private Dictionary<string, EventNameData.Param> event_name_dic = new Dictionary<string, EventNameData.Param>();
    private Dictionary<string, HintData.Param> hint_dic = new Dictionary<string, HintData.Param>();
    private Dictionary<string, AchievementData.Param> achievement_dic = new Dictionary<string, AchievementData.Param>();

    // 起動中だけの値
    public bool CanTouchFlg { get; set; } = true;
    /// <summary>
    /// These flags and CanTouchFlg are not in SaveData, so each launch starts with touch and UI
    /// input allowed and both ad flags false.
    /// </summary>
    public bool CanPushUIFlg { get; set; } = true;
    public bool IsDisplayAdsPop { get; set; }
    public bool IsAds { get; set; }

    /// <summary>
    /// The first call does all the table loading and the save read, taking the save from wherever
    /// persistentDataPath points at that moment.
    /// </summary>
    public static GameData GetInstance()
    {
        if (null == instance)
        {
            instance = new GameData();
        }
        return instance;
    }

    private GameData()
    {
        // Scenes, items, event names, hints and achievements are keyed by their key column, with a
        // repeated key keeping its last row; places stay a plain list.
        foreach (var p in Resources.Load<SceneData>("Xml/Data/SceneData").list) { scene_dic[p.scene_key] = p; }
        place_list = Resources.Load<PlaceData>("Xml/Data/PlaceData").list;
        foreach (var p in Resources.Load<ItemData>("Xml/Data/ItemData").list) { item_dic[p.item_key] = p; }
        foreach (var p in Resources.Load<EventNameData>("Xml/Data/EventNameData").list) { event_name_dic[p.event_name] = p; }
        foreach (var p in Resources.Load<HintData>("Xml/Data/HintData").list) { hint_dic[p.no] = p; }
        foreach (var p in Resources.Load<AchievementData>("Xml/Data/AchievementData").list) { achievement_dic[p.achievement_key] = p; }

        string path = SavePath();
        if (File.Exists(path))
        {
            // A stored file replaces the defaults wholesale; dictionary entries it lacks are
            // filled in below.
            save = JsonMapper.ToObject<SaveData>(File.ReadAllText(path));
        }
        else
        {
            save = new SaveData();
            // Only a brand-new save gets the free magatama; a loaded save keeps its own counts.
            save.free_magatama = FIRST_FREE_MAGATAMA;
        }
        // 表にある物は全部「まだ」として持つ (すべて集めた判定のため)
        foreach (string key in item_dic.Keys)
        {
            // Keys beginning with archive go to the archive flags and all others to the item
            // flags, e.g. archive_01 goes to has_archive_data and key_01 to has_item_data.
            Dictionary<string, bool> dic = key.StartsWith("archive") ? save.has_archive_data : save.has_item_data;
            // Saved values are kept and only absent keys are added as false, so code that walks
            // these dictionaries, such as the records popup, sees every table key.
            if (!dic.ContainsKey(key)) { dic[key] = false; }
        }
        // Same fill for hints and achievements; nothing is written here, so the added entries
        // reach disk with the next save.
        foreach (string key in hint_dic.Keys) { if (!save.used_hint.ContainsKey(key)) { save.used_hint[key] = false; } }
        foreach (string key in achievement_dic.Keys) { if (!save.is_achievement.ContainsKey(key)) { save.is_achievement[key] = false; } }
    }

    private static string SavePath()
    {
        // The path is rebuilt on each call from persistentDataPath.
        return Application.persistentDataPath + "/SaveData/SaveData.json";
    }

    private void Save()
    {
        // Creates the folder when absent, then writes the whole save as JSON, replacing the
        // previous file.
        Directory.CreateDirectory(Application.persistentDataPath + "/SaveData/");
        File.WriteAllText(SavePath(), JsonMapper.ToJson(save));
    }

    // ---- セーブする値 ----
    public string SceneString { get { return save.scene; } set { save.scene = value; Save(); } }
    /// <summary>
    /// Each setter changes one save field and writes the file at once, so setting several values in
    /// a row writes the file once per value.
    /// </summary>
    public string SetItem { get { return save.set_item; } set { save.set_item = value; Save(); } }
    public string DiagnosisPlace { get { return save.diagnosisPlace; } set { save.diagnosisPlace = value; Save(); } }
    public bool IsBGM { get { return save.isBGM; } set { save.isBGM = value; Save(); } }
    public bool IsSE { get { return save.isSE; } set { save.isSE = value; Save(); } }
    public bool IsVIBRATE { get { return save.isVIBRATE; } set { save.isVIBRATE = value; Save(); } }
    public int MailNo { get { return save.mail_no; } set { save.mail_no = value; Save(); } }
    public int ClearCount { get { return save.clear_count; } set { save.clear_count = value; Save(); } }
    public System.DateTime ADsTime { get { return save.ads_time; } set { save.ads_time = value; Save(); } }
    public bool IsDisplayAds { get { return save.isDisplayAds; } set { save.isDisplayAds = value; Save(); } }

    /// <summary>
    /// 新しいゲーム: 進行だけ消す。設定・勾玉・解放したヒント・実績・クリア回数・広告時間は残す
    /// </summary>
    public void AllInit()
    {
        // The scene goes back to the opening scene key. Item and archive keys are kept with false,
        // so the table-key fill still holds.
        save.scene = "SCENE_OP";
        save.set_item = string.Empty;
        save.diagnosisPlace = string.Empty;
        save.mail_no = 0;
        save.event_flg_data.Clear();
        ResetAll(save.has_item_data);
        ResetAll(save.has_archive_data);
        Save();
    }

    private static bool IsOn(Dictionary<string, bool> dic, string key)
    {
        bool flg;
        // True only for a non-null key that is present and set; null and unknown keys read as
        // false rather than throwing.
        return null != key && dic.TryGetValue(key, out flg) && flg;
    }

    private static void ResetAll(Dictionary<string, bool> dic)
    {
        // Walks a copy of the keys so the dictionary is not changed under its own enumerator.
        foreach (string key in new List<string>(dic.Keys)) { dic[key] = false; }
    }

    // ---- シーンと場所 ----
    public Dictionary<string, SceneData.Param> GetSceneDic()
    {
        // The live dictionary is returned, so a caller's change affects every later lookup.
        return scene_dic;
    }

    private PlaceData.Param GetNowPlace()
    {
        SceneData.Param scene;
        // With no scene saved, or with one absent from the table, the result is null, which the
        // two getters below turn into empty strings.
        if (null == SceneString || !scene_dic.TryGetValue(SceneString, out scene))
        {
            return null;
        }
        // A place is matched by the scene's room_name against place_name; the first match in table
        // order is used.
        return place_list.Find(p => p.place_name == scene.room_name);
    }

    public string GetNowPlaceKey()
    {
        PlaceData.Param place = GetNowPlace();
        return null == place ? string.Empty : place.place_key;
    }

    public string GetNowMapFloor()
    {
        PlaceData.Param place = GetNowPlace();
        return null == place ? string.Empty : place.place_floor;
    }

    /// <summary>
    /// その場所のシーン: scene_no → scene_key
    /// </summary>
    public Dictionary<int, string> GetPlaceSceneArray(string place_key)
    {
        Dictionary<int, string> result = new Dictionary<int, string>();
        // An unknown place key gives an empty map, not null.
        PlaceData.Param place = place_list.Find(p => p.place_key == place_key);
        if (null == place)
        {
            return result;
        }
        foreach (SceneData.Param scene in scene_dic.Values)
        {
            // When two scenes of one room share a scene_no, only the first one met is kept.
            if (scene.room_name == place.place_name && !result.ContainsKey(scene.scene_no))
            {
                result.Add(scene.scene_no, scene.scene_key);
            }
        }
        return result;
    }

    public bool IsSceneDecisionFlg(string scene_key)
    {
        SceneData.Param scene;
        if (!scene_dic.TryGetValue(scene_key, out scene))
        {
            return false;
        }
        // A scene with no decision flag always counts as decided; otherwise the named event flag
        // decides, e.g. an unset flag gives false.
        return string.IsNullOrEmpty(scene.scene_decisioin_flg) || GetEventFlg(scene.scene_decisioin_flg);
    }

    // ---- フラグ ----
    public bool GetEventFlg(string key)
    {
        return IsOn(save.event_flg_data, key);
    }

    public void SetEventFlg(string key)
    {
        // Flags are only ever set to true here; InitFlgData and AllInit clear them by emptying the
        // whole set.
        save.event_flg_data[key] = true;
        Save();
    }

    public void InitFlgData()
    {
        save.event_flg_data.Clear();
        Save();
    }

    // ---- タッチするイベント ----
    public string[] GetEventScene(string name)
    {
        EventNameData.Param param;
        // Null both for unknown names and for events with no scene list, so callers test for null
        // only.
        if (!event_name_dic.TryGetValue(name, out param) || null == param.scene_array || 0 == param.scene_array.Length)
        {
            return null;
        }
        return param.scene_array;
    }

    public string GetStartEventFlg(string name)
    {
        EventNameData.Param param;
        // An empty string for unknown names or for a row with no flag value.
        return event_name_dic.TryGetValue(name, out param) && null != param.start_flg ? param.start_flg : string.Empty;
    }

    public string GetStartEventNotFlg(string name)
    {
        EventNameData.Param param;
        return event_name_dic.TryGetValue(name, out param) && null != param.start_not_flg ? param.start_not_flg : string.Empty;
    }

    public int GetEventTouchCount(string name)
    {
        EventNameData.Param param;
        // Zero for names that are not in the table.
        return event_name_dic.TryGetValue(name, out param) ? param.touch_count : 0;
    }

    public string GetTextEventContext(string key)
    {
        EventNameData.Param param;
        return event_name_dic.TryGetValue(key, out param) && null != param.text ? param.text : string.Empty;
    }

    // ---- アイテム ----
    private ItemData.Param GetItemParam(string key)
    {
        ItemData.Param param;
        // A null key is checked first because Dictionary.TryGetValue throws on null.
        return null != key && item_dic.TryGetValue(key, out param) ? param : null;
    }

    public bool GetItem(string key)
    {
        return IsOn(save.has_item_data, key);
    }

    public void SetItemGet(string key)
    {
        // A key that is not in the table is added too and is kept in the save from then on.
        save.has_item_data[key] = true;
        Save();
    }

    public void DeleteItem(string key)
    {
        // Sets the flag to false rather than removing it, so the key stays present.
        save.has_item_data[key] = false;
        Save();
    }

    public Dictionary<string, bool> GetItemDic()
    {
        // The live save dictionary, not a copy.
        return save.has_item_data;
    }

    /// <summary>
    /// アイテムとアーカイブを全部持っていない状態に
    /// </summary>
    public void InitItemData()
    {
        ResetAll(save.has_item_data);
        ResetAll(save.has_archive_data);
        Save();
    }

    public string GetItemDetailName(string key)
    {
        ItemData.Param param = GetItemParam(key);
        return null == param || null == param.item_name ? string.Empty : param.item_name;
    }

    public string GetItemDetailContext(string key)
    {
        ItemData.Param param = GetItemParam(key);
        return null == param || null == param.item_content ? string.Empty : param.item_content;
    }

    /// <summary>
    /// "イベント+場所" の一覧
    /// </summary>
    public string[] GetItemUseEvent(string key)
    {
        ItemData.Param param = GetItemParam(key);
        // Null both for unknown keys and for items without a list.
        return null == param ? null : param.use_event_array;
    }

    public string GetMatchItemKey(string key)
    {
        ItemData.Param param = GetItemParam(key);
        return null == param || null == param.match_item ? string.Empty : param.match_item;
    }

    public string GetMatchedItemName(string key)
    {
        ItemData.Param param = GetItemParam(key);
        return null == param || null == param.matched_item_name ? string.Empty : param.matched_item_name;
    }

    public bool isDeleteMatchedItem(string key)
    {
        ItemData.Param param = GetItemParam(key);
        // False for unknown keys.
        return null != param && param.isDeleteInMatch;
    }

    public string GetMatchItemEvent(string key)
    {
        ItemData.Param param = GetItemParam(key);
        return null == param || null == param.match_event ? string.Empty : param.match_event;
    }

    // ---- アーカイブ ----
    public bool GetArchive(string key)
    {
        return IsOn(save.has_archive_data, key);
    }

    public void SetArchiveGet(string key)
    {
        // A key set here gets an icon the next time the records popup builds its grid, even if the
        // key is absent from the item table.
        save.has_archive_data[key] = true;
        Save();
    }

    public Dictionary<string, bool> GetHasArchiveDic()
    {
        return save.has_archive_data;
    }

    // ---- 勾玉 (無料と有料は別々に数える) ----
    public int GetAllMagatama()
    {
        // Free and paid counts are stored apart; only their sum is shown to spenders.
        return save.free_magatama + save.pay_magatama;
    }

    public void AddFreeMagatama(int count)
    {
        save.free_magatama += count;
        Save();
    }

    public void AddPayMagatama(int count)
    {
        save.pay_magatama += count;
        Save();
    }

    /// <summary>
    /// 無料から先に使う。持っている数より多ければ使わない
    /// </summary>
    public void ReduceMagatama(int count)
    {
        // When the total is short, nothing is taken and nothing is reported, so a caller cannot
        // tell from this call whether anything was spent.
        if (GetAllMagatama() < count)
        {
            return;
        }
        // Example: free 2, paid 5, count 4 takes 2 free, leaving 0, and 2 paid, leaving 3.
        int free = System.Math.Min(save.free_magatama, count);
        save.free_magatama -= free;
        save.pay_magatama -= count - free;
        Save();
    }

    public int GetPayMagatama()
    {
        return save.pay_magatama;
    }

    public void SetPayMagatama(int count)
    {
        // Overwrites the paid count rather than adding to it; the free count is untouched.
        save.pay_magatama = count;
        Save();
    }

    public void InitFreeMagatamaData()
    {
        // Puts the free count back to the new-save amount, whatever it was before.
        save.free_magatama = FIRST_FREE_MAGATAMA;
        Save();
    }

    // ---- ヒント ----
    public Dictionary<string, HintData.Param> GetHintDic()
    {
        return hint_dic;
    }

    private HintData.Param GetHintParam(string no)
    {
        HintData.Param param;
        // A null number is checked first because Dictionary.TryGetValue throws on null.
        return null != no && hint_dic.TryGetValue(no, out param) ? param : null;
    }

    public string GetHintTitle(string no)
    {
        HintData.Param param = GetHintParam(no);
        // An unknown number gives an empty string; a row's own title is returned as it stands.
        return null == param ? string.Empty : param.title;
    }

    public string GetHintContent(string no)
    {
        HintData.Param param = GetHintParam(no);
        return null == param ? string.Empty : param.content;
    }

    public string GetHintMagatama(string no)
    {
        HintData.Param param = GetHintParam(no);
        return null == param ? string.Empty : param.magatama;
    }

    public bool IsHintRelease(string no)
    {
        // Hints are unlocked one number at a time; unknown numbers read as locked.
        return IsOn(save.used_hint, no);
    }

    public void SetHintRelease(string no)
    {
        // Once unlocked, a hint stays unlocked, since AllInit and InitItemData leave used_hint
        // alone.
        save.used_hint[no] = true;
        Save();
    }

    /// <summary>
    /// 全ヒントの解放状態
    /// </summary>
    public Dictionary<string, bool> SetHintReleaseDic()
    {
        // Returns the live flag dictionary and changes nothing.
        return save.used_hint;
    }

    // ---- 実績 ----
    public Dictionary<string, AchievementData.Param> GetAchievementDic()
    {
        return achievement_dic;
    }

    public bool IsAchievement(string key)
    {
        return IsOn(save.is_achievement, key);
    }

    /// <summary>
    /// 取っていなかった実績だけフラグを立てて、ゲーム内に表示する
    /// </summary>
    public void SetAchievement(string key)
    {
        AchievementData.Param param;
        // Null, unknown or already earned keys return before any save, so each achievement's popup
        // appears at most once.
        if (null == key || !achievement_dic.TryGetValue(key, out param) || IsAchievement(key))
        {
            return;
        }
        save.is_achievement[key] = true;
        Save();

        // The flag was saved before this, so the earned state is kept even when no popup can be
        // shown.
        Debug.Log("実績解除:" + param.title);
        GameObject prefab = Resources.Load<GameObject>("Prefab/UI/Achievement");
        GameObject canvas = GameObject.Find("Canvas");
        // With no prefab or no Canvas in the scene, the log line is the only sign.
        if (null != prefab && null != canvas)
        {
            GameObject popup = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            // Named so that it can be found as Canvas/Achievement.
            popup.name = "Achievement";
            popup.transform.SetParent(canvas.transform, false);
            // The title goes into the first Text found in the popup's hierarchy.
            popup.GetComponentInChildren<Text>().text = param.title;
        }
    }

    public string GetAndroidAchievementID(string key)
    {
        AchievementData.Param param;
        // An empty string for null or unknown keys; otherwise the row's android_id is returned as
        // it stands.
        return null != key && achievement_dic.TryGetValue(key, out param) ? param.android_id : string.Empty;
    }
}
