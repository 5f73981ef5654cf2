/*
 * Drives the header UI. Start subscribes to GameData so that tagged buttons follow CanPushUIFlg
 * and the ads object follows IsDisplayAds. The Push methods keep at most one popup open, tracked
 * in OpenPopup by name, and pressing the same button again closes it. ClosePopup may show an
 * interstitial first, and ClosePopupAfterAds then destroys the popup and restores touch after 0.1
 * s. Closing the item popup can also start a place-bound item event through SetUserItemIcon.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using System.Xml.Serialization;

public class UIController : MonoBehaviour
{
    [SerializeField]
    private GameObject SetItemIcon;
    [SerializeField]
    private GameObject MapButton;
    [SerializeField]
    private GameObject Header;

    [SerializeField]
    private GameObject Ads;

    private GameObject OpenPopup;
    private string BTN_ITEM = "ItemPop";
    private string BTN_ARCHIVE = "ArchivePop";
    private string BTN_MAP = "MapPop";
    private string BTN_HINT = "HintPop";
    private string BTN_CONFIG = "ConfigPop";
    private string used_item = string.Empty;

    private bool isTouchFlg = true;

    GameObject[] uiButtons;

    GoogleAnalyticsV4 analytics;

    /// <summary>
    /// DisplayHeader calls this again, so each call rescans the buttons and adds another pair of
    /// subscriptions.
    /// </summary>
    void Start()
    {
        
        // データ集計用
        analytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();

        // Captured once; FindGameObjectsWithTag returns only active objects, so buttons inactive
        // or created later are not toggled.
        uiButtons = GameObject.FindGameObjectsWithTag("UIButton");

        // ObserveEveryValueChanged polls every frame, emitting the current value first and then on
        // each change.
        GameData.GetInstance()
                    .ObserveEveryValueChanged(x => x.CanPushUIFlg)
                    .Subscribe(_ =>
                    {
                        if (GameData.GetInstance().CanPushUIFlg)
                        {
                            foreach (var button in uiButtons)
                            {
                                // A destroyed button compares equal to null through Unity's
                                // overload, so stale entries are skipped.
                                if (null != button && null != button.GetComponent<Button>())
                                {
                                    button.GetComponent<Button>().interactable = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (var button in uiButtons)
                            {
                                if (null != button && null != button.GetComponent<Button>())
                                {
                                    UnityEngine.Debug.Log("name:" + button.name);
                                    button.GetComponent<Button>().interactable = false;
                                }
                            }
                        }
                    }).AddTo(this);

        GameData.GetInstance()
                    .ObserveEveryValueChanged(x => x.IsDisplayAds)
                    .Subscribe(_ =>
                    {
                        if (GameData.GetInstance().IsDisplayAds)
                        {
                            Ads.SetActive(true);
                        }
                        else
                        {
                            Ads.SetActive(false);
                        }
                    }).AddTo(this);
        
    }
    public void UndisplayMapButton()
    {
        MapButton.SetActive(false);
    }

    /// <summary>
    /// 既に表示されているものかどうか
    /// </summary>
    bool CheckCreateHeaderPopup(string btn_name)
    {
        if (!GameData.GetInstance().CanPushUIFlg)
        {
            return false;
        }
        // Set only after the CanPushUIFlg check, so every later return, true or false, leaves
        // touch disabled until ClosePopupAfterAds restores it.
        GameData.GetInstance().CanTouchFlg = false;
        // Each branch returns false only when the open popup has the same name as the pressed one,
        // and those names are assigned by the Push methods. For example, with ItemPop open,
        // pressing the map button falls through, destroys ItemPop and returns true.
        if (BTN_ITEM == btn_name)
        {
            if (null != OpenPopup && OpenPopup.name.Equals(BTN_ITEM))
            {
                return false;
            }
        }
        else if (BTN_ARCHIVE == btn_name)
        {
            if (null != OpenPopup && OpenPopup.name.Equals(BTN_ARCHIVE))
            {
                return false;
            }
        }
        else if (BTN_MAP == btn_name)
        {
            if (null != OpenPopup && OpenPopup.name.Equals(BTN_MAP))
            {
                return false;
            }
        }
        else if (BTN_HINT == btn_name)
        {
            if (null != OpenPopup && OpenPopup.name.Equals(BTN_HINT))
            {
                return false;
            }
        }
        else if (BTN_CONFIG == btn_name)
        {
            if (null != OpenPopup && OpenPopup.name.Equals(BTN_CONFIG))
            {
                return false;
            }
        }

        if (null != OpenPopup)
        {
            // Destroying any other popup here keeps only one open at a time.
            Destroy(OpenPopup);
        }
        OpenPopup = null;

        return true;
    }
    public void PushItem()
    {
        // False means the item popup is already open or UI input is off, so the press closes it.
        // If an item event started, ClosePopup(false) skips the ad and leaves CanTouchFlg false.
        if (!CheckCreateHeaderPopup(BTN_ITEM))
        {
            if (!SetUserItemIcon())
            {
                ClosePopup();
            }
            else
            {
                ClosePopup(false);
            }
            return;
        }
        // Snapshot of the equipped item at opening, read later by SetUserItemIcon's fallback.
        used_item = GameData.GetInstance().SetItem;
        GameObject popup = Instantiate(Resources.Load<GameObject>("Prefab/ItemPop"), Vector3.zero, Quaternion.identity);
		popup.transform.SetParent(transform, false);
        popup.name = BTN_ITEM;
        // Fixes the popup as the third child, which sets its draw order among this object's other
        // children.
        popup.transform.SetSiblingIndex(2);
        OpenPopup = popup;

        CheckAdsPop();
    }
    /// <summary>
    /// 世相記録
    /// </summary>
    public void PushArchive()
    {
        if (!CheckCreateHeaderPopup(BTN_ARCHIVE))
        {
           ClosePopup();
            return;
        }
        GameData.GetInstance().CanTouchFlg = false;
        GameObject popup = Instantiate(Resources.Load<GameObject>("Prefab/ArchivePop"), Vector3.zero, Quaternion.identity);
		popup.transform.SetParent(transform, false);
        popup.name = BTN_ARCHIVE;
        popup.transform.SetSiblingIndex(2);
        OpenPopup = popup;


        CheckAdsPop();
    }

    public void PushMap()
    {
        if (!CheckCreateHeaderPopup(BTN_MAP))
        {
            ClosePopup();
            return;
        }
        GameData.GetInstance().CanTouchFlg = false;

        // Reverses UpdateUI("MAP"): the blinker is removed and the Animator runs again.
        MapButton.RemoveComponent<Blinker>();
        var anim = MapButton.GetComponent<Animator>();
        anim.enabled = true;
        GameObject popup = Instantiate(Resources.Load<GameObject>("Prefab/UI/MapPop"), Vector3.zero, Quaternion.identity);
		popup.transform.SetParent(transform, false);
        popup.name = BTN_MAP;
        popup.transform.SetSiblingIndex(2);
        OpenPopup = popup;

        CheckAdsPop();
    }

    public void PushHint()
    {
        if (!CheckCreateHeaderPopup(BTN_HINT))
        {
            ClosePopup();
            return;
        }
        GameData.GetInstance().CanTouchFlg = false;
        GameObject popup = Instantiate(Resources.Load<GameObject>("Prefab/UI/HintPop"), Vector3.zero, Quaternion.identity);
		popup.transform.SetParent(transform, false);
        popup.name = BTN_HINT;
        popup.transform.SetSiblingIndex(2);
        OpenPopup = popup;

        CheckAdsPop();
    }

    public void PushConfig()
    {
        if (!CheckCreateHeaderPopup(BTN_CONFIG))
        {
            ClosePopup();
            return;
        }
        GameData.GetInstance().CanTouchFlg = false;
        GameObject popup = Instantiate(Resources.Load<GameObject>("Prefab/UI/ConfigPop"), Vector3.zero, Quaternion.identity);
		popup.transform.SetParent(transform, false);
        popup.name = BTN_CONFIG;
        popup.transform.SetSiblingIndex(2);
        OpenPopup = popup;

        CheckAdsPop();
    }

    public void PushAds()
    {
        // The analytics hit is sent before the reward video is requested.
        analytics.LogEvent(new EventHitBuilder()
                             .SetEventCategory("MovieAds")
                             .SetEventAction("PlayAds")
                             .SetEventLabel("Header Ads")
                             .SetEventValue(1));

        GameObject.Find("UnityAds").GetComponent<UnityAdsScript>().ShowRewardVideo();
    }

    public bool SetUserItemIcon()
    {
        // With nothing equipped the icon is hidden, and no event is checked for the current item.
        if (string.Empty == GameData.GetInstance().SetItem)
        {
            SetItemIcon.SetActive(false);
        }
        else
        {
            // The icon is looked up as "icon_" plus the item key, first in the item sheet and then
            // in item2. With SetItem "key", the sprite searched for is "icon_key"; if neither
            // sheet has it, the sprite becomes null.
            Sprite[] sprites = Resources.LoadAll<Sprite>("img/item/item");
            if (null == Array.Find(sprites, sprite => sprite.name.Equals("icon_" + GameData.GetInstance().SetItem)))
            {
                sprites = Resources.LoadAll<Sprite>("img/item/item2");
            }
            SetItemIcon.transform.FindChild("Item").gameObject.GetComponent<Image>().sprite = Array.Find(sprites, sprite => sprite.name.Equals("icon_" + GameData.GetInstance().SetItem));
            SetItemIcon.SetActive(true);
        }

         if (string.Empty != GameData.GetInstance().SetItem &&
             null != GameData.GetInstance().GetItemUseEvent(GameData.GetInstance().SetItem))
         {
             foreach (var item in GameData.GetInstance().GetItemUseEvent(GameData.GetInstance().SetItem))
             {
                 // Each use-event entry splits on '+' into event key and place key, and entries
                 // with fewer than two parts are skipped. For "EV_A+PLACE_1", event EV_A starts
                 // only when the current place key is PLACE_1.
                 string[] event_info = item.Split('+');
                 if (event_info.Length < 2)
                 {
                     continue;
                 }
                 if (GameData.GetInstance().GetNowPlaceKey().Equals(event_info[1]))
                 {
                     // SetEvent must come before StartEvent; the first matching entry wins and the
                     // method returns true.
                     GameObject.Find("Manager").GetComponent<EventController>().SetEvent(event_info[0], false);
                     GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
                     return true;
                 }

             }
         }

        Debug.Log("used_item:" + used_item);
        
         // Fallback to the item equipped when the popup opened, for when the player unequipped it
         // inside; one used up since then (a DELETE_ITEM row) has no use left.
         if (string.Empty != used_item &&
             null != used_item && 
             GameData.GetInstance().GetItem(used_item) &&
             null != GameData.GetInstance().GetItemUseEvent(used_item)) 
         {
             foreach (var item in GameData.GetInstance().GetItemUseEvent(used_item))
             {
                 string[] event_info = item.Split('+');
                 if (event_info.Length < 2)
                 {
                     continue;
                 }
                 if (GameData.GetInstance().GetNowPlaceKey().Equals(event_info[1]))
                 {
                     Debug.Log("event_info[0]:"+event_info[0]);
                     GameObject.Find("Manager").GetComponent<EventController>().SetEvent(event_info[0], false);
                     GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
                     return true;
                 }

             }
         }
        // False means no event started, and PushItem then closes with the ad path.
        return false;
    }

    /// <summary>
    /// With flg true an interstitial ad is shown first; AdfrikunScript calls ClosePopupAfterAds
    /// when it closes, and isTouchFlg carries the choice over to it.
    /// </summary>
    public void ClosePopup(bool flg = true)
    {
        // Stored because on the ad path ClosePopupAfterAds runs later, called by the ad script.
        isTouchFlg = flg;

        if (flg)
        {
            GameObject.Find("AdfurikunUtility").GetComponent<AdfrikunScript>().ShowAdfurikunIntersAd(2);
        }
        else
        {
            ClosePopupAfterAds();
        }
    }

    public void ClosePopupAfterAds()
    {

        if (null != OpenPopup)
        {
            Destroy(OpenPopup);
        }
        OpenPopup = null;
        if (isTouchFlg)
        {
            // The Timer subscription is not tied to this object, so touch comes back after 0.1 s
            // even if the header is gone by then.
            Observable.Timer(TimeSpan.FromSeconds(0.1f))
                      .Subscribe(_ =>
                      {
                          GameData.GetInstance().CanTouchFlg = true;
                      });
        }
        // Reset so that a direct call to ClosePopupAfterAds defaults to restoring touch.
        isTouchFlg = true;
    }

    public void UpdateUI(string key)
    {
        // Only the "MAP" key has an effect; it shows the map button blinking with its Animator
        // paused until PushMap.
        if (key.Equals("MAP"))
        {
            MapButton.SetActive(true);
            MapButton.AddComponent<Blinker>();
            var anim = MapButton.GetComponent<Animator>();
            anim.enabled = false;
        }
    }

    public void ChangeMapBtn(bool isEnable)
    {
        // No-op until the FLG_STAFF_ROOM_MAP event flag is set, so the map button cannot appear
        // earlier through this method.
        if (!GameData.GetInstance().GetEventFlg("FLG_STAFF_ROOM_MAP"))
        {
            return;
        }
        if (isEnable)
        {
            MapButton.SetActive(true);
        }
        else
        {
            MapButton.SetActive(false);
        }
    }

    public bool isOpenUI()
    {
        // Unity's null overload makes a destroyed popup count as closed here as well.
        if (null == OpenPopup)
        {
            return false;
        }
        return true;
    }

    public void PlaySE(string se_name)
    {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1.0f);
    }

    public void DisplayHeader()
    {
        Header.SetActive(true);
        // Rerunning Start rescans the buttons and subscribes again, on top of the existing
        // subscriptions.
        Start();
    }

    public void NotActive()
    {
        SetItemIcon.SetActive(false);
    }

    void CheckAdsPop()
    {
        // No ads popup appears before the FLG_EXAMINATION_DOOR_OPEN flag is set.
        if (!GameData.GetInstance().GetEventFlg("FLG_EXAMINATION_DOOR_OPEN"))
        {
            return;
        }


        if (GameData.GetInstance().IsDisplayAdsPop)
        {
            GameObject adspop = Instantiate(Resources.Load<GameObject>("Prefab/UI/AdsPop"), Vector3.zero, Quaternion.identity);
            adspop.transform.SetParent(transform, false);
            // Cleared after one display, so later popups add no ads popup until IsDisplayAdsPop is
            // set true again.
            GameData.GetInstance().IsDisplayAdsPop = false;
        }
    }

    /// <summary>
    /// Opens the hint popup just as PushHint does, but without CheckAdsPop, so no ads popup
    /// follows.
    /// </summary>
    public void DisplayStore()
    {


        if (!CheckCreateHeaderPopup(BTN_HINT))
        {
            ClosePopup();
            return;
        }
        GameData.GetInstance().CanTouchFlg = false;
        GameObject popup = Instantiate(Resources.Load<GameObject>("Prefab/UI/HintPop"), Vector3.zero, Quaternion.identity);
		popup.transform.SetParent(transform, false);
        popup.name = BTN_HINT;
        popup.transform.SetSiblingIndex(2);
        OpenPopup = popup;

    }
}
