/*
 * Settings hub page whose buttons open the general settings and calibrations pages or reset
 * everything. Reset asks for confirmation, clears stored settings, rebuilds the app configuration
 * and pushes the thermal configuration to the USB capture service in the background. It then makes
 * the first loaded palette the selected one and refreshes the palette views on the home and
 * palettes pages held in the settings manager's page list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Pages.Settings.SettingsPages;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages.Settings
{
    /// <summary>
    /// Логика взаимодействия для UPage_Settings.xaml
    /// </summary>
    public partial class UPage_Settings : Page
    {

        public UPage_Settings()
        {
            InitializeComponent();
            UpdateLanguage();
            MakeEvents();
        }

        public void MakeEvents()
        {

            Button_GeneralSettings.ButtonInUC.Click += ButtonGeneralSettings_Click;
            Button_Calibrations.ButtonInUC.Click += ButtonCalibrations_Click;
            Button_Reset.ButtonInUC.Click += ButtonReset_Click;

            SettingsManager.Instance.LanguageChanged += UpdateLanguage;

        }

        private void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit Yes result resets; any other result takes the else branch, which
            // only writes an empty console line.
            if (UWindow_MessageBox.Show(true, LocalizationResource.ResetSettingsText) == MessageBoxResult.Yes)
            {

                SettingsManager.Instance.ClearSettings();
                App.UpdateConfiguration();
                // Started on the thread pool and not awaited, so the click returns at once and
                // failures of the async call are not observed here.
                Task.Run(() => App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));

                // Requires a UPage_Home in PageList: Find returns null otherwise and the member
                // access below throws.
                UPage_Home uPage_Home = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
                // Index 0 requires LoadPalletes to return at least one palette.
                SettingsManager.Instance.settings_camera.SelectedPalette = SettingsManager.Instance.settings.LoadPalletes()[0];
                uPage_Home.Parametrs.PalettesParametrs.SetPalletes();


                Settings.SettingsPages.UPage_Palettes uPage_Palletes = (UPage_Palettes)SettingsManager.Instance.PageList.Find(x => x is UPage_Palettes);
                uPage_Palletes.CreatePalettes();
            }
            else
            {
                Console.WriteLine();
            }
        }

        // Enter to Genral settings page
        public void ButtonGeneralSettings_Click(object sender, RoutedEventArgs e)
        {
            var uPage_GeneralSettings = new Settings.SettingsPages.UPage_GeneralSettings();
            this.NavigationService.Navigate(uPage_GeneralSettings);
        }

        // Enter to Calibrations page
        public void ButtonCalibrations_Click(object sender, RoutedEventArgs e)
        {
            var uPage_Calibration = new Settings.SettingsPages.UPage_Calibrations();
            this.NavigationService.Navigate(uPage_Calibration);
        }

        /// <summary>
        /// Builds a fresh palettes page on every call rather than reusing the one found in
        /// PageList.
        /// </summary>
        public void ButtonPalettes_Click(object sender, RoutedEventArgs e)
        {
            var UPage_Palettes = new Settings.SettingsPages.UPage_Palettes();
            this.NavigationService.Navigate(UPage_Palettes);
        }

        private void UpdateLanguage()
        {
            Button_GeneralSettings.ButtonLabel = LocalizationResource.General_settings;
            Button_Calibrations.ButtonLabel = LocalizationResource.Calibration;
            Button_Reset.ButtonLabel = LocalizationResource.Reset_settings;

            Title.Text = LocalizationResource.Settings;
        }

    }
}
