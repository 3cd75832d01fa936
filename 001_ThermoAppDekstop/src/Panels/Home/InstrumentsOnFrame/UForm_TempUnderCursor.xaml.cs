/*
 * A floating label that shows the thermal-frame temperature at a point the caller supplies. The
 * caller sets Position in the parent's coordinates and then calls GetTemperature. GetCoord maps
 * that point to a pixel with the axes swapped: parent Y picks the image column, and parent X picks
 * the row counted back from the last one. One byte is read there and scaled linearly into the
 * minTemp..minTemp+difference range. Temperature then formats the label.
 */
using ThermoAppDekstop.Services;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.Home.InstrumentsOnFrame
{
    /// <summary>
    /// Логика взаимодействия для UForm_TempUnderCursor.xaml
    /// </summary>
    public partial class UForm_TempUnderCursor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the formatted text, for example "26.0°". It is written only from the Temperature
        /// setter.
        /// </summary>
        private static readonly DependencyProperty TemperatureLabelProperty =
                        DependencyProperty.Register("TemperatureLabel", typeof(string), typeof(UForm_TempUnderCursor), new PropertyMetadata(string.Empty));
        private string TemperatureLabel
        {
            get => (string)GetValue(TemperatureLabelProperty);
            set
            {
                SetValue(TemperatureLabelProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TemperatureLabel)));
            }
        }
        public UForm_TempUnderCursor()
        {
            InitializeComponent();
            // The field initializer does not run the setter, so this assignment is what fills the
            // label ("2.2°") at startup.
            Temperature = 2.23f;
        }
        public (int x, int y) GetCoord(float xParent, float yParent)
        {
            var CamSettings = SettingsManager.Instance.settings_camera;
            // Example: with xParent 400, yParent 300, an image 320 wide and 240 high, and Position
            // (100, 150), the column is round(150/300*320) = 160. The row is
            // round((1-100/400)*240) = 180.
            int WidthCoordinate = (int)Math.Round(Position.Y / yParent * CamSettings.WidthImage);

            int HeightCoordinate = (int)Math.Round((1 - Position.X / xParent) * CamSettings.HeightImage);

            return (WidthCoordinate, HeightCoordinate);
        }
        public void GetTemperature(float minTemp, byte[] Image, float difference, float xParent, float yParent)
        {
            // Until the camera size is known, nothing is sampled and Temperature keeps its
            // previous value.
            if (SettingsManager.Instance.settings_camera.HeightImage == 0 || SettingsManager.Instance.settings_camera.WidthImage == 0)
            {
                return;
            }

            var (WidthCoordinate, HeightCoordinate) = GetCoord(xParent, yParent);

            // Negative values come from a Position above the parent's top (Y < 0) or beyond its X
            // extent (X > xParent).
            if (WidthCoordinate < 0 || HeightCoordinate < 0)
            {
                return;
            }
            
            var CamSettings = SettingsManager.Instance.settings_camera;
            // This is a row-major index. For the example above it is 180*320+160 = 57760. Only the
            // upper bound against Image.Length is checked.
            var ind = (int)Math.Round((double)(HeightCoordinate * CamSettings.WidthImage + WidthCoordinate));
            if (ind >= Image.Length)
            {
                return;
            }
            // Byte 0 maps to minTemp and 255 maps to minTemp+difference. For example, minTemp 20,
            // difference 15 and byte 102 give 20+102*15/255 = 26.
            float temperature = minTemp + Image[ind] * difference / 255;

            Temperature = temperature;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The raw value is stored as is, and only the label is rounded to one decimal.
        /// </summary>
        public float Temperature
        {
            get => temperature;
            set
            {
                temperature = value;
                var valFixed = Math.Round(value, 1);
                TemperatureLabel = valFixed.ToString("F1") + "°";
            }
        }
        /// <summary>
        /// Setting Position raises no notification and does not resample. GetTemperature must be
        /// called afterwards.
        /// </summary>
        public (float X, float Y) Position
        {
            get => position;
            set
            {
                position = value;
            }
        }

        private float temperature = 2.23f;
        private (float X, float Y) position = (0, 0);
    }
}
