// Stand-in for Empyrean.Utils (the colour picker's helpers): HSVColor and the RGB/HSV conversions.
using System;
using UnityEngine;

namespace Empyrean.Utils
{
    /// <summary>Hue in degrees (0 to 360), saturation, value and alpha from 0 to 1.</summary>
    [Serializable]
    public struct HSVColor
    {
        public float h, s, v, a;
        public HSVColor(float h, float s, float v, float a) { this.h = h; this.s = s; this.v = v; this.a = a; }
        public Color ToRGB() => Colorist.HSVtoRGB(this);
    }

    public static class Colorist
    {
        public static HSVColor RGBtoHSV(Color color)
        {
            Color.RGBToHSV(color, out float h, out float s, out float v);
            return new HSVColor(h * 360f, s, v, color.a);
        }

        public static Color HSVtoRGB(HSVColor hsv)
        {
            Color c = Color.HSVToRGB(Mathf.Repeat(hsv.h, 360f) / 360f, hsv.s, hsv.v, false);
            c.a = hsv.a;
            return c;
        }
    }

    public static class ColorExtensions
    {
        public static HSVColor ToHsv(this Color color) => Colorist.RGBtoHSV(color);
    }
}
