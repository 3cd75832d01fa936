/*
 * Converts colors between RGB and HSV. RGBToHSV takes channels of 0–255 and returns hue in degrees
 * in [0, 360) with saturation and value in 0–1. HSVToRGB accepts hue in any range, and saturation
 * or value on either a 0–1 or a 0–255 scale. It picks one of six 60° hue sectors and returns an
 * opaque Color.
 */
using System.Windows.Media;
using System;
using static System.Math;

namespace ThermoAppDekstop.Utilits
{
    public static class TColorConverter
    {
        /// <summary>
        /// Перевод из RGB в HSV
        /// </summary>
        public static void RGBToHSV(int r, int g, int b, out float H, out float S, out float V)
        {
            H = 0;
            S = 0;
            V = 0;

            float min;
            float max;
            float delta;

            // Example: (255, 128, 0) gives max 255, min 0, delta 255, so S = 1. The red branch
            // gives H = 128/255 × 60 ≈ 30.1 and V = 1.
            min = Min(Min(r, g), b);
            max = Max(Max(r, g), b);
            delta = max - min;

            // Black has max 0; S is forced to 0 to avoid dividing by zero.
            if (max == 0)
            {
                S = 0;
            }
            else
            {
                S = delta / max;
            }

            // Grays have zero saturation and no defined hue, so H is reported as 0.
            if (S == 0)
            {
                H = 0;
            }
            else
            {
                // When two channels tie for the maximum, the earlier branch wins: red before green
                // before blue.
                if (r == max)
                {
                    H = (float)(g - b) / delta;
                }
                else if (g == max)
                {
                    H = 2 + (float)(b - r) / delta;
                }
                else if (b == max)
                {
                    H = 4 + (float)(r - g) / delta;
                }

                H = H * 60;
                // The red branch can give a negative sector (for example, when blue exceeds
                // green), so adding 360 keeps H in [0, 360).
                if (H < 0)
                {
                    H += 360;
                }
            }

            V = max / 255f;
        }
        public static void RGBToHSV(System.Windows.Media.Color Color, out float h, out float s, out float v)
        {
            RGBToHSV(Color.R, Color.G, Color.B, out h, out s, out v);
        }

        public static System.Windows.Media.Color HSVToRGB(float H, float S, float V)
        {
            float R = 0;
            float G = 0;
            float B = 0;

            while (H < 0) { H += 360; };
            while (H >= 360) { H -= 360; };

            // Any value above 1 is read as being on a 0–255 scale. Exactly 1 stays full intensity,
            // while 1.5 becomes about 0.006.
            if (V > 1)
            {
                V = V / 255;
            }
            if (S > 1)
            {
                S = S / 255;
            }

            // Zero value is black whatever the hue; zero saturation is a gray, with each channel
            // truncated from 255 × V.
            if (V <= 0)
            {
                return Colors.Black;
            }
            else if (S <= 0)
            {
                return System.Windows.Media.Color.FromArgb(255, (byte)(255 * V), (byte)(255 * V), (byte)(255 * V));
            }

            // Example: H = 30, S = 1, V = 1 gives hf = 0.5, sector 0, f = 0.5, pv = 0 and tv =
            // 0.5. That yields R = 1, G = 0.5, B = 0, which becomes (255, 127, 0).
            float hf = H / 60.0f;
            int index = (int)Floor(hf);
            float f = hf - index;

            float pv = V * (1 - S);
            float qv = V * (1 - S * f);
            float tv = V * (1 - S * (1 - f));

            switch (index)
            {
                // Red is the dominant color
                case 0:
                    R = V;
                    G = tv;
                    B = pv;
                    break;
                // Green is the dominant color
                case 1:
                    R = qv;
                    G = V;
                    B = pv;
                    break;
                case 2:
                    R = pv;
                    G = V;
                    B = tv;
                    break;
                // Blue is the dominant color
                case 3:
                    R = pv;
                    G = qv;
                    B = V;
                    break;
                case 4:
                    R = tv;
                    G = pv;
                    B = V;
                    break;
                // Red is the dominant color
                case 5:
                    R = V;
                    G = pv;
                    B = qv;
                    break;
                // Just in case we overshoot on our math by a little, we put these here. Since its a switch it won't slow us down at all to put these here.
                case 6:
                    R = V;
                    G = tv;
                    B = pv;
                    break;
                case -1:
                    R = V;
                    G = pv;
                    B = qv;
                    break;
                default:
                    R = G = B = V; // Just pretend its black/white
                    break;
            }
            // The scale to 0–255 truncates rather than rounds. Clamp keeps the result in byte
            // range so the cast below cannot wrap around.
            R = Clamp((int)(R * 255.0));
            G = Clamp((int)(G * 255.0));
            B = Clamp((int)(B * 255.0));
            return System.Windows.Media.Color.FromArgb(255, (byte)R, (byte)G, (byte)B);
        }

        /// <summary>
        /// Limits i to 0–255; for example, 300 becomes 255 and -4 becomes 0.
        /// </summary>
        public static int Clamp(int i)
        {
            if (i < 0) return 0;
            if (i > 255) return 255;
            return i;
        }
    }
}
