/*
 * Turns each thermal camera frame into the temperature readouts, image and palette that the UI
 * shows. Update takes an RGBA byte frame and finds where the hottest and coldest pixels lie from
 * the first byte of each pixel. It pairs those positions with the min and max temperatures
 * reported by App.uSBCaptureService, applies the calibration shift, converts them to the user's
 * unit, and stores them in settings_camera and in this instance. UI work is posted to the WPF
 * dispatcher at Background priority, so it runs later on the UI thread and reads the fields as
 * they are at that time. The static helpers convert between Kelvin, Celsius and Fahrenheit
 * according to the CurrentTemperature setting: 0 is Celsius, 1 is Fahrenheit, and anything else is
 * Kelvin.
 */
using System;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System.Windows;
using System.Windows.Threading;
using System.Media;
using ThermoAppPC.Models;

namespace ThermoAppDekstop.Services
{
    public class TTemperatureService
    {
        /// <summary>
        /// Use this factory rather than the bare constructor: it sets thermoCamera, which
        /// UpdateMeasureThresholds and ChangeTemperatureInterface dereference.
        /// </summary>
        public static TTemperatureService Initialize(Panels.Home.UForm_ThermoCamera Form_ThermoCamera)
        {
            var temperature_service = new TTemperatureService()
            {
                thermoCamera = Form_ThermoCamera,
            };
            temperature_service.audioPlayer.Load(); // Включить загрузку

            return temperature_service;
        }

        private Panels.Home.UForm_ThermoCamera thermoCamera;

        internal TAudioPlayerService audioPlayer = new TAudioPlayerService();



        /// <summary>
        /// Holds the last frame's points, already shifted and converted to the display unit;
        /// ChangeTemperatureInterface reads them later on the UI thread.
        /// </summary>
        private (float Temperature, int X, int Y) maxTemp;
        private (float Temperature, int X, int Y) minTemp;

        public void Update(byte[] imageBytes)
        {
            // Nothing is done until the capture service has min/max data. A zero width or height
            // would also make the row computation divide by zero.
            if (!App.uSBCaptureService.IsGotThermalMinMaxData)
                return;

            if (SettingsManager.Instance.settings_camera.HeightImage == 0 || 
                SettingsManager.Instance.settings_camera.WidthImage == 0)
                return;

            // These locals shadow the fields: the locals keep the raw device values, while
            // this.maxTemp and this.minTemp get the converted copies. ConvertToCurrentTemperature
            // takes the tuple by value, so its += leaves the locals unchanged.
            var (maxTemp, minTemp) = ChangeMaxMinTemperature(imageBytes);

            this.maxTemp = ConvertToCurrentTemperature(maxTemp);
            this.minTemp = ConvertToCurrentTemperature(minTemp); 


            // Notifications get the raw values in (max, min) order; UpdateNotifications adds the
            // calibration shift itself and compares in that raw unit.
            UpdateNotifications(maxTemp.Temperature, minTemp.Temperature);


            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                ChangeTemperatureInterface();
            }));
                      
            // Positions are stored as (column, row) in pixels and temperatures in the display
            // unit.
            SettingsManager.Instance.settings_camera.ColdPosition = (this.minTemp.X, this.minTemp.Y);
            SettingsManager.Instance.settings_camera.HotPosition = (this.maxTemp.X, this.maxTemp.Y);

            SettingsManager.Instance.settings_camera.ColdTemp = this.minTemp.Temperature;
            SettingsManager.Instance.settings_camera.HotTemp = this.maxTemp.Temperature;

            // Отправляем событие, чтобы обновить граффик, если он есть

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    Pages.UPage_Home.ChangeMaxMinPoint = true;
                }));
            }

            // The image handed to the home page is the first byte of every pixel, the same byte
            // that located the hot and cold points.
            byte[] grayArray = ConvertToOneArrayUnsafe(imageBytes);


            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                Pages.UPage_Home.Image = grayArray;
                
            }));

            // Called with the converted values, so thresholds are compared in the display unit.
            UpdateMeasureThresholds(this.minTemp.Temperature, this.maxTemp.Temperature); // Без однобитного
        }

        public (
                (float Temperature, int X, int Y) maxTemp,
                (float Temperature, int X, int Y) minTemp)
            ChangeMaxMinTemperature(byte[] imageBytes)
        {
            // The temperatures come from the device data; the frame bytes only decide where they
            // are placed.
            float maxTemperature = App.uSBCaptureService.ThermalData_Max.Temperature;
            float minTemperature = App.uSBCaptureService.ThermalData_Min.Temperature;

            // Итерируем по длинне пикселей (В случае четырехканального RGBA )
            //Старшие байты определяют температуру в градусах Цельсия. 
            //Старый байт – температура в 1/100 градуса Цельсия.
            //Показания трех первых  байтов остаются неизменными независимо от цветовой схемы.


            // tmax – значение старшего байта ближе к значению 255 16-х кода RGB-триады.
            // tmin – значение старшего байта ближе к значению 00  16-х кода RGB-триады.             
            byte lowestByte = 255;
            byte highestByte = 0;

            int maxIndex = 0;
            int minIndex = 0;

            // Steps 4 bytes per pixel and looks at byte 0 only. Strict comparisons keep the
            // earliest pixel on ties, so a frame whose bytes are all 0 leaves maxIndex at 0.
            for (int i = 0; i < imageBytes.Length; i += 4)
            {
                // A new minimum is still compared for the maximum, so the first pixel counts too.
                if (imageBytes[i] < lowestByte)
                {
                    lowestByte = imageBytes[i];
                    minIndex = i;
                }

                if (imageBytes[i] > highestByte)
                {
                    highestByte = imageBytes[i];
                    maxIndex = i;
                    continue;
                }
            }

            // Byte offsets become pixel numbers; then row is the pixel number divided by
            // WidthImage and column is the remainder. For example, with WidthImage 256, offset
            // 1028 is pixel 257, which gives row 1 and column 1.
            maxIndex = maxIndex / 4;
            minIndex = minIndex / 4;

            int maxRow = (int)(maxIndex / SettingsManager.Instance.settings_camera.WidthImage);
            int maxColumn = maxIndex - maxRow * (int)SettingsManager.Instance.settings_camera.WidthImage;

            int minRow = (int)(minIndex / SettingsManager.Instance.settings_camera.WidthImage);
            int minColumn = minIndex - minRow * (int)SettingsManager.Instance.settings_camera.WidthImage;

            // Each tuple is (temperature, X = column, Y = row).
            var maxPoint = (maxTemperature, maxColumn, maxRow);
            var minPoint = (minTemperature, minColumn, minRow);

            return (
                maxTemp: maxPoint,
                minTemp: minPoint
            );
        }

        /// <summary>
        /// Builds the 256-entry colour scale and flattens its ends beyond the enabled high and low
        /// thresholds, so that temperatures past a threshold all show one colour.
        /// </summary>
        public void UpdateMeasureThresholds(float min,float max)
        {

            // step is the temperature span of one palette entry; the scale runs from min at entry
            // 0 to max at entry 255.
            float step = Math.Abs(max - min) / 255;

            // Entries are 4 bytes each, and the loops below index up to entry 255, so 1024 bytes
            // are expected.
            var palleteArray = TPaletteHelper.CreateCustomGradient(SettingsManager.Instance.settings_camera.SelectedPalette.Points.ToArray(), 256, 1);


            // Слева палитра  с 0-255 , значит низ 0 

            byte[] newGradientArray = new byte[palleteArray.Length];

            Array.Copy(palleteArray, newGradientArray, palleteArray.Length);

            // Thresholds are stored in Kelvin and brought into the display unit, the same unit
            // that min and max use here.
            float high = ConvertKelvinTemperature(SettingsManager.Instance.settings.HighThreshold);

            float low = ConvertKelvinTemperature(SettingsManager.Instance.settings.LowThreshold);

            if (SettingsManager.Instance.settings.IsHighThreshold && high < max)
            {
                // Worked example: min 20 and max 40 give a step of about 0.0784. A high threshold
                // of 35 then gives index round(5 / 0.0784) = 64, so entries 191 to 255 all take
                // entry 191's colour.
                byte index = (byte)Math.Round(Math.Clamp(Math.Abs(max - high) / step, 0, 255));


                for (int i = 255 - index; i < 255 + 1; i++)
                {
                    newGradientArray[i * 4 + 0] = palleteArray[(255 - index) * 4 + 0];
                    newGradientArray[i * 4 + 1] = palleteArray[(255 - index) * 4 + 1];
                    newGradientArray[i * 4 + 2] = palleteArray[(255 - index) * 4 + 2];
                    newGradientArray[i * 4 + 3] = palleteArray[(255 - index) * 4 + 3];
                }
            }

            if (SettingsManager.Instance.settings.IsLowThreshold && low > min)
            { 
                // With the same min and max, a low threshold of 25 gives index 64, so entries 0 to
                // 63 take entry 64's colour.
                byte index = (byte)Math.Round(Math.Clamp(Math.Abs(low - min) / step, 0, 255));


                for (int i = 0; i < index; i++)
                {
                    newGradientArray[i * 4 + 0] = palleteArray[index * 4 + 0];
                    newGradientArray[i * 4 + 1] = palleteArray[index * 4 + 1];
                    newGradientArray[i * 4 + 2] = palleteArray[index * 4 + 2];
                    newGradientArray[i * 4 + 3] = palleteArray[index * 4 + 3];
                }
            }

            // The camera view gets the new gradient on the calling thread; only the palette scale
            // line is updated through the dispatcher.
            thermoCamera.UpdateGradientPoints(newGradientArray);

            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    thermoCamera.PaletteScale.UpdateGradientLine(TPaletteHelper.CreateGradientStops(newGradientArray, 256, 1));
                }));
            }

        }   

        public void UpdateNotifications(float max, float min)
        {
            // Returns early only when both alerts are off and no sound is playing. If a sound is
            // still playing after the alerts were switched off, the code goes on and stops it.
            if (!SettingsManager.Instance.settings.NotificationHighThershold && !SettingsManager.Instance.settings.NotificationLowThershold && !audioPlayer.IsPlaying)
                return;

            bool isAlert = false;

            // Either threshold can raise the alert, and both comparisons include equality.
            if (SettingsManager.Instance.settings.NotificationHighThershold)
                if ((max + SettingsManager.Instance.settings.Calibration_TemperatureShift) >= SettingsManager.Instance.settings.HighThresholdNotification)
                    isAlert = true;

            if (SettingsManager.Instance.settings.NotificationLowThershold)
                if ((min + SettingsManager.Instance.settings.Calibration_TemperatureShift) <= SettingsManager.Instance.settings.LowThresholdNotification)
                    isAlert = true;

            // Play and Stop are called only when the alert state changes, so a continuing alert
            // does not restart the sound; any exception from the player is ignored.
            try
            {
                if (isAlert && !audioPlayer.IsPlaying)
                {
                    audioPlayer.Play();
                }

                if (!isAlert && audioPlayer.IsPlaying)
                {
                    audioPlayer.Stop();
                }
            }
            catch (Exception)
            {

            }


        }

        public void ChangeTemperatureInterface()
        {
            // Runs on the UI thread through the dispatcher and shows the fields as they are when
            // it runs, which may be a later frame than the one that queued it.
            thermoCamera.PaletteScale.ColdestTemperature = minTemp.Temperature;
            thermoCamera.PaletteScale.HottestTemperature = maxTemp.Temperature;
        }

        public static (float Temperature, int X, int Y) ConvertToCurrentTemperature( (float Temperature, int X, int Y) point)
        {
            // The shift is added before conversion. For example, 300 with a shift of 0.5 and
            // CurrentTemperature 0 gives 300.5 - 273.15 = 27.35.
            return (ConvertKelvinTemperature(point.Temperature += SettingsManager.Instance.settings.Calibration_TemperatureShift), point.X, point.Y);
        }

        /// <summary>
        /// Inverse of ConvertKelvinTemperature with the unit passed in: 0 is Celsius, 1 is
        /// Fahrenheit, and anything else is returned unchanged. For example, 98.6 with 1 gives 37 +
        /// 273.15 = 310.15.
        /// </summary>
        public static float ConvertFromChosenTemperatureToKelvin(float temp, int chosenTemp = 2)
        {
            switch (chosenTemp)
            {
                case 0:
                    return temp + 273.15f;
                case 1:
                    return ((temp - 32) / 1.8f) + 273.15f;
                default:
                    return temp;
            }
        }

        public static float ConvertKelvinTemperature(float temp)
        {
            // For example, 300 K gives 26.85 with setting 0 and 80.33 with setting 1.
            switch (SettingsManager.Instance.settings.CurrentTemperature)
            {
                case 0:
                    return temp - 273.15f;
                case 1:
                    return (((temp - 273.15f) * 9) / 5) + 32;
                default:
                    return temp;

            }
        }

        public static float ConvertCelsiumTemperature(float temp)
        {
            // Celsius input: setting 1 gives Fahrenheit and setting 2 gives Kelvin, while any
            // other value returns the input unchanged. For example, 25 becomes 77 or 298.15.
            switch (SettingsManager.Instance.settings.CurrentTemperature)
            {
                case 1:
                    return (temp * 1.8f) + 32;
                case 2:
                    return temp + 273.15f;
                default:
                    return temp;

            }
        }

        public static float ConvertFahrenheitTemperature(float temp)
        {
            // Fahrenheit input: setting 0 gives Celsius and setting 2 gives Kelvin. For example,
            // 212 becomes 100 or 373.15.
            switch (SettingsManager.Instance.settings.CurrentTemperature)
            {
                case 0:
                    return (temp - 32) / 1.8f;
                case 2:
                    return ((temp - 32) / 1.8f) + 273.15f;
                default:
                    return temp;
            }
        }


       

        
        #region PTR

  
        // Для одного битовго изображения
        public unsafe byte[] ConvertToGrayscaleUnsafe(byte[] rgbaArray)
        {
            // A length that is not divisible by 4 throws before anything is pinned.
            if (rgbaArray.Length % 4 != 0)
                throw new ArgumentException("Некорректная длина массива RGBA.");

            int pixelCount = rgbaArray.Length / 4;
            byte[] grayScaleArray = new byte[pixelCount];

            // Pinning keeps both arrays from moving while raw pointers walk through them.
            fixed (byte* rgbaPtr = rgbaArray)
            fixed (byte* grayPtr = grayScaleArray)
            {
                byte* currentPixel = rgbaPtr;
                byte* currentGray = grayPtr;

                // Applies the Rec. 601 luma weights to R, G and B, skips alpha, and truncates the
                // result to a byte. For example, (100, 150, 50) gives 123.65, stored as 123.
                for (int i = 0; i < pixelCount; i++)
                {
                    // Применяем формулу преобразования
                    *currentGray = (byte)(0.299 * currentPixel[0] + 0.587 * currentPixel[1] + 0.114 * currentPixel[2]);

                    currentPixel += 4; // Переход к следующему пикселю
                    currentGray += 1;  // Переход к следующему значению в результате
                }
            }

            return grayScaleArray;
        }

        /// <summary>
        /// Same walk as ConvertToGrayscaleUnsafe, but it copies byte 0 of each pixel unchanged, so
        /// 8 input bytes give 2 output bytes.
        /// </summary>
        public unsafe byte[] ConvertToOneArrayUnsafe(byte[] rgbaArray)
        {
            if (rgbaArray.Length % 4 != 0)
                throw new ArgumentException("Некорректная длина массива RGBA.");

            int pixelCount = rgbaArray.Length / 4;
            byte[] grayScaleArray = new byte[pixelCount];

            fixed (byte* rgbaPtr = rgbaArray)
            fixed (byte* grayPtr = grayScaleArray)
            {
                byte* currentPixel = rgbaPtr;
                byte* currentGray = grayPtr;

                for (int i = 0; i < pixelCount; i++)
                {
                    *currentGray = *currentPixel;

                    currentPixel += 4; // Переход к следующему пикселю
                    currentGray += 1;  // Переход к следующему значению в результате
                }
            }

            return grayScaleArray;
        }
        #endregion
    }
}
