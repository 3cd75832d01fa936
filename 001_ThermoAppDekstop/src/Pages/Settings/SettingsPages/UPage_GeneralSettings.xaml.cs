/*
 * Settings page that shows the values held in SettingsManager.Instance.settings and writes each
 * change straight back to that shared object as the user edits it. The constructor fills the
 * labels from LocalizationResource, hooks the code-side events, then copies the stored values into
 * the controls. Temperature thresholds are stored in kelvin and converted to the chosen unit only
 * for display. Edits are converted back, rounded and clamped before they are stored. Language,
 * unit, checkbox, folder and tutorial handlers each update one setting and, where needed, enable
 * or refresh the matching text box.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ThermoAppDekstop.Panels.Settings;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages.Settings.SettingsPages
{

    public partial class UPage_GeneralSettings : Page
    {

        #region StartSettings

        public UPage_GeneralSettings()
        {
            // InitializeComponent must run first because every later step reads or writes the
            // named controls it creates.
            InitializeComponent();

            //Применить язык
            UpdateLanguage();

            //Добавить события
            MakeEvents();

            //Загрузка настроек в интерфейс
            SetStartSettings();
        }

        public void SetStartSettings()
        {
            // Only "en" selects the first item; any other stored language, including null or
            // empty, selects index 1, which Language_SelectionChanged maps to "ru".
            if (SettingsManager.Instance.settings.CurrentLanguage == "en") Language.SelectedIndex = 0;
            else Language.SelectedIndex = 1;

            // The unit setting is used directly as the combo box index, so the item order in the
            // page must match the unit codes that GetKelvinTemperature passes to
            // TTemperatureService.
            ComboBox_Units.SelectedIndex = SettingsManager.Instance.settings.CurrentTemperature;

            TextBox_SavePath.Text = SettingsManager.Instance.settings.SaveTo;

            CheckBox_Location.IsChecked = SettingsManager.Instance.settings.IsSaveGeolocation;
            CheckBox_HighThreshold.IsChecked = SettingsManager.Instance.settings.IsHighThreshold;
            CheckBox_LowThreshold.IsChecked = SettingsManager.Instance.settings.IsLowThreshold;
            // Stored thresholds are kelvin; each is converted for display and rounded to a whole
            // number, e.g. 293 K shows as 20 in Celsius because 19.85 rounds to 20.
            TextBox_HighThreshold.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.HighThreshold))}";
            TextBox_LowThreshold.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.LowThreshold))}";
            TextBox_HighThresholdNotification.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.HighThresholdNotification))}";
            TextBox_LowThresholdNotification.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.LowThresholdNotification))}";

            CheckBox_MaxPoint.IsChecked = SettingsManager.Instance.settings.IsMaximumTemperaturePoint;
            CheckBox_MinPoint.IsChecked = SettingsManager.Instance.settings.IsMinimumTemperaturePoint;

            // Each value box is editable only while its checkbox is ticked; the checkbox handlers
            // repeat the same rule, so both places must change together.
            if (CheckBox_HighThreshold.IsChecked == true) TextBox_HighThreshold.IsEnabled = true;
            else TextBox_HighThreshold.IsEnabled = false;

            if (CheckBox_LowThreshold.IsChecked == true) TextBox_LowThreshold.IsEnabled = true;
            else TextBox_LowThreshold.IsEnabled = false;

            CheckBox_NotificationHigh.IsChecked = SettingsManager.Instance.settings.NotificationHighThershold;
            CheckBox_NotificationLow.IsChecked = SettingsManager.Instance.settings.NotificationLowThershold;
            if (CheckBox_NotificationHigh.IsChecked == true) TextBox_HighThresholdNotification.IsEnabled = true;
            else TextBox_HighThresholdNotification.IsEnabled = false;

            if (CheckBox_NotificationLow.IsChecked == true) TextBox_LowThresholdNotification.IsEnabled = true;
            else TextBox_LowThresholdNotification.IsEnabled = false;
        }

        #endregion

        #region Buttons and Events      
        /// <summary>
        /// Hooks the inner buttons of the custom button controls and the shared LanguageChanged
        /// event; every call adds another subscription, so it runs only once, from the constructor.
        /// </summary>
        public void MakeEvents()
        {
            ButtonBack.ButtonInUC.Click += ButtonBack_Click;
            ButtonOpenDialog.ButtonInUC.Click += ButtonOpenDialog_Click;
            // Subscribing to the singleton lets a language change made anywhere relabel this page
            // while it is open.
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
            Button_ResetTutorial.ButtonInUC.Click += Button_ResetTutorial_Click;
        }

        /// <summary>
        /// The chosen folder goes into the text box and into the settings.
        /// </summary>
        private void ButtonOpenDialog_Click(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog folderDialog = new OpenFolderDialog();

            folderDialog.Multiselect = false;
            folderDialog.Title = LocalizationResource.SelectFolder;

            // Проверяем, существует ли путь из настроек
            if (Path.Exists(SettingsManager.Instance.settings.SaveTo))
            {
                // A stored path that no longer exists is skipped, so the dialog opens at its
                // default location instead.
                folderDialog.InitialDirectory = SettingsManager.Instance.settings.SaveTo;
            }

            // ShowDialog returns true only when a folder was confirmed; on cancel neither the
            // setting nor the box changes. The chosen folder is written to the settings directly,
            // without going through TextChanged_SaveTo.
            if (folderDialog.ShowDialog() == true)
            {
                SettingsManager.Instance.settings.SaveTo = folderDialog.FolderName;

                TextBox_SavePath.Text = folderDialog.FolderName;
            }
        }
        public void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous entry in the navigation journal of the host that shows this
            // page.
            NavigationService.GoBack();
        }
        #endregion

        #region Language
        private void UpdateLanguage()
        {
            // Every text is read again from LocalizationResource on each call, at start and on
            // every LanguageChanged, so a label left out here keeps the old language after a
            // switch.
            Title.Text = LocalizationResource.General_settings;

            Label_TemperatureUnits.Content = LocalizationResource.TemperatureUnits + ": ";

            Region_Units.Text = LocalizationResource.TemperatureUnits;

            ComboboxUnit_Celsius.Content = LocalizationResource.Celsius + " (°С)";
            ComboboxUnit_Fahrenheit.Content = LocalizationResource.Fahrenheit + " (°F)";
            ComboboxUnit_Kelvin.Content = LocalizationResource.Kelvin + " (°K)";

            Region_Languages.Text = LocalizationResource.Language;

            Label_Language_interface.Content = LocalizationResource.Language_interface + ": ";

            CoboboxItem_RU.Content = LocalizationResource.Russian;
            CoboboxItem_EN.Content = LocalizationResource.English;

            Button_ResetTutorial.ButtonLabel = LocalizationResource.Reset_tutorial;

            Region_PhotoVideo.Text = LocalizationResource.Photo_and_video;

            Label_SaveTo.Content = LocalizationResource.Save_to + ": ";

            Label_SaveLocation.Content = LocalizationResource.Save_location + ": ";

            Region_MeasurementThresholds.Text = LocalizationResource.Measurement_thresholds;

            Label_HighThreshold.Content = LocalizationResource.HighThreshold + ": ";

            Label_HighTempThreshold.Content = LocalizationResource.HighTemperatureThreshold + ",° : ";

            Label_LowThreshold.Content = LocalizationResource.LowThreshold + ": ";

            Label_LowTempThreshold.Content = LocalizationResource.LowTemperatureThreshold + ",° : ";

            Region_TemperaturePoints.Text = LocalizationResource.Temperature_points;

            Label_MaxPointTemp.Content = LocalizationResource.Maximum_temperature_point + ": ";
            Label_MinPointTemp.Content = LocalizationResource.Minimum_temperature_point + ": ";

            Label_NotificationHigh.Content = LocalizationResource.HighTemperatureNotification + ": ";

            Label_NotificationLow.Content = LocalizationResource.LowTemperatureNotification + ": ";

            Region_Tutorial.Text = LocalizationResource.Tutorial;

            Label_HighTempThresholdNotification.Content = LocalizationResource.HighTemperatureThresholdForNotification + ",° : ";

            Label_LowTempThresholdNotification.Content = LocalizationResource.LowTemperatureThresholdForNotification + ",° : ";
        }
        #endregion

        #region Units Temperature
        private void ComboBox_Units_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The unit index is stored before the boxes are refreshed, since GetKelvinTemperature
            // reads it; the stored kelvin values are not changed, only shown again in the new
            // unit.
            SettingsManager.Instance.settings.CurrentTemperature = ComboBox_Units.SelectedIndex;
            TextBox_HighThreshold.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.HighThreshold))}";
            TextBox_LowThreshold.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.LowThreshold))}";
            TextBox_HighThresholdNotification.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.HighThresholdNotification))}";
            TextBox_LowThresholdNotification.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.LowThresholdNotification))}";
        }
        #endregion

        #region Language
        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is English and every other index Russian, the same mapping SetStartSettings
            // uses in reverse.
            if (Language.SelectedIndex == 0) SetLanguage("en");
            else SetLanguage("ru");
        }

        private void SetLanguage(string culture)
        {
            // An unknown culture name would throw CultureNotFoundException, but the only caller
            // passes "en" or "ru".
            var cultureInfo = new CultureInfo(culture);

            // Устанавливаем культуру полностью
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
            // Both the defaults for new threads and the current thread's own culture are set, so
            // code on this thread and on threads started later use the chosen language.
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;

            //Устанавливаем язык в настройках
            SettingsManager.Instance.settings.CurrentLanguage = cultureInfo.Name;
        }
        #endregion

        #region Checkboxes settings

        private void CheckBoxLocation_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable and an indeterminate state counts as false. The handler reads
            // the actual state instead of assuming it was checked, so the same method gives the
            // right value for both Checked and Unchecked.
            SettingsManager.Instance.settings.IsSaveGeolocation = CheckBox_Location.IsChecked ?? false;
        }
        private void CheckBox_HighThreshold_Checked(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.settings.IsHighThreshold = CheckBox_HighThreshold.IsChecked ?? false;
            // The threshold box is enabled or disabled in step with the checkbox, matching the
            // rule applied at start.
            if (CheckBox_HighThreshold.IsChecked == true) TextBox_HighThreshold.IsEnabled = true;
            else TextBox_HighThreshold.IsEnabled = false;
        }

        private void CheckBox_LowThreshold_Checked(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.settings.IsLowThreshold = CheckBox_LowThreshold.IsChecked ?? false;
            if (CheckBox_LowThreshold.IsChecked == true) TextBox_LowThreshold.IsEnabled = true;
            else TextBox_LowThreshold.IsEnabled = false;
        }

        private void CheckBoxMaxPoint_Checked(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.settings.IsMaximumTemperaturePoint = CheckBox_MaxPoint.IsChecked ?? false;
            // Sets the static CheckVisibilityMaxMin flag on UPage_Home whenever either point
            // setting changes; this page only ever sets it to true.
            UPage_Home.CheckVisibilityMaxMin = true;
        }

        private void CheckBoxMinPoint_Checked(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.settings.IsMinimumTemperaturePoint = CheckBox_MinPoint.IsChecked ?? false;
            UPage_Home.CheckVisibilityMaxMin = true;
        }

        #endregion

        #region Temperature thresholds

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var TB = sender as TextBox;
            // The box itself is passed on, and UpdateThershold chooses which threshold to update
            // from its control name.
            UpdateThershold(TB);
        }
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox TB = (TextBox)sender;
            // Only Enter commits the value; other keys go on to normal typing. Clearing keyboard
            // focus afterwards ends editing of the box.
            if (e.Key == Key.Enter)
            {
                UpdateThershold(TB);
                Keyboard.ClearFocus();
            }
        }

        private void UpdateThershold(TextBox TB)
        {
            // Dispatch is by the control's name string, so renaming a box in the XAML stops its
            // value from being saved; a name that matches no case does nothing.
            switch (TB.Name)
            {
                case "TextBox_HighThreshold":
                    SetHighThreshold(TB.Text);
                    break;
                case "TextBox_LowThreshold":
                    SetLowThreshold(TB.Text);
                    break;
                case "TextBox_LowThresholdNotification":
                    this.SetLowThresholdNotification(TB.Text);
                    break;
                case "TextBox_HighThresholdNotification":
                    this.SetHighThresholdNotification(TB.Text);
                    break;
            }
        }

        public float GetTemperature(float Temperature)
        {
            // Converts a stored kelvin value for display; no unit is passed here, unlike in
            // GetKelvinTemperature.
            return TTemperatureService.ConvertKelvinTemperature(Temperature);
        }

        public float GetKelvinTemperature(float Temperature)
        {
            // Reverse direction: the typed value is read as the unit at CurrentTemperature and
            // returned in kelvin.
            return TTemperatureService.ConvertFromChosenTemperatureToKelvin(Temperature, SettingsManager.Instance.settings.CurrentTemperature);
        }

        /// <summary>
        /// Every threshold setter follows the same rule. Blank input returns and leaves both the
        /// setting and the box as they are. Unparseable input restores the box from the stored
        /// value. A number is rounded in the display unit, converted to kelvin, rounded to int
        /// and clamped to 253..423 K. For example, 200 °C gives 473.15 K, then 473, clamped to 423,
        /// and it is shown back as 150 because 423 − 273.15 = 149.85 rounds to 150.
        /// </summary>
        public void SetHighThreshold(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return;

            // Commas become dots so "20,6" and "20.6" both parse under the invariant culture; 20.6
            // then rounds to 21. Math.Round rounds halves to even, so 20.5 becomes 20.
            // NumberStyles.Any also accepts forms such as "(5)" for -5.
            if (double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                // The value is rounded before conversion, and the kelvin result is rounded again,
                // so it reads back as typed in any unit. In Celsius, 20 becomes 293.15 K, stored
                // as 293, and shown again as 20.
                int newValue = (int)Math.Round(this.GetKelvinTemperature((float)Math.Round(value)));

                // Comparing the int with 253.15 and 423.15 works like limits of 253 and 423: 253
                // stays as it is, 252 becomes 253. In Celsius, -40 gives 233.15 K, stored as 233,
                // raised to 253 and shown back as -20.
                if (newValue < 253.15) newValue = 253;
                if (newValue > 423.15) newValue = 423;

                SettingsManager.Instance.settings.HighThreshold = newValue;
                // The box is rewritten from the clamped value, so the user sees what was actually
                // stored rather than what was typed.
                TextBox_HighThreshold.Text = ((int)Math.Round(GetTemperature(newValue))).ToString();
            }
            else
            {
                // Unparseable text such as "abc" is replaced by the last stored value and nothing
                // is saved.
                TextBox_HighThreshold.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.HighThreshold))}";
            }
        }
        public void SetLowThreshold(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return;

            if (double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                // Same steps as SetHighThreshold, with the result written to LowThreshold and its
                // own box.
                int newValue = (int)Math.Round(this.GetKelvinTemperature((float)Math.Round(value)));

                if (newValue < 253.15) newValue = 253;
                if (newValue > 423.15) newValue = 423;

                SettingsManager.Instance.settings.LowThreshold = newValue;
                TextBox_LowThreshold.Text = ((int)Math.Round(GetTemperature(newValue))).ToString();
            }
            else
            {
                TextBox_LowThreshold.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.LowThreshold))}";
            }
        }
        public void SetHighThresholdNotification(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return;

            if (double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                // Same steps as SetHighThreshold, with the result written to
                // HighThresholdNotification.
                int newValue = (int)Math.Round(this.GetKelvinTemperature((float)Math.Round(value)));

                if (newValue < 253.15) newValue = 253;
                if (newValue > 423.15) newValue = 423;

                SettingsManager.Instance.settings.HighThresholdNotification = newValue;
                TextBox_HighThresholdNotification.Text = ((int)Math.Round(GetTemperature(newValue))).ToString();
            }
            else
            {
                TextBox_HighThresholdNotification.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.HighThresholdNotification))}";
            }
        }

        public void SetLowThresholdNotification(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return;

            if (double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
            {
                // Same steps as SetHighThreshold, with the result written to
                // LowThresholdNotification.
                int newValue = (int)Math.Round(this.GetKelvinTemperature((float)Math.Round(value)));

                if (newValue < 253.15) newValue = 253;
                if (newValue > 423.15) newValue = 423;

                SettingsManager.Instance.settings.LowThresholdNotification = newValue;
                TextBox_LowThresholdNotification.Text = ((int)Math.Round(GetTemperature(newValue))).ToString();
            }
            else
            {
                TextBox_LowThresholdNotification.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.LowThresholdNotification))}";
            }
        }

        private void CheckBox_NotificationLow_Unchecked(object sender, RoutedEventArgs e)
        {
            // Reads the real checkbox state, so it works for both Checked and Unchecked; the
            // notification box follows the checkbox as in SetStartSettings.
            SettingsManager.Instance.settings.NotificationLowThershold = CheckBox_NotificationLow.IsChecked ?? false;
            if (CheckBox_NotificationLow.IsChecked == true) TextBox_LowThresholdNotification.IsEnabled = true;
            else TextBox_LowThresholdNotification.IsEnabled = false;
        }

        private void CheckBox_NotificationHigh_Checked(object sender, RoutedEventArgs e)
        {
            // Stores the high notification flag and enables its value box only while the box is
            // ticked.
            SettingsManager.Instance.settings.NotificationHighThershold = CheckBox_NotificationHigh.IsChecked ?? false;
            if (CheckBox_NotificationHigh.IsChecked == true) TextBox_HighThresholdNotification.IsEnabled = true;
            else TextBox_HighThresholdNotification.IsEnabled = false;
        }

        #endregion

        #region Save To

        private void TextChanged_SaveTo(TextBox TB)
        {
            // Path.Exists is true for an existing file or folder; anything else, including empty
            // text, puts the stored path back, so only existing paths reach the settings.
            if (Path.Exists(TB.Text))
                SettingsManager.Instance.settings.SaveTo = TB.Text;
            else
                TB.Text = SettingsManager.Instance.settings.SaveTo;
        }


        private void TextBox_SavePath_LostFocus(object sender, RoutedEventArgs e)
        {
            var TB = sender as TextBox;
            this.TextChanged_SaveTo(TB);
        }

        private void TextBox_SavePath_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox TB = (TextBox)sender;
            // As with the threshold boxes, only Enter commits the path, then keyboard focus is
            // cleared.
            if (e.Key == Key.Enter)
            {
                this.TextChanged_SaveTo(TB);
                Keyboard.ClearFocus();
            }
        }

        #endregion

        #region Сброс тутора

        private void Button_ResetTutorial_Click(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer clears IsTutorialComplete; any other result leaves the tutorial
            // state as it is.
            if (UWindow_MessageBox.Show(true, LocalizationResource.Reset_tutorial + "?") == MessageBoxResult.Yes)
                SettingsManager.Instance.settings.IsTutorialComplete = false;
        }

        #endregion
    }
}
