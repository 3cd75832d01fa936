using System.Linq;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;

namespace ThermoAppDekstop.Services
{
    /// <summary>
    /// Класс настройки камеры
    /// </summary>
    public class Settings_ThermoCamera
    {
        /// <summary>
        /// Both positions and temperatures exist only in memory and start at zero.
        /// </summary>
        private (float, float) positionHot = (0.0f,0.0f);
        private (float, float) positionCold = (0.0f, 0.0f);

        /// <summary>
        /// Brightness and contrast start at 50 and are not persisted.
        /// </summary>
        private double brightness = 50;
        private double contrast = 50;
        private TPalette selectedPalette = null;
        private float coldTemp;
        private float hotTemp;
        private UForm_MinMaxTemperature coldPoint = null;
        private UForm_MinMaxTemperature hotPoint = null;
        private float widthImage;
        private float heightImage;

        public double Brightness
        {
            get { return brightness; }
            set { brightness = value; }
        }

        public double Contrast
        {
            get { return contrast; }
            set { contrast = value; }
        }

        public TPalette SelectedPalette
        {
            get
            {
                if (selectedPalette == null)
                {
                    // On first access the first saved palette is taken; LoadPalletes never returns
                    // an empty array, so index 0 exists.
                    selectedPalette = SettingsManager.Instance.settings.LoadPalletes()[0];
                }

                return selectedPalette;
            }
            // The setter checks the incoming value, not the copy, and throws on a null value or
            // null Points.
            set
            {
                // Сохраняем значение selectedPallete только в памяти (не сохраняем в файл)
                selectedPalette = value.Copy();

                // Проверка: есть ли точки в выбранной палитре
                if (value.Points.Count > 0)
                {
                    // Проверяем, существует ли точка с позицией 0.0, и если нет, добавляем искусственную точку
                    if (value.Points[0].PointPosition != 0.0)
                    {
                        // Добавляем искусственную точку с позицией 0.0 и цветом первой точки
                        selectedPalette.Points.Insert(0, new TPalettePoint
                        {
                            PointColor = value.Points[0].PointColor,  // Цвет первой точки
                            PointPosition = 0.0,  // Позиция 0.0
                            PointName = value.Points[0].PointName + "(0)"  // Имя первой точки с пометкой "(0)"
                        });
                    }

                    // Проверяем, существует ли точка с позицией 1.0, и если нет, добавляем искусственную точку
                    if (value.Points.Last().PointPosition != 1.0)
                    {
                        // Добавляем искусственную точку с позицией 1.0 и цветом последней точки
                        selectedPalette.Points.Add(new TPalettePoint
                        {
                            PointColor = value.Points.Last().PointColor,  // Цвет последней точки
                            PointPosition = 1.0,  // Позиция 1.0
                            PointName = value.Points.Last().PointName + "(1)"  // Имя последней точки с пометкой "(1)"
                        });
                    }
                }
            }
        }


        /// <summary>
        /// Значение точки "Холод"
        /// </summary>
        public float ColdTemp
        {
            get { return coldTemp; }
            set { coldTemp = value; }
        }
        /// <summary>
        /// Значение точки "Горячо"
        /// </summary>
        public float HotTemp
        {
            get { return hotTemp; }
            set { hotTemp = value; }
        }
        /// <summary>
        /// Позиция точки "Холод"
        /// </summary>
        public (float, float) ColdPosition
        {
            get { return positionCold; }
            set { positionCold = value; }
        }
        /// <summary>
        /// Позиция точки "Горячо"
        /// </summary>
        public (float, float) HotPosition
        {
            get { return positionHot; }
            set { positionHot = value; }
        }

        public UForm_MinMaxTemperature ColdPoint
        {
            get
            {
                // One instance is created and reused; each read refreshes it from the current
                // position and temperature.
                if (coldPoint == null) coldPoint = new UForm_MinMaxTemperature() { ColdPoint = true };
                coldPoint.Position = positionCold;
                coldPoint.Temperature = coldTemp;
                return coldPoint;
            }
        }

        public UForm_MinMaxTemperature HotPoint
        {
            get
            {
                // Same lazy reuse as ColdPoint, marked as the hot point.
                if (hotPoint == null) hotPoint = new UForm_MinMaxTemperature() { ColdPoint = false };
                hotPoint.Position = positionHot;
                hotPoint.Temperature = hotTemp;
                return hotPoint;
            }
        }

        public float WidthImage {
            get
            {
                return widthImage;
            }
            set
            {
                widthImage = value;
            }
        }
        public float HeightImage
        {
            get
            {
                return heightImage;
            }
            set
            {
                heightImage = value;
            }
        }

    }
}
