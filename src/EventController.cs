/*
 * Runs the scene's scripted events: rows of an EventData asset are grouped by event key and played
 * one numbered step at a time, and each step's content type picks a handler. Start loads the
 * asset, sets up the scene through SetScnene, and arms a one-off random event timer. SetEvent
 * picks a key and fills event_dic, and StartEvent runs the step at event_context_no. Most handlers
 * finish by calling SetEventNo, which moves to the next step, so a script runs as a chain of
 * calls. Steps that wait resume from Update's message countdown or from UniRx timers, and many
 * steps read and write the shared touch and UI flags in GameData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System;
using System.Linq;
using UniRx;

/// <summary>
/// Works as a per-scene component. Other objects reach it through GameObject.Find("Manager"), and
/// only SetEvent, StartEvent, SetEventNo, DisplayBackBtn, PushFullImageBackBtn and the achievement
/// methods are public.
/// </summary>
public class EventController : MonoBehaviour
{
		/// <summary>
		/// Holds every event row. It is loaded once in Start, and SetEvent searches all of its rows
		/// each time a key is set.
		/// </summary>
		private EventData data;
		private EventNameData event_list_data;
		/// <summary>
		/// Key of the running event. It is empty when no event runs, and StartEvent does nothing
		/// then; a "TEXT_" or "MAGATAMA_" prefix makes StartEvent skip the step lookup.
		/// </summary>
		private string event_key = string.Empty;
		/// <summary>
		/// Maps step number to row for the current key only; SetEvent rebuilds it for each key.
		/// </summary>
		private Dictionary<int, EventData.Param> event_dic = new Dictionary<int, EventData.Param> ();
		/// <summary>
		/// Current step number. Steps are numbered from 1, and jumps write the target minus one
		/// here because SetEventNo adds one before running the step.
		/// </summary>
		private int event_context_no = 1;
		/// <summary>
		/// Message countdown state read by Update: -1 is idle, 1 to 3 counts down whole seconds, 0
		/// means the countdown just ended, and 100 holds the message until something else clears
		/// it.
		/// </summary>
		private int msg_sec = -1;

		[SerializeField]
		private GameObject Message;
		[SerializeField]
		private GameObject FullImage;
		/// <summary>
		/// Keeps the camera animation loops rescheduling themselves. The X loop clears it when it
		/// reaches its target, and EndEvent clears it unless given "camera"; the Y loop has no stop
		/// of its own.
		/// </summary>
		private bool isRotateCamera;

		[SerializeField]
		private GameObject FullImageBackBtn;
		[SerializeField]
		private GameObject Item;

		[SerializeField]
		private GameObject UICamera;
		/// <summary>
		/// Seconds left until msg_sec ticks down by one; it is reset to 1 on each tick.
		/// </summary>
		private float timeleft;
		/// <summary>
		/// Seconds until the random scene event fires. It is set only by RandomEvent, and -1 means
		/// it has already fired.
		/// </summary>
		private float event_sec;
		private GoogleAnalyticsV4 analytics;

		/// <summary>
		/// If the event asset fails to load, Start returns before SetScnene and RandomEvent, so the
		/// scene gets no setup and no random event.
		/// </summary>
		void Start ()
		{

				analytics = GameObject.Find ("GAv4").GetComponent<GoogleAnalyticsV4> ();

				data = Resources.Load<EventData> ("Xml/Data/EventData");
				if (null == data) {
						Debug.Log ("データぬる");
						return;
				}
				SetScnene ();
				
				RandomEvent ();
		}

		/// <summary>
		/// Each frame this advances two timers: the message countdown, which drives the pacing of
		/// message steps, and the random event countdown.
		/// </summary>
		void Update ()
		{
				if (msg_sec == 100) {

				} else if (0 < msg_sec) {
						// Example: DisplayMessage sets msg_sec to 3 and timeleft to 1. After about
						// one second msg_sec becomes 2, then 1, then 0, and on the following frame
						// the zero branch runs.
						timeleft -= Time.deltaTime;

						if (timeleft <= 0) {
								timeleft = 1f;
								msg_sec--;
								Debug.Log ("msg_sec " + msg_sec);
						}
				} else if (msg_sec == 0) {
						// Going back to -1 first makes the zero branch run once. Script messages
						// then continue to the next step, while "TEXT_" messages, which have no
						// step list, are only hidden.
						msg_sec = -1;
						if (!event_key.StartsWith ("TEXT_")) {
								SetEventNo ();
								Debug.Log ("SetEventNo1 ");
						} else {
								Message.SetActive (false);
						}
				}

				// Runs independently of msg_sec, so the random event can fire during a message
				// countdown.
				if (0 < event_sec) {
						event_sec -= Time.deltaTime;

						// Setting event_sec to -1 makes this branch run once. If StartCommonEvent
						// or StartBlindfold returns early because of their checks, the attempt is
						// not retried.
						if (event_sec <= 0) {
								event_sec = -1;
								if (GameData.GetInstance ().GetNowPlaceKey ().Equals ("WC")) {
										StartBlindfold ();
								} else {
										StartCommonEvent ();
								}
						}
				}
		}

		/// <summary>
		/// On pause this stops the timer calculation. On resume it recalculates recovery time and
		/// may spawn an "ORB" prefab, unless one of the early returns below applies.
		/// </summary>
		void OnApplicationPause (bool pauseStatus)
		{
				if (pauseStatus) {
						GameObject.Find ("GameData").GetComponent<TimerController> ().isCalculate = false;
				} else {
						// Recovery time is recalculated on every resume, before any of the checks
						// that can skip the orb.
						GameObject.Find ("GameData").GetComponent<TimerController> ().CalculateRocoveryTime ();
						// At most one orb exists at a time, because the spawned object is always
						// named "ORB".
						if (null != GameObject.Find ("ORB")) {
								return;
						}
						// A resume caused by an ad is consumed here: the flag is cleared and no
						// orb is spawned for it.
						if (GameData.GetInstance ().IsAds) {
								GameData.GetInstance ().IsAds = false;
								return;
						}

						string nowplace = GameData.GetInstance ().GetNowPlaceKey ();
						// These four place keys are the ones SetScnene treats as screens without
						// the header, and no orb appears on them.
						if (nowplace.Equals ("OP") || nowplace.Equals ("FRIEND") || nowplace.Equals ("ED_BEST") || nowplace.Equals ("ED_BAD")) {
								return;
						} 

						// An open UI panel also blocks the orb.
						if (GameObject.Find ("Canvas").GetComponent<UIController> ().isOpenUI ()) {
								return;
						}

						// The integer overload excludes the upper bound, so values run 0 to 10: 0
						// to 4 give the red orb (5 of 11 outcomes) and 5 to 10 give the white one
						// (6 of 11).
						int colorType = UnityEngine.Random.Range (0, 11);
						if (colorType < 5) {

								GameObject ORB = Instantiate (Resources.Load<GameObject> ("Prefab/ORB_RED"), Vector3.zero, Quaternion.identity); 
								ORB.name = "ORB";
						} else {
								GameObject ORB = Instantiate (Resources.Load<GameObject> ("Prefab/ORB_WHITE"), Vector3.zero, Quaternion.identity); 
								ORB.name = "ORB";
						}
				}
		}


		/// <summary>
		/// 背景を変更
		/// </summary>
		private void SetScnene ()
		{

				// Builds the scene state from the SceneData row for GameData.SceneString. It
				// spawns the tap object, sets the header and room name, flashlight and BGM, then
				// plays the scene's own event if it has one. Every scene_dic index here assumes
				// SceneString is a key of that dictionary.
				if (!GameData.GetInstance ().SceneString.Equals ("SCENE_MORTUARY_DOOR")) {
						Instantiate (Resources.Load<GameObject> ("Prefab/TAP_OBJECT"), Vector3.zero, Quaternion.identity);
				}

				//マップないよ
				if (!GameData.GetInstance ().GetEventFlg ("FLG_STAFF_ROOM_MAP")) {
						// The map button stays hidden until the staff room map flag has been set.
						GameObject.Find ("Canvas").GetComponent<UIController> ().UndisplayMapButton ();
				}

				Dictionary<string, SceneData.Param> scene_dic = GameData.GetInstance ().GetSceneDic ();
				// A camera_fov of 0 marks a scene without the 3D view; EndEvent and
				// PushFullImageBackBtn use the same test.
				if (scene_dic [GameData.GetInstance ().SceneString].camera_fov == 0) {
						GameData.GetInstance ().CanTouchFlg = false;
				} else {
						Debug.Log ("**** 3D *****");
						GameData.GetInstance ().CanTouchFlg = true;
				}

				GameObject.Find ("Canvas").GetComponent<UIController> ().SetUserItemIcon ();
				// Touch and UI are switched off here, and only the normal-place branch below turns
				// them back on.
				GameData.GetInstance ().CanTouchFlg = false;
				GameData.GetInstance ().CanPushUIFlg = false;

				//CLEAR画面場合
				string nowPlace = GameData.GetInstance ().GetNowPlaceKey ();
				// On opening, friend and ending screens the UI canvas is deactivated, and touch
				// and UI input stay off.
				if (nowPlace.Equals ("OP") || nowPlace.Equals ("FRIEND") || nowPlace.Equals ("ED_BEST") || nowPlace.Equals ("ED_BAD")) {
						GameObject.Find ("Canvas").GetComponent<UIController> ().NotActive ();
				} else {
						analytics.LogScreen (new AppViewHitBuilder ().SetScreenName (nowPlace));
						GameObject.Find ("Canvas").GetComponent<UIController> ().DisplayHeader ();

						//部屋名表示
						GameObject RoomName = Instantiate (Resources.Load<GameObject> ("Prefab/RoomName"), Vector3.zero, Quaternion.identity);
						RoomName.transform.SetParent (GameObject.Find ("Canvas").transform, false);
						RoomName.transform.SetAsFirstSibling ();

						// The room name label is parented to the Canvas and made its first child,
						// so it draws behind the other Canvas children.
						RoomName.GetComponentInChildren<Text> ().text = scene_dic [GameData.GetInstance ().SceneString].room_name;

						GameData.GetInstance ().CanTouchFlg = true;
						GameData.GetInstance ().CanPushUIFlg = true;
				}

				//懐中電灯生成
				if (GameData.GetInstance ().GetNowPlaceKey ().Equals ("WC") || GameData.GetInstance ().GetNowPlaceKey ().Equals ("StaffRoom")) {
						// The flashlight is parented under FullImage in the WC and StaffRoom
						// places, except in the staff room door scene.
						if (!GameData.GetInstance ().SceneString.Equals ("SCENE_STAFF_ROOM_DOOR")) {
								GameObject FLASH = Instantiate (Resources.Load<GameObject> ("Prefab/FLASH_LIGHT"), Vector3.zero, Quaternion.identity);
								FLASH.name = "FLASH_LIGHT";
								FLASH.transform.SetParent (FullImage.transform, false);
						}
				}

				// An empty bgm_name stops and resets the environmental BGM, so a sound from the
				// previous scene does not carry over.
				if (string.Empty != scene_dic [GameData.GetInstance ().SceneString].bgm_name) {
						SoundController.GetInstance ().PlayEnvironmentalBGM (scene_dic [GameData.GetInstance ().SceneString].bgm_name, scene_dic [GameData.GetInstance ().SceneString].bgm_vol);
				} else {
						SoundController.GetInstance ().StopEnvironmentalBGM ();
						SoundController.GetInstance ().ResetEnvironmentalBGM ();
				}

				// The scene event starts after touch has been re-enabled above, and SetEvent turns
				// touch off again while it runs.
				if (null != scene_dic [GameData.GetInstance ().SceneString].event_key && string.Empty != scene_dic [GameData.GetInstance ().SceneString].event_key) {
						Debug.Log ("シーンイベント:" + scene_dic [GameData.GetInstance ().SceneString].event_key);
						SetEvent (scene_dic [GameData.GetInstance ().SceneString].event_key);
						StartEvent ();
				}

				// The tutorial appears one second after load, in the Lobby only, and only until
				// the staff room key flag is set.
				if (GameData.GetInstance ().GetNowPlaceKey ().Equals ("Lobby") && !GameData.GetInstance ().GetEventFlg ("FLG_GET_STAFFROOM_KEY")) {
						//チュートリアル生成
						Observable.Timer (System.TimeSpan.FromSeconds (1.0)).Subscribe (_ => {
								DisplayTutorila1 ();
						});
				}
		}

		/// <summary>
		/// Adds the first tutorial prefab under the Canvas, keeping its local layout.
		/// </summary>
		private void DisplayTutorila1 ()
		{
				GameObject Tutorial1 = Instantiate (Resources.Load<GameObject> ("Prefab/Common/Tutrial1"), Vector3.zero, Quaternion.identity);
				Tutorial1.transform.SetParent (GameObject.Find ("Canvas").transform, false);
		}



		/// <summary>
		/// イベントを開始する
		/// </summary>
		public void SetEvent (string key, bool touch = false)
		{
				// The key is stored before the TEXT_ check, so a TEXT_ key also replaces any
				// running script key, and StartEvent will then do nothing for it.
				event_key = key;

				// "TEXT_" keys show a single text taken from GameData and never build a step list.
				// If that text is empty, only an error is logged.
				if (key.StartsWith ("TEXT_")) {
						string context = GameData.GetInstance ().GetTextEventContext (key);
						if (context != string.Empty) {
								DisplayMessage (context, string.Empty);
						} else {
								Debug.LogError ("あれーテキストキーないよー:" + key);
						}
						return;
				}


				//ボタン無効か
				if (!touch) {
						// Callers that pass touch = true keep the player's current touch state
						// during the event.
						GameData.GetInstance ().CanTouchFlg = false;
				}

				// This clears any running countdown and hides the message and back button, so
				// nothing left over from the previous event moves the new one forward.
				msg_sec = -1;
				Message.SetActive (false);
				FullImageBackBtn.SetActive (false);

				// The step list is rebuilt from scratch and starts at step 1; StartEvent must be
				// called afterwards to run it.
				event_dic.Clear ();
				event_context_no = 1;

				foreach (EventData.Param param in data.list) {
						if (param.event_key.Equals (key)) {
								// If two rows share a step number, the first in data.list is kept
								// and the second is only logged.
								if (!event_dic.ContainsKey (param.no)) {
										event_dic.Add (param.no, param);
								} else {
										Debug.LogError ("イベントのキー重なってるっぽい:" + key + ":" + param.no);
								}
						}
				}
		}

		/// <summary>
		/// バックボタン表示
		/// </summary>
		public void DisplayBackBtn ()
		{
				FullImageBackBtn.SetActive (true);
		}

		/// <summary>
		/// イベント開始
		/// </summary>
		public void StartEvent ()
		{
				// An empty key means no event is active, so a stray SetEventNo after the end of a
				// script does nothing.
				if (string.Empty == event_key) {
						return;
				}

				// "MAGATAMA_" keys grant one magatama directly without reading steps. The back
				// button is then shown if the full image is up, except in the Lobby.
				if (event_key.StartsWith ("MAGATAMA_")) {
						GetMagatama ();
						// FindChild("Image") assumes FullImage has that child, the same as the
						// other full-image checks in this class.
						if (FullImage.transform.FindChild ("Image").GetComponent<Image> ().isActiveAndEnabled && !GameData.GetInstance ().GetNowPlaceKey ().Equals ("Lobby")) {
								FullImageBackBtn.SetActive (true);
						}
						return;
				} else if (event_key.StartsWith ("TEXT_")) {
						return;
				}


				// A missing step number ends the chain: after the last row, SetEventNo lands here
				// and logs an error, unless an EndEvent step cleared the key first.
				if (!event_dic.ContainsKey (event_context_no)) {
						Debug.LogError ("あれーイベントキーないよー:" + event_context_no + " event_key:" + event_key);
						return;
				}

				// The row's content type selects the handler, and its content and other columns
				// become the arguments. A type that matches no branch does nothing, which also
				// stops the chain.
				string type = event_dic [event_context_no].event_content;

				if (define.EVE_CONTENT_MESSAGE.Equals (type)) {
						DisplayMessage (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_CONTENT_FULL_IMAGE.Equals (type)) {
						DisplayFullImage (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_GET_ITEM.Equals (type)) {
						GetItem (event_dic [event_context_no].content);
				} else if (define.EVE_GET_ARCHIVE.Equals (type)) {
						GetArchieve (event_dic [event_context_no].content);
				} else if (define.EVE_DISPLAY_ITEM.Equals (type)) {
						DisplayItem (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_DELAY.Equals (type)) {
						SetDelay (event_dic [event_context_no].content);
				} else if (define.EVE_CREATE_PREFAB.Equals (type)) {
						CreatePrefab (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_END_EVENT.Equals (type)) {
						EndEvent (event_dic [event_context_no].content);
				} else if (define.EVE_VIEW_CHANGE.Equals (type)) {
						Chenge360View (event_dic [event_context_no].content);
				} else if (define.EVE_SET_FLG.Equals (type)) {
						SetEventFlg (event_dic [event_context_no].content);
				} else if (define.EVE_CAMERA_ROTATE_Y.Equals (type)) {
						SetCameraRotateY (event_dic [event_context_no].content);
				} else if (define.EVE_BLACK_OUT.Equals (type)) {
						SetBlackOut ();
				} else if (define.EVE_BLACK_IN.Equals (type)) {
						SetBlackIn ();
				} else if (define.EVE_CAMERA_ZOOM.Equals (type)) {
						SetCameraZoom (event_dic [event_context_no].content);

				} else if (define.EVE_CAMERA_ROTATE_ANIM_X.Equals (type)) {
						SetCameraRotateAnimX (event_dic [event_context_no].content);
				} else if (define.EVE_CAMERA_ROTATE_ANIM_Y.Equals (type)) {
						SetCameraRotateAnimY (event_dic [event_context_no].content);
				} else if (define.EVE_CHANGE_SCENE.Equals (type)) {
						ChangeSceneOnly (event_dic [event_context_no].content);

				} else if (define.EVE_VIBRATE.Equals (type)) {
						StartVibrate (event_dic [event_context_no].content);
				} else if (define.EVE_JUMP_EVENT.Equals (type)) {
						JumpEvent (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_CHECK_NOT_FLG.Equals (type)) {
						CheckNotFlg (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_CHECK_FLG.Equals (type)) {
						CheckFlg (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_EVENT_END_AND_BACKBTN.Equals (type)) {
						EndEventAndBackBtn (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_CHECK_USE_ITEM.Equals (type)) {
						CheckUseItem (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_CHECK_FULL_IMAGE.Equals (type)) {
						CheckFullImage (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_DELETE_PREFAB.Equals (type)) {
						DeletePrefab (event_dic [event_context_no].content);
				} else if (define.EVE_UI_BUTTON_FALSE.Equals (type)) {
						SetPushingUiButton (false, event_dic [event_context_no].content);
				} else if (define.EVE_UI_BUTTON_TRUE.Equals (type)) {
						SetPushingUiButton (true, string.Empty);
				} else if (define.EVE_LOAD_SCENE.Equals (type)) {
						LoadScene (event_dic [event_context_no].content);
				} else if (define.EVE_NOT_FULL_IMAGE.Equals (type)) {
						NotFullImage ();
				} else if (define.EVE_DELETE_ITEM.Equals (type)) {
						DeleteItem (event_dic [event_context_no].content);
				} else if (define.EVE_SET_SPRITE.Equals (type)) {
						SetSprite (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_RANDUM_EVENT.Equals (type)) {
						RandumEvent (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_CAMERA_SHAKE.Equals (type)) {
						ShakeCamera (event_dic [event_context_no].content);
				} else if (define.EVE_UPDATE_UI.Equals (type)) {
						UpdateUI (event_dic [event_context_no].content);
				} else if (define.EVE_IMPOSSIBLE_MAP.Equals (type)) {
						ImpossibleMap ();
				} else if (define.EVE_PLAY_SE.Equals (type)) {
						PlaySE (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_PLAY_SE_REPEAT.Equals (type)) {
						PlaySERepeat (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_STOP_SE.Equals (type)) {
						StopSE ();
				} else if (define.EVE_PLAY_SE_ENVIROMENT.Equals (type)) {
						PlaySEEnviroment (event_dic [event_context_no].content, event_dic [event_context_no].other);
				} else if (define.EVE_STOP_SE_ENVIROMENT.Equals (type)) {
						StopEnviromentSE ();
				} else if (define.EVE_GET_ACHIEVEMENT.Equals (type)) {
						SetAchievement (event_dic [event_context_no].content);
				} else if (define.EVE_REDUCE_MAGATAMA.Equals (type)) {
						ReduceMagatama (event_dic [event_context_no].content);
				} else if (define.EVE_SUBMIT_ACHIEVEMENT.Equals (type)) {
						SubmitAchievement (event_dic [event_context_no].content);
				} else if (define.EVE_SPECIAL_EVENT.Equals (type)) {
						SpecialEvent ();
				}
		}

		/// <summary>
		/// 選択肢から呼び出すように
		/// </summary>
		public void SetEventNo ()
		{
				// This is the only place the step number moves forward by one. Handlers call it to
				// continue, and outside callers such as choice buttons can call it to resume a
				// paused script.
				event_context_no++;
				StartEvent ();
		}


		/// <summary>
		/// エリアだけ移動
		/// </summary>
		void ChangeSceneOnly (string context)
		{
				// Only the scene key changes; no level is loaded. The View's children are told
				// through SetTouchInScene, and the script continues at once.
				GameData.GetInstance ().SceneString = context;

				if (null != GameObject.Find ("View")) {
						GameObject.Find ("View").BroadcastMessage ("SetTouchInScene", SendMessageOptions.DontRequireReceiver);
				} 

				SetEventNo ();

		}




		/// <summary>
		/// メッセージを表示
		/// </summary>
		void DisplayMessage (string context, string other)
		{
				// The "not" option decides whether the message times out. For script events
				// without "not", the 3-second countdown in Update moves to the next step. With
				// "not", msg_sec is left as it was, so the script waits for an outside SetEventNo.
				if (!event_key.StartsWith ("TEXT_")) {
						if (other.Equals ("not")) {
						} else {
								timeleft = 1f;
								msg_sec = 3;
						}
				} else {
						// TEXT_ messages: "not" holds the message (100); otherwise it hides after
						// the countdown.
						if (other.Equals ("not")) {
								msg_sec = 100;
						} else {
								timeleft = 1f;
								msg_sec = 3;
						}
				}



				Message.SetActive (true);
				Message.transform.FindChild ("Text").GetComponent<Text> ().text = context;
		}

		/// <summary>
		/// フルスクリーン表示
		/// </summary>
		void DisplayFullImage (string sprite_name, string folder)
		{
				// Sprites load from Resources under "Event/<folder>", where the folder is the
				// row's other column. The one whose name matches is shown, or null if none does,
				// and the script continues at once.
				Debug.Log ("context:" + sprite_name);

				FullImage.transform.FindChild ("Image").GetComponent<Image> ().enabled = true;
				Sprite[] sprites = Resources.LoadAll<Sprite> ("Event/" + folder);
				FullImage.transform.FindChild ("Image").GetComponent<Image> ().sprite = Array.Find (sprites, (Sprite sprite) => {
						return sprite.name.Equals (sprite_name);
				});

				SetEventNo ();
		}

		/// <summary>
		/// Shows an item or archive sprite in the Item panel. Names beginning "item" or "archive"
		/// are looked up in a first sheet and then a second one if the first has no sprite of that
		/// name; any other name uses the first item sheet only.
		/// </summary>
		void DisplayItem (string context, string other)
		{
				Item.SetActive (true);
				//画像取得
				Sprite[] sprites = new Sprite [0];
				// Example: a name "item_x" that is absent from "img/item/item" falls back to
				// "img/item/item2". If it is absent there too, the Image gets a null sprite.
				if (context.StartsWith ("item")) {
						sprites = Resources.LoadAll<Sprite> ("img/item/item");
						if (null == Array.Find (sprites, (Sprite sprite) => {
								return sprite.name.Equals (context);
						})) {
								sprites = Resources.LoadAll<Sprite> ("img/item/item2");
						}
				} else if (context.StartsWith ("archive")) {
						sprites = Resources.LoadAll<Sprite> ("img/item/Archive");
						if (null == Array.Find (sprites, (Sprite sprite) => {
								return sprite.name.Equals (context);
						})) {
								sprites = Resources.LoadAll<Sprite> ("img/item/Archive2");
						}
				} else {
						sprites = Resources.LoadAll<Sprite> ("img/item/item");
				}



				// The final search runs on whichever sheet was chosen above.
				Item.transform.FindChild ("Image").GetComponent<Image> ().sprite = Array.Find (sprites, (Sprite sprite) => {
						return sprite.name.Equals (context);
				});

				//メッセージ消す
				if (!other.Equals ("not")) {
						// Unless other is "not", the Item panel and the message both hide after 3
						// seconds. The script itself goes on right away and does not wait for
						// these timers.
						Observable.Timer (System.TimeSpan.FromSeconds (3)).Subscribe (_ => {
								Item.SetActive (false);
						});
						Observable.Timer (System.TimeSpan.FromSeconds (3)).Subscribe (_ => {
								Message.SetActive (false);
						});
				}

				SetEventNo ();
		}

		/// <summary>
		/// Records the item in GameData, plays sound "113" at full volume, and continues.
		/// </summary>
		void GetItem (string context)
		{
				GameData.GetInstance ().SetItemGet (context);
				SoundController.GetInstance ().PlaySEWithVolume ("113", 1.0f);

				SetEventNo ();
		}

		/// <summary>
		/// Records the archive, plays sound "25", submits achievements whose conditions are met,
		/// and continues.
		/// </summary>
		void GetArchieve (string context)
		{
				GameData.GetInstance ().SetArchiveGet (context);
				SoundController.GetInstance ().PlaySEWithVolume ("25", 1.0f);

				// After any "archive_diary" archive, all six diary archives are checked, and
				// achievement "12" is submitted only when every one is held.
				if (context.StartsWith ("archive_diary")) {
						if (GameData.GetInstance ().GetArchive ("archive_diary_1") && GameData.GetInstance ().GetArchive ("archive_diary_2") && GameData.GetInstance ().GetArchive ("archive_diary_3")
								&& GameData.GetInstance ().GetArchive ("archive_diary_4") && GameData.GetInstance ().GetArchive ("archive_diary_5") && GameData.GetInstance ().GetArchive ("archive_diary_6")) {

								GameObject.Find ("Manager").GetComponent<EventController> ().SubmitAchievementInNotEvent ("12");
						}
				}

				// Achievement "14" needs every value in GameData's archive dictionary to be true.
				// An empty dictionary also passes, because the loop never sets result to false.
				bool result = true;
				Dictionary<string, bool> hasArchiveDic = GameData.GetInstance ().GetHasArchiveDic ();
				foreach (bool flg in hasArchiveDic.Values) {
						if (!flg) {
								result = false;
								break;
						}
				}
				if (result) {
						//アーカイブをすべて集めたよ
						GameObject.Find ("Manager").GetComponent<EventController> ().SubmitAchievementInNotEvent ("14");
				}



				SetEventNo ();
		}

		/// <summary>
		/// Waits the given number of seconds before the next step; float.Parse throws on text that
		/// is not a number, and no step follows then. The second timer only logs when the delay
		/// ends.
		/// </summary>
		void SetDelay (string context)
		{
				Observable.Timer (System.TimeSpan.FromSeconds (float.Parse (context))).Subscribe (_ => {
						SetEventNo ();
				});
				Observable.Timer (System.TimeSpan.FromSeconds (float.Parse (context))).Subscribe (_ => {
						Debug.Log ("SetEventNo2");
				});
		}

		/// <summary>
		/// Spawns a prefab and names it after its row content. The place folder
		/// "Prefab/&lt;place&gt;/&lt;name&gt;" is tried first and then "Prefab/&lt;name&gt;". This
		/// step does not call SetEventNo, so the script pauses until something else continues it.
		/// </summary>
		void CreatePrefab (string context, string parent)
		{
				string place = GameData.GetInstance ().GetNowPlaceKey ();

				Debug.Log ("crete:Prefab/" + place + "/" + context);

				GameObject Prefab = null;
				// Resources.Load is called a second time for the chosen path instead of reusing
				// the first result.
				if (null != Resources.Load<GameObject> ("Prefab/" + place + "/" + context)) {
						Prefab = Instantiate (Resources.Load<GameObject> ("Prefab/" + place + "/" + context), Vector3.zero, Quaternion.identity); 
				} else {
						Prefab = Instantiate (Resources.Load<GameObject> ("Prefab/" + context), Vector3.zero, Quaternion.identity); 
				}

				Prefab.name = context;

				// Parent text chooses where the prefab goes. Empty or non-numeric text containing
				// "first" parents it under FullImage. A number parents it under FullImage at that
				// sibling index. Any other text is treated as the name of the parent object.
				if (parent == string.Empty) {
						Prefab.transform.SetParent (FullImage.transform, false);
				}

				// When parent is empty, int.Parse throws and the catch does nothing, so the
				// FullImage parenting above stands.
				try {
						//指定階層のIndex番号
						int siblingNo = int.Parse (parent);
						Prefab.transform.SetParent (FullImage.transform, false);
						Prefab.transform.SetSiblingIndex (siblingNo);
				} catch {
						// Non-numeric text containing "first" is not looked up, so the prefab
						// keeps whatever parent it has at this point.
						if (parent != string.Empty && !parent.Contains ("first")) {
								//親に指定があれば
								Prefab.transform.SetParent (GameObject.Find (parent).transform, false);
						}
				}
		}

		/// <summary>
		/// Ends the current script and restores the scene. The argument is a comma list of tokens:
		/// "prefab" keeps prefabs, "image" keeps the full image and back button, "image_not_back"
		/// keeps the image but hides the button, "touch", "uitouch" and "map" keep those inputs
		/// off, "camera" leaves the camera as it is, and "next" continues the script.
		/// </summary>
		void EndEvent (string not_delete)
		{


				// Split gives [""] for an empty string, so no tokens match and everything is
				// reset; PushFullImageBackBtn relies on this.
				List<string> not_delete_flg = new List<string> (not_delete.Split (new char [] { ',' }));

				//プレハブ消去
				if (!not_delete_flg.Contains ("prefab")) {
						//プレハブ削除
						FullImage.gameObject.BroadcastMessage ("EndEventInDestoryPrefabOnly", SendMessageOptions.DontRequireReceiver);
				}

				//フルスクリーン非表示
				if (not_delete_flg.Contains ("image")) {

				} else if (not_delete_flg.Contains ("image_not_back")) {
						// "image" and "image_not_back" are exclusive here; if both are given,
						// "image" wins.
						FullImageBackBtn.SetActive (false);
				} else {
						FullImage.transform.FindChild ("Image").GetComponent<Image> ().enabled = false;
						FullImageBackBtn.SetActive (false);
				}


				//メッセージ非表示
				Message.SetActive (false);


				//アイテム非表示
				Item.SetActive (false);


				//タッチ可能に
				if (not_delete_flg.Contains ("touch")) {
						// Note the polarity: the "touch" token keeps world touch disabled, and its
						// absence re-enables it.
						GameData.GetInstance ().CanTouchFlg = false;
				} else {
						Debug.Log ("touch true");
						GameData.GetInstance ().CanTouchFlg = true;
				}

				//UIタッチ可能に
				if (not_delete_flg.Contains ("uitouch")) {
						Debug.Log ("** uitouch **");
						GameData.GetInstance ().CanPushUIFlg = false;
				} else {
						GameData.GetInstance ().CanPushUIFlg = true;
				}

				//Map可能に
				if (not_delete_flg.Contains ("map")) {
						// ChangeMapBtn(false) when "map" is listed, true otherwise.
						GameObject.Find ("Canvas").GetComponent<UIController> ().ChangeMapBtn (false);
				} else {
						GameObject.Find ("Canvas").GetComponent<UIController> ().ChangeMapBtn (true);
				}


				// This stops any message countdown, so a timed message shown earlier cannot
				// advance the script after it ends.
				msg_sec = -1;


				//カメラ位置戻す
				if (!not_delete_flg.Contains ("camera")) {
						// Stopping the camera loops and restoring the scene's field of view and a
						// zero X angle undoes zoom and pitch steps, while keeping the current yaw.
						isRotateCamera = false;
						Dictionary<string, SceneData.Param> scene_dic = GameData.GetInstance ().GetSceneDic ();
						if (null != GameObject.Find ("CameraObject/Main Camera")) {
								GameObject.Find ("CameraObject/Main Camera").GetComponent<Camera> ().fieldOfView = scene_dic [GameData.GetInstance ().SceneString].camera_fov;
								GameObject cameraObj = GameObject.Find ("CameraObject");
								cameraObj.transform.eulerAngles = new Vector3 (0.0f, cameraObj.transform.eulerAngles.y, cameraObj.transform.eulerAngles.z);

						}
				}


				// With "next" the script continues after the reset. Otherwise the key is cleared,
				// so later SetEventNo calls do nothing.
				if (not_delete_flg.Contains ("next")) {
						SetEventNo ();
				} else {
						event_key = string.Empty;
				}
		}

		/// <summary>
		/// Ends the current step group like EndEvent, but leaves the full image in place. It shows
		/// the back button only in 3D scenes where the image is still visible, and can chain
		/// straight into another event. Tokens are "prefab", "touch" (keeps UI buttons off),
		/// "nottouch" (turns world touch off), "map" and "next".
		/// </summary>
		void EndEventAndBackBtn (string not_delete, string event_name)
		{


				// An empty string yields a single empty token, so only the defaults apply.
				List<string> not_delete_flg = new List<string> (not_delete.Split (new char [] { ',' }));

				//プレハブ消去
				if (not_delete != null && not_delete_flg.Contains ("prefab")) {
				} else {
						//プレハブ削除
						FullImage.gameObject.BroadcastMessage ("EndEventInDestoryPrefabOnly", SendMessageOptions.DontRequireReceiver);
				}


				//メッセージ非表示
				Message.SetActive (false);


				//アイテム非表示
				Item.SetActive (false);


				//UIタッチできるように
				if (!not_delete_flg.Contains ("touch")) {
						// Only UI buttons are re-enabled here. World touch changes only through
						// "nottouch" or the back-button branch below.
						GameData.GetInstance ().CanPushUIFlg = true;
				}


				//タッチ不可に
				if (not_delete_flg.Contains ("nottouch")) {
						// "nottouch" contains "touch", so it also keeps UI buttons off through the
						// check above.
						Debug.Log ("nottouch");
						GameData.GetInstance ().CanTouchFlg = false;
				}

				//Map可能に
				if (not_delete_flg.Contains ("map")) {
						GameObject.Find ("Canvas").GetComponent<UIController> ().ChangeMapBtn (false);
				} else {
						GameObject.Find ("Canvas").GetComponent<UIController> ().ChangeMapBtn (true);
				}


				msg_sec = -1;


				// camera_fov of 0 marks a scene without the 3D view, the same test as in
				// SetScnene.
				Dictionary<string, SceneData.Param> scene_dic = GameData.GetInstance ().GetSceneDic ();

				//バックボタン消さない場合 次へ進めなくするため、FullImageを消さない
				if (FullImage.transform.FindChild ("Image").GetComponent<Image> ().isActiveAndEnabled && scene_dic [GameData.GetInstance ().SceneString].camera_fov != 0) {
						// While the back button is shown, touch is left as it was, so the player
						// has to leave the image through PushFullImageBackBtn.
						FullImageBackBtn.SetActive (true);
				} else {
						//バックボタンがない場所なら次へ進める
						GameData.GetInstance ().CanTouchFlg = true;
				}


				// A non-empty event name takes priority over "next": it replaces the current key
				// and starts that event from step 1 on the Manager's EventController.
				if (event_name != null && string.Empty != event_name) {
						GameObject.Find ("Manager").GetComponent<EventController> ().SetEvent (event_name);
						GameObject.Find ("Manager").GetComponent<EventController> ().StartEvent ();
				} else if (not_delete_flg.Contains ("next")) {
						SetEventNo ();

				} else {

						event_key = string.Empty;

				}

		}

		/// <summary>
		/// Back button handler. In scenes with camera_fov 0 it ends the event but keeps the camera
		/// and the image, hiding only the button; elsewhere it resets everything through an empty
		/// token list.
		/// </summary>
		public void PushFullImageBackBtn ()
		{
				Dictionary<string, SceneData.Param> scene_dic = GameData.GetInstance ().GetSceneDic ();

				//止まっていて戻る必要がないところでは、カメラを残す
				if (scene_dic [GameData.GetInstance ().SceneString].camera_fov == 0) {
						EndEvent ("camera,image_not_back");
				} else {
						EndEvent (string.Empty);
				}

		}


		/// <summary>
		/// 360度ビューの背景を変更
		/// </summary>
		void Chenge360View (string context)
		{


				//ロード
				Texture2D texture = Resources.Load<Texture2D> ("Background/" + context);
				//マテリアル取得
				GameObject.Find ("View/Sphere").GetComponent<MeshRenderer> ().material.mainTexture = texture;
				SetEventNo ();
		}

		/// <summary>
		/// フラグを立てる
		/// </summary>
		void SetEventFlg (string context)
		{
				// Sets the flag, tells the View and FullImgCanvas children through SetTouchInFlg,
				// and continues.
				GameData.GetInstance ().SetEventFlg (context);

				//次回のタッチ取得時にフラグ取得するように
				if (null != GameObject.Find ("View")) {
						GameObject.Find ("View").BroadcastMessage ("SetTouchInFlg", SendMessageOptions.DontRequireReceiver);
				} 

				if (null != GameObject.Find ("FullImgCanvas")) {
						GameObject.Find ("FullImgCanvas").BroadcastMessage ("SetTouchInFlg", SendMessageOptions.DontRequireReceiver);
				} 

				SetEventNo ();
		}


		/// <summary>
		/// カメラ移動
		/// </summary>
		void SetCameraRotateY (string context)
		{


				// Sets the camera yaw to an absolute angle and zeroes X and Z. Text that is not a
				// number skips the turn, but the script still continues.
				float rotate = 0;
				if (float.TryParse (context, out rotate)) {
						//向き修正
						GameObject cameraObject = GameObject.Find ("CameraObject");
						cameraObject.transform.eulerAngles = new Vector3 (0.0f, rotate, 0.0f);

				}

				SetEventNo ();
		}

		/// <summary>
		/// カメラ移動アニメーションX
		/// </summary>
		void SetCameraRotateAnimX (string context)
		{
				// Starts the pitch animation loop 0.01 s later and continues the script at once,
				// so the following steps run while the camera is turning.
				float rotate = 0;
				if (float.TryParse (context, out rotate)) {
						float starTime = Time.time;

						isRotateCamera = true;
						// The start time is captured before the first tick, so the loop's Slerp
						// factor counts up from this step.
						Observable.Timer (System.TimeSpan.FromSeconds (0.01f)).Subscribe (_ => {
								RepeatCameraRotateAnimX (rotate, starTime);
						});
				}

				//Excelのデータ次行へ
				SetEventNo ();
		}


		/// <summary>
		/// カメラ移動アニメーションY
		/// </summary>
		void SetCameraRotateAnimY (string context)
		{
				float rotate = 0;
				if (float.TryParse (context, out rotate)) {
						float starTime = Time.time;

						isRotateCamera = true;
						Observable.Timer (System.TimeSpan.FromSeconds (0.01f)).Subscribe (_ => {
								RepeatCameraRotateAnimY (rotate, starTime);
						});

				}

				//Excelのデータ次行へ
				SetEventNo ();
		}


		/// <summary>
		/// カメラ移動アニメーションX
		/// </summary>
		void RepeatCameraRotateAnimX (float rotate, float starTime)
		{
				// One tick of the pitch animation, rescheduled every 0.01 s while isRotateCamera
				// is true.
				GameObject cameraObj = GameObject.Find ("CameraObject");

				// Stops once the Euler X angle reaches the target, then snaps to the exact target.
				// Unity reports X in the 0 to 360 range, so a negative target such as -10 is
				// already reached at X = 0, and the animation snaps at once.
				if (rotate <= cameraObj.transform.eulerAngles.x) {
						Debug.Log ("*** END ***");
						isRotateCamera = false;
						//向き修正
						cameraObj.transform.eulerAngles = new Vector3 (rotate, cameraObj.transform.eulerAngles.y, cameraObj.transform.eulerAngles.z);
				} else {

						// The factor is the seconds since the start and Quaternion.Slerp clamps it
						// to 1. Example: at 0.5 s the camera moves halfway from its current
						// rotation toward the target, and from 1 s on it lands on the target.
						Quaternion target = Quaternion.Euler (rotate, cameraObj.transform.eulerAngles.y, cameraObj.transform.eulerAngles.z);
						// 経過時間
						float time = Time.time - starTime;
						// 補間してTransforeに適用
						cameraObj.transform.rotation = Quaternion.Slerp (cameraObj.transform.rotation, target, time);
				}

				// The loop goes on only while the flag is set, so EndEvent without "camera" stops
				// it on its next tick.
				if (isRotateCamera) {
						Observable.Timer (System.TimeSpan.FromSeconds (0.01f)).Subscribe (_ => {
								RepeatCameraRotateAnimX (rotate, starTime);
						});
				}
		}



		/// <summary>
		/// カメラ移動アニメーションY
		/// </summary>
		void RepeatCameraRotateAnimY (float rotate, float starTime)
		{
				// Yaw counterpart of the X loop, with no arrival check: it keeps rescheduling
				// until isRotateCamera is cleared by EndEvent or by a running X loop reaching its
				// target.
				GameObject cameraObj = GameObject.Find ("CameraObject");

				Quaternion target = Quaternion.Euler (cameraObj.transform.eulerAngles.x, rotate, cameraObj.transform.eulerAngles.z);
				// 経過時間
				float time = Time.time - starTime;
				// 補間してTransforeに適用
				cameraObj.transform.rotation = Quaternion.Slerp (cameraObj.transform.rotation, target, time);

				// Each tick schedules the next one after 0.01 s.
				if (isRotateCamera) {
						Observable.Timer (System.TimeSpan.FromSeconds (0.01f)).Subscribe (_ => {
								RepeatCameraRotateAnimY (rotate, starTime);
						});
				}
		}

		/// <summary>
		/// 画面を暗転(徐々に暗くなる)
		/// </summary>
		void SetBlackOut ()
		{
				// Spawns the fade-out prefab and continues at once; the fade plays while later
				// steps run.
				GameObject BLACK = Instantiate (Resources.Load<GameObject> ("Prefab/BLACK"), Vector3.zero, Quaternion.identity);
				BLACK.name = "BLACK";


				SetEventNo ();
		}

		/// <summary>
		/// 画面を明るくする(徐々に明るくなる)
		/// </summary>
		void SetBlackIn ()
		{
				// Spawns the fade-in prefab and waits 0.5 s before the next step.
				GameObject BLACK_IN = Instantiate (Resources.Load<GameObject> ("Prefab/BLACK_IN"), Vector3.zero, Quaternion.identity);
				BLACK_IN.name = "BLACK_IN";
				Observable.Timer (System.TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {
						SetEventNo ();
				});
		}

		/// <summary>
		/// カメラズージング
		/// </summary>
		void SetCameraZoom (string context)
		{


				// Only zooms in, meaning a smaller field of view: a target above the current value
				// is skipped. Either way the script continues at once while the zoom runs.
				float fov = 0;
				if (float.TryParse (context, out fov)) {
						//数値が小さいほうが、カメラのズーム
						if (GameObject.Find ("CameraObject/Main Camera").GetComponent<Camera> ().fieldOfView < fov) {
								Debug.Log ("ズームじゃない:");

						} else {
								Observable.Timer (System.TimeSpan.FromSeconds (0.01f)).Subscribe (_ => {
										RepeatCameraZoom (fov);
								});
						}
				}

				//Excelのデータ次行へ
				SetEventNo ();
		}

		/// <summary>
		/// fovまでカメラをズームインする
		/// </summary>
		void RepeatCameraZoom (float fov)
		{

				// Lowers the field of view by 1 degree every 0.01 s while it is above the target.
				// Example: from 60 to 40.5 the steps go 59, 58, ..., 41, 40, and it stops at 40
				// because 40 is no longer above 40.5.
				if (fov < GameObject.Find ("CameraObject/Main Camera").GetComponent<Camera> ().fieldOfView) {
						GameObject.Find ("CameraObject/Main Camera").GetComponent<Camera> ().fieldOfView -= 1f;
						Observable.Timer (System.TimeSpan.FromSeconds (0.01f)).Subscribe (_ => {
								RepeatCameraZoom (fov);
						});
				} else {
						Debug.Log ("**** END ****");
				}
		}

		/// <summary>
		/// 画面を揺らす
		///  秒 
		/// </summary>
		void StartVibrate (string context)
		{
				// With vibration off the step is skipped. Otherwise the device vibrates and
				// VibrateScript gets the count before the script continues.
				if (!GameData.GetInstance ().IsVIBRATE) {
						SetEventNo ();

						return;
				}
				try {
						int count = int.Parse (context);
						// If count is not a number, int.Parse throws and the chain stops here.
						Handheld.Vibrate ();
						VibrateScript.vibrate (count);
				} catch {
						Debug.Log ("intにできない");
						return;
				}
				SetEventNo ();
		}


		/// <summary>
		/// 指定したイベント番号へ飛ぶ
		/// </summary>
		void JumpEvent (string event_name, string no)
		{
				// Replaces the running event with event_name and then runs step "no" directly,
				// with no minus one because StartEvent is called instead of SetEventNo. If the
				// number does not parse, the new event is set but does not start.
				SetEvent (event_name);
				try {
						// Example: JumpEvent("EV_A", "3") loads EV_A's rows and runs its step 3 at
						// once.
						event_context_no = int.Parse (no);
						StartEvent ();
				} catch {
						Debug.Log ("intにできない");
				}
		}

		/// <summary>
		/// フラグがあるときは飛ぶ
		/// </summary>
		void CheckNotFlg (string flg_name, string hasFlg_no)
		{

				// Names containing "item_" are checked against held items, and names containing
				// "FLG_" against event flags. If the check holds, the script jumps to step
				// hasFlg_no; otherwise it goes on to the next step.
				if (flg_name.Contains ("item_")) {
						//アイテムを持っていたら、飛ぶ
						if (hasFlg_no != null && GameData.GetInstance ().GetItem (flg_name)) {
								Debug.Log ("次にすすまない");
								// Writing the target minus one lets the SetEventNo below land on
								// it. Example: "7" stores 6, and SetEventNo runs step 7. Text that
								// is not a number makes int.Parse throw here.
								event_context_no = int.Parse (hasFlg_no) - 1;

						}
				} else if (flg_name.Contains ("FLG_")) {
						//フラグを持っていたら、飛ぶ
						if (hasFlg_no != null && GameData.GetInstance ().GetEventFlg (flg_name)) {
								event_context_no = int.Parse (hasFlg_no) - 1;
						}
				}
				SetEventNo ();

		}

		/// <summary>
		/// フラグがあるときは飛ぶ
		/// </summary>
		void CheckFlg (string flg_name, string hasFlg_no)
		{

				// Same logic as CheckNotFlg: a held item or set flag jumps to step hasFlg_no, and
				// anything else continues in order.
				if (flg_name.Contains ("item_")) {
						//アイテムを持っていたら、飛ぶ
						if (hasFlg_no != null && GameData.GetInstance ().GetItem (flg_name)) {
								Debug.Log ("次にすすまない");
								event_context_no = int.Parse (hasFlg_no) - 1;

						}
				} else if (flg_name.Contains ("FLG_")) {
						//フラグを持っていたら、飛ぶ
						if (hasFlg_no != null && GameData.GetInstance ().GetEventFlg (flg_name)) {
								event_context_no = int.Parse (hasFlg_no) - 1;
						}
				}

				SetEventNo ();

		}

		/// <summary>
		/// そのアイテムじゃない場合
		/// </summary>
		void CheckUseItem (string item_name, string event_name)
		{
				// If the item currently selected in GameData equals item_name, the script switches
				// to event_name from step 1; otherwise it continues.
				if (GameData.GetInstance ().SetItem.Equals (item_name)) {
						JumpEvent (event_name, "1");


				} else {
						SetEventNo ();
				}
		}

		/// <summary>
		/// そのフルイメージ以外の場合
		/// </summary>
		void CheckFullImage (string image_name, string no)
		{

				// Branches on the full image. An empty name checks only that the image is showing,
				// while a name also requires that exact sprite. A match continues, and anything
				// else jumps to step "no".
				if (string.Empty == image_name) {

						if (FullImage.transform.FindChild ("Image").GetComponent<Image> ().isActiveAndEnabled) {
								SetEventNo ();
						} else {
								try {
										Debug.Log ("CheckFullImage jump:" + no);
										event_context_no = int.Parse (no) - 1;
										SetEventNo ();
								} catch {

								}
						}

				} else if (FullImage.transform.FindChild ("Image").GetComponent<Image> ().sprite.name.Equals (image_name) && FullImage.transform.FindChild ("Image").GetComponent<Image> ().isActiveAndEnabled) {
						// Reads sprite.name before the visibility check, so a null sprite throws
						// here when a name is given.
						SetEventNo ();
				} else {
						// A step number that does not parse is swallowed, and the script stops
						// without an error.
						try {
								Debug.Log ("CheckFullImage jump:" + no);
								event_context_no = int.Parse (no) - 1;
								SetEventNo ();
						} catch {

						}
				}
		}

		/// <summary>
		/// プレハブ削除
		/// </summary>
		void DeletePrefab (string prefab_name)
		{
				// Destroys the first object found with that name, if any, and continues either
				// way.
				if (null != GameObject.Find (prefab_name)) {
						Destroy (GameObject.Find (prefab_name));
				}
				SetEventNo ();
		}

		/// <summary>
		/// uiボタン押不可にする
		/// </summary>
		void SetPushingUiButton (bool flg, string option)
		{
				// Turning UI buttons off with an empty option also closes any open popup; the
				// EVE_UI_BUTTON_TRUE case passes an empty option but only affects the flag.
				GameData.GetInstance ().CanPushUIFlg = flg;

				//ポップアップ閉じる
				if (!flg && string.Empty == option) {
						GameObject.Find ("Canvas").GetComponent<UIController> ().ClosePopup (false);
				}
				SetEventNo ();
		}


		/// <summary>
		///  ロードシーン
		/// </summary>
		void LoadScene (string context)
		{
				// Sets the target scene key and loads the level through GlobalObject. There is no
				// SetEventNo here, so the script ends with the load.
				Destroy (GameObject.Find ("MainThreadDispatcher"));
				GameData.GetInstance ().SceneString = context;
				GlobalObject.LoadLevelWithString ("test", "game");
		}

		/// <summary>
		/// フルイメージ消去
		/// </summary>
		void NotFullImage ()
		{
				FullImage.transform.FindChild ("Image").GetComponent<Image> ().enabled = false;
				SetEventNo ();
		}

		/// <summary>
		///  アイテムを消す
		/// </summary>
		void DeleteItem (string item_name)
		{
				// Removes the item, clears the selected item, and redraws the item icons so the
				// removed one disappears before the script continues.
				GameData.GetInstance ().DeleteItem (item_name);
				GameData.GetInstance ().SetItem = string.Empty;

				//アイテム欄の更新
				GameObject.Find ("Canvas").GetComponent<UIController> ().SetUserItemIcon ();

				SetEventNo ();
		}

		/// <summary>
		///  スプライトを変更する
		/// </summary>
		void SetSprite (string object_name, string sprite_name)
		{
				// sprite_name holds "folder,sprite": index 0 picks "Event/<folder>" and index 1
				// the sprite inside it. Text without a comma makes sprite_info[1] throw. The
				// target needs an Image component.
				string[] sprite_info = sprite_name.Split (new char [] { ',' });

				Sprite[] sprites = Resources.LoadAll<Sprite> ("Event/" + sprite_info [0]);
				if (null != GameObject.Find (object_name)) {
						GameObject.Find (object_name).GetComponent<Image> ().sprite = Array.Find (sprites, (Sprite sprite) => {
								return sprite.name.Equals (sprite_info [1]);
						});
				}

				SetEventNo ();
		}

		/// <summary>
		/// ランダムでイベント
		/// </summary>
		void RandumEvent (string event_name, string event_no)
		{
				// Random.Range over floats gives a 20% chance of jumping to step event_no;
				// otherwise the script continues in order.
				bool isEvent = UnityEngine.Random.Range (0f, 1f) < 0.2f;
				if (isEvent) {
						// Only the digits 0 to 9 are accepted, so a sign or a space is rejected,
						// logged, and the script simply continues.
						foreach (char C in event_no) {
								if (C < '0' || '9' < C) {
										Debug.Log ("event_no:" + event_no);
										Debug.LogError ("intにできない");
										SetEventNo ();
										return;
								}
						}

						// The step is run directly, with no minus one. Example: "4" runs step 4,
						// unlike the check steps that store the target minus one.
						this.event_context_no = int.Parse (event_no);
						StartEvent ();
				} else {
						SetEventNo ();
				}

		}



		/// <summary>
		///  カメラを揺らす
		/// </summary>
		void ShakeCamera (string context)
		{
				// Shakes the main camera by 0.5 on X and Y for the given seconds through iTween,
				// broadcasts "Shake" under FullImage, and waits that long before the next step.
				// Text that is not a number skips the shake and continues at once.
				float shake_sec = 0;
				if (float.TryParse (context, out shake_sec)) {
						FullImage.BroadcastMessage ("Shake", SendMessageOptions.DontRequireReceiver);
						iTween.ShakePosition (GameObject.Find ("CameraObject/Main Camera"), iTween.Hash ("x", 0.5f, "y", 0.5f, "time", shake_sec));
						// Vibration fires alongside the shake, or is skipped if off; the script
						// waits for the shake time before going on.
						if (GameData.GetInstance ().IsVIBRATE) {
								Handheld.Vibrate ();
								VibrateScript.vibrate (1);
						}

						// The next step waits for the full shake time, keeping later steps from
						// starting mid-shake.
						Observable.Timer (System.TimeSpan.FromSeconds (shake_sec)).Subscribe (_ => {
								SetEventNo ();

						});
				} else {
						SetEventNo ();
				}


		}



		/// <summary>
		/// Passes the key to UIController.UpdateUI and continues.
		/// </summary>
		void UpdateUI (string key)
		{
				GameObject.Find ("Canvas").GetComponent<UIController> ().UpdateUI (key);
				SetEventNo ();
		}


		/// <summary>
		/// Disables the map button and continues.
		/// </summary>
		void ImpossibleMap ()
		{
				GameObject.Find ("Canvas").GetComponent<UIController> ().ChangeMapBtn (false);
				SetEventNo ();
		}

		void PlaySE (string se_name, string volume)
		{ 
				float vol = 0;
				if (float.TryParse (volume, out vol)) {
						// A volume of 0 plays at 0.5; text that is not a number plays at 1.
						if (vol == 0) {
								vol = 0.5f;
						}
						SoundController.GetInstance ().PlaySEWithVolume (se_name, vol);
				} else {
						SoundController.GetInstance ().PlaySEWithVolume (se_name, 1f);
				}

				SetEventNo ();
		}

		/// <summary>
		/// Plays through the BGM channel. Both a volume of 0 and text that is not a number give
		/// full volume, and StopSE stops this same channel.
		/// </summary>
		void PlaySERepeat (string bgm_name, string volume)
		{
				float vol = 0;
				if (float.TryParse (volume, out vol)) {
						if (vol == 0) {
								vol = 1.0f;
						}
						SoundController.GetInstance ().PlayBGMWithVolume (bgm_name, vol);
				} else {
						SoundController.GetInstance ().PlayBGMWithVolume (bgm_name, 1f);
				}

				SetEventNo ();
		}

		/// <summary>
		/// SE停止
		/// </summary>
		void StopSE ()
		{
				SoundController.GetInstance ().StopBGM ();
				SetEventNo ();
		}

		/// <summary>
		/// ランダムでイベント起こす
		/// </summary>
		void RandomEvent ()
		{
				// Picks a delay between 60 and 150 seconds for the single random event that Update
				// fires.
				event_sec = UnityEngine.Random.Range (60.0f, 150.0f);
		}

		/// <summary>
		/// Fires the random mail event only when both touch and UI buttons are allowed and no UI
		/// panel is open. It then locks both inputs and hides the message; whatever handles the
		/// MAIL prefab has to restore them.
		/// </summary>
		void StartCommonEvent ()
		{
				//システム的に起こさないように
				if (!GameData.GetInstance ().CanPushUIFlg) {
						return;
				}

				//UIの許可ないので、未対応
				if (!GameData.GetInstance ().CanTouchFlg) {
						return;
				}

				//UIが開いていたら起こさないで欲しい！
				if (GameObject.Find ("Canvas").GetComponent<UIController> ().isOpenUI ()) {
						return;
				}



				// Both inputs stay locked after this method returns; it does not turn them back
				// on.
				GameData.GetInstance ().CanTouchFlg = false;
				GameData.GetInstance ().CanPushUIFlg = false;
				//フルImageない
				//フルTextない
				Message.SetActive (false);

				//ランダムイベント
				GameObject MAIL = Instantiate (Resources.Load<GameObject> ("Prefab/MAIL"), Vector3.zero, Quaternion.identity) ; 
				MAIL.name = "MAIL";
		}

		/// <summary>
		/// WC-only variant of the random event. It requires only the UI flag and a closed UI, not
		/// touch, then locks input, spawns the blindfold prefab, and submits achievement "4".
		/// </summary>
		void StartBlindfold ()
		{

				//UIの許可ないので、未対応
				if (!GameData.GetInstance ().CanPushUIFlg) {
						// Returns without spawning while UI buttons are blocked, such as during a
						// script.
						return;
				}

				//UIが開いていたら起こさないで欲しい！
				if (GameObject.Find ("Canvas").GetComponent<UIController> ().isOpenUI ()) {
						return;
				}

				GameData.GetInstance ().CanTouchFlg = false;
				GameData.GetInstance ().CanPushUIFlg = false;
				//フルImageない
				//フルTextない
				Message.SetActive (false);

				//ランダムイベント
				GameObject blindfold = Instantiate (Resources.Load<GameObject> ("Prefab/BLINDFOLD"), Vector3.zero, Quaternion.identity);
				blindfold.name = "BLINDFOLD";

				//実績解除
				SubmitAchievementInNotEvent ("4");

		}


		/// <summary>
		/// 環境音を流す
		/// </summary>
		void PlaySEEnviroment (string se_name, string volume)
		{

				// Environmental sound: a volume of 0 and text that is not a number both become
				// 0.5.
				float vol = 0;
				if (float.TryParse (volume, out vol)) {
						if (vol == 0) {
								vol = 0.5f;
						}
						SoundController.GetInstance ().PlayEnvironmentalBGM (se_name, vol);
				} else {
						SoundController.GetInstance ().PlayEnvironmentalBGM (se_name, 0.5f);
				}

				SetEventNo ();
		}


		/// <summary>
		/// 環境音を止める
		/// </summary>
		void StopEnviromentSE ()
		{
				SoundController.GetInstance ().StopEnvironmentalBGM ();
				SetEventNo ();
		}

		/// <summary>
		/// ケース用
		/// </summary>
		void GetMagatama ()
		{
				// Plays sound "150" at 0.3 and adds one free magatama. No step follows, because
				// StartEvent returns after this for "MAGATAMA_" keys.
				SoundController.GetInstance ().PlaySE ("150", 0.3f);
				GameData.GetInstance ().AddFreeMagatama (1);
		}

		/// <summary>
		/// 実績解除　Prefabに設定しているはず
		/// </summary>
		void SetAchievement (string context)
		{
				//取っていなかったものだけフラグ立てて、ゲーム内のメッセージ表示
				GameData.GetInstance ().SetAchievement (context);

				// Records the achievement in GameData and continues; unlike SubmitAchievement,
				// nothing is logged to analytics or sent to the store.
				SetEventNo ();
		}

		/// <summary>
		/// 実績解除　Prefabに設定しているはず
		/// </summary>
		public void SetAchievementInNotEvent (string context)
		{
				//取っていなかったものだけフラグ立てて、ゲーム内のメッセージ表示
				GameData.GetInstance ().SetAchievement (context);
		}

		/// <summary>
		/// まがたまを減らし、石を増やす
		/// </summary>
		void ReduceMagatama (string context)
		{
				// Spends the given count of magatama and continues. Text that is not a number is
				// swallowed, and the script stops there.
				try {
						int count = int.Parse (context);
						//必要なくなったマガタマ使う
						GameData.GetInstance ().ReduceMagatama (count);

						SetEventNo ();
				} catch {

				}



		}


		/// <summary>
		/// 実績解除依頼
		/// </summary>
		public void SubmitAchievement (string context)
		{
				// Logs the unlock to analytics first, so it is counted even when the store is not
				// connected.
				analytics.LogEvent (new EventHitBuilder ()
						.SetEventCategory ("GameCenterAchievement")
			
						.SetEventAction ("Unlocked")
						.SetEventLabel ("No:" + context)
						.SetEventValue (1));

				// Sends the store unlock only while connected, using GameData's mapping from this
				// id to the Android id. The script continues in both cases.
				if (GooglePlayConnection.CheckState ()) {
						GooglePlayManager.Instance.UnlockAchievementById (GameData.GetInstance ().GetAndroidAchievementID (context));
				}


				SetEventNo ();
		}

		/// <summary>
		/// 実績解除依頼
		/// </summary>
		public void SubmitAchievementInNotEvent (string context)
		{
				// Same report as SubmitAchievement, for use outside scripts: it never calls
				// SetEventNo, so a running script does not advance.
				analytics.LogEvent (new EventHitBuilder ()
						.SetEventCategory ("GameCenterAchievement")
			
						.SetEventAction ("Unlocked")
						.SetEventLabel ("No:" + context)
						.SetEventValue (1));

				if (!GooglePlayConnection.CheckState ()) {
						return;
				}
				GooglePlayManager.Instance.UnlockAchievementById (GameData.GetInstance ().GetAndroidAchievementID (context));
		}

		/// <summary>
		/// 5/21の特別イベント
		/// </summary>
		void SpecialEvent ()
		{
				// DateTime.Today has no time part, so the comparison below matches the whole of
				// one fixed calendar day.
				DateTime todayTarget = System.DateTime.Today;
				DateTime deadLine = new System.DateTime (2016, 5, 21);

				// On that day a popup is added under FullImage and 5 free magatama are granted,
				// and the script does not continue. On any other day the step is skipped.
				if (deadLine.CompareTo (todayTarget) == 0) {

						//特別なポップアップ発生！
						Debug.Log ("5/21だよ！！");

						GameObject speialPop = Instantiate (Resources.Load<GameObject> ("Prefab/StaffRoom/PREFAB_SPECIAL_POP"), Vector3.zero, Quaternion.identity);
						speialPop.transform.SetParent (FullImage.transform, false);

						//ここでギフト贈与
						GameData.GetInstance ().AddFreeMagatama (5);


				} else {
						// Only the non-matching branch continues the script.
						SetEventNo ();
				}

		}
}
