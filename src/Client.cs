/*
 * Sends the game's server requests and hands back the replies. GetInstance builds one Client that
 * survives scene loads. Each request method fills a form and calls Post, which reads
 * GAME_SERVER_URL and starts the Send coroutine. Send waits for the WWW reply and passes its JSON
 * fields, each turned into a string, to the caller's Receiver. CreateAccountSuccess stores the
 * reply's user_id in PlayerPrefs, and both purchase calls read it from there, so without an
 * account they send an empty user_id.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;

/// <summary>
/// The game's server calls. Each one posts a form with WWW to the server whose address is in the
/// setting GAME_SERVER_URL, and hands the JSON answer (its values as strings) to the Receiver.
/// </summary>
public class Client : MonoBehaviour
{
    public delegate void Receiver(IDictionary response);

    private static Client instance;

    /// <summary>
    /// Built on first call: a new GameObject, kept across scene loads, carries the Client, because
    /// coroutines need a live MonoBehaviour to run on.
    /// </summary>
    public static Client GetInstance()
    {
        if (null == instance)
        {
            GameObject obj = new GameObject("Client");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<Client>();
        }
        return instance;
    }

    public void CreateAccount(Receiver receiver)
    {
        Post("account/create", new WWWForm(), receiver);
    }

    /// <summary>
    /// 作ったアカウントのIDを端末に残す
    /// </summary>
    public void CreateAccountSuccess(IDictionary response)
    {
        // A reply without user_id leaves any stored id as it was.
        if (response.Contains("user_id"))
        {
            PlayerPrefs.SetString("user_id", (string)response["user_id"]);
            PlayerPrefs.Save();
        }
    }

    public void CreateAppPurchaseData(string product_id, string receipt, Receiver receiver)
    {
        WWWForm form = new WWWForm();
        // An empty string when no id was stored, since GetString falls back to it.
        form.AddField("user_id", PlayerPrefs.GetString("user_id"));
        form.AddField("product_id", product_id);
        form.AddField("receipt", receipt);
        Post("purchase/app", form, receiver);
    }

    public void CreateGooglePurchaseData(string sku, string order_id, string signature, string original_json, Receiver receiver)
    {
        WWWForm form = new WWWForm();
        form.AddField("user_id", PlayerPrefs.GetString("user_id"));
        form.AddField("sku", sku);
        form.AddField("order_id", order_id);
        form.AddField("signature", signature);
        form.AddField("original_json", original_json);
        Post("purchase/google", form, receiver);
    }

    private void Post(string route, WWWForm form, Receiver receiver)
    {
        // Read again on every request, so a changed variable counts from the next call. With none
        // set, the request is dropped and the receiver is never called.
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("GAME_SERVER_URL がない");
            return;
        }
        // A trailing slash is trimmed so that the joined URL has one slash, e.g. base/ plus
        // account/create gives base/account/create.
        StartCoroutine(Send(url.TrimEnd('/') + "/" + route, form, receiver));
    }

    private IEnumerator Send(string url, WWWForm form, Receiver receiver)
    {
        WWW www = new WWW(url, form);
        yield return www;

        // On a network or HTTP error only a log line is written, and the receiver is not called.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("通信エラー:" + url + " " + www.error);
            yield break;
        }

        // 値はすべて文字列で渡す
        JsonData json = JsonMapper.ToObject(www.text);
        Hashtable response = new Hashtable();
        // Each top-level field becomes a string entry, e.g. a number 5 becomes "5", so receivers
        // cast values to string.
        foreach (string key in ((IDictionary)json).Keys)
        {
            response[key] = json[key].ToString();
        }
        // Called from within the coroutine after the reply has arrived, on the same thread as
        // other MonoBehaviour code.
        receiver(response);
    }
}
