/*
 * Five-icon combination lock. Each press cycles one icon's number from 1 to 5 and swaps its
 * sprite. When the icons read 4-2-1-5-3, it starts one of two events, depending on whether all six
 * diary archives are held.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BoxKeyView : MonoBehaviour {
	/// <summary>
	/// The icons start at 1,2,3,4,5, which is not the solution, so at least one press is needed.
	/// </summary>
	private int icon_1 = 1;
	private int icon_2 = 2;
	private int icon_3 = 3;
	private int icon_4 = 4;
	private int icon_5 = 5;
    private bool canTouch = true;

	public void PushButton(int no){
		if (!canTouch) {
			return;		
		}

		// set_no stays 0 for a button number outside 1 to 5, and no icon value changes.
		int set_no = 0;

		if (no == 1) {
			set_no = SetNo(icon_1);
			icon_1 = set_no;
		} else if (no == 2) {
			set_no = SetNo(icon_2);
			icon_2 = set_no;
		} else if (no == 3) {
			set_no = SetNo(icon_3);
			icon_3 = set_no;
		} else if (no == 4) {
			set_no = SetNo(icon_4);
			icon_4 = set_no;
		} else if (no == 5) {
			set_no = SetNo(icon_5);
			icon_5 = set_no;
		}

		SoundController.GetInstance().PlaySEWithVolume("53", 1.0f);

		Sprite[] sprites = Resources.LoadAll<Sprite>("Event/ExaminationRoomEvent");
        Image image = this.transform.FindChild("Icon_" + no).GetComponent<Image>();
        image.sprite = Array.Find(sprites, sprite => sprite.name.Equals("box_icon_0" + set_no));

		// Checked after every press, so whichever icon was pressed last must land on its target
		// value.
		if (icon_1 == 4 && icon_2 == 2 && icon_3 == 1 && icon_4 == 5 && icon_5 == 3) {
			if (GameData.GetInstance ().GetArchive ("archive_diary_1") &&
				GameData.GetInstance ().GetArchive ("archive_diary_2") &&
				GameData.GetInstance ().GetArchive ("archive_diary_3") &&
				GameData.GetInstance ().GetArchive ("archive_diary_4") &&
				GameData.GetInstance ().GetArchive ("archive_diary_5") &&
				GameData.GetInstance ().GetArchive ("archive_diary_6")) {
                // Clearing canTouch makes every later press return at once, so the completion
                // event starts only once.
                canTouch = false;
                this.transform.FindChild("Back").gameObject.SetActive(false);   // backボタンを非表示

                GameData.GetInstance ().SetEventFlg ("FLG_EXAMINATION_CLEAR_DESK_BOX_KEY");
				GameObject.Find ("Manager").GetComponent<EventController> ().SetEvent ("EVENT_BOX_KEY_COMPLETE", false);
				GameObject.Find ("Manager").GetComponent<EventController> ().StartEvent ();
			} else {
				GameObject.Find ("Manager").GetComponent<EventController> ().SetEvent ("EVENT_BOX_KEY_MSG", false);
				GameObject.Find ("Manager").GetComponent<EventController> ().StartEvent ();
			}
		}
	}

	/// <summary>
	/// Adds one and wraps past 5 back to 1; for example, 3 becomes 4 and 5 becomes 1.
	/// </summary>
	private int SetNo(int no){
		no ++;
		if (5 < no) {
			return 1;
		}
		return no;
	}


}
