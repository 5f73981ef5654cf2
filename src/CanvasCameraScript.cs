/*
 * On start, sets this canvas's world camera to the UICamera object's camera.
 */
using UnityEngine;

public class CanvasCameraScript : MonoBehaviour {

    // Use this for initialization
    void Start () {

        this.GetComponent<Canvas>().worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
    }
}
