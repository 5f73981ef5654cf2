using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Records popup: one icon per record held, and picking one shows its name and text.
/// </summary>
public class ArchiveScript : MonoBehaviour {

    [SerializeField]
    GameObject ArchiveListBack;

    [SerializeField]
    GameObject ArchiveDetail;

	void Start () {
        CreateArchiveIcon();
	}

    void CreateArchiveIcon()
    {
        int count = 0;
        // Only keys whose flag is true get an icon; count advances per shown icon, so the grid has
        // no gaps for records not held.
        foreach (var key in GameData.GetInstance().GetHasArchiveDic().Keys)
        {
            if (GameData.GetInstance().GetArchive(key))
            {
                GameObject work = Instantiate(Resources.Load<GameObject>("Prefab/ArchiveIcon"), Vector3.zero, Quaternion.identity);
                work.transform.SetParent(ArchiveListBack.transform, false);
                work.GetComponent<Image>().sprite = GetArchiveSprite(key);
                // Five icons per row, as in the item popup.
                work.GetComponent<RectTransform>().SetLocalPosition(-264f + 131f * (count % 5), 67f - count / 5 * 130f);
                // The icon is named by its record key so the popup is told which one was picked.
                work.name = key;
                ++count;
            }
        }
    }

    // Records live in two sprite sheets; the first sheet is searched, then the second if the
    // name is absent there.
    Sprite GetArchiveSprite(string key)
    {
        Sprite[] sprite = Resources.LoadAll<Sprite>("img/item/Archive");

        if (null == Array.Find(sprite, s => s.name.Equals(key)))
        {
            sprite = Resources.LoadAll<Sprite>("img/item/Archive2");
        }
        return Array.Find(sprite, s => s.name.Equals(key));
    }

    public void SelectArchive(string archive_name)
    {
        ArchiveDetail.SetActive(true);
        ArchiveDetail.transform.FindChild("Image").GetComponent<Image>().sprite = GetArchiveSprite(archive_name);
        ArchiveDetail.transform.FindChild("Text").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailContext(archive_name);
        ArchiveDetail.transform.FindChild("Name").GetComponent<Text>().text = GameData.GetInstance().GetItemDetailName(archive_name);
    }
}
