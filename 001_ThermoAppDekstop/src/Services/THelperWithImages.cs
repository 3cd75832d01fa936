using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Advanced;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System;
using System.Threading.Tasks;

namespace ThermoAppDekstop.Services
{
    /// <summary>
    /// Статисьичный класс-хелпер для обработки изображений нашего потока.
    /// </summary>
    public static class THelperWithImages
    {
        /// <summary>
        /// Массив изображения "Отключено"
        /// </summary>
        public static byte[] ArrayDisconect;

        /// <summary>
        /// Filled by CreateImageArrayDisconnectAndLoading; stays null until it runs.
        /// </summary>
        public static byte[] ArrayLoading;

        /// <summary>
        /// Функция обработки изображения: 
        /// 1) переводим изображение в оттенки серого;
        /// 2) изменяем размер на размер изображения камеры;
        /// 3) поворачиваем на указанный угол по часовой стрелке;
        /// 4) применяем выбранный градиент изображения.
        /// </summary>
        /// <param name="imageBytes">Битмап картинка в формате RGBA</param>
        /// <param name="palette">Палитра градиента</param>
        /// <param name="sourceWidth">Исходная ширина битмап картинки</param>
        /// <param name="sourceHeight">Исходная высота битмап картинки</param>
        /// <param name="targetWidth">Итоговая ширина картинки после изменения размера</param>
        /// <param name="targetHeight">Итоговая высота картинки после изменения размера</param>
        /// <param name="rotationDegrees">Поворот в градусах по часовой</param>
        /// <returns></returns>
        public static byte[] ResizeAndRotateAndGradientImage(byte[] imageBytes, TPalette palette, int sourceWidth, int sourceHeight, int targetWidth, int targetHeight, int rotationDegrees = 0)
        {
            // Создаем градиент
            byte[] gradientColors = TPaletteHelper.CreateCustomGradient(palette.Points.ToArray(), 256, 1);

            // Создаем массив для нового изображения
            byte[] resizedImageBytes = new byte[targetWidth * targetHeight * 4];

            // Вычисляем множители для изменения размера
            float xRatio = (float)sourceWidth / targetWidth;
            // Nearest-neighbour scale factors. For example, a 160-wide source drawn at 320 gives
            // xRatio 0.5, so target x 10 reads source x 5.
            float yRatio = (float)sourceHeight / targetHeight;

            // Матрица трансформации для вращения
            int[] dx = { 1, 0, -1, 0 };
            int[] dy = { 0, 1, 0, -1 };
            // Only multiples of 90 are handled: 90 gives step 1, and 45 rounds down to step 0. A
            // negative angle gives a negative step, which is outside the dx and dy tables.
            int rotationStep = (rotationDegrees % 360) / 90;
            // A quarter turn scales the rotated coordinates against the swapped target sides.
            if (rotationStep % 2 == 1) { xRatio = (float)sourceWidth / targetHeight; yRatio = (float)sourceHeight / targetWidth; }

            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    // Применяем вращение к текущим координатам
                    int rotatedX = x * dx[rotationStep] + y * dy[rotationStep];
                    // Rotated coordinates are computed in target space and only afterwards scaled
                    // by xRatio and yRatio.
                    int rotatedY = y * dx[rotationStep] - x * dy[rotationStep];

                    // Корректируем координаты после вращения для соответствия новому размеру
                    if (rotationStep == 2 || rotationStep == 3)
                    {
                        // The offsets shift negative rotated coordinates back into the 0..size-1
                        // range.
                        rotatedX += (rotationStep == 3 ? targetHeight : targetWidth) - 1;
                    }
                    if (rotationStep == 1 || rotationStep == 2)
                    {
                        rotatedY += (rotationStep == 1 ? targetWidth : targetHeight) - 1;
                    }


                    int nearestX = (int)(rotatedX * xRatio);
                    int nearestY = (int)(rotatedY * yRatio);
                    // Four bytes per pixel, RGBA, row-major.
                    int sourceIndex = (nearestY * sourceWidth + nearestX) * 4;
                    int targetIndex = (y * targetWidth + x) * 4;

                    // Применяем градиент к изображению
                    // Сначала переводим изображение в оттенки серого
                    byte gray = (byte)(imageBytes[sourceIndex] * 0.3 + imageBytes[sourceIndex + 1] * 0.59 + imageBytes[sourceIndex + 2] * 0.11);

                    // Устанавливаем цветовые значения изображения на основе градиента
                    resizedImageBytes[targetIndex] = gradientColors[gray * 4];
                    // Gray lies in 0..255 and the gradient has 256 entries, so gray * 4 always
                    // falls inside the table.
                    resizedImageBytes[targetIndex + 1] = gradientColors[gray * 4 + 1];
                    resizedImageBytes[targetIndex + 2] = gradientColors[gray * 4 + 2];

                    // Alpha is copied from the source and the gradient's own alpha is ignored.
                    resizedImageBytes[targetIndex + 3] = imageBytes[sourceIndex + 3]; // Сохраняем альфа-канал
                }
            }

            return resizedImageBytes;
        }

        /// <summary>
        /// Recolours the image at its own size: each pixel's luminance picks an entry from the
        /// 256-entry gradient built from the palette.
        /// </summary>
        public static byte[] UseGradientToImage(byte[] imageBytes, TPalette palette, int sourceWidth, int sourceHeight)
        {
            // Создаем градиент
            byte[] gradientColors = TPaletteHelper.CreateCustomGradient(palette.Points.ToArray(), 256, 1);

            // Создаем массив для нового изображения
            byte[] newImageBytes = new byte[imageBytes.Length];

            // Проверяем корректность размеров моего изображения
            if (imageBytes.Length != (sourceWidth * sourceHeight * 4))
            {
                // The length is checked after the output buffer has already been allocated.
                throw new ArgumentException("Invalid array length");
            }

            for (int i = 0; i < imageBytes.Length; i += 4)
            {
                // Luminance weights are 0.3, 0.59 and 0.11 for R, G and B. Pure white gives 76.5 +
                // 150.45 + 28.05 = 255.
                byte gray = (byte)(imageBytes[i] * 0.3 + imageBytes[i + 1] * 0.59 + imageBytes[i + 2] * 0.11);

                // Устанавливаем цветовые значения изображения на основе градиента
                newImageBytes[i] = gradientColors[gray * 4];
                newImageBytes[i + 1] = gradientColors[gray * 4 + 1];
                newImageBytes[i + 2] = gradientColors[gray * 4 + 2];

                newImageBytes[i + 3] = imageBytes[i + 3]; // Сохраняем альфа-канал
            }

            return newImageBytes;
        }

        /// <summary>
        /// Получение изображения из битмап в формате<see cref="Rgba32"/> 
        /// </summary>
        /// <param name="imageBytes"> Битмапв формате <see cref="Rgba32"/> </param>
        /// <param name="sourceWidth"> Исходная ширина битмап картинки </param>
        /// <param name="sourceHeight"> Исходная высота битмап картинки </param>
        /// <param name="Angle"> Поворот в градусах по часовой </param>
        /// <param name="Width"> Новая ширина картинки </param>
        /// <param name="Height"> Новая высота картинки </param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static byte[] RotateImage(byte[] imageBytes, int sourceWidth, int sourceHeight, int Angle, out int Width, out int Height)
        {
            byte[] resizedImageBytes = new byte[sourceWidth * sourceHeight * 4];

            if (imageBytes.Length != (sourceWidth * sourceHeight * 4))
            {
                throw new ArgumentException("Invalid array length");
            }

            if (Angle > 360)
            {
                // Subtracts 360 until the angle drops below 360. The loop is guarded by Angle >
                // 360, so exactly 360 skips it and reaches % 360 instead.
                for (int Step = 360; Angle >= 360; Angle -= Step);
            }

            // Only 90, 180 and 270 rotate; any other step returns the input array itself, not a
            // copy, with the source size.
            int rotationStep = (Angle % 360) / 90;

            Height = sourceHeight;
            Width = sourceWidth;

            if (rotationStep == 2)
            {
                Height = sourceHeight;
                Width = sourceWidth;
            }
            else if (rotationStep == 1 || rotationStep == 3)
            {
                // A quarter turn swaps width and height.
                Height = sourceWidth;
                Width = sourceHeight;
            }
            else return imageBytes;


            // Матрица трансформации для вращения
            int[] dx = { 1, 0, -1, 0 };
            int[] dy = { 0, 1, 0, -1 };

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Применяем вращение к текущим координатам
                    int rotatedX = x * dx[rotationStep] + y * dy[rotationStep];
                    int rotatedY = y * dx[rotationStep] - x * dy[rotationStep];

                    // Корректируем координаты после вращения для соответствия новому размеру
                    switch (rotationStep)
                    {
                        
                        case 1:
                            // The offsets keep the rotated source coordinates within the source
                            // bounds.
                            rotatedY += sourceHeight - 1; break;
                        case 2:
                            rotatedX += sourceWidth - 1;
                            rotatedY += sourceHeight - 1;
                            break;
                        case 3:
                            rotatedX += sourceWidth - 1;
                            break;
                    }

                    int targetIndex = (y * Width + x) * 4;
                    int sourceIndex = (rotatedY * sourceWidth + rotatedX) * 4;

                    resizedImageBytes[targetIndex] = imageBytes[sourceIndex];// R
                    resizedImageBytes[targetIndex + 1] = imageBytes[sourceIndex + 1];// G
                    resizedImageBytes[targetIndex + 2] = imageBytes[sourceIndex + 2];// B
                    resizedImageBytes[targetIndex + 3] = imageBytes[sourceIndex + 3];// ALPHA
                }
            }

            return resizedImageBytes;
        }

        /// <summary>
        /// Copies an RGBA byte array pixel by pixel into an ImageSharp image of the given size.
        /// </summary>
        public static Image<Rgba32> CreateImageFromRgbaArray(byte[] rgbaValues, int width, int height)
        {
            if (rgbaValues.Length != width * height * 4)
            {
                throw new ArgumentException("Invalid array length");
            }

            // Создание нового изображения
            Image<Rgba32> image = new Image<Rgba32>(width, height);
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    int pixelIndex = (i * width + j) * 4;
                    byte r = rgbaValues[pixelIndex];
                    byte g = rgbaValues[pixelIndex + 1];
                    byte b = rgbaValues[pixelIndex + 2];
                    byte a = rgbaValues[pixelIndex + 3];

                    // Установка значений пикселя в изображении
                    image[j, i] = new Rgba32(r, g, b, a);
                }
            }
            return image;
        }

        /// <summary>
        /// Decodes both embedded images once, so later frames can reuse the byte arrays.
        /// </summary>
        public static void CreateImageArrayDisconnectAndLoading()
        {
            // Лучше заранее создать отключения и загрузки для оптимизации чтения
            ArrayDisconect = THelperWithImages.CreateImageArray("Resources.Disconnect.jpg");
            ArrayLoading = THelperWithImages.CreateImageArray("Resources.Loading.jpg");
        }

        public static byte[] CreateImageArray(string filename)
        {
            int height = 0; int width = 0;
            Rgba32[,] colorArray = null;
            GetImageFromFile(filename, out width, out height, out colorArray);

            byte[] buffer = new byte[width * height * 4];

            // Rows are written in reverse order, so the buffer is flipped vertically compared with
            // the file.
            Parallel.For(0, height, y =>
            {
                int inv_y = height - y - 1;
                for (int x = 0; x < width; x++)
                {
                    Rgba32 color = colorArray[x, inv_y];
                    int i = (y * width + x) * 4;
                    buffer[i++] = color.R;
                    buffer[i++] = color.G;
                    buffer[i++] = color.B;
                    buffer[i++] = color.A;
                }
            });

            return buffer;
        }

        public static void GetImageFromFile(string fileName, out int width, out int height, out Rgba32[,] colorArray)
        {
            // Without a running WPF Application there is no assembly to resolve resources from, so
            // the result is an empty 0x0 image.
            if (System.Windows.Application.Current == null)
            {
                width = 0;
                height = 0;
                colorArray = new Rgba32[0, 0];
                return;
            }

            var thisAssemly = System.Reflection.IntrospectionExtensions.GetTypeInfo(System.Windows.Application.Current.GetType());
            // The resource name is the application type's namespace plus the given name, for
            // example "Resources.Disconnect.jpg".
            var name = thisAssemly.Namespace + "." + fileName;
            byte[] imageBuffer;
            using (var stream = thisAssemly.Assembly.GetManifestResourceStream(name))
            {
                long streamLength = stream.Length;
                imageBuffer = new byte[streamLength];
                // A single Read call is expected to fill the whole buffer.
                stream.Read(imageBuffer, 0, (int)streamLength);
            }

            using (var image = SixLabors.ImageSharp.Image.Load<Rgba32>(imageBuffer))
            {
                width = image.Width;
                height = image.Height;

                // The array is indexed [x, y], column first.
                colorArray = new Rgba32[width, height];
                for (int j = 0; j < height; j++)
                    for (int i = 0; i < width; i++)
                    {
                        Rgba32 pixel = image[i, j];
                        colorArray[i, j] = pixel;
                    }
            }
        }

    }
}
