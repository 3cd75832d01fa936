/*
 * Builds an RGBA byte image by linear interpolation between color stops, for use as a lookup
 * strip. For each pixel, the horizontal fraction x/(width−1) picks the pair of adjacent stops that
 * contains it, and all four channels are blended between them. The vertical coordinate plays no
 * part, so every row is identical. The stops are expected to be sorted by Position.
 */
using System.Drawing;

namespace ThermoAppPC.Models
{
    internal class TGradient
    {
        public static byte[] CreateCustomGradient(GradientPoint[] gradientPoints, int width, int height)
        {
            // Four bytes per pixel in R, G, B, A order, with rows stored one after another.
            byte[] gradientData = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int index = (y * width + x) * 4;
                    // t runs from 0 at the left edge to 1 at the right edge; with width 256, x =
                    // 255 gives t = 1 and the last stop's color.
                    float t = x / (float)(width - 1);

                    // If no segment contains t, these defaults span the first and last stops.
                    GradientPoint startPoint = gradientPoints[0];
                    GradientPoint endPoint = gradientPoints[gradientPoints.Length - 1];
                    for (int i = 0; i < gradientPoints.Length - 1; i++)
                    {
                        // The first matching segment wins, so a t that sits exactly on a shared
                        // boundary uses the left segment with localT = 1.
                        if (t >= gradientPoints[i].Position && t <= gradientPoints[i + 1].Position)
                        {
                            startPoint = gradientPoints[i];
                            endPoint = gradientPoints[i + 1];
                            break;
                        }
                    }

                    float localT = (t - startPoint.Position) / (endPoint.Position - startPoint.Position);
                    // The cast to byte truncates: halfway between 0 and 255 is 127.5, which is
                    // stored as 127.
                    byte red = (byte)(startPoint.Red + (endPoint.Red - startPoint.Red) * localT);
                    byte green = (byte)(startPoint.Green + (endPoint.Green - startPoint.Green) * localT);
                    byte blue = (byte)(startPoint.Blue + (endPoint.Blue - startPoint.Blue) * localT);
                    byte alpha = (byte)(startPoint.Alpha + (endPoint.Alpha - startPoint.Alpha) * localT);

                    gradientData[index] = red;
                    gradientData[index + 1] = green;
                    gradientData[index + 2] = blue;
                    gradientData[index + 3] = alpha;
                }
            }
            return gradientData;
        }

        public class GradientPoint
        {
            public float Position { get; set; }
            public byte Red { get; set; }
            public byte Green { get; set; }
            public byte Blue { get; set; }
            public byte Alpha { get; set; }
            public GradientPoint()
            {

            }
            /// <summary>
            /// Copies the four channels of a System.Drawing color.
            /// </summary>
            public GradientPoint(float Position, Color Color)
            {
                this.Position = Position;
                this.Red = Color.R;
                this.Green = Color.G;
                this.Blue = Color.B;
                this.Alpha = Color.A;
            }
        }
    }
}
