/*
 * Converts between Color32 and six-digit RRGGBB hex strings; alpha is dropped on output and set to
 * 255 on input.
 */
using System.Globalization;
using UnityEngine;

public static class ColorConverter
{
    public static string ColorToHex(Color32 color)
    {
        // For example, (255, 128, 0) gives "FF8000".
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    public static Color HexToColor(string hex)
    {
        // Expects at least six hex digits with no leading '#'. Non-hex characters make byte.Parse
        // throw, and shorter input makes Substring throw.
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        return new Color32(r,g,b, 255);
    }
}
