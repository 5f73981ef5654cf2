// Stands in for TouchScript (the touch input plug-in): TapGesture raises Tapped when the host
// taps its object; ITouchHit tells what was hit.
using System;
using UnityEngine;

namespace TouchScript
{
    /// <summary>Marks the namespace; the game imports it and calls nothing in it.</summary>
    public static class TouchManager { }
}

namespace TouchScript.Hit
{
    public interface ITouchHit
    {
        Transform Transform { get; }
        Vector3 Point { get; }
    }

    internal sealed class TouchHit : ITouchHit
    {
        public Transform Transform { get; set; }
        public Vector3 Point { get; set; }
    }
}

namespace TouchScript.Gestures
{
    using TouchScript.Hit;

    public class Gesture : MonoBehaviour
    {
        /// <summary>Where the last touch was, in screen pixels.</summary>
        public Vector2 ScreenPosition { get; protected set; } = new Vector2(Screen.width / 2f, Screen.height / 2f);
        public bool GetTargetHitResult(out ITouchHit hit)
        {
            hit = new TouchHit { Transform = transform, Point = transform.position };
            return true;
        }
    }

    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        /// <summary>Host: a tap on this object at the given screen point raises Tapped.</summary>
        public void Tap(Vector2 screenPosition)
        {
            ScreenPosition = screenPosition;
            var h = Tapped;
            if (h != null) EngineHost.Call(() => h(this, EventArgs.Empty));
        }
    }
}
