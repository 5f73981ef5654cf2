/*
 * Drives the hint popup: it lists the hints that apply to the current place, scene and flags, lets
 * the player spend magatama to unlock one, and sells magatama through store billing. Start
 * registers the billing callbacks and builds one HintTitle row per visible hint. The rows call
 * back into DisplayContent or DisplayMagatamaPop, which store the chosen hint in select_no for
 * PushPopup to spend on. Store callbacks fill in shop prices and forward completed purchases to
 * the game's server client, whose reply in CreateAppPurchaseDataSuccess adds the bought magatama.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;

public class HintScript : MonoBehaviour {

    [SerializeField]
	private GameObject ListObject;

    [SerializeField]
	private GameObject ContentObject;

    [SerializeField]
	private GameObject MagatamaPop;

    [SerializeField]
	private GameObject MagatamaPopSelect;

    [SerializeField]
    private GameObject MagatamaPopShop;

    [SerializeField]
    private GameObject ShopObject;

    [SerializeField]
    private GameObject AdsObject;

    /// <summary>
    /// Holds the hint chosen by DisplayContent or DisplayMagatamaPop; PushPopup reads it when the
    /// spend is confirmed.
    /// </summary>
    string select_no;
    bool isPurchase = false;

    // Use this for initialization
    void Start () {
		// OnBillingConnected and OnProductPurchased detach themselves after their first call, so
		// each runs once per Start.
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

		string key = AndroidNativeSettings.Instance.base64EncodedPublicKey;
		print("key:" + AndroidNativeSettings.Instance.base64EncodedPublicKey);
		AndroidInAppPurchaseManager.Client.AddProduct("mueitou_magatama_5");        
		AndroidInAppPurchaseManager.Client.AddProduct("mueitou_magatama_11");        
		AndroidInAppPurchaseManager.Client.AddProduct("mueitou_magatama_18");        
		AndroidInAppPurchaseManager.Client.AddProduct("mueitou_magatama_28");        
		AndroidInAppPurchaseManager.Client.AddProduct("mueitou_magatama_40");        
		AndroidInAppPurchaseManager.Instance.LoadStore(key);

        Dictionary<string, HintData.Param> hint_dic = GameData.GetInstance().GetHintDic();

        int count = 0;

        // ObserveEveryValueChanged checks IsDisplayAds every frame and emits its current value and
        // each change, so AdsObject is shown only while the value is true. AddTo ends the
        // subscription when this component is destroyed.
        GameData.GetInstance ().ObserveEveryValueChanged(x => x.IsDisplayAds).Subscribe (_ => {
            if (GameData.GetInstance().IsDisplayAds)
            {
                AdsObject.SetActive(true);
            }
            else
            {
                AdsObject.SetActive(false);
            }
        }).AddTo(this);

        foreach(string hint_no in hint_dic.Keys) {
            // A hint is a candidate when its place is the current place or is left empty.
            if (GameData.GetInstance().GetNowPlaceKey().Equals(hint_dic[hint_no].place_name) || hint_dic [hint_no].place_name.Equals (string.Empty)) {
				print ("place:" + hint_dic [hint_no].place_name);
                if (!hint_dic[hint_no].scene_name.Equals(string.Empty) )
                {
					Debug.Log("A:");
                    // When scene names are given, the hint stays only if the list holds an empty
                    // entry, which matches any scene, or the current SceneString.
                    List<string> scene_list = new List<string>();
                    scene_list.AddRange(hint_dic[hint_no].scene_name);
                    if (!scene_list.Contains(string.Empty) && !scene_list.Contains(GameData.GetInstance().SceneString))
                    {
                        continue;
                    }
                }
                // A set no_flg_name hides the hint once that event flag is on.
                if (hint_dic[hint_no].no_flg_name != string.Empty && GameData.GetInstance().GetEventFlg(hint_dic[hint_no].no_flg_name)) {
                    continue;
                }

                if (hint_dic[hint_no].exist_flg_name != string.Empty) {
                    // Names containing item_ are matched against the currently set item rather
                    // than against an event flag.
                    if (hint_dic[hint_no].exist_flg_name.Contains("item_")) {
                        if (!GameData.GetInstance().SetItem.Equals(hint_dic[hint_no].exist_flg_name)) {
                            continue;
                        }
                    } else if (!GameData.GetInstance().GetEventFlg(hint_dic[hint_no].exist_flg_name)) {
                        continue;
                    }
                }

                GameObject hintTitle = Instantiate(Resources.Load<GameObject>("Prefab/UI/HintTitle"), Vector3.zero, Quaternion.identity);
                // Passing false keeps the prefab's local layout under the Content parent instead
                // of its world position; the row is named after the hint number.
                hintTitle.transform.SetParent(this.transform.FindChild("List/HintList/Content"), false);

                hintTitle.name = hint_no;
                hintTitle.GetComponent<HintTitleScript> ().SetInfo (hint_no);
                count++;
            }
        }
	}

    public void ClosePopup() {
        GameObject canvas = GameObject.Find("Canvas");
        canvas.GetComponent<UIController>().ClosePopup(true);
    }

    /// <summary>
    /// Shows the text of a hint already paid for in place of the list; CloseDetail reverses this.
    /// </summary>
    public void DisplayContent(string no) {
        select_no = no;
        ListObject.SetActive(false);
        ContentObject.SetActive(true);
        ContentObject.transform.FindChild("Text").GetComponent<Text>().text = GameData.GetInstance().GetHintContent(no);
    }

    public void DisplayMagatamaPop(string no) {
        select_no = no;
        MagatamaPop.SetActive(true);
        ListObject.SetActive(false);
        // Example: a cost of 3 with 2 magatama in total shows the shop panel instead of the
        // confirm panel. A cost that fails to parse is caught and leaves both panels as they were.
        MagatamaPop.transform.FindChild("Count").GetComponent<Text>().text = "×" + GameData.GetInstance().GetHintMagatama(no);

        //all count
        try{
        int use_magatama_count = int.Parse(GameData.GetInstance().GetHintMagatama(no));
        if(GameData.GetInstance().GetAllMagatama() < use_magatama_count) {
            MagatamaPopSelect.SetActive(false);
            MagatamaPopShop.SetActive(true);
        }else {
            MagatamaPopSelect.SetActive(true);
            MagatamaPopShop.SetActive(false);
        }
        }catch {}
    }

    /// <summary>
    /// flg is true when the player confirms the spend; either way the popup closes and the list
    /// returns.
    /// </summary>
    public void PushPopup(bool flg) {
        MagatamaPop.SetActive(false);
        ListObject.SetActive(true);
        if(flg) {
            try{
            GoogleAnalyticsV4 ga = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
            ga.LogEvent(new EventHitBuilder()
                .SetEventCategory("Hint")
                .SetEventAction("Release")
                .SetEventLabel("No:" + select_no)
                .SetEventValue(1));

            // Deducts the cost, marks the hint released and opens its content, which hides the
            // list shown above.
            int use_magatama_count = int.Parse(GameData.GetInstance().GetHintMagatama(select_no));
            GameData.GetInstance().ReduceMagatama(use_magatama_count);
            GameData.GetInstance().SetHintRelease(select_no);
            DisplayContent(select_no);

            // Achievement 13 is submitted only when every entry in the release dictionary is true;
            // any false entry returns early. An exception at any step in this block skips all
            // later steps without notice.
            Dictionary<string, bool> check_release = GameData.GetInstance().SetHintReleaseDic();
            foreach (bool is_release in check_release.Values)
            {
                if (is_release == false)
                {
                    return;
                }
            }
				GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("13");
            }catch{}
        }
    }

    public void PushStoreBtn() {
        ListObject.SetActive(false);
        ShopObject.SetActive(true);
    }

    public void CloseDetail() {
        ListObject.SetActive(true);
        // BroadcastMessage calls UpdateBack on every row under the list, so a just-released hint
        // shows its released look; rows without that method are ignored.
        ListObject.gameObject.BroadcastMessage("UpdateBack",SendMessageOptions.DontRequireReceiver);

        ContentObject.SetActive(false);
    }

    public void PlaySE(string se_name) {
        SoundController.GetInstance().PlaySEWithVolume(se_name);
    }

//iOS
    static void OnStoreKitInitComplete(ISN_Result result) {
        // Detaches itself so it runs once, then fills in a shop price for each loaded product.
        IOSInAppPurchaseManager.OnStoreKitInitComplete -= OnStoreKitInitComplete;
        if(result.IsSucceeded) {
            foreach (IOSProductTemplate tpl in ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products) {
                SetItemPrice(tpl);
            }
        } else {
            Debug.Log("Failed in init Stoke Kit :(");
        }
    }

    static void SetItemPrice(IOSProductTemplate tpl) {
        // Product IDs map to shop slots 1 to 5 in the same order StartPurchase uses; unknown IDs
        // change nothing.
        if("mueitou_magatama_5" == tpl.Id) {
            GameObject.Find("Canvas/HintPop/Shop/1/Price").GetComponent<Text> ().text = tpl.LocalizedPrice;
        }else if("mueitou_magatama_11" == tpl.Id) {
            GameObject.Find("Canvas/HintPop/Shop/2/Price").GetComponent<Text> ().text = tpl.LocalizedPrice;
        }else if("mueitou_magatama_18" == tpl.Id) {
            GameObject.Find("Canvas/HintPop/Shop/3/Price").GetComponent<Text> ().text = tpl.LocalizedPrice;
        }else if("mueitou_magatama_28" == tpl.Id) {
            GameObject.Find("Canvas/HintPop/Shop/4/Price").GetComponent<Text> ().text = tpl.LocalizedPrice;
        }else if("mueitou_magatama_40" == tpl.Id) {
            GameObject.Find("Canvas/HintPop/Shop/5/Price").GetComponent<Text> ().text = tpl.LocalizedPrice;
        }
    }

    /// <summary>
    /// A no of 1 to 5 picks the product in the shop-slot order; any other value leaves product_id
    /// empty.
    /// </summary>
    public void StartPurchase(int no) {
        string product_id = string.Empty;
        if (no == 1) {
            product_id = "mueitou_magatama_5";
        }else if (no == 2) {
            product_id = "mueitou_magatama_11";
        }else if (no == 3) {
            product_id = "mueitou_magatama_18";
        }else if (no == 4) {
            product_id = "mueitou_magatama_28";
        }else if (no == 5) {
            product_id = "mueitou_magatama_40";
        }


        // Without a stored user_id, an account is created and the purchase is not started, so the
        // player must press again.
        if (!PlayerPrefs.HasKey("user_id"))
        {
            Client.GetInstance().CreateAccount(new Client.Receiver(Client.GetInstance().CreateAccountSuccess));
            return;
        }

        Debug.Log("product_id:" + product_id);
        AndroidInAppPurchaseManager.Instance.Purchase(product_id);
    }

    void OnTransactionComplete(IOSStoreKitResult response) {
        // Only Purchased does anything; Restored, Deferred and Failed are ignored.
        switch(response.State) {
            case InAppPurchaseState.Purchased:
                if(isPurchase) {
                    return;
                }
                // The receipt is sent to the server, and isPurchase blocks resending until
                // CreateAppPurchaseDataSuccess clears it.
                Client.GetInstance().CreateAppPurchaseData(response.ProductIdentifier,response.Receipt,new Client.Receiver(CreateAppPurchaseDataSuccess));
                isPurchase = true;
                break;
            case InAppPurchaseState.Restored:
                break;
            case InAppPurchaseState.Deferred:
                break;
            case InAppPurchaseState.Failed:
                break;
        }
    }

    private void CreateAppPurchaseDataSuccess(IDictionary response)
    {
        // Used by both the iOS and Android paths. An OK reply adds the magatama matching
        // item_type, for example 11 for the 11 product.
        if((string)response["status"] == "OK") {
					string item = (string)response["item_type"];
					if("mueitou_magatama_5" == item) {
						GameData.GetInstance().AddPayMagatama(5);
					}else if("mueitou_magatama_11" == item) {
						GameData.GetInstance().AddPayMagatama(11);
					}else if("mueitou_magatama_18" == item) {
						GameData.GetInstance().AddPayMagatama(18);
					}else if("mueitou_magatama_28" == item) {
						GameData.GetInstance().AddPayMagatama(28);
					}else if("mueitou_magatama_40" == item) {
						GameData.GetInstance().AddPayMagatama(40);
					}
            isPurchase = false;
            // The server's magatama value wins: if the local paid count differs after the add, it
            // is overwritten, so a local 8 against a server 10 becomes 10.
            if(GameData.GetInstance().GetPayMagatama() != int.Parse((string)response["magatama"])) {
                GameData.GetInstance().SetPayMagatama(int.Parse((string)response["magatama"]));
            }
            GameObject.Find("Canvas").GetComponent<UIController>().ClosePopup(true);
        }else {
            Debug.Log ("NGNGNGNGN!!!");
        }
    }

//android
    static void OnBillingConnected(BillingResult result) {
		// Runs once; on success it requests product details and waits for
		// OnRetrieveProductsFinised.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		if (result.isSuccess) {
			AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
		}else {
			Debug.Log("store!! no!!");
		}

	}

    static void OnRetrieveProductsFinised(BillingResult result) {
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

		if (result.isSuccess) {
			foreach (GoogleProductTemplate tpl in AndroidInAppPurchaseManager.Instance.Inventory.Products) {
				SetItemPriceAndroid(tpl.SKU,tpl.Price);

				// Any product still owned is consumed so the consumable can be bought again.
				if(AndroidInAppPurchaseManager.Instance.Inventory.IsProductPurchased(tpl.SKU)) {
					AndroidInAppPurchaseManager.Instance.Consume(tpl.SKU);
				}
			}
		}


		Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
	}

    static void SetItemPriceAndroid(string tpl,float price) {
        if("mueitou_magatama_5" == tpl) {
            // Shows the float price after a yen sign, unlike the iOS path, which uses the store's
            // localized price string.
            GameObject.Find("Canvas/HintPop/Shop/1/Price").GetComponent<Text> ().text = "¥ " + price.ToString();
        }else if("mueitou_magatama_11" == tpl) {
            GameObject.Find("Canvas/HintPop/Shop/2/Price").GetComponent<Text> ().text = "¥ " + price.ToString();
        }else if("mueitou_magatama_18" == tpl) {
            GameObject.Find("Canvas/HintPop/Shop/3/Price").GetComponent<Text> ().text = "¥ " + price.ToString();
        }else if("mueitou_magatama_28" == tpl) {
            GameObject.Find("Canvas/HintPop/Shop/4/Price").GetComponent<Text> ().text = "¥ " + price.ToString();
        }else if("mueitou_magatama_40" == tpl) {
            GameObject.Find("Canvas/HintPop/Shop/5/Price").GetComponent<Text> ().text = "¥ " + price.ToString();
        }
    }

    static void OnProductConsumed(BillingResult result) {
		if (result.isSuccess) {
		}
	}

	void OnProductPurchased(BillingResult result) {
		// Detaches itself, so only the first purchase result after Start reaches this handler.
		AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;

		if (result.isSuccess) {
			GooglePurchaseTemplate p = result.purchase;
			// Consumes the purchase, then sends its SKU, order ID, signature and JSON to the
			// server, whose reply is handled the same way as the iOS one.
			AndroidInAppPurchaseManager.Instance.consume(result.purchase.SKU);

			Client.GetInstance().CreateGooglePurchaseData(p.SKU,p.orderId,p.signature,p.originalJson,new Client.Receiver(CreateAppPurchaseDataSuccess));

		}
	}

    public void PushAds() {
        GoogleAnalyticsV4 ga = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        ga.LogEvent(new EventHitBuilder()
            .SetEventCategory("MovieAds")
            .SetEventAction("PlayAds")
            .SetEventLabel("Hint Ads")
            .SetEventValue(1));
        // Logs the ad press to analytics before asking the UnityAds object for a reward video.
        GameObject.Find("UnityAds").GetComponent<UnityAdsScript>().ShowRewardVideo();
    }

}
