/*
 * Exposes the application's persistent settings as typed properties. Each getter and setter
 * forwards to SettingsManager.Instance, using the property name (via nameof) as the key and
 * passing a fixed default on every read. The object therefore holds no state of its own, and
 * renaming a property changes the key its value is stored under. Temperature thresholds are kept
 * in kelvins, and GetUnits turns the stored unit index into a display suffix. Palettes are saved
 * as JSON under one key. If the stored text is empty, fails to parse or leaves no palette with
 * points, LoadPalletes falls back to DefaultPalletes, which builds five palettes and writes them
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Resources;

namespace ThermoAppDekstop.Services
{
    /// <summary>
    /// Класс настроек в приложении
    /// </summary>
    public class DataSettings
    {
        /// <summary>
        /// Пройден ли туториал
        /// </summary>
        public bool IsTutorialComplete
        {
            // The default is false, so the tutorial counts as not completed until true is stored.
            get { return SettingsManager.Instance.Get<bool>(nameof(IsTutorialComplete), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(IsTutorialComplete), value); }
        }

        /// <summary>
        /// Текущий выбранный язык
        /// </summary>
        public string CurrentLanguage
        {
            // Reads fall back to "ru" while no language has been stored.
            get { return SettingsManager.Instance.Get<string>(nameof(CurrentLanguage), "ru"); }
            set
            {
                SettingsManager.Instance.Set<string>(nameof(CurrentLanguage), value);
                // ChangeLanguage runs after the new value is stored, and on every assignment, even
                // when the same language is assigned again.
                SettingsManager.Instance.ChangeLanguage();
            }
        }

        /// <summary>
        /// Текущая выбранная единица измерения температуры
        /// </summary>
        public int CurrentTemperature
        {
            // Index 0 by default; GetUnits maps 0, 1 and 2 to the Celsius, Fahrenheit and Kelvin
            // suffixes.
            get { return SettingsManager.Instance.Get<int>(nameof(CurrentTemperature), 0); }
            set { SettingsManager.Instance.Set<int>(nameof(CurrentTemperature), value); }
        }

        /// <summary>
        /// Получение единицы измерения для отображения.
        /// </summary>
        /// <returns></returns>
        public string GetUnits()
        {
            // The index is read through SettingsManager.Instance.settings rather than through this
            // object's own property, so the result follows the manager's settings instance.
            switch (SettingsManager.Instance.settings.CurrentTemperature)
            {
                case 0: return "°С";
                case 1: return "°F";
                case 2: return "°K";
                // Any index outside 0 to 2, for example a stored 3, yields an empty suffix rather
                // than an exception.
                default: return "";
            }
        }

        /// <summary>
        /// Включены ли уведомления при низком пороге температуры
        /// </summary>
        public bool NotificationLowThershold
        {
            // Both notification flags default to false, so no threshold notification is on until
            // one is set.
            get { return SettingsManager.Instance.Get<bool>(nameof(NotificationLowThershold), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(NotificationLowThershold), value); }
        }

        /// <summary>
        /// Включены ли уведомления при высоком пороге температуры
        /// </summary>
        public bool NotificationHighThershold
        {
            get { return SettingsManager.Instance.Get<bool>(nameof(NotificationHighThershold), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(NotificationHighThershold), value); }
        }

        /// <summary>
        /// Папка, куда сохранять снимки
        /// </summary>
        public string SaveTo
        {
            // While nothing is stored, the default is the current user's Pictures folder, resolved
            // again on each read.
            get { return SettingsManager.Instance.Get<string>(nameof(SaveTo), Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); }
            set { SettingsManager.Instance.Set<string>(nameof(SaveTo), value); }
        }

        /// <summary>
        /// Сохранять ли координаты при сохранении изображения
        /// </summary>
        public bool IsSaveGeolocation
        {
            get { return SettingsManager.Instance.Get<bool>(nameof(IsSaveGeolocation), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(IsSaveGeolocation), value); }
        }

        /// <summary>
        /// Текущее качество отображения (0 Normal, 1 High)
        /// </summary>
        public int CurrentPerformanceQuality
        {
            get { return SettingsManager.Instance.Get<int>(nameof(CurrentPerformanceQuality), 0); }
            set { SettingsManager.Instance.Set<int>(nameof(CurrentPerformanceQuality), value); }
        }


        /// <summary>
        /// Включен ли верхний порог температуры
        /// </summary>
        public bool IsHighThreshold
        {
            // Both threshold switches default to false, so neither limit applies until it is
            // enabled.
            get { return SettingsManager.Instance.Get<bool>(nameof(IsHighThreshold), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(IsHighThreshold), value); }
        }
        /// <summary>
        /// Верхний порог температуры (В кельвинах)
        /// </summary>
        public float HighThreshold
        {
            // The default works out to 150 + 273.15 = 423.15 K, which is 150 °C.
            // HighThresholdNotification has the same default, so both start equal.
            get { return SettingsManager.Instance.Get<float>(nameof(HighThreshold), 150 + 273.15f); }
            set { SettingsManager.Instance.Set<float>(nameof(HighThreshold), value); }
        }
        /// <summary>
        /// Верхний порог температуры, после которой идет уведомление (В кельвинах)
        /// </summary>
        public float HighThresholdNotification
        {
            // This value is stored separately from HighThreshold, so the notification level can
            // differ from the threshold once either one is changed.
            get { return SettingsManager.Instance.Get<float>(nameof(HighThresholdNotification), 150 + 273.15f); }
            set { SettingsManager.Instance.Set<float>(nameof(HighThresholdNotification), value); }
        }


        /// <summary>
        /// Включен ли нижний порог температуры
        /// </summary>
        public bool IsLowThreshold
        {
            get { return SettingsManager.Instance.Get<bool>(nameof(IsLowThreshold), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(IsLowThreshold), value); }
        }
        /// <summary>
        /// Нижний порог температуры (В кельвинах)
        /// </summary>
        public float LowThreshold
        {
            // The default works out to -20 + 273.15 = 253.15 K, which is -20 °C, the same as
            // LowThresholdNotification's default.
            get { return SettingsManager.Instance.Get<float>(nameof(LowThreshold), -20 + 273.15f); }
            set { SettingsManager.Instance.Set<float>(nameof(LowThreshold), value); }
        }
        /// <summary>
        /// Нижний порог температуры, после которой идет уведомление (В кельвинах)
        /// </summary>
        public float LowThresholdNotification
        {
            get { return SettingsManager.Instance.Get<float>(nameof(LowThresholdNotification), -20 + 273.15f); }
            set { SettingsManager.Instance.Set<float>(nameof(LowThresholdNotification), value); }
        }


        /// <summary>
        /// Максимальная температура точки
        /// </summary>
        public bool IsMaximumTemperaturePoint
        {
            // Both point flags default to false.
            get { return SettingsManager.Instance.Get<bool>(nameof(IsMaximumTemperaturePoint), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(IsMaximumTemperaturePoint), value); }
        }

        /// <summary>
        /// Минимальная температура точки
        /// </summary>
        public bool IsMinimumTemperaturePoint
        {
            get { return SettingsManager.Instance.Get<bool>(nameof(IsMinimumTemperaturePoint), false); }
            set { SettingsManager.Instance.Set<bool>(nameof(IsMinimumTemperaturePoint), value); }
        }




        /// <summary>
        /// Смещение температуры устройства
        /// </summary>
        public float Calibration_TemperatureShift
        {
            // No shift (0.0) is applied until a value is stored.
            get { return SettingsManager.Instance.Get<float>(nameof(Calibration_TemperatureShift), 0.0f); }
            set { SettingsManager.Instance.Set<float>(nameof(Calibration_TemperatureShift), value); }
        }
        /// <summary>
        /// Расстояние
        /// </summary>
        public float Calibration_Distance
        {
            // Defaults to 0.25 while nothing is stored.
            get { return SettingsManager.Instance.Get<float>(nameof(Calibration_Distance), 0.25f); }
            set { SettingsManager.Instance.Set<float>(nameof(Calibration_Distance), value); }
        }
        /// <summary>
        /// Температура отраженного фона
        /// </summary>
        public int Calibration_TemperatureReflection
        {
            // Stored as an int with default 300, the same default as Calibration_TemperatureAir,
            // so fractional values cannot be kept.
            get { return SettingsManager.Instance.Get<int>(nameof(Calibration_TemperatureReflection), 300); }
            set { SettingsManager.Instance.Set<int>(nameof(Calibration_TemperatureReflection), value); }
        }


        /// <summary>
        /// Температура воздуха
        /// </summary>
        public int Calibration_TemperatureAir
        {
            get { return SettingsManager.Instance.Get<int>(nameof(Calibration_TemperatureAir), 300); }
            set { SettingsManager.Instance.Set<int>(nameof(Calibration_TemperatureAir), value); }
        }
        /// <summary>
        /// Коэффицент излучения
        /// </summary>
        public float Calibration_CoeffRadiation
        {
            // Defaults to 1, as does Calibration_TransparencyAtmosphere.
            get { return SettingsManager.Instance.Get<float>(nameof(Calibration_CoeffRadiation), 1f); }
            set { SettingsManager.Instance.Set<float>(nameof(Calibration_CoeffRadiation), value); }
        }
        /// <summary>
        /// Прозрачность атмосферы
        /// </summary>
        public float Calibration_TransparencyAtmosphere
        {
            get { return SettingsManager.Instance.Get<float>(nameof(Calibration_TransparencyAtmosphere), 1f); }
            set { SettingsManager.Instance.Set<float>(nameof(Calibration_TransparencyAtmosphere), value); }
        }


        /// <summary>
        /// Коэффицент усилителя (Ручной режим)
        /// </summary>
        public bool Calibration_GainMode
        {
            // Defaults to true, like Calibration_AutoShutterMode.
            get { return SettingsManager.Instance.Get<bool>(nameof(Calibration_GainMode), true); }
            set { SettingsManager.Instance.Set<bool>(nameof(Calibration_GainMode), value); }
        }
        /// <summary>
        /// Авто-затвор
        /// </summary>
        public bool Calibration_AutoShutterMode
        {
            get { return SettingsManager.Instance.Get<bool>(nameof(Calibration_AutoShutterMode), true); }
            set { SettingsManager.Instance.Set<bool>(nameof(Calibration_AutoShutterMode), value); }
        }



        
        /// <summary>
        /// Последнее имя устройства
        /// </summary>
        public string Device_Name
        {
            get { return SettingsManager.Instance.Get<string>(nameof(Device_Name), "USB JTAG asddsadasdasd"); }
            set { SettingsManager.Instance.Set<string>(nameof(Device_Name), value); }
        }

        /// <summary>
        /// Последнее имя COM-порта
        /// </summary>
        public string Device_COMPort
        {
            // Falls back to "COM1" when no port has been stored.
            get { return SettingsManager.Instance.Get<string>(nameof(Device_COMPort), "COM1"); }
            set { SettingsManager.Instance.Set<string>(nameof(Device_COMPort), value); }
        }

        #region

        /// <summary>
        /// Сохранение всех палитр
        /// </summary>
        public void SavePalletes(TPalette[] palletes)
        {
            // Сериализуем массив объектов TPalette в JSON
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(palletes);
            // The whole array is replaced under the key "PalettesList", which must match the key
            // LoadPalletes reads.
            SettingsManager.Instance.Set<string>("PalettesList", jsonString);
        }

        /// <summary>
        /// Загрузка всех палитр
        /// </summary>
        public TPalette[] LoadPalletes()
        {
            string jsonString = SettingsManager.Instance.Get<string>("PalettesList", string.Empty);
            // A missing or empty entry goes straight to the built-in set. DefaultPalletes also
            // stores that set, so later loads read it from settings.
            if (string.IsNullOrEmpty(jsonString))
            {
                return DefaultPalletes();
            }

            // Десериализуем JSON в массив объектов TPalette
            try
            {
                // Entries whose Points is null are dropped; for example, three stored palettes
                // with one "Points": null come back as two. If the text parses to null, Where
                // throws on the null source and the catch below supplies the defaults.
                TPalette[] t = Newtonsoft.Json.JsonConvert.DeserializeObject<TPalette[]>(jsonString)
                                                          .Where(palette => palette.Points != null) // Фильтруем элементы, где Points не равно null
                                                          .ToArray();

                // Проверка, что после фильтрации массив не пустой
                if (t == null || t.Length == 0)
                {
                    // When every entry was dropped, the defaults are used, and they also overwrite
                    // the stored list.
                    return DefaultPalletes(); // Возвращаем дефолтные палитры, если массив пуст
                }

                return t;
            }
            catch (Exception)
            {
                // Any failure while parsing or filtering ends here. Because DefaultPalletes saves,
                // the unreadable text is replaced by the default list.
                return DefaultPalletes();
            }
        }

        /// <summary>
        /// Builds the built-in palettes and then saves them. Each palette has stops in ascending
        /// position from 0.0 to 1.0, which the segment search in
        /// TPaletteHelper.CreateCustomGradient relies on.
        /// </summary>
        public TPalette[] DefaultPalletes()
        {
            // Preview images are loaded by absolute file URI from the CameraExamples folder under
            // the application's base directory.
            string BaseFile = System.AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\CameraExamples\\";

            // Array order matters: SelectedPalette in Settings_ThermoCamera takes element 0 when
            // nothing is selected. So WhiteHot is the first choice whenever these defaults are
            // what LoadPalletes returns.
            TPalette[] DefaultPalletes = new TPalette[]
            {
                new TPalette()
                {
                     // Palette names are fixed strings, but each point name is built from
                     // LocalizationResource.Point, so point names follow whatever language is
                     // active when the defaults are built.
                     PalletName = "WhiteHot",
                     Points = new List<TPalettePoint>()
                     {
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 1", PointPosition = 0.0, PointColor = Colors.Black},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 2", PointPosition = 1.0, PointColor = Colors.White},
                     },
                     ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseFile + "WhiteHot.png"))
                },

                new TPalette()
                {
                     PalletName = "Iron",
                     Points = new List<TPalettePoint>()
                     {
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 1", PointPosition = 0.0, PointColor = Color.FromRgb(10,0,178)},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 2", PointPosition = 0.5, PointColor = Color.FromRgb(255,0,0)},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 3", PointPosition = 1.0, PointColor = Color.FromRgb(255,252,0)},
                     },
                     ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseFile + "Iron.png"))
                },

                new TPalette()
                {
                     PalletName = "BlackHot",
                     Points = new List<TPalettePoint>()
                     {
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 1", PointPosition = 0.0, PointColor = Colors.White},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 2", PointPosition = 1.0, PointColor = Colors.Black},
                     },
                     ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseFile + "BlackHot.png"))
                },


                new TPalette()
                {
                     PalletName = "Rainbow",
                     Points = new List<TPalettePoint>()
                     {
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 1", PointPosition = 0.0, PointColor = Color.FromRgb(255, 0, 0)},        // Красный (0%)
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 2", PointPosition = 0.15, PointColor = Color.FromRgb(255, 0, 255)},  // Фиолетовый (15%)
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 3", PointPosition = 0.33, PointColor = Color.FromRgb(0, 0, 255)},    // Синий (33%)
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 4", PointPosition = 0.50, PointColor = Color.FromRgb(0, 255, 255)},  // Голубой (50%)
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 5", PointPosition = 0.67, PointColor = Color.FromRgb(0, 255, 0)},    // Зеленый (67%)
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 6", PointPosition = 0.85, PointColor = Color.FromRgb(255, 255, 0)},  // Желтый (85%)
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 7", PointPosition = 1.0, PointColor = Color.FromRgb(255, 0, 0)}       // Красный (100%)
                     },
                     ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseFile + "Rainbow.png"))},



                new TPalette()
                {
                     PalletName = "Arctic",
                     Points = new List<TPalettePoint>()
                     {
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 1", PointPosition = 0.0, PointColor = Color.FromRgb(39, 45, 133)},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 2", PointPosition = 0.25, PointColor = Color.FromRgb(108, 196, 206)},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 3", PointPosition = 0.50, PointColor = Color.FromRgb(235, 104, 24)},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 4", PointPosition = 0.75, PointColor = Color.FromRgb(250, 193, 16)},
                         new TPalettePoint(){ PointName = LocalizationResource.Point + " 5", PointPosition = 1.0, PointColor = Color.FromRgb(255, 255, 255)},
                     },
                     ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(BaseFile + "Arctic.png"))
                },
            };

            // Saving here means every fallback path in LoadPalletes also rewrites the stored list,
            // replacing whatever was there.
            SavePalletes(DefaultPalletes);
            return DefaultPalletes;
        }

        #endregion
    }
}
