/*
 * Plays one scripted event sequence, chosen by the current place key, as a chain of steps read
 * from the EventData asset. Start logs the place to analytics, keeps the rows whose event_key
 * matches in event_dic by their number, puts up a black cover and calls PushDisplay. PushDisplay
 * advances event_context_no and acts on that row's event_content: some steps run the next one at
 * once, some run it after a UniRx timer, and TEXT or FULL_TEXT wait until NextEvent is called. A
 * TITLE step ends the chain in SetRecode, which scores achievements and opens the record panel,
 * from which PushDiagnosis and PushTop are reached.
 */
using System; 
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EventScript : MonoBehaviour 
{
    //フルテキスト表示の背景
    [SerializeField]
    private GameObject Text;
    //消える背景
    [SerializeField]
    private GameObject Back;
    /// <summary>
    /// Shown by a BACK_DELETE step while Back is hidden; nothing in this class turns it off again.
    /// </summary>
    [SerializeField]
    private GameObject Back_Amim;
    //半テキスト
    [SerializeField]
    private GameObject sText;
    /// <summary>
    /// Turned on by an EVENT step and off again by an EVENT_END step.
    /// </summary>
    [SerializeField]
    private GameObject End;
    //記録
    [SerializeField]
    private GameObject Recode;
    //診断
    [SerializeField]
    private GameObject Diagnosis;

    //台詞
    private EventData data;
    //台詞の数字
    private int event_context_no = 0;

    /// <summary>
    /// Step number to row, for the current place only; filled once in Start and read by
    /// PushDisplay, DisplayText and NextEvent.
    /// </summary>
    private Dictionary<int, EventData.Param> event_dic = new Dictionary<int, EventData.Param>();

    /// <summary>
    /// Looked up once in Start; SetRecode also logs through it, so it depends on Start having run
    /// first.
    /// </summary>
    GoogleAnalyticsV4 analytics;

    // Use this for initialization
    void Start () 
    {
        // Needs an object named GAv4 in the scene; Find returns null otherwise and the
        // GetComponent call on it throws.
        analytics = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
        SoundController.GetInstance().StopSE();
        //台詞取得
        string place = GameData.GetInstance().GetNowPlaceKey();
        if (place.Equals("ED_BEST"))
        {
            // Only the best ending sets achievement 14 here; SetRecode later submits its own
            // achievements for both endings.
            GameData.GetInstance().SetAchievement("14");
            analytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Event")
                .SetEventAction("Clear")
                .SetEventLabel("18 EVENT_END_BEST")
                .SetEventValue(1));
        }
        else if (place.Equals("OP"))
        {
            analytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Event")
                .SetEventAction("Clear")
                .SetEventLabel("0 EVENT_OP")
                .SetEventValue(1));
        }
        else if (place.Equals("ED_BAD"))
        {
            analytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Event")
                .SetEventAction("Clear")
                .SetEventLabel("17 EVENT_END_BAD")
                .SetEventValue(1));
        }

        data = Resources.Load("Xml/Data/EventData") as EventData;
        // Rows are kept only for the current place; when two rows share a number the first one in
        // list order is kept and later ones are skipped, which avoids the exception Add throws on
        // a duplicate key.
        foreach (EventData.Param param in data.list)
        {
            if (param.event_key.Equals(place) && !event_dic.ContainsKey(param.no))
            {
                event_dic.Add(param.no, param);
            }
        }
        //一番最初黒で始める
        GameObject effect_obje = Instantiate(Resources.Load<GameObject>("Prefab/BLACK"), Vector3.zero, Quaternion.identity);
        effect_obje.name = "BLACK";

        // event_context_no is 0 here and PushDisplay increments it before reading, so the row
        // numbered 1 is the first step that runs and a row numbered 0 never runs.
        PushDisplay();
    }

    /// <summary>
    /// テキストボタン、背景ボタン
    /// </summary>
    private void DisplayText()
    {
        //背景関係
        Animator animator = Text.GetComponent<Animator>();
        // Plays the open animation from its first frame; PushDisplay has already played the close
        // one and calls this 0.5 seconds later.
        animator.Play("Anim_event_text_open", 0, 0f);

        //文字
        Text.GetComponent<Text>().text = event_dic[event_context_no].content;
    }

    /// <summary>
    /// Advances only when the current step is TEXT or FULL_TEXT, the two kinds that stop and wait;
    /// every other kind moves on by itself or ends the chain, so a call during one of them does
    /// nothing.
    /// </summary>
    public void NextEvent()
    {
        //次の話値がちゃんと入ってたら
        if (event_dic.ContainsKey(event_context_no))
        {
            if(event_dic[event_context_no].event_content.Equals("TEXT") || event_dic[event_context_no].event_content.Equals("FULL_TEXT"))
            {
                PushDisplay();
            }

        }
    }
    /// <summary>
    /// Moves to the next step and runs it. If no row has the next number the counter is left as it
    /// is and nothing happens, which is how the chain ends. Steps that call PushDisplay directly
    /// run back to back in the same frame, e.g. PLAY_SE at 4, NEXT_TEXT at 5 and TEXT at 6 all run
    /// in one call and stop at 6. An event_content matching no branch leaves the counter on that
    /// row with nothing scheduled.
    /// </summary>
    public void PushDisplay()
    {
        //なんかデータが足りない時
        if (!event_dic.ContainsKey(event_context_no + 1))
        {
            return;
        }
        
        event_context_no++;

        string content_str = event_dic[event_context_no].event_content;

        //背景表示
        if (content_str.Equals("FULL_TEXT"))
        {
            //表示
            Text.SetActive(true);

            Animator animator = Text.GetComponent<Animator>();
            // The box closes first; DisplayText reopens it with the new text 0.5 seconds later.
            animator.Play("Anim_event_text_close", 0, 0f);
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                DisplayText();
            });
        }
        //背景を消す
        else if (content_str.Equals("BACK_DELETE"))
        {
            Animator animator = Text.GetComponent<Animator>();
            animator.Play("Anim_event_text_close", 0, 0f);
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                Text.SetActive(false);
            });

            //画面半透明
            Back.SetActive(false);

            //消えるエフェクト
            Back_Amim.SetActive(true);

            // The next step waits 3 seconds, after the 0.5 second timer above has already hidden
            // Text.
            Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(_ =>
            {
                PushDisplay();
            });
        }
        //半テキスト_UI
        else if (content_str.Equals("TEXT"))
        {
            sText.SetActive(true);
            sText.transform.FindChild("Text").GetComponent<Text>().text = event_dic[event_context_no].content;

        }
        //黒　色が濃いやつ
        else if (content_str.Equals("BLACK"))
        {
            sText.SetActive(false);
            GameObject effect_obje = Instantiate(Resources.Load<GameObject>("Prefab/BLACK"), Vector3.zero, Quaternion.identity);
            effect_obje.name = "BLACK";

            // Each fade kind waits its own time before the next step: 0.3 seconds for BLACK, 2 for
            // BLACK_IN and BLACK_FADE.
            Observable.Timer(TimeSpan.FromSeconds(0.3)).Subscribe(_ =>
            {
                PushDisplay();
            });
        }
        else if (content_str.Equals("BLACK_IN"))
        {
            sText.SetActive(false);
            GameObject effect_obje = Instantiate(Resources.Load<GameObject>("Prefab/BLACK_IN_OUT"), Vector3.zero, Quaternion.identity);
            effect_obje.name = "BLACK_IN_OUT";
            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
            {
                PushDisplay();
            });
        }
        else if (content_str.Equals("BLACK_FADE"))
        {
            sText.SetActive(false);
            GameObject black_fade = Instantiate(Resources.Load<GameObject>("Prefab/BLACK_FADE"), Vector3.zero, Quaternion.identity);
            black_fade.name = "BLACK_FADE";

            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
            {
                PushDisplay();
            });
        }
        else if (content_str.Equals("FULL_IMAGE"))
        {
            Sprite[] images = Resources.LoadAll<Sprite>("Background/Background");
            // The content names a sprite; if the first sheet has no sprite of that name, the
            // second sheet is searched instead.
            if (null == Array.Find<Sprite>(images, sprite => sprite.name.Equals(event_dic[event_context_no].content)))
            {
                images = Resources.LoadAll<Sprite>("Background/Background2");
            }
            // If neither sheet holds the name, Find returns null and the image is left with no
            // sprite.
            GameObject.Find("FullImgCanvas/Image").GetComponent<Image>().sprite = Array.Find<Sprite>(images, sprite => sprite.name.Equals(event_dic[event_context_no].content));

            PushDisplay();
        }
        //デイレイ取る
        else if (content_str.Equals("DELAY"))
        {
            // The content holds the wait in seconds, e.g. "1.5" runs the next step 1.5 seconds
            // later.
            Observable.Timer(TimeSpan.FromSeconds(float.Parse(event_dic[event_context_no].content))).Subscribe(_ =>
            {
                PushDisplay();
            });
        }
        //ロアー
        else if (content_str.Equals("LOAR"))
        {
            GameData.GetInstance().SceneString = event_dic[event_context_no].content;
            // This scene's timers are stopped before the scene load, as in EventController.LoadScene.
            Destroy(GameObject.Find("MainThreadDispatcher"));

            //シーン呼び出し
            GlobalObject.LoadLevelWithString("test", "game");
        }
        else if (content_str.Equals("PLAY_SE_REPEAT"))
        {
            // The sound goes through the BGM call at volume 0.7, and the next step runs without
            // waiting.
            SoundController.GetInstance().PlayBGMWithVolume(event_dic[event_context_no].content, 0.7f);
            PushDisplay();
        }
        //半テキスト_UI
        else if (content_str.Equals("NEXT_TEXT"))
        {
            sText.SetActive(true);
            sText.transform.FindChild("Text").GetComponent<Text>().text = event_dic[event_context_no].content;
            // Unlike TEXT, the line is shown and the chain goes straight on, so it stays on screen
            // while later steps run.
            PushDisplay();

        }
        else if (content_str.Equals("PLAY_SE"))
        {
            SoundController.GetInstance().PlaySEWithVolume(event_dic[event_context_no].content, 1);
            PushDisplay();
        }
        else if (content_str.Equals("EVENT"))
        {
            End.SetActive(true);
            PushDisplay();
        }
        else if (content_str.Equals("EVENT_END"))
        {
            End.SetActive(false);
            Back.SetActive(true);
            PushDisplay();
        }
        else if (content_str.Equals("TITLE"))
        {
            // The chain stops here; nothing advances event_context_no after a TITLE step.
            SetRecode();
        }
        else if (content_str.Equals("PREFAB_BLACK"))
        {
            GameObject prefab_black = Instantiate(Resources.Load<GameObject>("Prefab/PREFAB_BLACK"), Vector3.zero, Quaternion.identity);
            prefab_black.name = "PREFAB_BLACK";

            PushDisplay();
        }
    }

    public void PushOPSkip()
    {
        GameData.GetInstance().SceneString = "SCENE_LOBBY";
        // The opening's timers are stopped before the scene load, as in EventController.LoadScene.
        Destroy(GameObject.Find("MainThreadDispatcher"));
        //シーン呼び出し
        GlobalObject.LoadLevelWithString("test", "game");
    }

    private void SetRecode()
    {
        // The clear count grows each time a TITLE step is reached, and the new value is logged as
        // the label.
        GameData.GetInstance().ClearCount++;
        analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("GameClear")
            .SetEventAction("ClearCount")
            .SetEventLabel(GameData.GetInstance().ClearCount.ToString())
            .SetEventValue(1));

        string place = GameData.GetInstance().GetNowPlaceKey();
        if (place.Equals("ED_BAD"))
        {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("16");
        }
        else if(place.Equals("ED_BEST"))
        {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("17");
        }

        // A clear between 0:00 and 4:59 local time also submits achievement 19.
        int hour = DateTime.Now.Hour;
        if (0 <= hour && hour < 5)//深夜帯
        {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("19");
        }

        //fade消去
        Destroy(GameObject.Find("BLACK_FADE"));
        Back.SetActive(false);
        Text.SetActive(false);
        //記録画面
        Recode.SetActive(true);

        //ゲーム記録の背景アニム
        Animator animator = GetComponent<Animator>();
        animator.Play("Anim_point", 0, 0f);

        // The rate starts at 50 and adds the point value of each earned achievement, e.g. earned
        // points of 10 and 15 give 75%. A point string that fails to parse adds nothing, as the
        // empty catch drops the exception.
        int achievement_rate = 50;
        Dictionary<string, AchievementData.Param> ach_dic = GameData.GetInstance().GetAchievementDic();
        foreach (string key in ach_dic.Keys)
        {
            if (GameData.GetInstance().IsAchievement(key))
            {
                //点数加算
                try
                {
                    achievement_rate += int.Parse(ach_dic[key].point);
                }
                catch { }
            }
            else
            {
                Debug.Log("NOT:" + key);
            }
        }
        analytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("AchievementRate")
            .SetEventAction("Rate")
            .SetEventLabel(achievement_rate.ToString() + "%")
            .SetEventValue(1));

        //点数表示
        Recode.transform.FindChild("Point").GetComponent<Text>().text = achievement_rate.ToString() + "%";

        // Only an exact total of 100 submits achievement 18; a total above 100 does not.
        if (achievement_rate == 100)
        {
            GameObject.Find("Manager").GetComponent<EventController>().SubmitAchievementInNotEvent("18");
        }

        // Range with int arguments excludes the upper bound, so select runs from 1 to the count;
        // the hint lookup needs the achievement keys to be the strings "1" up to that count.
        int select = UnityEngine.Random.Range(1, ach_dic.Count + 1);
        //ヒント表示
        Recode.transform.FindChild("Hint").GetComponent<Text>().text = ach_dic[select.ToString()].hint;
    }

    public void PushDiagnosis()
    {
        Recode.SetActive(false);
        Diagnosis.SetActive(true);

        // A place matching none of the six cases leaves all three strings empty, so the labels
        // show only their fixed suffixes.
        string place_name = string.Empty;
        string episode_kind = string.Empty;
        string content = string.Empty;
        if (GameData.GetInstance().DiagnosisPlace.Equals("Lobby"))
        {
            place_name = "受付";
            episode_kind = "臆病";
            content = "こんな危険なところからは一刻も早く脱出しよう！と友人そっちのけで受付を選択したあなたはちょっぴり頼りない人。\r\n一方、人よりも状況判断力に優れており、現実的に生き残る確率が一番高いかも。\r\nまずは初めに見逃しているところがないか確認するために受付に戻る几帳面な名探偵タイプでもあります。";
        }
        else if (GameData.GetInstance().DiagnosisPlace.Equals("Mortuary"))
        {
            place_name = "霊安室";
            episode_kind = "直感";
            content = "いきなり危険な香りが漂う霊安室へ向かったあなたは直感力が優れており、また誰よりも勇気があって頼れる人。\r\n一方、直感頼みの行動で周りの人が振り回されてしまうことも。\r\n興味本位で気軽に心霊スポットに行くと痛い目をみるので注意が必要です。";
        }
        else if (GameData.GetInstance().DiagnosisPlace.Equals("WC"))
        {
            place_name = "御手洗";
            episode_kind = "慎重";
            content = "まずは細かなところから調査する慎重派のあなた。細部に目を向けることが得意で、見逃しがちな些細な異変にも気づくことができます。\r\n一方、その慎重な性格ゆえに少々大胆さに欠け、物事が思い通りに進まないことも。\r\n細部だけでなく物事の全体を俯瞰してみることを心がけてみては。";
        }
        else if (GameData.GetInstance().DiagnosisPlace.Equals("ExaminationRoom"))
        {
            place_name = "診察室";
            episode_kind = "堅実";
            content = "受付、スタッフルームと探索し、残りの一階の部屋である診察室へ向かったあなたは順序立てて行動することが得意な堅実な人。\r\n物事を計画的に進められるので、的確な指示が求められるグループリーダー向き。\r\n一方、予期せぬ出来事には怯んでしまうことも。備えあれば憂いなし、柔軟な思考をもつことが大切です。";
        }
        else if (GameData.GetInstance().DiagnosisPlace.Equals("HospitalRoom"))
        {
            place_name = "病室";
            episode_kind = "大胆";
            content = "体力に余裕があるうちに大きな部屋から探索する大胆派のあなた。物事の全体像をつかむことが得意で、何事も要領よくこなすことができます。\r\n一方、その大胆な性格ゆえに少々慎重さに欠け、思わぬトラブルに巻き込まれることも。\r\nじっくり時間をかけて細部にも目を向けることで、見逃していた物事の発見につながるかも。";
        }
        else if (GameData.GetInstance().DiagnosisPlace.Equals("OpeRoom"))
        {
            place_name = "手術室";
            episode_kind = "臨機応変";
            content = "自分の身を守るために必要な道具、すなわち武器がありそうな手術室へ向かったあなたは、あらゆる事態を想定して行動できる柔軟な思考の持ち主。\r\nフットワークが軽く、新しい情報や社会の動きにとても敏感な人。\r\n一方、関心の持続性にやや乏しく、飽きっぽいところがあるかもしれません。\r\n一度始めたことは最後までやり遂げるようにすれば、新しい何かが発見できるかも。";
        }
        Diagnosis.transform.FindChild("TypeTitle").GetComponent<Text>().text = place_name + "から探索を始めたあなたは";
        Diagnosis.transform.FindChild("Type").GetComponent<Text>().text = episode_kind + "タイプ";
        Diagnosis.transform.FindChild("Content").GetComponent<Text>().text = content;
    }
    public void PushTop()
    {
        GameObject share_pop = Instantiate(Resources.Load<GameObject>("Prefab/Title/ShareEDPop"), Vector3.zero, Quaternion.identity);
        share_pop.name = "ShareEDPop";
        // Passing false keeps the prefab's local position, rotation and scale when it is put under
        // the canvas.
        share_pop.transform.SetParent(GameObject.Find("FullImgCanvas").transform, false);
    }

    /// <summary>
    /// Plays the named sound at full volume, the same call a PLAY_SE step makes.
    /// </summary>
    public void PlaySE(string se_name)
    {
        SoundController.GetInstance().PlaySEWithVolume(se_name, 1);
    }
}
