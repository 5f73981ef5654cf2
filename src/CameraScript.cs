/*
 * Shakes the object's transform. Shake records the current pose and sets an intensity, then each
 * Update jitters position and rotation around that pose while the intensity falls.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {

    private Vector3 originPosition;
    private Quaternion originRotation;
    public float shake_decay;

    public float shake_intensity;

    void Update() {
        if (shake_intensity > 0) {
            transform.position = originPosition + Random.insideUnitSphere * shake_intensity;
            transform.rotation = new Quaternion(
                originRotation.x + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.y + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.z + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.w + Random.Range(-shake_intensity, shake_intensity) * .2f);
            // Starting at 0.2 and falling 0.002 per frame, the shake runs for about 100 frames,
            // and the last jittered pose is left as is.
            shake_intensity -= shake_decay;
        }
    }
    public void Shake() {
        originPosition = transform.position;
        originRotation = transform.rotation;
        shake_intensity = 0.2f;
        shake_decay = 0.002f;
    }
}
