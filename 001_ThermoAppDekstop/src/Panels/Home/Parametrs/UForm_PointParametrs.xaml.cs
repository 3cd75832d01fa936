/*
 * Shows and edits the position and temperature of a temperature point placed on a canvas.
 * SetParametrs fills the X and Y boxes from the point's canvas position, and SetTemperature fills
 * the temperature label. The user edits a box and presses Enter. Enter sets a flag and moves focus
 * away, and the LostFocus handler then parses the text and moves the bound point. Escape, or
 * leaving the box without Enter, puts back the text the box held when it got focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions; // Для использования Regex
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Services;
using System.Diagnostics.Metrics;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    public partial class UForm_PointParametrs : UserControl, IParametrsForm
    {
        /// <summary>
        /// ShowHide writes this field directly, so unlike the property setter it leaves the
        /// parent's SelectedParametrForm unchanged.
        /// </summary>
        private bool isParametrsVisible;

        public bool IsParametrsVisible
        {
            get
            {
                return isParametrsVisible;
            }
            set
            {
                // The parent must be a Grid whose own parent is a UForm_Parametrs. Showing the
                // form makes it that panel's SelectedParametrForm, and hiding it sets that to
                // null.
                isParametrsVisible = value;

                if (isParametrsVisible)
                {
                    this.Visibility = Visibility.Visible;
                    (((this.Parent as Grid).Parent as UForm_Parametrs).SelectedParametrForm) = this;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                    (((this.Parent as Grid).Parent as UForm_Parametrs).SelectedParametrForm) = null;
                }

                this.IsEnabled = value;
            }
        }
        /// <summary>
        /// This is the point that typed edits move. The change handlers cast it to
        /// UForm_TemperaturePoint, and while it is null they do nothing.
        /// </summary>
        public IInstrumentOnFrame InstrumentForRedating;
        /// <summary>
        /// This holds the box's text from GotFocus. It is put back when an edit is cancelled or
        /// cannot be parsed.
        /// </summary>
        private string StartText = "";
        /// <summary>
        /// Enter sets this flag, and LostFocus reads it and then clears it.
        /// </summary>
        private bool ChangeParametrs = false;

        public UForm_PointParametrs()
        {
            InitializeComponent();

            UpdateLanguage();
            // The labels are refreshed on every language change, as well as once at construction.
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
        }

        private void UpdateLanguage()
        {
            Parameters_TempPoint.Text = ThermoAppDekstop.Resources.LocalizationResource.Temperature_point_parameters + ":";
            Label_PointPosition.Content = ThermoAppDekstop.Resources.LocalizationResource.Point_position + ":";
            Label_Temp_Point.Content = ThermoAppDekstop.Resources.LocalizationResource.Point_temperature + ": ";
        }

        public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
        {
            UForm_TemperaturePoint Instrument = (UForm_TemperaturePoint)InstrumentOnFrame;

            // The shown coordinates are the canvas left and top plus 9.5, rounded to whole
            // numbers. For example, a left of 90.5 shows as "100".
            Input_X.Text = (Canvas.GetLeft(Instrument) + 9.5).ToString("F0");
            Input_Y.Text = (Canvas.GetTop(Instrument) + 9.5).ToString("F0");

            SetTemperature(InstrumentOnFrame);
        }

        public void SetTemperature(IInstrumentOnFrame InstrumentOnFrame)
        {
            UForm_TemperaturePoint Instrument = (UForm_TemperaturePoint)InstrumentOnFrame;

            // The temperature is rounded to one decimal and followed by the unit text from the
            // settings. For example, 36.54 shows as "36.5" plus the units.
            PointTemp.Content = Math.Round((double)(Instrument.Temperature), 1).ToString("F1") + "" + $" {SettingsManager.Instance.settings.GetUnits()}";
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // Typed characters other than 0 to 9 are rejected, so a minus sign or a decimal
            // separator cannot be typed.
            Regex regex = new Regex("[^0-9]");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            StartText = textBox.Text;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter on an empty box is ignored: focus stays in the box and nothing is applied.
                if ((sender as TextBox).Text == "")
                    return;

                ChangeParametrs = true;
                ClearTextBoxFocus(sender);
            }

            if (e.Key == Key.Escape)
            {
                ChangeParametrs = false;
                ClearTextBoxFocus(sender);
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // Any loss of focus that Enter did not start, such as Escape or a click elsewhere,
            // reverts the box.
            if (ChangeParametrs != true)
            {
                textBox.Text = StartText;
                return;
            }
            // The Enter that committed this edit counts only once.
            ChangeParametrs = false;

            double number = 0;
            // Parsing normalises the text, for example "007" becomes "7". If the parse fails, the
            // start text comes back.
            if (Double.TryParse(textBox.Text, out number))
            {
                textBox.Text = (number).ToString();
            }
            else
            {
                textBox.Text = StartText;
            }

            switch (textBox.Name)
            {
                case "Input_X":
                    СhangeX(textBox);
                    break;
                case "Input_Y":
                    ChangeY(textBox);
                    break;
                default:
                    break;
            }
        }

        private void СhangeX(TextBox UsedTextBox)
        {
            // Nothing is applied when no instrument is bound, while the left mouse button is held,
            // or when the box is empty.
            if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || UsedTextBox.Text.Length == 0)
                return;

            UForm_TemperaturePoint Instrument = (UForm_TemperaturePoint)InstrumentForRedating;

            // This subtracts the same 9.5 that SetParametrs added, so typing 100 sets the left to
            // 90.5. The box is then refilled from the point's real position.
            Instrument.SetLeftCanvas(Convert.ToDouble(UsedTextBox.Text) - 9.5);

            UsedTextBox.Text = (Canvas.GetLeft(Instrument) + 9.5).ToString("F0");
        }

        private void ChangeY(TextBox UsedTextBox)
        {
            if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || UsedTextBox.Text.Length == 0)
                return;

            UForm_TemperaturePoint Instrument = (UForm_TemperaturePoint)InstrumentForRedating;

            Instrument.SetTopCanvas(Convert.ToDouble(UsedTextBox.Text) - 9.5);

            UsedTextBox.Text = (Canvas.GetTop(Instrument) + 9.5).ToString("F0");
        }

        public void ClearTextBoxFocus(object sender)
        {
            // Focusing both boxes in turn makes sure focus leaves the sender, whichever box it is.
            // That first move raises its LostFocus, which applies the edit. Later moves find the
            // flag already cleared, so each box only restores its own start text.
            Input_Y.Focus();
            Input_X.Focus();
            (sender as TextBox).Focus();

            System.Windows.Input.Keyboard.ClearFocus();
        }

        public void ShowHide(bool? Show = null)
        {
            // A null argument toggles the current visibility.
            if(!Show.HasValue)
            {
                if(isParametrsVisible)
                    Show = false;
                else
                    Show = true;
            }

            if (Show.Value)
            {
                isParametrsVisible = true;
                this.Visibility = Visibility.Visible;
                this.IsEnabled = true;

                return;
            }

            isParametrsVisible = false;
            this.Visibility = Visibility.Collapsed;
            this.IsEnabled = false;
        }
    }
}
