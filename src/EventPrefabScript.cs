/*
 * Methods for an event prefab driven by the Manager's EventController, called as public methods or
 * by timers set in Start. Each decides whether to advance the event sequence with SetEventNo, jump
 * to another named event, or just destroy the prefab. Advancing can depend on an event flag, item
 * or archive, named in the serialized fields, not being held. Other helpers shake the camera,
 * vibrate, swap textures and sprites, play sounds, log hint analytics and change input flags in
 * GameData.
 */
using UnityEngine;
using UniRx;
using System;

public class EventPrefabScript : MonoBehaviour {
	/// <summary>
	/// Seconds until Start's timer ends the prefab; a nonzero value takes priority over
	/// autoDestoryOnlySet, which only destroys the prefab with no advance check.
	/// </summary>
	[SerializeField]
	private int autoDestorySet;
	[SerializeField]
	private int autoDestoryOnlySet;
	[SerializeField]
	private string nextEvent_nothingFlg;
    [SerializeField]
    private string nextEvent_nothingItem;
    [SerializeField]
	private string nextEvent_nothingArchive;
    [SerializeField]
    private bool isItemPrefab;
    [SerializeField]
    private string use_item_event;
    /// <summary>
    /// MultiTapAndEventJump starts the event only once touch_count exceeds this value.
    /// </summary>
    [SerializeField]
    private int event_happen_touch_count;

    private int touch_count = 0;

    void Start () {
		if (autoDestorySet != 0) {
			// The flag name wins over the item name; nextEvent_nothingArchive is not used by the
			// timer, so with neither flag nor item set the prefab is just destroyed.
			if(string.Empty != nextEvent_nothingFlg){
				Observable.Timer(TimeSpan.FromSeconds (autoDestorySet)).
				Subscribe(_ => {
					EndEventInDestoryPrefabFlgCheck(); // 指定秒後に処理
				}).AddTo(this);
			} else if(string.Empty != nextEvent_nothingItem){
				Observable.Timer(TimeSpan.FromSeconds (autoDestorySet)).
				Subscribe(_ => {
					EndEventInDestoryPrefabItemCheck(); // 指定秒後に処理
				}).AddTo(this);
			} else {
				Observable.Timer(TimeSpan.FromSeconds (autoDestorySet)).
				Subscribe(_ => {
					EndEventInDestoryPrefabOnly(); // 指定秒後に処理
				}).AddTo(this);
			}
		}else if (autoDestoryOnlySet != 0) {
			Observable.Timer(TimeSpan.FromSeconds (autoDestoryOnlySet)).
			Subscribe(_ => {
				EndEventInDestoryPrefabOnly(); // 指定秒後に処理
			}).AddTo(this);
		}
	}

    /****画面が揺れる*****/
    public void ShakeCamera(float sec) {
        // Shake is broadcast through the FullImgCanvas hierarchy without needing a receiver, while
        // iTween shakes the main camera by 1.5 on x and y for sec seconds.
        GameObject.Find("FullImgCanvas").BroadcastMessage("Shake", SendMessageOptions.DontRequireReceiver);
        iTween.ShakePosition(GameObject.Find("CameraObject/Main Camera"), iTween.Hash("x", 1.5f, "y", 1.5f, "time", sec));
        VibrateEvent(sec);
    }

	/// <summary>
	/// Advances only when the flag is not set, then destroys the prefab either way; the item and
	/// archive versions below follow the same pattern.
	/// </summary>
	public void EndEventInDestoryPrefabFlgCheck(){
		if (!GameData.GetInstance ().GetEventFlg (nextEvent_nothingFlg)) {
			Debug.Log ("フラグないから次進むよー");
			GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
		}
        Destroy(this.gameObject);
    }
    public void EndEventInDestoryPrefabItemCheck() {
		if (!GameData.GetInstance ().GetItem (nextEvent_nothingItem)) {
			Debug.Log ("アイテムフラグないから次進むよー");
			GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
		}
        Destroy(this.gameObject);
    }

	public void EndEventInDestoryPrefabArchiveCheck() {
		if (!GameData.GetInstance ().GetArchive (nextEvent_nothingArchive)) {
			Debug.Log ("アーカイブフラグないから次進むよー");
			GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
		}
		Destroy(this.gameObject);
	}

    public void EndEventInDestoryPrefabAndNextEvent() {
        GameObject.Find("Manager").GetComponent<EventController>().SetEventNo();
        Destroy(this.gameObject);
    }

    public void EndEventInDestoryPrefabOnly() {
        Destroy(this.gameObject);
    }

    //autoDestroySetやautoDestoryOnrySetを使わずに配置からBack表示をしたい時に呼びます。
    public void EndEventInDestoryPrefabAndDisplayBackBtn() {
        GameObject.Find("Manager").GetComponent<EventController>().DisplayBackBtn();
        Destroy(this.gameObject);
    }

    //プレファブ終了、OK時イベント
    public void EndEventNextEvent(){
		// Checks flag, then item, then archive, and uses only the first non-empty name; with none
		// set it always advances. The prefab is not destroyed here.
		if (string.Empty != nextEvent_nothingFlg) {
			if (!GameData.GetInstance ().GetEventFlg (nextEvent_nothingFlg)) {
				Debug.Log ("フラグないから次進むよー");
				GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
			}
		} else if (string.Empty != nextEvent_nothingItem) {
			if (!GameData.GetInstance ().GetItem (nextEvent_nothingItem)) {
				Debug.Log ("アイテムフラグないから次進むよー");
				GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
			}
		} else if (string.Empty != nextEvent_nothingArchive) {
			if (!GameData.GetInstance ().GetArchive (nextEvent_nothingArchive)) {
				Debug.Log ("アーカイブフラグないから次進むよー");
				GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
			}
		} else {
			GameObject.Find ("Manager").GetComponent<EventController> ().SetEventNo ();
		}
	}

	public void Chenge360View(string texture_name){
		// Loads Background/texture_name from Resources and puts it on the material of the
		// View/Sphere renderer.
		Texture2D texture = Resources.Load<Texture2D>("Background/"+texture_name);
		GameObject.Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture = texture;
	}

	public void VibrateEvent(float time){
        // time is not used for the vibration length; the setting alone decides whether the device
        // vibrates.
        if(!GameData.GetInstance().IsVIBRATE) { return; }
		Handheld.Vibrate(); // モバイル端末を振動させる
        // Runs only when IsVIBRATE is on, right after the device vibration.
        VibrateScript.vibrate(5);
	}

	public void ChengeImage(string texture_name){
        // The argument must be "folder,name": for example "A,b" loads every sprite under Event/A
        // and puts the one named b on the first Image found in this object or its children.
        string[] sprite_array = texture_name.Split(',');
        Sprite[] sprites = Resources.LoadAll<Sprite>("Event/"+ sprite_array[0]);
		this.GetComponentInChildren<UnityEngine.UI.Image>().sprite = Array.Find(sprites, sprite => sprite.name.Equals(sprite_array[1]));
	}

    public void DestroyUseItemChanging() {
        // Does nothing unless the prefab is marked as an item prefab; in that case it starts
        // use_item_event when one is set and always destroys itself.
        if (isItemPrefab) {
            Debug.Log("DestroyUseItemChanging");
            if (use_item_event != null && string.Empty != use_item_event) {
                GameObject.Find("Manager").GetComponent<EventController>().SetEvent(use_item_event, false);
                GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            }
            Destroy(this.gameObject);
        }
    }

    public void EndEventInDestoryAndEventJump(string event_key) {
        // A null or empty key skips the jump, but the prefab is still destroyed.
        if (event_key != null && string.Empty != event_key) {
            GameObject.Find("Manager").GetComponent<EventController>().SetEvent(event_key, false);
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Same jump as EndEventInDestoryAndEventJump, but the prefab stays in place.
    /// </summary>
    public void EndEventAndEventJump(string event_key) {
        if (event_key != null && string.Empty != event_key) {
            GameObject.Find("Manager").GetComponent<EventController>().SetEvent(event_key, false);
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
        }
    }

    public void MultiTapAndEventJump(string event_key) {
        touch_count++;
        // Every call is counted, even with an empty key; with event_happen_touch_count 2, calls 1
        // and 2 do nothing and each call from 3 onward starts the event.
        if (event_happen_touch_count < touch_count) {
            if (event_key != null && string.Empty != event_key) {
                GameObject.Find("Manager").GetComponent<EventController>().SetEvent(event_key, false);
                GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            }
        }
    }

    public void ClearCubeInMagatama() {
        GoogleAnalyticsV4 analytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        // Logs a Hint/Release event with label No:33 and value 1; ClearBlockPuzzleInMagatama
        // differs only in its label, No:34.
        analytics.LogEvent(new EventHitBuilder().SetEventCategory("Hint").SetEventAction("Release").SetEventLabel("No:33").SetEventValue(1));
    }

    public void ClearBlockPuzzleInMagatama() {
        GoogleAnalyticsV4 analytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        analytics.LogEvent(new EventHitBuilder().SetEventCategory("Hint").SetEventAction("Release").SetEventLabel("No:34").SetEventValue(1));
    }
    public void PlaySE(string se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1.0f);
    }
    public void PossibleTouch() {
        // Only CanTouchFlg is restored; CanPushUIFlg is left unchanged, unlike
        // BlindfoldScript.DestroyObject, which sets both.
        GameData.GetInstance().CanTouchFlg = true;
    }
    public void NotPossibleUITouch() {
        GameData.GetInstance().CanPushUIFlg = false;
    }
}
