using UnityEngine;

/// <summary>
/// Vibrates the device a given number of times.
/// </summary>
public class VibrateScript
{
    public static void vibrate(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Handheld.Vibrate();
        }
    }
}
