/*
 * Lets an archive icon ask the records popup to show the record named after it, and plays sounds.
 */
using UnityEngine;

public class ArchiveIconScript : MonoBehaviour {

    public void PushArchiveIcon() {
        GameObject.Find("Canvas/ArchivePop").GetComponent<ArchiveScript>().SelectArchive(this.transform.name);
    }

    public void PlaySE(string se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name);
    }

}
