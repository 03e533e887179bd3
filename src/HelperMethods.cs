/*
 * Converts a six-digit hex color string, with an optional "#" or "0x" prefix, into an opaque
 * Color.
 */
using UnityEngine;
using System;

public class HelperMethods
{
    public static Color Parse(string hexstring)
    {
        //remove possible hash prefix
        if (hexstring.StartsWith("#"))
        {
            hexstring = hexstring.Substring(1);
        }

        //remove possible 0x prefix
        if (hexstring.StartsWith("0x"))
        {
            hexstring = hexstring.Substring(2);
        }


        // The length is checked after the prefixes are stripped, so "#FF8000" passes and becomes r
        // 255, g 128, b 0. A non-hex digit makes byte.Parse throw.
        if (hexstring.Length != 6)
        {
            throw new Exception(string.Format("{0} is not a valid color string.", hexstring));
        }


        byte r = byte.Parse(hexstring.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hexstring.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hexstring.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);


        return new Color32(r, g, b, 255);
    }
}
