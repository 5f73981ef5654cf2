/*
 * Settings screen that copies the stored BGM, SE and vibration choices into paired ON/OFF toggles
 * and writes each toggle change back to GameData. isStart stays true while Start sets the toggles,
 * so OnClick calls raised then play no click sound. When no object named Manager exists, the
 * screen runs on its own: the top button is blocked and closing destroys the screen instead of
 * asking the UIController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;  // Linqを使うため

// シーンごとの設定ページ用Script
public class ConfigScript : MonoBehaviour {
    [SerializeField]
    private ToggleGroup toggleGroupBGM; //BGMトグルグループ
    [SerializeField]
    private ToggleGroup toggleGroupSE;  //SEトグルグループ
    [SerializeField]
    private ToggleGroup toggleGroupVIBRATE; //バイブレーショントグルグループ
    [SerializeField]
    private GameObject TopPopup;    //トップに戻るポップアップ
    [SerializeField]
    private GameObject NotPush; //配置したObjectタップ不可表示
    [SerializeField]
    private GameObject UserIDText;  //ユーザのIDテキスト

    private bool isStart = true;

    void Start() {
        /*ラジオボタンに現状のBGM反映*/
        if(GameData.GetInstance().IsBGM) {
            // Both toggles of a pair are set explicitly so the group shows exactly one choice, and
            // the child names must be ON and OFF because OnClick compares those names.
            transform.FindChild("BGM/ON").GetComponent<Toggle>().isOn = true;
            transform.FindChild("BGM/OFF").GetComponent<Toggle>().isOn = false;
        } else {
            transform.FindChild("BGM/ON").GetComponent<Toggle>().isOn = false;
            transform.FindChild("BGM/OFF").GetComponent<Toggle>().isOn = true;
        }

        /*ラジオボタンに現状のSE反映*/
        if (GameData.GetInstance().IsSE) {
            transform.FindChild("SE/ON").GetComponent<Toggle>().isOn = true;
            transform.FindChild("SE/OFF").GetComponent<Toggle>().isOn = false;
        } else {
            transform.FindChild("SE/ON").GetComponent<Toggle>().isOn = false;
            transform.FindChild("SE/OFF").GetComponent<Toggle>().isOn = true;
        }

        /*ラジオボタンに現状のバイブレーションON/OFF反映*/
        if (GameData.GetInstance().IsVIBRATE) {
            transform.FindChild("VIBRATE/ON").GetComponent<Toggle>().isOn = true;
            transform.FindChild("VIBRATE/OFF").GetComponent<Toggle>().isOn = false;
        } else {
            transform.FindChild("VIBRATE/ON").GetComponent<Toggle>().isOn = false;
            transform.FindChild("VIBRATE/OFF").GetComponent<Toggle>().isOn = true;
        }

        /*Manager判定を行いTopBtn削除*/
        if(null == GameObject.Find("Manager")) {
            NotPush.SetActive(true);
            transform.FindChild("TopBtn/GraphicCast").GetComponent<GraphicCast>().enabled = false;
        }
        /*ユーザを識別できるIDがある場合Textに表示*/
        if (PlayerPrefs.HasKey("user_id")) {
            UserIDText.GetComponent<Text>().text = "No:" + PlayerPrefs.GetString("user_id");
        } else {
            UserIDText.GetComponent<Text>().text = string.Empty;
        }
        /*開始時はならないように*/
        isStart = false;
    }

    /*ラジオボタンのクリック判定することでセーブ、判別*/
    public void OnClick(string kind) {
        if (kind.Equals("BGM")) {
            // First throws if no toggle in the group is active, so each group must always keep one
            // toggle on.
            string toggle_name = toggleGroupBGM.ActiveToggles().First().name;  //アクティブなトグルを取得
            if(toggle_name.Equals("ON")){
                GameData.GetInstance().IsBGM = true;
                // IsBGM is set before these calls, so both BGM channels see the setting as on when
                // they run with an empty name and zero volume.
                SoundController.GetInstance().PlayBGMWithVolume(string.Empty,0f);
                SoundController.GetInstance().PlayEnvironmentalBGM(string.Empty, 0f);

            } else {
                GameData.GetInstance().IsBGM = false;
                SoundController.GetInstance().StopBGM(true);
                SoundController.GetInstance().StopEnvironmentalBGM();
            }
        } else if(kind.Equals("SE")){
            string toggle_name = toggleGroupSE.ActiveToggles().First().name;
            if (toggle_name.Equals("ON")) {
                GameData.GetInstance().IsSE = true;
            } else {
                GameData.GetInstance().IsSE = false;
            }
        } else if( kind.Equals("VIBRATE")) {
            string toggle_name = toggleGroupVIBRATE.ActiveToggles().First().name;
            if (toggle_name.Equals("ON")) {
                GameData.GetInstance().IsVIBRATE = true;
            } else {
                GameData.GetInstance().IsVIBRATE = false;
            }
        }
        // The click sound plays for any kind value, including unknown ones, once Start has
        // finished.
        if (!isStart) {
            Debug.Log("selected ");
            SoundController.GetInstance().PlaySEWithVolume("140", 1.0f);
        }
    }

    public void PlaySE(string se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1.0f);
    }

    //アクティブを外してConfigを閉じる処理
    public void CloseConfigPopup() {
        // Uses the same Manager test as Start: a standalone screen destroys itself, otherwise the
        // UIController on Canvas closes the popup.
        if (null == GameObject.Find("Manager")) {
            Destroy(this.gameObject);
        } else {
            GameObject.Find("Canvas").GetComponent<UIController>().ClosePopup(true);
        }
    }

    //ポップアップを開く
    public void PushTopBtn() {
        TopPopup.SetActive(true);
    }

    //ポップアップ操作　okならシーン移動、それ以外なら非表示
    public void PushPopupBtn(bool flg) {
        // true loads the Black level through GlobalObject with an empty string; false only hides
        // the confirm popup.
        if(flg) {
            GlobalObject.LoadLevelWithString("Black", string.Empty);
        } else {
            TopPopup.SetActive(false);
        }
    }
}
