/*
 * Drives an item-list popup: it builds a grid of icons for owned items, shows details for the
 * tapped one, and runs a two-step combine flow. The isUse flag switches between normal mode, where
 * a selection can be stored in GameData.SetItem, and combine mode, entered through PushItemMatch.
 * In combine mode match_item_key holds the first item and select_item_key the chosen partner. A
 * second PushItemMatch asks GameData whether the pair combines, grants the result, may delete the
 * inputs or start an event, then rebuilds the icons and shows MatchEnd. PushItemUse and
 * PushBackInMatch lead back to normal mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ItemScript : MonoBehaviour {

    [SerializeField]
    GameObject ItemListBack;

    [SerializeField]
    GameObject ItemBtn;

    [SerializeField]
    GameObject ItemDetail;

    [SerializeField]
    GameObject MatchDetail;

    [SerializeField]
    GameObject MatchEnd;

    /// <summary>
    /// Key of the selected icon; empty means nothing is selected. SelectItem resets this icon's
    /// tint to white before handling a new tap.
    /// </summary>
    string select_item_key = string.Empty;
    /// <summary>
    /// First item of a combine, kept while select_item_key picks its partner; empty outside combine
    /// mode.
    /// </summary>
    string match_item_key = string.Empty;
    /// <summary>
    /// True in normal mode, false while combining; most methods branch on it.
    /// </summary>
    bool isUse = true;

	/// <summary>
	/// Icons are created first because FindChild locates them by the item key used as their name.
	/// </summary>
	void Start () {
        CreateItemIcon();

        if (string.Empty != GameData.GetInstance().SetItem)
        {
            ItemListBack.transform.FindChild(GameData.GetInstance().SetItem).GetComponent<ItemIconScript>().PushItemIcon();
        }
	}

    void CreateItemIcon()
    {
        // Counts only owned items, so unowned ones leave no gap in the grid.
        int count = 0;
        foreach (var key in GameData.GetInstance().GetItemDic().Keys)
        {
            // A true value in the item dictionary marks the item as owned.
            if (GameData.GetInstance().GetItemDic()[key])
            {
                GameObject work = Instantiate(Resources.Load<GameObject>("Prefab/ItemIcon"), Vector3.zero, Quaternion.identity);
                work.transform.SetParent(ItemListBack.transform, false);
                // Item sprites live on two sheets; if "icon_" plus the key is not on the first,
                // the second is used.
                Sprite[] sprite = Resources.LoadAll<Sprite>("img/item/item");

                if (null == Array.Find(sprite, s => s.name.Equals("icon_" + key)))
                {
                    sprite = Resources.LoadAll<Sprite>("img/item/item2");
                }

                work.GetComponent<Image>().sprite = Array.Find(sprite, s => s.name.Equals("icon_" + key));
                // Five columns, 131 apart; rows 130 apart, using integer division. For count 7:
                // column 2 and row 1, giving x = -264 + 262 = -2 and y = 67 - 130 = -63.
                work.GetComponent<RectTransform>().SetLocalPosition(-264f + 131f * (count % 5), 67f - count / 5 * 130f);
                // Naming the icon by its key is what lets the other methods find it with
                // FindChild(key).
                work.name = key;
                ++count;
            }
        }
    }

    public void SelectItem(string item_name)
    {
        MatchEnd.SetActive(false);

        // Clears the old highlight before the selection changes.
        if (string.Empty != select_item_key)
        {
            ItemListBack.transform.FindChild(select_item_key).GetComponent<Image>().color = Color.white;
        }

        // Tapping the selected icon again deselects it. In normal mode this also clears the stored
        // item and hides the details; in combine mode it only clears the partner preview and
        // disables Match.
        if (item_name.Equals(select_item_key))
        {
            if (isUse)
            {
                select_item_key = string.Empty;
                GameData.GetInstance().SetItem = string.Empty;
                ItemDetail.SetActive(false);
                ItemBtn.SetActive(false);
            }
            else
            {
                select_item_key = string.Empty;
                MatchDetail.transform.FindChild("After/Image").GetComponent<Image>().enabled = false;
                MatchDetail.transform.FindChild("After/Text").GetComponent<Text>().enabled = false;
                MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = false;
                ItemBtn.transform.FindChild("Match").GetComponent<Button>().interactable = false;
            }
        }
        else
        {
            select_item_key = item_name;
            if (isUse)
            {
                ItemDetail.SetActive(true);
                ItemBtn.SetActive(true);
                Sprite[] sprite = Resources.LoadAll<Sprite>("img/ui");
                ItemBtn.transform.FindChild("Use").GetComponent<Image>().sprite = Array.Find(sprite, s => s.name.Equals("item_button_use"));
                Sprite[] item_sprites = Resources.LoadAll<Sprite>("img/item/item");

                // The detail image is looked up by the bare key, without the "icon_" prefix used
                // for grid icons.
                if (null == Array.Find(item_sprites, s => s.name.Equals(item_name)))
                {
                    item_sprites = Resources.LoadAll<Sprite>("img/item/item2");
                }

                ItemDetail.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find(item_sprites, s => s.name.Equals(item_name));
                ItemDetail.transform.FindChild("Text").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailContext(item_name);
                ItemDetail.transform.FindChild("Name").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailName(item_name);
                ItemBtn.transform.FindChild("Match").GetComponent<Button>().interactable = true;
            }
            else
            {
                // Hides the message that PushItemMatch shows when a pair fails.
                MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = false;
                // The first item cannot be its own partner: the selection is dropped and Match
                // stays disabled.
                if (match_item_key.Equals(select_item_key))
                {
                    select_item_key = string.Empty;
                    MatchDetail.transform.FindChild("After/Image").GetComponent<Image>().enabled = false;
                    MatchDetail.transform.FindChild("After/Text").GetComponent<Text>().enabled = false;
                    MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = false;
                    ItemBtn.transform.FindChild("Match").GetComponent<Button>().interactable = false;
                    return;
                }

                // Any other partner enables Match and is previewed in the After slot.
                ItemBtn.transform.FindChild("Match").GetComponent<Button>().interactable = true;
                Sprite[] sprite = Resources.LoadAll<Sprite>("img/item/item");

                if (null == Array.Find(sprite, s => s.name.Equals(select_item_key)))
                {
                    sprite = Resources.LoadAll<Sprite>("img/item/item2");
                }
                MatchDetail.transform.FindChild("After/Image").GetComponent<Image>().sprite = Array.Find(sprite, s => s.name.Equals(select_item_key));
                MatchDetail.transform.FindChild("After/Image").GetComponent<Image>().enabled = true;
                MatchDetail.transform.FindChild("After/Text").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailName(select_item_key);
                MatchDetail.transform.FindChild("After/Text").GetComponent<Text>().enabled = true;
            }
        }
    }

    /// <summary>
    /// In normal mode, stores the selection and closes the popup. In combine mode the button acts
    /// as Back.
    /// </summary>
    public void PushItemUse()
    {
        if (isUse)
        {
            GameData.GetInstance().SetItem = select_item_key;
            CloseItemPopup();
        }
        else
        {
            Sprite[] sprite = Resources.LoadAll<Sprite>("img/ui");
            ItemBtn.transform.FindChild("Use").GetComponent<Image>().sprite = Array.Find(sprite, s => s.name.Equals("item_button_use"));
            MatchDetail.SetActive(false);
            ItemBtn.SetActive(false);
            // Clearing select_item_key before calling SelectItem makes SelectItem treat
            // match_item_key as a new pick, not a repeat tap, so its details reopen in normal
            // mode.
            if (string.Empty != select_item_key)
            {
                ItemListBack.transform.FindChild(select_item_key).GetComponent<Image>().color = Color.white;
            }
            select_item_key = string.Empty;
            isUse = true;
            SelectItem(match_item_key);
            match_item_key = string.Empty;
        }
    }

    public void CloseItemPopup()
    {
        // ClosePopup receives the negation of what SetUserItemIcon returns.
        if (!GameObject.Find("Canvas").GetComponent<UIController>().SetUserItemIcon())
        {
            GameObject.Find("Canvas").GetComponent<UIController>().ClosePopup(true);
        }
        else
        {
            GameObject.Find("Canvas").GetComponent<UIController>().ClosePopup(false);
        }
    }

    public void PushItemMatch()
    {
        // First press enters combine mode: the current item becomes match_item_key, Match stays
        // disabled until a partner is picked, and the Use button takes the back image.
        if (isUse)
        {
            match_item_key = select_item_key;
            select_item_key = string.Empty;
            ItemBtn.transform.FindChild("Match").GetComponent<Button>().interactable = false;
            ItemDetail.SetActive(false);
            MatchDetail.SetActive(true);
            Sprite[] sprite = Resources.LoadAll<Sprite>("img/item/item");

            if (null == Array.Find(sprite, s => s.name.Equals(match_item_key)))
            {
                sprite = Resources.LoadAll<Sprite>("img/item/item2");
            }

            MatchDetail.transform.FindChild("Before/Image").GetComponent<Image>().sprite = Array.Find(sprite, s => s.name.Equals(match_item_key));
            MatchDetail.transform.FindChild("Before/Text").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailName(match_item_key);
            MatchDetail.transform.FindChild("After/Image").GetComponent<Image>().enabled = false;
            MatchDetail.transform.FindChild("After/Text").GetComponent<Text>().enabled = false;
            MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = false;

            Sprite[] ui_sprites = Resources.LoadAll<Sprite>("img/ui");
            ItemBtn.transform.FindChild("Use").GetComponent<Image>().sprite = Array.Find(ui_sprites, s => s.name.Equals("item_back"));
            
            isUse = false;
        }
        else
        {
            // GetMatchItemKey gives the partner that match_item_key requires; null or empty means
            // it combines with nothing, and only the message is shown.
            string match_item_name = GameData.GetInstance().GetMatchItemKey(match_item_key);
            if (null != match_item_name && string.Empty != match_item_name)
            {
                
                // Only this direction is checked: the chosen partner must equal the partner
                // registered for match_item_key.
                if (match_item_name.Equals(select_item_key))
                {
                    string matched_item = GameData.GetInstance().GetMatchedItemName(match_item_key);
                    GameData.GetInstance().SetItemGet(matched_item);
                    GameData.GetInstance().SetItem = matched_item;

                    // GameData decides separately for each input whether it is used up.
                    if (GameData.GetInstance().isDeleteMatchedItem(select_item_key))
                    {
                        GameData.GetInstance().DeleteItem(select_item_key);
                    }

                    if (GameData.GetInstance().isDeleteMatchedItem(match_item_key))
                    {
                        GameData.GetInstance().DeleteItem(match_item_key);
                    }

                    // A combine may name an event, which EventController then starts.
                    string event_name = GameData.GetInstance().GetMatchItemEvent(match_item_key);

                    if (null != event_name && string.Empty != event_name)
                    {
                        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(event_name, false);
                        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
                    }


                    SoundController.GetInstance().PlaySEWithVolume("113", 1f);
                    MatchDetail.SetActive(false);
                    ItemBtn.SetActive(false);
                    Sprite[] sprite = Resources.LoadAll<Sprite>("img/item/item");

                    if (null == Array.Find(sprite, s => s.name.Equals(matched_item)))
                    {
                        sprite = Resources.LoadAll<Sprite>("img/item/item2");
                    }
                    MatchEnd.transform.FindChild("Image").GetComponent<Image>().sprite = Array.Find(sprite, s => s.name.Equals(matched_item));
                    MatchEnd.transform.FindChild("Text").GetComponent<Text>().text = (GameData.GetInstance().GetItemDetailName(matched_item)) + "ができた";
                    MatchEnd.transform.FindChild("Name").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailName(matched_item);
                    // Old icons receive DestroyIcon, then CreateItemIcon rebuilds the grid from
                    // the updated ownership data.
                    ItemListBack.BroadcastMessage("DestroyIcon", SendMessageOptions.DontRequireReceiver);
                    CreateItemIcon();
                    // isUse is restored before SelectItem so the new item opens in normal mode.
                    isUse = true;
                    ItemListBack.transform.FindChild(matched_item).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
                    SelectItem(matched_item);
                    MatchEnd.SetActive(true);
                    // Set again after SelectItem because SelectItem deselects when the result's
                    // key equals the current selection.
                    select_item_key = matched_item;
                    match_item_key = string.Empty;
                    // After a combine the stored item ends empty, although it was set to the
                    // result above.
                    GameData.GetInstance().SetItem = string.Empty;
                }
                else
                {
                    MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = true;
                }
            }
            else
            {
                MatchDetail.transform.FindChild("Text").GetComponent<Text>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Hides every panel and calls SelectItem with the current key. Because the argument equals
    /// select_item_key, SelectItem takes its deselect branch; in normal mode that clears the
    /// selection and hides ItemBtn again.
    /// </summary>
    public void PushBackInMatch()
    {
        ItemDetail.SetActive(false);
        MatchDetail.SetActive(false);
        ItemBtn.SetActive(true);
        MatchEnd.SetActive(false);
        SelectItem(select_item_key);
    }

    public void PlaySE(string se_name)
    {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1f);
    }
}
