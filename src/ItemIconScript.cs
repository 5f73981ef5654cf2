/*
 * Marks an item icon as pressed by dimming it to half gray, and tells the item popup which item
 * was chosen by passing the icon's GameObject name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemIconScript : MonoBehaviour {

    public void PushItemIcon() {
        this.GetComponent<Image>().color = new Color(0.5f,0.5f,0.5f,1.0f);
        GameObject.Find("Canvas/ItemPop").GetComponent<ItemScript>().SelectItem(this.transform.name);
    }
    
    private void DestroyIcon() {
        Destroy(this.gameObject);
    }

    public void PlaySE(string se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name);
    }

}
