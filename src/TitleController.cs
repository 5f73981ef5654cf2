/*
 * Drives the title scene. Start reads the string handed over in GlobalObject and then does one of
 * three things: activates the game manager, shows the title menu at once, or shows an attention
 * screen that fades into the menu after two seconds. On every path, Start then draws the
 * background of GameData's current scene, either as a 2D sprite on FullImage or as a texture on a
 * 3D sphere. The first pass to the menu hooks Google Play connection and achievement events and
 * requests a connection, and OnDestroy unhooks them. The menu asks for an interstitial ad one
 * second after it appears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class TitleController : MonoBehaviour {
    /// <summary>
    /// Achievement id used by ResetAchievement and by the achievements-loaded listener.
    /// </summary>
    private const string UNLOCK_ACHIEVEMENT_ID_1 = "ACHIEVEMENT_ID_PLACEHOLDER";
    [SerializeField]
    private GameObject FullImage;
    [SerializeField]
    private GameObject GameManager;
    // The touch prefab of the background drawn last; it goes when the background changes.
    private GameObject touch;

    /// <summary>
    /// Static, so it keeps its value across scene reloads within one run. It gates the one-time
    /// event hookup and connect request in TransformTitleMain.
    /// </summary>
    private static bool IsInitialized = false;

    // Use this for initialization
    void Start () {
		string param = GlobalObject.getInstance().StringParam;

		// ゲームオーバーやクリアから来たら、演出を飛ばす
		if (param.Equals ("game")) {
			GameManager.SetActive(true);
		}else if (param.Equals ("title")){
			SoundController.GetInstance().StopEnvironmentalBGM();
			SoundController.GetInstance().StopBGM();
			DisplayTitleMain();
		}else{
			// Named so that DisplayTitleMain can find and destroy it by that name. Touch is
			// switched off through CanTouchFlg while it shows.
			GameObject attention = Instantiate(Resources.Load<GameObject>("Prefab/Title/Attention"), Vector3.zero, Quaternion.identity);
			attention.name = "Attention";
			GameData.GetInstance().CanTouchFlg = false;
			// Observable.Timer fires once, after two seconds, and moves on to the fade and the
			// menu.
			Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>{
					TransformTitleMain();
				});
			SoundController.GetInstance().StopEnvironmentalBGM();
			SoundController.GetInstance().StopBGM();
		}
		// Runs on every path, including the game path.
		SetBackground();
    }



    public void SetBackground()
    {
        Dictionary<string, SceneData.Param> scene_dic = GameData.GetInstance().GetSceneDic();

        // A non-empty scene name missing from the dictionary logs and returns before the old touch
        // prefab is destroyed, so the current background stays as it is.
        if (string.Empty != GameData.GetInstance().SceneString && !scene_dic.ContainsKey(GameData.GetInstance().SceneString))
        {
            Debug.Log("そんなシーンない：" + GameData.GetInstance().SceneString);
            return;
        }
        Destroy(touch);

        // A camera_fov of zero marks a flat 2D scene. Any other value becomes the 3D camera's
        // field of view.
        if (0 == scene_dic[GameData.GetInstance().SceneString].camera_fov)
        {
            Debug.Log("**** 2D *****");
            // GameObject.Find only returns active objects, so once these objects are hidden, a
            // later call finds nothing and the null checks skip SetActive.
            if (null != GameObject.Find("CameraObject"))
            {
                GameObject.Find("CameraObject").SetActive(false);
            }

            if (null != GameObject.Find("View"))
            {
                GameObject.Find("View").SetActive(false);
            }

            Sprite[] sprite = Resources.LoadAll<Sprite>("Background/Background");
            // The sprite is looked up by texture_name in the first sheet, then in the second. A
            // name found in neither sheet leaves Array.Find returning null, which is then assigned
            // as the sprite.
            if (null != System.Array.Find(sprite, s => s.name.Equals(scene_dic[GameData.GetInstance().SceneString].texture_name)))
            { 
                FullImage.transform.FindChild("Image").GetComponent<Image>().sprite = System.Array.Find(sprite, s => s.name.Equals(scene_dic[GameData.GetInstance().SceneString].texture_name));
            }
            else
            {
                sprite = Resources.LoadAll<Sprite>("Background/Background2");
                FullImage.transform.FindChild("Image").GetComponent<Image>().sprite = System.Array.Find(sprite, s => s.name.Equals(scene_dic[GameData.GetInstance().SceneString].texture_name));
            }
            FullImage.transform.FindChild("Image").GetComponent<Image>().enabled = true;
            
            if (string.Empty != scene_dic[GameData.GetInstance().SceneString].touch_prefab)
            {
                touch = Instantiate(Resources.Load<GameObject>("Prefab/Touch/" + scene_dic[GameData.GetInstance().SceneString].touch_prefab), Vector3.zero, Quaternion.identity);
                touch.transform.SetParent(FullImage.transform, false);
                // Index 1 places the touch prefab right after FullImage's first child, so UI draw
                // order puts it above that child and below later siblings.
                touch.transform.SetSiblingIndex(1);
            }
        }
        else
        {
            Debug.Log("**** 3D *****");

			GameObject.Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView = scene_dic[GameData.GetInstance().SceneString].camera_fov;
			// Only the Y axis turns, so camera_rotate acts as a yaw in degrees.
			GameObject.Find("CameraObject").transform.eulerAngles = new Vector3 (0, scene_dic [GameData.GetInstance ().SceneString].camera_rotate, 0);

			Texture2D sphere_tex = Resources.Load<Texture2D> ("Background/" + scene_dic [GameData.GetInstance ().SceneString].texture_name);
			GameObject.Find ("View/Sphere").GetComponent<MeshRenderer> ().material.mainTexture = sphere_tex;

            FullImage.transform.FindChild("Image").GetComponent<Image>().enabled = false;

            if (string.Empty != scene_dic[GameData.GetInstance().SceneString].touch_prefab)
            {
                touch = Instantiate(Resources.Load<GameObject>("Prefab/Touch/" + scene_dic[GameData.GetInstance().SceneString].touch_prefab), Vector3.zero, Quaternion.identity);
                // Parented to View with its local coordinates kept, so it follows View's
                // transform.
                touch.transform.SetParent(GameObject.Find("View").transform, false);
            }
        }
    }

    private void TransformTitleMain()
    {
		// The fade-in prefab is created first, and the menu follows half a second later.
		Instantiate(Resources.Load<GameObject>("Prefab/BLACK_IN"), Vector3.zero, Quaternion.identity);
		if (!IsInitialized) {
			GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

			GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
			GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;
			GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;

			GooglePlayManager.ActionAchievementsLoaded += OnAchievmnetsLoadedInfoListner;
			// Runs the connected handler directly in case the connection was made before this
			// hookup.
			if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			    OnPlayerConnected();
			}
			IsInitialized = true;
			ConnectButtonPress();
		}
		Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>{
			DisplayTitleMain();
		});


    }

    private void DisplayTitleMain()
    {
		// The black prefab is created before the menu, and the menu is parented to FullImage with
		// its local coordinates kept.
		Instantiate(Resources.Load<GameObject>("Prefab/BLACK"), Vector3.zero, Quaternion.identity);
        GameObject title_main = Instantiate(Resources.Load<GameObject>("Prefab/Title/TitleMain"), Vector3.zero, Quaternion.identity);
        title_main.name = "TitleMain";
        title_main.transform.SetParent(FullImage.transform, false);
        // Removes the attention screen, found by the name Start gave it.
        Destroy(GameObject.Find("Attention"));

        SoundController.GetInstance().PlayEnvironmentalBGM("83", 0.5f);

		Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>{
			DisplayInterAd();
		});

    }

	void DisplayInterAd()
	{
		// Finds the ad object by name on each call and asks for the interstitial with index 0.
		GameObject.Find ("AdfurikunUtility").GetComponent<AdfrikunScript> ().ShowAdfurikunIntersAd (0);
	}

    public void ActiveGameManager()
    {
        GameManager.SetActive(true);
    }

	#region MONO BEHAVIOUR
	
	
	void OnDestroy() {
		
		
	    // Handlers are removed only while each singleton reports it is not destroyed, so unhooking
	    // is skipped once a singleton reports itself destroyed.
	    if(!SA_Singleton<GooglePlayConnection>.IsDestroyed) {
	        GooglePlayConnection.ActionPlayerConnected     -= OnPlayerConnected;
	        GooglePlayConnection.ActionPlayerDisconnected  -= OnPlayerDisconnected;
	        GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
	    }
	
	
	    if(!SA_Singleton<GooglePlayManager>.IsDestroyed) {
	       
			GooglePlayManager.ActionAchievementUpdated -= OnAchievementUpdated;
			GooglePlayManager.ActionAvailableDeviceAccountsLoaded -= ActionAvailableDeviceAccountsLoaded;
			GooglePlayManager.ActionOAuthTokenLoaded -= ActionOAuthTokenLoaded;
			GooglePlayManager.ActionAchievementsLoaded -= OnAchievmnetsLoadedInfoListner;
	   }
	  
	}
	
	#endregion
	
	private void ConnectButtonPress() {
		Debug.Log("GooglePlayManager State  -> " + GooglePlayConnection.State.ToString()) ;
	    // A connection is only requested when not already connected, so a repeat call while
	    // connected does nothing.
	    if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) {
	        SA_Singleton<GooglePlayConnection>.Instance.Connect();
	    }
	}
	
	private void GetAccs() {
	    SA_Singleton<GooglePlayManager>.Instance.RetrieveDeviceGoogleAccounts();
	}
	
	private void RetrieveToken() {
	    SA_Singleton<GooglePlayManager>.Instance.LoadToken();
	}
	
	
	
	//--------------------------------------
	//  GooglePlayManager Achievmanet METHODS
	//--------------------------------------
	private void showAchievementsUI() {
	    SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
	    SA_StatusBar.text = "Showing Achievements UI";
	}
	
	private void loadAchievements() {
	    // Subscribes a one-shot handler before the load. OnAchievementsLoaded removes itself
	    // first, so each call logs the list once.
	    GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
	    SA_Singleton<GooglePlayManager>.Instance.LoadAchievements();
	    SA_StatusBar.text = "Loading Achievements Data...";
	}
	
	private void reportAchievement(string achieveIdStr) {
	    SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById(achieveIdStr);
	}
	
	private void incrementAchievement() {
	    // Adds one step to the achievement with this id.
	    SA_Singleton<GooglePlayManager>.Instance.IncrementAchievementById("increment achieve id", 1);
	}
	
	private void revealAchievement(string achieveIdStr) {
	    SA_Singleton<GooglePlayManager>.Instance.RevealAchievementById(achieveIdStr);
	}
	
	/*
	* Reset a single achievement
	*/
	private void ResetAchievement() {
	   SA_Singleton<GooglePlayManager>.Instance.ResetAchievement(UNLOCK_ACHIEVEMENT_ID_1);
	}

	
	/*
	* Reset all achievements for the authenticated user.
	* This method should not be used in a production application
	*/
	private void ResetAllAchievements() {
	    SA_Singleton<GooglePlayManager>.Instance.ResetAllAchievements();
	}

	//--------------------------------------
	//  GooglePlayManager INVITE METHODS
	//--------------------------------------
	

	private void OpenInbox() {
	    SA_Singleton<GooglePlayManager>.Instance.ShowRequestsAccepDialog();
	}

	//--------------------------------------
	// PUBLIC METHODS
	//--------------------------------------

	public void clearDefaultAccount() {
	    SA_Singleton<GooglePlusAPI>.Instance.ClearDefaultAccount();
	}
	
	//--------------------------------------
	//  EVENTS
	//--------------------------------------
	
	private void OnAchievmnetsLoadedInfoListner(GooglePlayResult res) {
	    GPAchievement achievement = SA_Singleton<GooglePlayManager>.Instance.GetAchievement(UNLOCK_ACHIEVEMENT_ID_1);
	    if(achievement != null) {
	    }
	}
	
	
	private void OnAchievementsLoaded(GooglePlayResult result) {
	    GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
	    if(result.IsSucceeded) {
	        foreach(GPAchievement ach in SA_Singleton<GooglePlayManager>.Instance.Achievements) {
	            Debug.Log(ach.Id);
	            Debug.Log(ach.Name);
	            Debug.Log(ach.Description);
	            Debug.Log(ach.Type);
	            Debug.Log(ach.State);
	            Debug.Log(ach.CurrentSteps);
	            Debug.Log(ach.TotalSteps);
	        }
	    }
		
	}
	
	private void OnAchievementUpdated(GP_AchievementResult result) {
	}
	
	private void OnPlayerDisconnected() {
	}
	
	private void OnPlayerConnected() {
	}
	
	private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
	    if(result.IsSuccess) {
			Debug.Log("Connected!");
	    } else {
			Debug.Log("Cnnection failed with code: " + result.code.ToString());
	    }
	}
	
	
	private void ActionAvailableDeviceAccountsLoaded(List<string> accounts) {
	    string accounsListStr = "Device contains following google accounts:\n";
	    // Reads the manager's deviceGoogleAccountList rather than the accounts argument.
	    foreach(string acc in SA_Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList) {
	        accounsListStr += acc + "\n";
	    }
	    AndroidDialog dialog = AndroidDialog.Create("Accounts Loaded", accounsListStr, "Sign With Fitst one", "Do Nothing");
	    dialog.ActionComplete += SighDialogComplete;
	}
	
	private void SighDialogComplete(AndroidDialogResult res) {
	    if(res == AndroidDialogResult.YES) {
	        // YES signs in with the first listed account, at index 0.
	        SA_Singleton<GooglePlayConnection>.Instance.Connect(SA_Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList[0]);
	    }
	}
	
	
	private void ActionOAuthTokenLoaded(string token) {
	    // Shows the manager's loadedAuthToken rather than the token argument.
	    AN_PoupsProxy.showMessage("Token Loaded", SA_Singleton<GooglePlayManager>.Instance.loadedAuthToken);
	}
	
}
