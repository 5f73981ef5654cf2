// Stands in for the SocialWorker plug-in (SWorker: Twitter/LINE posting) and SocialConnector
// (Facebook sharing). No social app is installed here: a post is logged and kept in LastMessage,
// and SocialWorker answers SocialWorkerResult.NotAvailable through its callback.
using System;
using UnityEngine;

namespace SWorker
{
    public enum SocialWorkerResult
    {
        Success,
        NotAvailable,
        Error
    }

    public static class SocialWorker
    {
        public static string LastMessage;

        public static void PostTwitter(string message, string url, string imagePath, Action<SocialWorkerResult> onResult = null)
        {
            Post("Twitter", message, onResult);
        }

        public static void PostLine(string message, string imagePath, Action<SocialWorkerResult> onResult = null)
        {
            Post("LINE", message, onResult);
        }

        private static void Post(string app, string message, Action<SocialWorkerResult> onResult)
        {
            LastMessage = message;
            Debug.Log("SocialWorker: " + app + " not installed, not posted: " + message);
            if (onResult != null) onResult(SocialWorkerResult.NotAvailable);
        }
    }
}

public static class SocialConnector
{
    public enum ServiceType
    {
        Facebook
    }

    public static string LastMessage;

    public static void PostMessage(ServiceType service, string message)
    {
        LastMessage = message;
        Debug.Log("SocialConnector: " + service + " not installed, not posted: " + message);
    }
}
