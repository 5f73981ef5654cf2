/*
 * Plays a mail animation whose text depends on a counter stored in GameData, then advances that
 * counter. PushMail starts the closing animation, and DestroyObject restores input flags and
 * removes the mail.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailScript : MonoBehaviour {

    [SerializeField]
    GameObject Text;

    void Start()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play("Anim_mail_in", 0, 0f);

        // MailNo selects the text; values above 4 leave the text unchanged, but the counter still
        // advances.
        int mail_no = GameData.GetInstance().MailNo;

        if (mail_no == 0)
        {
            Text.GetComponentInChildren<Text>().text = "うしろ";
        }
        else if (mail_no == 1)
        {
            Text.GetComponentInChildren<Text>().text = "みつけた";
        }
        else if (mail_no == 2)
        {
            Text.GetComponentInChildren<Text>().text = "どこにいる";
        }
        else if (mail_no == 3)
        {
            Text.GetComponentInChildren<Text>().text = "まってまって";
        }
        else if (mail_no == 4)
        {
            Text.GetComponentInChildren<Text>().text = "ゆ　　　び";
            // Only the fifth message, number 4, submits this achievement.
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("15");
        }

        // Saved back so the next mail shows the following text.
        ++mail_no;
        GameData.GetInstance().MailNo = mail_no;
    }
	
    public void PushMail()
    {
        Text.SetActive(false);
        Animator animator = GetComponent<Animator>();
        animator.Play("Anim_mail_close", 0, 0f);
    }

    public void DestroyObject()
    {
        Debug.Log("DestroyObject");
        // Input is re-enabled only here, when the mail is removed.
        GameData.GetInstance().CanTouchFlg = true;
        GameData.GetInstance().CanPushUIFlg = true;
        Destroy(gameObject);
    }

    public void PlaySE(string se_name)
    {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1f);
    }

    public void VibrateEvent(float time)
    {
        // Vibration is skipped when the player's IsVIBRATE setting is off.
        if (!GameData.GetInstance().IsVIBRATE)
        {
            return;
        }

        Handheld.Vibrate();
        VibrateScript.vibrate(5);
    }
}
