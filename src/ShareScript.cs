/*
 * Builds share messages for Twitter, Facebook and LINE and posts them from the ending screen.
 * Start computes the completion percentage from achievements, then writes a background picture
 * chosen by GameData.DiagnosisPlace to image.jpg in persistentDataPath. PushTwitter later attaches
 * that file, so Start must run first. The Twitter and LINE buttons pick a personality text by the
 * same DiagnosisPlace value when a Manager object exists, and post a generic promotional text
 * otherwise. The Twitter text is kept in a field so the result callback can reuse it for a web
 * fallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SWorker;

public class ShareScript : MonoBehaviour {

	/// <summary>
	/// Start resets this to 50 before adding achievement points, so the initial 0 is never shown.
	/// </summary>
	int point = 0; //アチーブメント達成率
	private GoogleAnalyticsV4 analytics;
	/// <summary>
	/// Shared by PushTwitter, PushLine and OnResultTwitter; whichever button ran last decides the
	/// text.
	/// </summary>
	string msgTxt; //twitterに投稿する文章

	void Start () {
		analytics = GameObject.Find ("GAv4").GetComponent<GoogleAnalyticsV4> ();
		//達成率を計算する
		point = 50;//初期値の５０パーセント分
		// Each achieved key adds its point string: with two achieved entries worth "10" and "15",
		// the result is 50 + 25 = 75, and nothing here caps the sum at 100.
		Dictionary<string, AchievementData.Param> achi = GameData.GetInstance ().GetAchievementDic ();
		foreach (string key in achi.Keys) {
			if(GameData.GetInstance().IsAchievement(key)){
				try{
					// A point string that is not a valid integer throws, is caught, and adds
					// nothing.
					point += int.Parse(achi[key].point);
				}catch(System.Exception e){
				}
			}
		}

		//twitter投稿用の画像の取得
		Texture2D tex2d = Resources.Load ("Twitter/Lobby") as Texture2D;
		//SNS投稿用BG
		if (GameData.GetInstance().DiagnosisPlace.Equals("Lobby")) {
			tex2d = Resources.Load ("Twitter/Lobby") as Texture2D;
		}else if(GameData.GetInstance().DiagnosisPlace.Equals("Mortuary")){
			tex2d = Resources.Load ("Twitter/Mortuary") as Texture2D;
		}else if(GameData.GetInstance().DiagnosisPlace.Equals("WC")){
			tex2d = Resources.Load ("Twitter/WC") as Texture2D;
		}else if(GameData.GetInstance().DiagnosisPlace.Equals("ExaminationRoom")){
			tex2d = Resources.Load ("Twitter/ExaminationRoom") as Texture2D;
		}else if(GameData.GetInstance().DiagnosisPlace.Equals("HospitalRoom")){
			tex2d = Resources.Load ("Twitter/HospitalRoom") as Texture2D;
		}else if(GameData.GetInstance().DiagnosisPlace.Equals("OpeRoom")){
			tex2d = Resources.Load ("Twitter/OpeRoom") as Texture2D;
		}

		// If DiagnosisPlace matches none of the six names, the Lobby image loaded before the chain
		// is kept; the file at this fixed path is overwritten on every Start.
		var bytes = tex2d.EncodeToJPG();
		System.IO.File.WriteAllBytes (Application.persistentDataPath + "/image.jpg" , bytes);
	}


	public void PushClose(){
		Object.Destroy (this.gameObject);
	}

	public void PushTwitter(){
		// The analytics event is logged before posting, so it counts taps rather than successful
		// shares.
		analytics.LogEvent (new EventHitBuilder ().SetEventCategory ("SNS").SetEventAction ("Share").SetEventLabel ("Twitter").SetEventValue (1));
		//キャンバスが非表示の場合は
		if(null!=GameObject.Find("Manager")){
			string imagePath = string.Empty;
			if (GameData.GetInstance().DiagnosisPlace.Equals("Lobby")) {
				// point is the percentage computed in Start, so the text reflects achievements at
				// the time the popup opened.
				msgTxt = "【恐怖脱出】達成率 " + point +
					"% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】あなたは 臆病タイプ！ \n#無影灯 #ホラゲ";
				imagePath = Application.streamingAssetsPath + "/Lobby.jpg";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("Mortuary")){
				msgTxt = "【恐怖脱出】達成率 " + point +
					"% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】あなたは 直感タイプ！ \n#無影灯 #ホラゲ";
				imagePath = Application.streamingAssetsPath + "/Mortuary.jpg";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("WC")){
				msgTxt = "【恐怖脱出】達成率 " + point +
					"% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】あなたは 慎重タイプ！ \n#無影灯 #ホラゲ";
				imagePath = Application.streamingAssetsPath + "/WC.jpg";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("ExaminationRoom")){
				msgTxt = "【恐怖脱出】達成率 " + point +
					"% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】あなたは 堅実タイプ！ \n#無影灯 #ホラゲ";
				imagePath = Application.streamingAssetsPath + "/ExaminationRoom.jpg";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("HospitalRoom")){
				msgTxt = "【恐怖脱出】達成率 " + point +
					"% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】あなたは 大胆タイプ！ \n#無影灯 #ホラゲ";
				imagePath = Application.streamingAssetsPath + "/HospitalRoom.jpg";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("OpeRoom")){
				msgTxt = "【恐怖脱出】達成率 " + point +
					"% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】あなたは 臨機応変タイプ！ \n#無影灯 #ホラゲ";
				imagePath = Application.streamingAssetsPath + "/OpeRoom.jpg";
			}

			//画像を保存
			string savePath = Application.persistentDataPath + "/image.jpg";

			// Attaches the file Start wrote, with OnResultTwitter handling the outcome; if
			// DiagnosisPlace matches no branch, msgTxt keeps whatever value it had before.
			SocialWorker.PostTwitter(msgTxt,null, savePath, OnResultTwitter);
		}
		else{
			msgTxt = "【恐怖脱出】廃病院から脱出するパノラマビューホラー脱出アプリ\n「恐怖！廃病院からの脱出：無影灯」の配信中！慣れる事ない恐怖があなたを襲う！\nhttp://shadowless.example/hp/store.php\n#無影灯 #ホラゲ\n";
			// The generic post passes no image but still routes its result to OnResultTwitter.
			SocialWorker.PostTwitter(msgTxt,null,null, OnResultTwitter);
		}
	}
	
	/// <summary>
	/// Only NotAvailable leads to further action; Success, Error and any other value end here.
	/// </summary>
	public void OnResultTwitter(SocialWorkerResult res){
		switch (res) {
		case SocialWorkerResult.Success:
			break;
		case SocialWorkerResult.NotAvailable:
			//web経由でツイートを投稿する
			Application.OpenURL ("http://twitter.com/intent/tweet?text=" + WWW.EscapeURL(msgTxt));
			break;
		case SocialWorkerResult.Error:
			break;
		default:
			break;
		}
	}

	public void PushFacebook(){
		analytics.LogEvent (new EventHitBuilder ().SetEventCategory ("SNS").SetEventAction ("Share").SetEventLabel ("Facebook").SetEventValue (1));
		// Facebook gets only the store link, with no percentage or diagnosis text.
		SocialConnector.PostMessage (SocialConnector.ServiceType.Facebook, "http://shadowless.example/hp/store.php");
	}

	public void PushLine(){
		analytics.LogEvent (new EventHitBuilder ().SetEventCategory ("SNS").SetEventAction ("Share").SetEventLabel ("Line").SetEventValue (1));
		//キャンバスが非表示の場合は
		if(null!=GameObject.Find("Manager")){
			// The LINE texts add the full personality description, drop the hashtags, and are sent
			// without an image.
			if (GameData.GetInstance().DiagnosisPlace.Equals("Lobby")) {
				msgTxt = "【恐怖脱出】達成率 " + point + "% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」" +
					"\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】" +
					"\n受付に行ったあなたは…とにかくもう帰りたい！臆病タイプ" +
					"\r\nこんな危険なところからは一刻も早く脱出しよう！と友人そっちのけで受付を選択したあなたはちょっぴり頼りない人。" +
					"\r\n一方、人よりも状況判断力に優れており、現実的に生き残る確率が一番高いかも。" +
					"\r\nまずは初めに見逃しているところがないか確認するために受付に戻る几帳面な名探偵タイプでもあります。";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("Mortuary")){
				msgTxt = "【恐怖脱出】達成率 " + point + "% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」" +
					"\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】" +
					"\n霊安室に行ったあなたは…好奇心旺盛！直感タイプ" +
					"\r\nいきなり危険な香りが漂う霊安室へ向かったあなたは直感力が優れており、また誰よりも勇気があって頼れる人。" +
					"\r\n一方、直感頼みの行動で周りの人が振り回されてしまうことも。" +
					"\r\n興味本位で気軽に心霊スポットに行くと痛い目をみるので注意が必要です。";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("WC")){
				msgTxt = "【恐怖脱出】達成率 " + point + "% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」" +
					"\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】" +
					"\n御手洗へ行ったあなたは…小さな部屋から攻略！慎重タイプ" +
					"\r\nまずは細かなところから調査する慎重派のあなた。細部に目を向けることが得意で、見逃しがちな些細な異変にも気づくことができます。" +
					"\r\n一方、その慎重な性格ゆえに少々大胆さに欠け、物事が思い通りに進まないことも。" +
					"\r\n細部だけでなく物事の全体を俯瞰してみることを心がけてみては。";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("ExaminationRoom")){
				msgTxt = "【恐怖脱出】達成率 " + point + "% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」" +
					"\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】" +
					"\n診察室へ行ったあなたは…まずは一階から攻略！堅実タイプ。" +
					"\r\n受付、スタッフルームと探索し、残りの一階の部屋である診察室へ向かったあなたは順序立てて行動することが得意な堅実な人。" +
					"\r\n物事を計画的に進められるので、的確な指示が求められるグループリーダー向き。" +
					"\r\n一方、予期せぬ出来事には怯んでしまうことも。備えあれば憂いなし、柔軟な思考をもつことが大切です。";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("HospitalRoom")){
				msgTxt = "【恐怖脱出】達成率 " + point + "% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」" +
					"\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】" +
					"\n病室へ行ったあなたは…大きな部屋から攻略！大胆タイプ" +
					"\r\n体力に余裕があるうちに大きな部屋から探索する大胆派のあなた。物事の全体像をつかむことが得意で、何事も要領よくこなすことができます。" +
					"\r\n一方、その大胆な性格ゆえに少々慎重さに欠け、思わぬトラブルに巻き込まれることも。" +
					"\r\nじっくり時間をかけて細部にも目を向けることで、見逃していた物事の発見につながるかも。";
			}else if(GameData.GetInstance().DiagnosisPlace.Equals("OpeRoom")){
				msgTxt = "【恐怖脱出】達成率 " + point + "% で脱出！\nお連れ様のご来院お待ちしております。\n「恐怖！廃病院からの脱出：無影灯」" +
					"\nhttp://shadowless.example/hp/store.php" +
					"\n【性格診断結果】" +
					"\n手術室へ行ったあなたは…まずは武器探し！臨機応変タイプ" +
					"\r\n自分の身を守るために必要な道具、すなわち武器がありそうな手術室へ向かったあなたは、あらゆる事態を想定して行動できる柔軟な思考の持ち主。" +
					"\r\nフットワークが軽く、新しい情報や社会の動きにとても敏感な人。" +
					"\r\n一方、関心の持続性にやや乏しく、飽きっぽいところがあるかもしれません。" +
					"\r\n一度始めたことは最後までやり遂げるようにすれば、新しい何かが発見できるかも。";
			}

			// No callback is given, so a failed LINE post has no web fallback.
			SocialWorker.PostLine(msgTxt,null,null);
		}
		else{
			string tmpmsgTxt = "【恐怖脱出】廃病院から脱出するパノラマビューホラー脱出アプリ\n「恐怖！廃病院からの脱出：無影灯」の配信中！慣れる事ない恐怖があなたを襲う！\nhttp://shadowless.example/hp/store.php";
			
			SocialWorker.PostLine(tmpmsgTxt,null,null);
		}
	}

	IEnumerator LoadPng()
	{
		string path = Application.streamingAssetsPath + "/image.jpg";
		WWW www = new WWW(path);
		// Waits until the streaming-assets read finishes, then copies the bytes under SaveData, a
		// folder that must already exist for WriteAllBytes to succeed.
		yield return www;
		System.IO.File.WriteAllBytes (Application.persistentDataPath + "/SaveData/image.jpg" , www.bytes);
		// This local msgTxt hides the field, and the post passes a null callback, so
		// OnResultTwitter never runs for it.
		string msgTxt = "【恐怖脱出】達成率 " + point +
						"% で脱出！\nお連れ様のご来院お待ちしております。\nパノラマビューホラー脱出アプリ「恐怖！廃病院からの脱出：無影灯」\nhttp://shadowless.example/hp/store.php\n#無影灯 #ホラゲ";
		string imagePath = Application.persistentDataPath + "/SaveData/image.jpg";
		SocialWorker.PostTwitter(msgTxt,null, imagePath, null);
	}

	//facebook共有用
	IEnumerator LoadFacebookPng()
	{
		string path = Application.streamingAssetsPath + "/image.jpg";
		WWW www = new WWW(path);
		yield return www;
		// Copies the streaming-assets image to the same SaveData path that LoadPng uses.
		System.IO.File.WriteAllBytes (Application.persistentDataPath + "/SaveData/image.jpg" , www.bytes);
		string imagePath = Application.persistentDataPath + "/SaveData/image.jpg";
	}
	
	public void PushTitle(){
		//awakeで引っかかるので情報をリセットする
		GameData.GetInstance().SceneString = "SCENE_OP";//引き直し
		// AllInit runs after SceneString is assigned, and the level load follows the reset.
		GameData.GetInstance().AllInit();
		GlobalObject.LoadLevelWithString("Black",string.Empty);
	}

	//SE再生
	public void PlaySE(string se_name){
		// Plays at volume 1, the same as ShareEDScript.PlaySE.
		SoundController.GetInstance().PlaySEWithVolume(se_name,1);
	}
}
