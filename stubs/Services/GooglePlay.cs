// Stands in for the Android Native plug-in's Google Play sign-in and achievements
// (GooglePlayConnection, GooglePlayManager, GooglePlusAPI, SA_Singleton, SA_StatusBar,
// AndroidDialog, AN_PoupsProxy). There are no Google Play services on this machine: the player
// is never connected, a Connect() reports a failed connection, and calls that need a connection
// only log that they can't run.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The plug-in's singleton: one component on its own object, kept across scenes.</summary>
public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }

    public static bool IsDestroyed { get { return _instance == null; } }
}

public enum GPConnectionState
{
    STATE_DISCONNECTED,
    STATE_CONNECTED
}

public enum GP_ConnectionResultCode
{
    SUCCESS,
    SERVICE_MISSING
}

public class GooglePlayResult
{
    public bool IsSucceeded;
}

public class GooglePlayConnectionResult
{
    public GP_ConnectionResultCode code;
    public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GP_AchievementResult : GooglePlayResult
{
}

public class GPAchievement
{
    public string Id;
    public string Name;
    public string Description;
    public string Type;
    public string State;
    public int CurrentSteps;
    public int TotalSteps;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public static GPConnectionState State { get { return GPConnectionState.STATE_DISCONNECTED; } }

    public static bool CheckState()
    {
        return State == GPConnectionState.STATE_CONNECTED;
    }

    public void Connect()
    {
        Connect(null);
    }

    public void Connect(string accountName)
    {
        Debug.Log("Google Play: no Google Play services on this machine, sign-in failed");
        ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SERVICE_MISSING });
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;
    public static event Action<string> ActionOAuthTokenLoaded;
    public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded;
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;

    // Nothing is loaded while not connected: no achievements, no accounts, no token.
    public List<GPAchievement> Achievements = new List<GPAchievement>();
    public List<string> deviceGoogleAccountList = new List<string>();
    public string loadedAuthToken = string.Empty;

    private static void NotConnected(string what)
    {
        Debug.Log("Google Play: not connected, can't " + what);
    }

    public void UnlockAchievementById(string id) { NotConnected("unlock achievement " + id); }
    public void ShowAchievementsUI() { NotConnected("show the achievements"); }
    public void RetrieveDeviceGoogleAccounts() { NotConnected("list the device's Google accounts"); }
    public void LoadToken() { NotConnected("load a token"); }
    public void LoadAchievements() { NotConnected("load achievements"); }
    public void IncrementAchievementById(string id, int steps) { NotConnected("increment achievement " + id); }
    public void RevealAchievementById(string id) { NotConnected("reveal achievement " + id); }
    public void ResetAchievement(string id) { NotConnected("reset achievement " + id); }
    public void ResetAllAchievements() { NotConnected("reset achievements"); }
    public void ShowRequestsAccepDialog() { NotConnected("show requests"); }

    public GPAchievement GetAchievement(string id)
    {
        return Achievements.Find(a => a.Id == id);
    }
}

public class GooglePlusAPI : SA_Singleton<GooglePlusAPI>
{
    public void ClearDefaultAccount()
    {
        Debug.Log("Google Plus: no default account to clear");
    }
}

/// <summary>The plug-in's on-screen status line: logs its text.</summary>
public static class SA_StatusBar
{
    public static string text
    {
        set { Debug.Log("StatusBar: " + value); }
    }
}

public enum AndroidDialogResult
{
    YES,
    NO
}

/// <summary>A native yes/no dialog: logged; with nobody at a device to answer, it stays open.</summary>
public class AndroidDialog
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        Debug.Log("AndroidDialog: " + title + " / " + message + " [" + yes + "] [" + no + "]");
        return new AndroidDialog();
    }
}

public static class AN_PoupsProxy
{
    public static void showMessage(string title, string message)
    {
        Debug.Log("AndroidMessage: " + title + " / " + message);
    }
}
