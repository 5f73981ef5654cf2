/*
 * Fits a 750x1334 design to the screen height and centres a narrower viewport horizontally.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour {
  private Camera cam;
  private float width = 750;
  private float height = 1334;
  private float pixelPerUnit = 100;

  // Use this for initialization
  void Awake () {
    cam = GetComponent<Camera>();
    cam.orthographicSize = height / 2 / pixelPerUnit;
    float s = height / Screen.height;
    float w = width / (Screen.width * s);
    // For example, a 1500x1334 screen gives s=1 and w=0.5, so the viewport starts at x=0.25.
    cam.rect = new Rect((1f - w) / 2f, 0, w, 1);
  }
}
