/*
 * Fills one hint row with its title and either its cost or its released state, and routes presses
 * to the HintPop's HintScript. HintScript's CloseDetail broadcasts UpdateBack to refresh the rows
 * after an unlock.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintTitleScript : MonoBehaviour {
    
    [SerializeField]
	private GameObject TitleObject;

    [SerializeField]
	private GameObject Magatamaobject;

    [SerializeField]
	private GameObject BackObject;

    private string no;

    public void SetInfo(string no) {
        this.no = no;
        TitleObject.GetComponent<Text>().text = GameData.GetInstance().GetHintTitle(no);
        UpdateBack();
    }

    public void UpdateBack() {
        // Loads every sprite under img/ui on each call. A released hint shows a fixed marker and
        // the hint_cleared sprite; otherwise it shows its cost as ×N and the hint_thinking sprite.
        Sprite[] hint_sprite_list = Resources.LoadAll<Sprite>("img/ui");
        if (GameData.GetInstance().IsHintRelease(no))
        {
            Magatamaobject.GetComponent<Text>().text = "済";
            BackObject.GetComponent<Image>().sprite = System.Array.Find<Sprite>(hint_sprite_list, (sprite) => sprite.name.Equals("hint_cleared"));
        }
        else
        {
            Magatamaobject.GetComponent<Text>().text = "×" + GameData.GetInstance().GetHintMagatama(no);
            BackObject.GetComponent<Image>().sprite = System.Array.Find<Sprite>(hint_sprite_list, (sprite) => sprite.name.Equals("hint_thinking"));
        }
    }

    public void PushBtn() {
        // Released hints open their text directly; others open the spend popup.
        if(GameData.GetInstance().IsHintRelease(no)) {
            GameObject.Find("Canvas/HintPop").GetComponent<HintScript>().DisplayContent(no);
        }else {
            GameObject.Find("Canvas/HintPop").GetComponent<HintScript>().DisplayMagatamaPop(no);
        }
    }

    public void PlaySE(string se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name,0.3f);
    }

}
