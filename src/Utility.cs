using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Colour of an RRGGBB hex string, with or without a leading #.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        int value = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
        return new Color((value >> 16 & 255) / 255f, (value >> 8 & 255) / 255f, (value & 255) / 255f);
    }
}
