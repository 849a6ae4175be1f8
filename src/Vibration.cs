/*
 * Vibrates the handheld device, only while isEnabled, which starts false.
 */
using UnityEngine;

public static class Vibration
{
    public static bool isEnabled;

    public static void Vibrate()
    {
        if (isEnabled)
        {
            Handheld.Vibrate();
        }
    }
}
