/*
 * Represents a color in CIE L*a*b* and converts to and from Unity's RGB Color, so colors can be
 * blended and compared in that space. Conversions pass from RGB through linear sRGB and XYZ to
 * Lab, and back the same way. Lerp and Distance work on the three components, and equality
 * compares them exactly.
 */
using UnityEngine;
using System;

public struct LABColor
{
    public float L;
    public float A;
    public float B;

    public LABColor(float l, float a, float b)
    {
        this.L = l;
        this.A = a;
        this.B = b;
    }

    public LABColor(Color col)
    {
        LABColor labColor = FromColor(col);
        this.L = labColor.l;
        this.A = labColor.a;
        this.B = labColor.b;
    }

    /// <summary>
    /// The lower-case properties read and write the same fields as L, A and B.
    /// </summary>
    public float l
    {
        get { return L; }
        set { L = value; }
    }

    public float a
    {
        get { return A; }
        set { A = value; }
    }

    public float b
    {
        get { return B; }
        set { B = value; }
    }

    public static LABColor Lerp(LABColor a, LABColor b, float t)
    {
        // Mathf.Lerp clamps t to 0..1, so each component stays between the two endpoints.
        return new LABColor(Mathf.Lerp(a.l, b.l, t), Mathf.Lerp(a.a, b.a, t), Mathf.Lerp(a.b, b.b, t));
    }

    public static Color Lerp(Color a, Color b, float t)
    {
        return Lerp(LABColor.FromColor(a), LABColor.FromColor(b), t).ToColor();
    }

    public static float Distance(LABColor a, LABColor b)
    {
        // Straight-line distance over L, a and b; identical colors give 0.
        return Mathf.Sqrt(Mathf.Pow(a.l - b.l, 2) + Mathf.Pow(a.a - b.a, 2) + Mathf.Pow(a.b - b.b, 2));
    }

    /// <summary>
    /// Convert color in Lab space from RGB space.
    /// </summary>
    /// <param name="c">color in rgb space </param> 
    /// <returns> color in Lab space</returns>
    public static LABColor FromColor(Color c)
    {
        float xRef = 0.9505f, yRef = 1f, zRef = 1.089f;
        float r = c.r, g = c.g, b = c.b;
        // Undoes the sRGB gamma curve for each channel, using the linear segment below 0.04045.
        float xr = r > 0.04045f ? Mathf.Pow((r + 0.055f) / 1.055f, 2.4f) : r / 12.92f;
        float yr = g > 0.04045f ? Mathf.Pow((g + 0.055f) / 1.055f, 2.4f) : g / 12.92f;
        float zr = b > 0.04045f ? Mathf.Pow((b + 0.055f) / 1.055f, 2.4f) : b / 12.92f;
        // Linear RGB to XYZ. Pure white gives x 0.9505, y 1 and z 1.089, exactly the reference
        // values.
        float x = xr * 0.4124f + yr * 0.3576f + zr * 0.1805f;
        float y = xr * 0.2126f + yr * 0.7152f + zr * 0.0722f;
        float z = xr * 0.0193f + yr * 0.1192f + zr * 0.9505f;
        // Clamping each value to the range 0 to its reference keeps each ratio below within 0..1.
        x = x > xRef ? xRef : x;
        y = y > yRef ? yRef : y;
        z = z > zRef ? zRef : z;
        x = x < 0 ? 0 : x;
        y = y < 0 ? 0 : y;
        z = z < 0 ? 0 : z;
        LABColor labColor = new LABColor(0, 0, 0);
        float xr2 = x / xRef;
        float yr2 = y / yRef;
        float zr2 = z / zRef;
        // Takes the cube root above the threshold and uses a linear segment below it. At 0 the
        // result is 0.13793103, so black gives an L of about 0.
        xr2 = xr2 > 0.008856f ? Mathf.Pow(xr2, 1.0f / 3) : 7.787f * xr2 + 0.13793103f;
        yr2 = yr2 > 0.008856f ? Mathf.Pow(yr2, 1.0f / 3) : 7.787f * yr2 + 0.13793103f;
        zr2 = zr2 > 0.008856f ? Mathf.Pow(zr2, 1.0f / 3) : 7.787f * zr2 + 0.13793103f;
        // White traces to ratios of 1, and so to L 100, a 0 and b 0.
        labColor.l = 116f * yr2 - 16f;
        labColor.a = 500f * (xr2 - yr2);
        labColor.b = 200f * (yr2 - zr2);
        return labColor;
    }

    /// <summary>
    /// Convert color in RGB space from Lab space.
    /// </summary>
    /// <param name="lab">color in lab space</param>
    public static Color ToColor(LABColor lab)
    {
        float xRef = 0.9505f, yRef = 1f, zRef = 1.089f;
        float tRef = 0.20689656f;
        float fy = (lab.l + 16f) / 116f;
        float fx = fy + (lab.a / 500f);
        float fz = fy - (lab.b / 200f);
        // Inverse of the cube-root step, switching to the linear segment at tRef.
        float xr = fx <= tRef ? (fx - 0.13793103f) * 3f * (tRef * tRef) * xRef : xRef * (fx * fx * fx);
        float yr = fy <= tRef ? (fy - 0.13793103f) * 3f * (tRef * tRef) * yRef : yRef * (fy * fy * fy);
        float zr = fz <= tRef ? (fz - 0.13793103f) * 3f * (tRef * tRef) * zRef : zRef * (fz * fz * fz);
        float r = xr * 3.241f - yr * 1.5374f - zr * 0.4986f;
        float g = -xr * 0.9692f + yr * 1.876f - zr * 0.0416f;
        float b = xr * 0.0556f - yr * 0.204f + zr * 1.057f;
        // Reapplies the sRGB gamma curve to the linear channels.
        r = r > 0.0031308f ? 1.055f * (Mathf.Pow(r, 1.0f / 2.4f)) - 0.055f : 12.92f * r;
        g = g > 0.0031308f ? 1.055f * (Mathf.Pow(g, 1.0f / 2.4f)) - 0.055f : 12.92f * g;
        b = b > 0.0031308f ? 1.055f * (Mathf.Pow(b, 1.0f / 2.4f)) - 0.055f : 12.92f * b;
        // Only negatives are clamped; a channel above 1 passes into the Color unchanged.
        r = r < 0 ? 0 : r;
        g = g < 0 ? 0 : g;
        b = b < 0 ? 0 : b;
        return new Color(r, g, b);
    }

    public Color ToColor()
    {
        return ToColor(this);
    }

    public override string ToString()
    {
        return "L:" + l + " A:" + a + " B:" + b;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || this.GetType() != obj.GetType()) return false;
        // Compares floats exactly, so colors one rounding step apart are unequal.
        return this == (LABColor)obj;
    }

    public override int GetHashCode()
    {
        // XOR of the component hashes, so equal colors always hash alike.
        return l.GetHashCode() ^ a.GetHashCode() ^ b.GetHashCode();
    }

    public static bool operator ==(LABColor item1, LABColor item2)
    {
        return item1.l == item2.l && item1.a == item2.a && item1.b == item2.b;
    }

    public static bool operator !=(LABColor item1, LABColor item2)
    {
        return item1.l != item2.l || item1.a != item2.a || item1.b != item2.b;
    }
}
