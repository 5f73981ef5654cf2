/*
 * Lets a tappable scene object start its event through the EventController on the Manager object,
 * and decides whether the object can be touched at all. On enable it subscribes TouchEvent to the
 * tap gesture, turns the touch target on or off by the scene list and start flags held in
 * GameData, and may start a timer that later turns touch off. TouchEvent repeats those checks at
 * tap time and counts taps before calling SetEvent and then StartEvent; the other public methods
 * are shorter entry points for event scenes and magatama pickups. The touch target is whichever
 * comes first of a BoxCollider, a child named GraphicCast, or a Button.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;
using UnityEngine.UI;
using UniRx;

//イベントの時
public class EventView : MonoBehaviour 
{
    /// <summary>
    /// Seconds after each enable before NotTouchSet turns touch off; 0 leaves touch on with no
    /// timer.
    /// </summary>
    public int canTouchSec = 0;
    /// <summary>
    /// Taps counted by this component; it is never reset here, so once it reaches the required
    /// count every later tap starts the event.
    /// </summary>
    private int touch_count;
    /// <summary>
    /// Kept so the timer of an earlier enable can be disposed when the object is enabled again.
    /// </summary>
    private IDisposable touch_timer;

    /// <summary>
    /// シーンが開かれたとき呼ぶ
    /// </summary>
    private void OnEnable()
    {
        // The handler is taken off first, so enabling the object again does not add a second one.
        if (null != GetComponent<TapGesture>())
        {
            GetComponent<TapGesture>().Tapped -= TouchEvent;
            GetComponent<TapGesture>().Tapped += TouchEvent;
        }

        // SetTouchInScene returns true when there is no scene list or the current scene is in it;
        // only then are the flags applied, so an object outside its scenes stays off. On a match
        // SetTouchInScene has already called SetTouchInFlg, so it runs twice with the same result.
        if (SetTouchInScene())
        {
            SetTouchInFlg();
        }

        if (canTouchSec != 0)
        {
            // The timer of an earlier enable is stopped first, so touch goes off canTouchSec after this one.
            if (null != touch_timer)
            {
                touch_timer.Dispose();
            }
            // AddTo ties the subscription to this component, so it is disposed if the object is
            // destroyed before the timer fires.
            touch_timer = Observable.Timer(TimeSpan.FromSeconds(canTouchSec)).Subscribe(_ =>
            {
                NotTouchSet();
            }).AddTo(this);
        }
    }

    /// <summary>
    /// この部分は特殊なので関数にしてる
    /// シーンごとの触れるか、触れないか判定
    /// </summary>
    /// <returns></returns>
    private bool SetTouchInScene()
    {
        // An empty first entry counts as no scene list, the same as null, and the method returns
        // true without changing the target.
        string[] scenes = GameData.GetInstance().GetEventScene(transform.name);
        //シーン判定あり
        if (null != scenes && string.Empty != scenes[0])
        {
            bool now_scene = false;
            // The loop checks all entries; any single match makes now_scene true.
            for (int i = 0; i < scenes.Length; i++)
            {
                if (GameData.GetInstance().SceneString.Equals(scenes[i]))
                {
                    //シーン判定
                    now_scene = true;
                }
            }

            if (now_scene)
            {
                // Only the first target found is changed, in the order BoxCollider, GraphicCast
                // child, Button; SetTouchInFlg and NotTouchSet use the same order.
                if (null != GetComponent<BoxCollider>())
                {
                    GetComponent<BoxCollider>().enabled = true;
                }
                else if (null != transform.FindChild("GraphicCast"))
                {
                    transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = true;
                }
                else if (null != GetComponent<Button>())
                {
                    GetComponent<Button>().interactable = true;
                    GetComponent<Button>().enabled = true;
                }
            }
            else
            {
                if (null != GetComponent<BoxCollider>())
                {
                    GetComponent<BoxCollider>().enabled = false;
                }
                else if (null != transform.FindChild("GraphicCast"))
                {
                    transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
                }
                else if (null != GetComponent<Button>())
                {
                    GetComponent<Button>().interactable = false;
                    GetComponent<Button>().enabled = false;
                }
            }
            if (now_scene)
            {
                // The flags then decide, so a CHANGE_SCENE row does not turn on what they keep off.
                SetTouchInFlg();
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// フラグがそもそもフラグが立っていないと起動できないやつはここ
    /// </summary>
    private void SetTouchInFlg()
    {
        // The not-flag is checked first and the start flag second, so when both are named the
        // start flag decides, e.g. not-flag set and start flag set ends enabled. A name that is
        // null or empty skips its check and leaves the target as it was.
        string flg_name = GameData.GetInstance().GetStartEventNotFlg(transform.name);

        if (null != flg_name && string.Empty != flg_name)
        {
            if (GameData.GetInstance().GetEventFlg(flg_name))
            {
                if (null != GetComponent<BoxCollider>())
                {
                    GetComponent<BoxCollider>().enabled = false;
                }
                else if (null != transform.FindChild("GraphicCast"))
                {
                    transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
                }
                else if (null != GetComponent<Button>())
                {
                    GetComponent<Button>().interactable = false;
                    GetComponent<Button>().enabled = false;
                }
            }
            else
            {
                if (null != GetComponent<BoxCollider>())
                {
                    GetComponent<BoxCollider>().enabled = true;
                }
                else if (null != transform.FindChild("GraphicCast"))
                {
                    transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = true;
                }
                else if (null != GetComponent<Button>())
                {
                    GetComponent<Button>().interactable = true;
                    GetComponent<Button>().enabled = true;
                }
            }
        }

        flg_name = GameData.GetInstance().GetStartEventFlg(transform.name);
        if (null != flg_name && string.Empty != flg_name)
        {
            if (GameData.GetInstance().GetEventFlg(flg_name))
            {
                if (null != GetComponent<BoxCollider>())
                {
                    GetComponent<BoxCollider>().enabled = true;
                }
                else if (null != transform.FindChild("GraphicCast"))
                {
                    transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = true;
                }
                else if (null != GetComponent<Button>())
                {
                    GetComponent<Button>().interactable = true;
                    GetComponent<Button>().enabled = true;
                }
            }
            else
            {
                if (null != GetComponent<BoxCollider>())
                {
                    GetComponent<BoxCollider>().enabled = false;
                }
                else if (null != transform.FindChild("GraphicCast"))
                {
                    transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
                }
                else if (null != GetComponent<Button>())
                {
                    GetComponent<Button>().interactable = false;
                    GetComponent<Button>().enabled = false;
                }
            }
        }
    }

    public void TouchEvent(object sender, System.EventArgs e)
    {
        // CanPushUIFlg gates this and the four event-scene methods; CanTouchFlg is checked only
        // here.
        if (!GameData.GetInstance().CanPushUIFlg)
        {
            return;
        }

        if (GameData.GetInstance().CanTouchFlg)
        {
            //画像を見てるならダメ
            if (GameObject.Find("FullImgCanvas/Image").GetComponent<Image>().isActiveAndEnabled)
            {
                return;
            }

            // How the not-flag blocks depends on its text: an item_ name blocks once that item is
            // held, a FLG_ name once that flag is set, and a name containing neither blocks
            // nothing.
            Debug.Log("TouchEvent:" + transform.name);
            //初期フラグ非フラグが本当になっていない
            if (GameData.GetInstance().GetStartEventNotFlg(transform.name) != string.Empty)
            {
                //アイテム取得が起動を阻止している
                if (GameData.GetInstance().GetStartEventNotFlg(transform.name).Contains("item_"))
                {
                    //持っている
                    if (GameData.GetInstance().GetItem(GameData.GetInstance().GetStartEventNotFlg(transform.name)))
                    {
                        return;
                    }
                }
                //フラッグで　止めている
                else if (GameData.GetInstance().GetStartEventNotFlg(transform.name).Contains("FLG_"))
                {
                    //フラグ立ってる
                    if(GameData.GetInstance().GetEventFlg(GameData.GetInstance().GetStartEventNotFlg(transform.name)))
                    {
                        return;
                    }
                }

            }

            //シーン判定
            string[] scenes = GameData.GetInstance().GetEventScene(transform.name);
            //シーン判定あり
            if (null != scenes && string.Empty != scenes[0])
            {
                // The same scene rule as SetTouchInScene, applied again at tap time, so a tap
                // outside the listed scenes is dropped even when the target is on.
                bool now_scene = false;
                for (int i = 0; i < scenes.Length; i++)
                {
                    if (GameData.GetInstance().SceneString.Equals(scenes[i]))
                    {
                        //シーン判定
                        now_scene = true;
                    }
                }

                //シーン判定ありだけど違うシーンにいる場合タッチイベント起動しない
                if(!now_scene)
                {
                    return;
                }
            }

            // With a required count of 3, taps 1 and 2 only vibrate, and only when IsVIBRATE is
            // on; tap 3 and all later ones go on to the event. A count of 0 starts the event on
            // the first tap.
            int max_count = GameData.GetInstance().GetEventTouchCount(transform.name);
            if(max_count != 0)
            {
                touch_count ++;
                if(touch_count < max_count)
                {
                    if (!GameData.GetInstance().IsVIBRATE)
                    {
                        return;
                    }
                    Handheld.Vibrate();
                    VibrateScript.vibrate(1);
                    return;
                }
            }


            Debug.Log("EVENT:" + transform.name);

            if (transform.name.StartsWith("MAGATAMA_"))
            {
                // The handler is removed so later taps on this object do nothing; enabling the
                // object again adds it back in OnEnable.
                GetComponent<TapGesture>().Tapped -= TouchEvent;

                GameObject effect_obje = Instantiate(Resources.Load<GameObject>("Prefab/GET_MAGATAMA_3D"), Vector3.zero, Quaternion.identity);
                // The effect is placed at this object's world position.
                effect_obje.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);

                //フラグ取得
                GameData.GetInstance().SetEventFlg(transform.name);

                // The magatama path sets the flag named after the object and passes true to
                // SetEvent; every other path here passes false. SetEvent is always called before
                // StartEvent.
                GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, true);
                //イベント開始
                GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            }
            else
            {
                //マガタマ以外
                GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, false);
                //イベント開始
                GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
            }
        }
    }

    //イベントシーン用でイベントを終了した
    public void TouchEventInEventScene()
    {
        if (!GameData.GetInstance().CanPushUIFlg)
        {
            return;
        }
        // Only the GraphicCast or the Button is switched off, with the Image hidden in the Button
        // case, so the event cannot be started twice; a BoxCollider is left as it is.
        if (null != transform.FindChild("GraphicCast"))
        {
            transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
        }
        else if (null != GetComponent<Button>())
        {
            GetComponent<Button>().enabled = false;
            if(null!= GetComponent<Image>())
            {
                GetComponent<Image>().enabled = false;
            }
        }

        //イベントシーン用
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, false);
        //イベント開始
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
    }

    //イベントシーン用でイベントを終了した　そのあとオブジェクトは消えます
    public void TouchEventAndDestoryInEventScene()
    {
        if (!GameData.GetInstance().CanPushUIFlg)
        {
            return;
        }
        //イベントシーン用
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, false);
        //イベント開始
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();

        // The object is destroyed only after the event has been started.
        Destroy(gameObject);
    }

    //イベントシーン用でイベントを終了した　そのあとOKボタンを押したら飛ぶよ
    public void TouchEventInEventSceneAtTouchOK()
    {
        // Same calls as TouchEventInEventScene, but the target is left usable.
        if (!GameData.GetInstance().CanPushUIFlg)
        {
            return;
        }
        //イベントシーン用
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, false);
        //イベント開始
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
    }

    //連打可能なイベント
    public void TouchEventCanMulti()
    {
        if (!GameData.GetInstance().CanPushUIFlg)
        {
            return;
        }
        //イベントシーン用
        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, false);
        //イベント開始
        if(!transform.name.StartsWith("TEXT_"))
        {
            // Names starting with TEXT_ are only registered with SetEvent and nothing is started;
            // since no target is switched off, the control can be pressed again and again.
            GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
        }
    }

    private void NotTouchSet()
    {
        if (null != GetComponent<BoxCollider>())
        {
            GetComponent<BoxCollider>().enabled = false;
        }
        else if (null != transform.FindChild("GraphicCast"))
        {
            transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
        }
        else if (null != GetComponent<Button>())
        {
            // Only enabled is cleared on a Button here; interactable is left as it was.
            GetComponent<Button>().enabled = false;
        }
    }

    //勾玉専用
    public void TouchMagatama()
    {
        //取ったらこのフラグが立つよ
        if (GameData.GetInstance().GetEventFlg(transform.name))
        {
            // The flag named after the object is set on pickup, so any later call returns here.
            return;
        }

        if (null != transform.FindChild("GraphicCast"))
        {
            transform.FindChild("GraphicCast").GetComponent<GraphicCast>().enabled = false;
        }
        else if (null != GetComponent<Button>())
        {
            GetComponent<Button>().enabled = false;
        }

        //取るような演出起動
        GameObject effect_obje = Instantiate(Resources.Load<GameObject>("Prefab/GET_MAGATAMA"), Vector3.zero, Quaternion.identity);
        // Passing false keeps the effect's local placement under this object.
        effect_obje.transform.SetParent(transform, false);

        //フラグ取得
        GameData.GetInstance().SetEventFlg(transform.name);

        GameObject.Find("Manager").GetComponent<EventController>().SetEvent(transform.name, false);
        //イベント開始
        GameObject.Find("Manager").GetComponent<EventController>().StartEvent();
    }
}
