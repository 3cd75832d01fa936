/*
 * Sets up shared application state at startup. It creates the USB capture service, fills the
 * static thermal configuration from saved settings and fixes the process culture.
 * UpdateConfiguration converts calibration settings into fixed-point fields of ThermalConfig and
 * picks the capture compression mode, so uSBCaptureService must already exist when it runs.
 * OnStart and OnSleep start and stop that same service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Globalization;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Shared by the whole app; each run of UpdateConfiguration rewrites its fields from the
        /// current settings.
        /// </summary>
        public static USBSerialThermal.Structs.SThermalConfig ThermalConfig = new USBSerialThermal.Structs.SThermalConfig(); // Датчик(термограф)
        internal static TUSBCaptureService uSBCaptureService; // Сервис камеры
        /// <summary>
        /// 0 selects AGC compression and 1 selects ULAW in UpdateConfiguration; any other value
        /// leaves the compression method as it was.
        /// </summary>
        internal static int CurrentPerformanceQuality { get; set; } = 0;


        private List<CultureInfo> supportedCultures = new List<CultureInfo>
        {
            new CultureInfo("en"),
            new CultureInfo("ru")
        };
        public App()
        {
            InitializeComponent();

            // Must be created before UpdateConfiguration, which calls SET_COMPRESSION_METHOD on
            // it.
            uSBCaptureService = new TUSBCaptureService();
            UpdateConfiguration();

          
            // The language is set to "ru" just before it is read, so the check below passes and
            // the culture used is always Russian.
            SettingsManager.Instance.settings.CurrentLanguage = "ru";
            string currentCulture = SettingsManager.Instance.settings.CurrentLanguage;

            if (!supportedCultures.Any(c => c.Name == currentCulture))
            {
                SettingsManager.Instance.settings.CurrentLanguage = currentCulture = "ru";
            }
                
            var culture = new CultureInfo(currentCulture);
            // The two defaults cover threads created later; the remaining assignments change the
            // thread running this constructor.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            CurrentPerformanceQuality = SettingsManager.Instance.settings.CurrentPerformanceQuality;
        }

        /// <summary>
        /// Both static helpers only delegate to the service, so the App constructor must have run
        /// first or uSBCaptureService is null.
        /// </summary>
        public static void OnStart()
        {
            uSBCaptureService.Start();
        }


        public static void OnSleep()
        {
            uSBCaptureService.Stop();
        }

        public static void UpdateConfiguration()
        {
            // Distance is stored in 1/128 units, so 2.5 × 128 = 320. Convert.ToInt16 rounds to the
            // nearest integer and throws OverflowException outside −32768..32767; the cast then
            // reinterprets the bits as UInt16.
            App.ThermalConfig.TPD_PROP_DISTANCE = (UInt16)Convert.ToInt16(SettingsManager.Instance.settings.Calibration_Distance * 128);
            App.ThermalConfig.TPD_PROP_TU = (UInt16)Convert.ToInt16(SettingsManager.Instance.settings.Calibration_TemperatureReflection);
            App.ThermalConfig.TPD_PROP_TA = (UInt16)Convert.ToInt16(SettingsManager.Instance.settings.Calibration_TemperatureAir);
            // Coefficients are scaled by 16384: emissivity 0.95 gives 15564.8, which is stored as
            // 15565. A value of 2 or more gives 32768 or more and overflows Int16.
            App.ThermalConfig.TPD_PROP_EMS = (UInt16)Convert.ToInt16(SettingsManager.Instance.settings.Calibration_CoeffRadiation * 16384);
            App.ThermalConfig.TPD_PROP_TAU = (UInt16)Convert.ToInt16(SettingsManager.Instance.settings.Calibration_TransparencyAtmosphere * 16384);
            // The two mode flags become 1 for true and 0 for false.
            App.ThermalConfig.TPD_PROP_GAIN_SEL = (UInt16)Convert.ToInt16(SettingsManager.Instance.settings.Calibration_GainMode == true ? 1 : 0);
            App.ThermalConfig.SHUTTER_PROP_SWITCH = (UInt16)Convert.ToInt16(SettingsManager.Instance.settings.Calibration_AutoShutterMode == true ? 1 : 0);
            CurrentPerformanceQuality = SettingsManager.Instance.settings.CurrentPerformanceQuality;
            if (CurrentPerformanceQuality == 1)
            {
                uSBCaptureService.SET_COMPRESSION_METHOD(USBSerialThermal.EThermalCompressionMethod.ULAW);
            }
            else if (CurrentPerformanceQuality == 0)
            {
                uSBCaptureService.SET_COMPRESSION_METHOD(USBSerialThermal.EThermalCompressionMethod.AGC);
            }
        }
    }
}
