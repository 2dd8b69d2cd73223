/*
 * Static conversions between RGB colours and hue, saturation and lightness, with every component
 * in 0 to 1. HSL2RGB rebuilds a colour from its hue sextant, and RGB2HSL and RGB2HSLFloat go the
 * other way in double and float precision.
 */
using UnityEngine;

/// <summary>
/// Converts colors between the RGB and HSL color spaces. Conversion methods taken from:
/// 
/// https://en.wikipedia.org/wiki/HSL_and_HSV#Converting_to_RGB
/// 
/// </summary>
public class SFHSLConverter
{
	/// <summary>
	/// h, sl and l are expected in 0 to 1. h = 1 gives sextant 6, the same hue as h = 0.
	/// </summary>
	public static Color HSL2RGB(double h, double sl, double l)
	{
		double v;
		var r = l;
		var g = l;
		var b = l;
		// v is the largest channel of the result; m, set next, is the smallest. With sl = 0, v
		// equals l and all three channels stay at l (grey).
		v = (l <= 0.5d) ? (l * (1d + sl)) : (l + sl - l * sl);
		if (v > 0d)
		{
			var m = l + l - v;
			var sv = (v - m) / v;
			h *= 6d;
			// Example: l = 0.5, sl = 1, h = 0.25. Then v = 1, m = 0 and h becomes 1.5, so the
			// sextant is 1 and fract is 0.5. vsf = 0.5 and mid2 = 0.5, giving r = 0.5, g = 1, b =
			// 0.
			int sextant = (int)h;
			var fract = h - sextant;
			var vsf = v * sv * fract;
			var mid1 = m + vsf;
			var mid2 = v - vsf;
			switch (sextant)
			{
				case 0:
				case 6:
					r = v;
					g = mid1;
					b = m;
					break;
				case 1:
					r = mid2;
					g = v;
					b = m;
					break;
				case 2:
					r = m;
					g = v;
					b = mid1;
					break;
				case 3:
					r = m;
					g = mid2;
					b = v;
					break;
				case 4:
					r = mid1;
					g = m;
					b = v;
					break;
				case 5:
					r = v;
					g = m;
					b = mid2;
					break;
			}
		}

		return new Color((float)r, (float)g, (float)b, 1f);
	}

	public static void RGB2HSL(Color rgb, out double h, out double s, out double l)
    {
		double r = rgb.r;
	    double g = rgb.g;
	    double b = rgb.b;

		h = 0d;
		s = 0d;
	    l = 0d;
		
		var max = System.Math.Max(r, g);
		max = System.Math.Max(max, b);
		var min = System.Math.Min(r, g);
		min = System.Math.Min(min, b);
		l = (min + max) / 2d;
		// Black returns h, s and l as 0.
		if (l <= 0d)
		{
			return;
		}
		var delta = max - min;
		s = delta;
		if (s > 0d)
		{
			s = s / ((l <= 0.5) ? (max + min) : (2 - max - min));
		}
		else
		{
			// Greys (delta 0) return here with h and s at 0, before the divisions by delta.
			return;
		}
		var dr = (max - r) / delta;
		var dg = (max - g) / delta;
		var db = (max - b) / delta;
		// Picks the sextant from the largest and smallest channels. Example: pure red gives l =
		// 0.5 and s = 1, and h = 5 + db = 6, so the final h is 1, the same hue as 0.
		if (r == max)
		{
			h = (g == min) ?  5d + db : 1d - dg;
		}
		else if (g == max)
		{
			h = (b == min) ?  1d + dr : 3d - db;
		}
		else
		{
			h = (r == min) ?  3d + dg : 5d - dr;
		}
		h = h / 6d;
	}

    /// <summary>
    /// Float variant using the chroma form. Unlike RGB2HSL, it folds the hue into 0 up to, but not
    /// including, 1.
    /// </summary>
    public static void RGB2HSLFloat(Color rgb, out float h, out float s, out float l)
    {
        float max = Mathf.Max(Mathf.Max(rgb.r, rgb.g), rgb.b);
        float min = Mathf.Min(Mathf.Min(rgb.r, rgb.g), rgb.b);
        float chroma = max - min;

        l = (max + min) * 0.5f;

        s = chroma == 0 ? 0 : chroma / (1f - Mathf.Abs(2f * l - 1f));

        h = 0.0f;
        if (chroma != 0)
        {
            // When channels tie for the maximum, green is checked first, then blue, then red.
            if (max == rgb.g)
            {
                h = (rgb.b - rgb.r) / chroma + 2.0f;
            }
            else if (max == rgb.b)
            {
                h = (rgb.r - rgb.g) / chroma + 4.0f;
            }
            else if (max == rgb.r)
            {
                h = (rgb.g - rgb.b) / chroma;
            }

            h = h / 6f;
            // Wraps negative hues. Example: (1, 0, 0.5) gives h = -0.5 / 6 ≈ -0.083, which becomes
            // about 0.917.
            h = h - Mathf.Floor(h);
        }
    } 
}
