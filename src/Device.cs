using UnityEngine;

/// <summary>
/// Haptic feedback.
/// </summary>
public static class Device
{
    /// <summary>
    /// Time at which the last vibration ends.
    /// </summary>
    private static float vibratingUntil;

    /// <summary>
    /// Vibrate for the given milliseconds; without interrupt, not while another vibration still runs.
    /// </summary>
    public static void Vibrate(int milliseconds, bool interrupt = true)
    {
        if (!interrupt && Time.unscaledTime < vibratingUntil)
        {
            return;
        }
        vibratingUntil = Time.unscaledTime + milliseconds / 1000f;
        Handheld.Vibrate();
    }
}
