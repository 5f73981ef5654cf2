/*
 * Plays the orb intro. A screen tap, or DestroyObject, submits the achievement and removes the
 * orb.
 */
using UnityEngine;

public class OrbScript : MonoBehaviour {

    void Start()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play("Anim_orb_in", 0, 0f);
    }

    public void PushScreen()
    {
        GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("20");
        Destroy(gameObject);
    }

    public void DestroyObject()
    {
        GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("20");
        Debug.Log("DestroyObject");
        Destroy(gameObject);
    }
}
