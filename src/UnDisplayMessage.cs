/*
 * On start, deactivates the active GameObject at path Canvas/Message, if there is one.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UnDisplayMessage : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        if (null != GameObject.Find("Canvas/Message"))
        {
            GameObject.Find("Canvas/Message").SetActive(false);
        }
    }
}
