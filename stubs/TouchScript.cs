// Stands in for TouchScript (the touch input plug-in): TapGesture raises Tapped when the host
// taps its object; GetTargetHitResult gives an ITouchHit.
using System;
using UnityEngine;

namespace TouchScript.Hit
{
    public interface ITouchHit { }

    internal sealed class TouchHit : ITouchHit { }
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
            hit = new TouchHit();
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
