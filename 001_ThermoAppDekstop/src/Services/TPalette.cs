/*
 * Describes a palette as a named list of color stops, with positions from 0 to 1, plus a preview
 * image. CreateCustomGradient samples the stops into an RGBA byte row by linear interpolation; the
 * image helpers build that row at width 256, so a gray level indexes it directly.
 * CreateGradientStops turns such a buffer into WPF GradientStop objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ThermoAppDekstop.Services
{
    /// <summary>
    /// Палитра
    /// </summary>
    public class TPalette
    {
        /// <summary>
        /// Имя градиента
        /// </summary>
        public string PalletName { get; set; }

        /// <summary>
        /// Изображение градиента
        /// </summary>
        public ImageSource ImageSource { get; set; }

        /// <summary>
        /// Точки градиентов
        /// </summary>
        public List<TPalettePoint> Points { get; set; } = new List<TPalettePoint>();

        /// <summary>
        /// Создает копию объекта
        /// </summary>
        /// <returns>Новый объект с копией свойств</returns>
        public TPalette Copy()
        {
            // ToList gives the copy its own list, so inserting or adding points leaves the
            // original untouched. The point objects and the ImageSource are still the same
            // instances in both palettes.
            return new TPalette
            {
                Points = this.Points.ToList(),
                PalletName = this.PalletName,
                ImageSource = this.ImageSource,
            };
        }
    }

    /// <summary>
    /// Точка градиента
    /// </summary>
    public class TPalettePoint
    {
        /// <summary>
        /// Имя точки
        /// </summary>
        public string PointName { get; set; }

        /// <summary>
        /// Цвет точки
        /// </summary>
        public Color PointColor { get; set; }

        /// <summary>
        /// Позиция точки
        /// </summary>
        public double PointPosition { get; set; }
    }


    public class TPaletteHelper
    {
        /// <summary>
        /// Создание нужного градиента
        /// </summary>
        /// <param name="palettePoints"></param>
        /// <returns></returns>
        public static byte[] CreateCustomGradient(TPalettePoint[] palettePoints, int width, int height)
        {
            byte[] gradientColors = new byte[width * height * 4]; // RGBA (4 байта на цвет)

            // Обработка каждого пикселя для градиента
            for (int y = 0; y < height; y++)
            {
                // Only x decides the color, so every row of the buffer comes out identical.
                for (int x = 0; x < width; x++)
                {
                    int pixelIndex = (y * width + x) * 4;

                    // Нормализация позиции по ширине градиента
                    float normalizedPos = (float)x / (width - 1);

                    // The first and last stops are the fallback pair when no consecutive pair
                    // brackets the position. For example, with stops only between 0.2 and 0.8, a
                    // position of 0.1 interpolates across the whole first-to-last span.
                    TPalettePoint startPoint = palettePoints[0];
                    TPalettePoint endPoint = palettePoints[palettePoints.Length - 1];

                    // Поиск двух цветов для интерполяции
                    for (int i = 0; i < palettePoints.Length - 1; i++)
                    {
                        // Stops must be in ascending position. The first matching pair wins, so at
                        // a shared stop the earlier segment is used; for Iron, 0.5 falls in
                        // segment 0–0.5 with localPos 1, which gives pure red.
                        if (normalizedPos >= palettePoints[i].PointPosition && normalizedPos <= palettePoints[i + 1].PointPosition)
                        {
                            startPoint = palettePoints[i];
                            endPoint = palettePoints[i + 1];
                            break;
                        }
                    }

                    // Интерполяция между двумя цветами
                    double localPos = (normalizedPos - startPoint.PointPosition) / (endPoint.PointPosition - startPoint.PointPosition);
                    // Iron at width 256 and x = 64: 64/255 ≈ 0.251, which lies in segment 0–0.5,
                    // so localPos ≈ 0.502. Then R = 10 + 245·0.502 ≈ 132.98, and the cast
                    // truncates it to 132. B = 178 − 178·0.502 ≈ 88.65, which becomes 88.
                    byte r = (byte)(startPoint.PointColor.R + (endPoint.PointColor.R - startPoint.PointColor.R) * localPos);
                    byte g = (byte)(startPoint.PointColor.G + (endPoint.PointColor.G - startPoint.PointColor.G) * localPos);
                    byte b = (byte)(startPoint.PointColor.B + (endPoint.PointColor.B - startPoint.PointColor.B) * localPos);
                    byte a = (byte)(startPoint.PointColor.A + (endPoint.PointColor.A - startPoint.PointColor.A) * localPos);

                    // Применение цвета к градиенту
                    gradientColors[pixelIndex] = r;
                    gradientColors[pixelIndex + 1] = g;
                    gradientColors[pixelIndex + 2] = b;
                    gradientColors[pixelIndex + 3] = a;
                }
            }
            return gradientColors;
        }

        /// <summary>
        /// Emits one stop per pixel at position j/(width − 1). For a 256×1 gradient, that gives 256
        /// stops at 0, 1/255, …, 1; taller buffers repeat those positions for every row.
        /// </summary>
        public static List<GradientStop> CreateGradientStops(byte[] rgbaValues, int width, int height)
        {
            List<GradientStop> gradientStops = new List<GradientStop>();

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    float stopPosition = (float)j / (width - 1);
                    int pixelIndex = (i * width + j) * 4;
                    byte r = rgbaValues[pixelIndex];
                    byte g = rgbaValues[pixelIndex + 1];
                    byte b = rgbaValues[pixelIndex + 2];
                    byte a = rgbaValues[pixelIndex + 3];

                    // Alpha is read above, but Color.FromRgb builds an opaque color, so every stop
                    // has alpha 255.
                    gradientStops.Add(new GradientStop(Color.FromRgb(r, g, b), stopPosition));
                }
            }

            return gradientStops;
        }
    }
}
