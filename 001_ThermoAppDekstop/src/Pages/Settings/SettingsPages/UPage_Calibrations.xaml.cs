/*
 * Shows the camera calibration values kept in SettingsManager and lets the user edit them in text
 * boxes and checkboxes. A text edit is committed when its box loses focus or Return is pressed.
 * UpdateThershold then picks a setter by the box's Name, and that setter parses, clamps, stores
 * the value and rewrites the box from it. Every setter except the temperature shift also writes
 * the shared App.ThermalConfig and sends the whole object through a fire-and-forget
 * SetThermalConfigAsync on the thread pool. Reflection and air temperatures are stored in Kelvin
 * and shown in the chosen scale, with gain mode choosing their upper limit.
 */
using ThermoAppDekstop.Resources;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages.Settings.SettingsPages
{
    public partial class UPage_Calibrations : Page
    {
        public UPage_Calibrations()
        {
            // InitializeComponent must come first, because UpdateLanguage and the assignments
            // below use the named controls it creates.
            InitializeComponent();
            UpdateLanguage();

            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
            MakeEvents();

            // The stored shift is scaled for the current scale and rounded to two decimals. For
            // example, with CurrentTemperature 1, a stored 1.5 shows as 2.7.
            TextBox_TemperatureShift.Text = $"{Math.Round(GetTemperatureShift(SettingsManager.Instance.settings.Calibration_TemperatureShift), 2)}";

            TextBox_MeasurementDistance.Text = SettingsManager.Instance.settings.Calibration_Distance.ToString();

            // The stored Kelvin value is converted for display and rounded to a whole number. The
            // setter stores only whole Kelvin, so the box shows no fractions.
            TextBox_ReflectionTemperature.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.Calibration_TemperatureReflection))}";

            TextBox_AirTemperature.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.Calibration_TemperatureAir))}";

            TextBox_RadiationCoeffcient.Text = SettingsManager.Instance.settings.Calibration_CoeffRadiation.ToString();

            TextBox_TransparencyAtmosphere.Text = SettingsManager.Instance.settings.Calibration_TransparencyAtmosphere.ToString();

            Check_GainMode.IsChecked = SettingsManager.Instance.settings.Calibration_GainMode;

            Check_ShutterMode.IsChecked = SettingsManager.Instance.settings.Calibration_AutoShutterMode;
               

            // These three boxes are only filled here. UpdateThershold has no case for their names,
            // so edits to them reach the default branch and are not stored by this page.
            TextBox_Minimal.Text = "5";

            TextBox_Maximum.Text = "90";

            TextBox_Temp.Text = "5";


        }

        /// <summary>
        /// These limits are in Kelvin, matching the stored reflection and air temperatures.
        /// HighLimitGainOn applies when gain mode is on, and HighLimitGainOff when it is off.
        /// </summary>
        private int LowLimit = 230;

        /// <summary>
        /// This is the Kelvin ceiling used while Calibration_GainMode is true. The setters clamp to
        /// it, and GetLimit shows it.
        /// </summary>
        private int HighLimitGainOn = 500;

        /// <summary>
        /// This is the Kelvin ceiling used while gain mode is off.
        /// </summary>
        private int HighLimitGainOff = 900;

        //------события---------------
        public void MakeEvents()
        {
            // The back button is a user control, so its Click is reached through ButtonInUC.
            ButtonBack.ButtonInUC.Click += ButtonBack_Click;

            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
        }
        //---------------------нажатия---------------------------------
        public void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            // This returns to the previous page in the frame's navigation journal.
            NavigationService.GoBack(); //на предыдущую страницу
        }

        //---------------------обновляем текст для мультиязычности--------------------------------------------
        private void UpdateLanguage()
        {
            Title.Text = LocalizationResource.Calibration;
            // GetUnits adds the current unit name, so this label must be rebuilt when the scale or
            // the language changes.
            Label_Temperature_shift.Content = LocalizationResource.Temperature_shift + ", "+SettingsManager.Instance.settings.GetUnits()+" :";
            Label_Measurement_distance.Content = LocalizationResource.Measurement_distance + ", " +LocalizationResource.Metr + ":\n" + LocalizationResource.From0to200;
            // The range text comes from GetLimit, which depends on gain mode. For that reason
            // Check_GainMode_Checked rebuilds this label and the air label as well.
            Label_Reflection_temperature.Content = LocalizationResource.Reflection_temperature + ", " + SettingsManager.Instance.settings.GetUnits() + " :\n" + GetLimit();
            Label_Air_temperature.Content = LocalizationResource.Air_temperature + ", " + SettingsManager.Instance.settings.GetUnits() + " :\n" + GetLimit();
            Label_Radiation_coeffcient.Content = LocalizationResource.Radiation_coeffcient + ":\n" + LocalizationResource.From01to1;
            Label_Transparency_atmosphere.Content = LocalizationResource.Transparency_atmosphere + ":\n" + LocalizationResource.From01to1;
            Label_Gain_mode.Content = LocalizationResource.Gain_mode + ":";
            Label_Automatic_shutter_mode.Content = LocalizationResource.Auto + $"\n{LocalizationResource.Shutter_mode}:";

            // These three labels use fixed strings instead of LocalizationResource entries, so
            // they stay the same when the language changes.
            Label_Minimal.Content = $"Минимальный интервал \nсрабатывания, с :\nот 5 до 90";
            Label_Maximum.Content = $"Макисмальный интервал \nсрабатывания, с :\nот 10 до 90";
            Label_Temp.Content = $"Температурный диапазон \nзатвора, °С :\nот -40 до 100";


        }

        /// <summary>
        /// Builds the "from … to …" text from LowLimit and the gain-dependent high limit, each
        /// converted from Kelvin and rounded. If the display were Celsius, 230 K and 500 K would
        /// appear as -43 and 227.
        /// </summary>
        private string GetLimit()
        {
            string input = "";
            if (SettingsManager.Instance.settings.Calibration_GainMode == true)
            { input = LocalizationResource.From + " " + (int)Math.Round(GetTemperature(LowLimit)) + " " + LocalizationResource.to +" "+ (int)Math.Round(GetTemperature(HighLimitGainOn)); }
            else
            { input = LocalizationResource.From + " " + (int)Math.Round(GetTemperature(LowLimit)) + " " + LocalizationResource.to +" "+ (int)Math.Round(GetTemperature(HighLimitGainOff)); }

            return input;
        }

        //---------------------фокус на введенное значение--------------------------------
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only TextBox senders are handled, so the shared handler ignores any other control it
            // might be attached to.
            if (!(sender is TextBox textBox))
                return;

            UpdateThershold(textBox);
        }

        //---------------------ввод кнопкой "ВВОД"--------------------------------
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox textBox))
                return;

            else if (e.Key == Key.Return)
            {
                // The value is committed first, and then keyboard focus is dropped so the caret
                // leaves the box.
                UpdateThershold(textBox);
                Keyboard.ClearFocus();
            }
        }
        //---------------------выбор сдвига в зависимости от введенного--------------------------------
        private void UpdateThershold(TextBox TB)
        {
            // Routing depends on the x:Name strings. If a box is renamed in XAML without changing
            // the matching case, its edits silently fall to the default branch.
            string name = TB.Name;
            switch (name)
            {
                case "TextBox_TemperatureShift":
                    SetTemperatureShift(TB.Text);
                    break;
                case "TextBox_MeasurementDistance":
                    SetMeasurementDistance(TB.Text);
                    break;
                case "TextBox_ReflectionTemperature":
                    SetReflectionTemperature(TB.Text);
                    break;
                case "TextBox_AirTemperature":
                    SetAirTemperature(TB.Text);
                    break;
                case "TextBox_RadiationCoeffcient":
                    SetRadiationCoeffcient(TB.Text);
                    break;
                case "TextBox_TransparencyAtmosphere":
                    SetTransparencyAtmosphere(TB.Text);
                    break;
                default:
                    break;
            }
        }

        //---------------------установить Сдвиг температуры' --------------------------------
        private void SetTemperatureShift(string input)
        {
            // Blank input returns without changing the setting or the box text.
            if (string.IsNullOrWhiteSpace(input))
                return;

            // Commas become dots before the invariant parse, so "1,5" and "1.5" both give 1.5.
            // "1,000" becomes "1.000" and parses as 1. On failure, the box is reset to the stored
            // value.
            if (!double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double delta))
            {
                TextBox_TemperatureShift.Text = $"{Math.Round(GetTemperatureShift(SettingsManager.Instance.settings.Calibration_TemperatureShift), 2)}";
                return;
            }

            float newTemperatureShift = 0;
            // With CurrentTemperature 1, the input is divided by 1.8 before storing, so 2.7 is
            // stored as 1.5. Any other value is stored unchanged. The shift is neither clamped nor
            // sent to the device.
            switch (SettingsManager.Instance.settings.CurrentTemperature)
            {
                case 1:
                    newTemperatureShift = (float)(delta / 1.8f);
                    break;
                default:
                    newTemperatureShift = (float)delta;
                    break;
            }

            SettingsManager.Instance.settings.Calibration_TemperatureShift = newTemperatureShift;

            // The box is rewritten through GetTemperatureShift, which multiplies by the same 1.8,
            // so 2.7 comes back as 2.7.
            TextBox_TemperatureShift.Text = $"{Math.Round(GetTemperatureShift(newTemperatureShift), 2)}";
        }
        //---------------------установить расстояние измерения --------------------------------
        private void SetMeasurementDistance(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return;

            if (!double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double delta))
            {
                TextBox_MeasurementDistance.Text = SettingsManager.Instance.settings.Calibration_Distance.ToString();
                return;
            }

            // The distance is clamped to the 0–200 range that the label advertises, so an input of
            // 250 is stored and shown as 200.
            if (delta < 0)
                delta = 0;

            if (delta > 200)
                delta = 200;

            SettingsManager.Instance.settings.Calibration_Distance = (float)delta;

            // The metres are multiplied by 128 and the cast drops the fraction. For example, 1.5
            // gives 192, 0.01 gives 1 (from 1.28) and 200 gives 25600, which fits in a ushort.
            App.ThermalConfig.TPD_PROP_DISTANCE = (ushort)(delta * 128);
            // The whole App.ThermalConfig is sent, so it also carries every other field set
            // earlier. The task is not awaited, so a failure is not seen here.
            _ = Task.Run(() => App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));

            // The box shows the clamped value in current-culture formatting. The parser accepts
            // this because commas are replaced.
            TextBox_MeasurementDistance.Text = delta.ToString();
        }

        //---------------------установить температуру отражения --------------------------------
        private void SetReflectionTemperature(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return;

            if (!double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double delta))
            {
                TextBox_ReflectionTemperature.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.Calibration_TemperatureReflection))}";
                return;
            }

            // The input is rounded in the user's scale before conversion, and the Kelvin result is
            // rounded to int. The limits below are therefore checked in whole Kelvin.
            var newTR = (int)Math.Round(GetKelvinTemperature((float)Math.Round(delta)));
            // With gain mode on, the result is held between 230 and 500 K. A Celsius input of 300
            // becomes 573 K, is clamped to 500, and is shown as 227.
            if (SettingsManager.Instance.settings.Calibration_GainMode == true)
            {
                if (newTR < LowLimit)
                    newTR = LowLimit;

                if (newTR > HighLimitGainOn)
                    newTR = HighLimitGainOn;
            }
            else
            {
                // With gain mode off, the upper bound is 900 K. Any accepted value therefore fits
                // in the ushort cast below.
                if (newTR < LowLimit)
                    newTR = LowLimit;

                if (newTR > HighLimitGainOff)
                    newTR = HighLimitGainOff;
            }

            // The clamped whole-Kelvin value is stored, and the box is redrawn from it so the user
            // sees any clamping.
            SettingsManager.Instance.settings.Calibration_TemperatureReflection = newTR;

            TextBox_ReflectionTemperature.Text = $"{(int)Math.Round(GetTemperature(newTR))}";

            // The device receives the same Kelvin integer that was stored.
            App.ThermalConfig.TPD_PROP_TU = (ushort)newTR;
            _ = Task.Run(() => App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));
        }
        //---------------------установить температуру воздуха --------------------------------
        private void SetAirTemperature(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return;

            if (!double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double delta))
            {
                TextBox_AirTemperature.Text = $"{(int)Math.Round(GetTemperature(SettingsManager.Instance.settings.Calibration_TemperatureAir))}";
                return;
            }

            // This follows the same steps as SetReflectionTemperature: the input is rounded in the
            // user's scale, converted to Kelvin, rounded, and clamped between LowLimit and the
            // high limit for the current gain mode.
            var newTA = (int)Math.Round(GetKelvinTemperature((float)Math.Round(delta)));
            if (SettingsManager.Instance.settings.Calibration_GainMode == true)
            {
                if (newTA < LowLimit)
                    newTA = LowLimit;

                if (newTA > HighLimitGainOn)
                    newTA = HighLimitGainOn;
            }
            else
            {
                if (newTA < LowLimit)
                    newTA = LowLimit;

                if (newTA > HighLimitGainOff)
                    newTA = HighLimitGainOff;
            }

            // The stored value and the value sent to the device are the same clamped Kelvin
            // integer.
            SettingsManager.Instance.settings.Calibration_TemperatureAir = newTA;

            TextBox_AirTemperature.Text = $"{(int)Math.Round(GetTemperature(newTA))}";

            App.ThermalConfig.TPD_PROP_TA = (ushort)newTA;
            _ = Task.Run(() => App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));
        }
        //---------------------установить коэффициент радиации --------------------------------
        private void SetRadiationCoeffcient(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return;

            if (!double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double delta))
            {
                TextBox_RadiationCoeffcient.Text = SettingsManager.Instance.settings.Calibration_CoeffRadiation.ToString();
                return;
            }

            // The coefficient is clamped to 0.01–1, so an input of 0 is stored as 0.01 and 5 is
            // stored as 1.
            if (delta < 0.01)
                delta = 0.01;

            if (delta > 1)
                delta = 1;

            SettingsManager.Instance.settings.Calibration_CoeffRadiation = (float)delta;

            TextBox_RadiationCoeffcient.Text = delta.ToString();

            // The value is multiplied by 16384 and truncated by the cast. For example, 1 gives
            // 16384, 0.95 gives 15564 and 0.01 gives 163.
            App.ThermalConfig.TPD_PROP_EMS = (ushort)(delta * 16384);
            _ = Task.Run(() => App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));
        }
        //---------------------установить коэффициент передачи атмосферы --------------------------------
        private void SetTransparencyAtmosphere(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return;

            if (!double.TryParse(input.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double delta))
            {
                TextBox_TransparencyAtmosphere.Text = SettingsManager.Instance.settings.Calibration_TransparencyAtmosphere.ToString();
                return;
            }

            // The same 0.01–1 clamp applies here as for the radiation coefficient.
            if (delta < 0.01)
                delta = 0.01;

            if (delta > 1)
                delta = 1;

            SettingsManager.Instance.settings.Calibration_TransparencyAtmosphere = (float)delta;

            TextBox_TransparencyAtmosphere.Text = delta.ToString();

            // This uses the same ×16384 truncating conversion as TPD_PROP_EMS, so 0.5 gives 8192.
            App.ThermalConfig.TPD_PROP_TAU = (ushort)(delta * 16384);
            _ = Task.Run(() => App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));
        }


        //---------------------получить температуру сдвига --------------------------------
        public float GetTemperatureShift(float Temperature)
        {
            float output;
            // Only a factor of 1.8 is applied, with no offset. SetTemperatureShift divides by the
            // same factor, so the two invert each other.
            switch (SettingsManager.Instance.settings.CurrentTemperature)
            {
                case 1:
                    output = Temperature * 1.8f;
                    break;
                default:
                    output = Temperature;
                    break;
            }

            return output;
        }

        //---------------------получить температуру в текущей шкале --------------------------------
        public float GetTemperature(float Temperature)
        {
            // This is used for every display of a stored Kelvin value, including the limits in
            // GetLimit.
            return TTemperatureService.ConvertKelvinTemperature(Temperature);
        }

        //---------------------получить температуру в кельвинах --------------------------------
        public float GetKelvinTemperature(float Temperature)
        {
            // The current scale code is passed along, so input is read in whatever scale the user
            // has selected.
            return TTemperatureService.ConvertFromChosenTemperatureToKelvin(Temperature, SettingsManager.Instance.settings.CurrentTemperature);
        }

        //---------------------------------чекаем раднобутоны HGt и speed--------------------------------
        private void Check_GainMode_Checked(object sender, RoutedEventArgs e)
        {
            // The handler reads IsChecked instead of assuming the box is checked, so it also
            // stores the right value if it is wired to Unchecked.
            if (Check_GainMode.IsChecked == true)
            {
                SettingsManager.Instance.settings.Calibration_GainMode = true;
            }
            else
            {
                SettingsManager.Instance.settings.Calibration_GainMode = false;
            }
            // The gain flag is sent to the device as 1 or 0 in the shared config.
            App.ThermalConfig.TPD_PROP_GAIN_SEL = (ushort)(SettingsManager.Instance.settings.Calibration_GainMode ? 1 : 0);
            _ = Task.Run(() =>App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));

            // The limit text depends on gain mode, so both temperature labels are rebuilt here.
            // Values already stored are left as they are.
            Label_Reflection_temperature.Content = LocalizationResource.Reflection_temperature + ", " + SettingsManager.Instance.settings.GetUnits() + " :\n" + GetLimit();
            Label_Air_temperature.Content = LocalizationResource.Air_temperature + ", " + SettingsManager.Instance.settings.GetUnits() + " :\n" + GetLimit();
        }

        //---------------------------------чекаем раднобутон Shutter--------------------------------
        private void Check_ShutterMode_Checked(object sender, RoutedEventArgs e)
        {
            // Like the gain handler, this reads IsChecked, so the stored flag follows the box's
            // actual state.
            if (Check_ShutterMode.IsChecked == true)
            {
                SettingsManager.Instance.settings.Calibration_AutoShutterMode = true;
            }
            else
            {
                SettingsManager.Instance.settings.Calibration_AutoShutterMode = false;
            }

            // Auto shutter is sent as 1 or 0 in the same full-config send that every other setting
            // uses.
            App.ThermalConfig.SHUTTER_PROP_SWITCH = (ushort)(SettingsManager.Instance.settings.Calibration_AutoShutterMode ? 1 : 0);
            _ = Task.Run(() => App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig));
        }

        private void Check_PowerMode_Checked(object sender, RoutedEventArgs e)
        {

        }
    }
}
