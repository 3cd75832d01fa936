/*
 * Shows and edits a rectangular region on a canvas: its centre, its width and height, and its
 * cold, hot and average temperatures. SetParametrs fills the input boxes from the region's
 * geometry, and SetTemperature fills the three temperature labels. A box's text is applied only
 * after Enter. Enter sets a flag and moves focus away, and LostFocus then parses the text and
 * sends it to the matching change method by the box's name. Escape, or leaving the box another
 * way, restores the text the box held when it got focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions; // Для использования Regex
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    public partial class UForm_RectanglePatametrs : UserControl, IParametrsForm
    {
        /// <summary>
        /// ShowHide writes this field directly and does not update the parent's
        /// SelectedParametrForm.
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
                // The control must sit in a Grid whose parent is a UForm_Parametrs. Showing the
                // form registers it as that panel's SelectedParametrForm, and hiding it sets that
                // to null.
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
        /// This is the region that edits act on. It must be a UForm_RectangleRegion, because the
        /// change methods cast to that type, and a null value makes them return early.
        /// </summary>
        public IInstrumentOnFrame InstrumentForRedating;
        /// <summary>
        /// This is the box's text captured on GotFocus. It is restored when an edit is cancelled or
        /// fails to parse.
        /// </summary>
        private string StartText = "";
        /// <summary>
        /// Enter sets this flag, and LostFocus consumes it.
        /// </summary>
        private bool ChangeParametrs = false;

        public UForm_RectanglePatametrs()
        {
            InitializeComponent();

            UpdateLanguage();
            // The labels are rewritten on every language change.
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
        }

        private void UpdateLanguage()
        {
            Parameters_rectangle.Text = ThermoAppDekstop.Resources.LocalizationResource.Rectangular_parameters + ":";
            Lable_RectangelWidth.Content = ThermoAppDekstop.Resources.LocalizationResource.Width + ":";
            Lable_RectangelHeight.Content = ThermoAppDekstop.Resources.LocalizationResource.Height + ":";
            Label_ColdTempPoint.Content = ThermoAppDekstop.Resources.LocalizationResource.Cold_temperature_point + ":";
            Label_HotTempPoint.Content = ThermoAppDekstop.Resources.LocalizationResource.Hot_temperature_point + ":";
            Label_AverageTemp.Content = ThermoAppDekstop.Resources.LocalizationResource.Average_temperature + ":";
        }

        public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
        {
            UForm_RectangleRegion Instrument = (UForm_RectangleRegion)InstrumentOnFrame;

            // X and Y are shown as the region's centre, not its corner. For example, a left of 50
            // and a width of 120 show X as "110".
            double xCenter = Canvas.GetLeft(Instrument) + Instrument.Width / 2;
            double yCenter = Canvas.GetTop(Instrument) + Instrument.Height / 2;

            Input_X.Text = xCenter.ToString("F0");
            Input_Y.Text = yCenter.ToString("F0");
            // The shown size is the control size minus 19, so a width of 120 shows as "101".
            // ChangeWidth and ChangeHeight add the 19 back.
            Input_Width.Text = (Instrument.Width - 19).ToString("F0");
            Input_Height.Text = (Instrument.Height - 19).ToString("F0");

            SetTemperature(InstrumentOnFrame);
        }

        public void SetTemperature(IInstrumentOnFrame InstrumentOnFrame)
        {
            UForm_RectangleRegion Instrument = (UForm_RectangleRegion)InstrumentOnFrame;

            RectangleLowTemp.Content = Math.Round((double)(Instrument.ColdPoint.Temperature), 1).ToString("F1") + "" + $" {SettingsManager.Instance.settings.GetUnits()}";
            RectangleHotTemp.Content = Math.Round((double)(Instrument.HotPoint.Temperature), 1).ToString("F1") + "" + $" {SettingsManager.Instance.settings.GetUnits()}";
            // The average shown is the mean of the cold and hot point temperatures, so a cold 20.0
            // and a hot 30.0 give 25.0, each with the unit text from the settings.
            RectangleAverTemp.Content = Math.Round((double)((Instrument.ColdPoint.Temperature + Instrument.HotPoint.Temperature) / 2), 1).ToString("F1") + "" + $" {SettingsManager.Instance.settings.GetUnits()}";
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // Only the digits 0 to 9 can be typed, so values are whole, non-negative numbers.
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
                // Enter on an empty box keeps focus there and applies nothing.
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

            // A loss of focus not started by Enter reverts the box to its start text.
            if(ChangeParametrs != true)
            {
                textBox.Text = StartText;
                return;
            }
            // The Enter that committed this edit counts only once.
            ChangeParametrs = false;

            double number = 0;
            // A parsed value is rewritten in normal form, for example "050" becomes "50". An
            // unparsable value restores the start text before the change method runs.
            if (Double.TryParse(textBox.Text, out number))
            {
                textBox.Text = (number).ToString();
            }
            else
            {
                textBox.Text = StartText;
            }

            // The box's Name picks which property changes, so renaming an input box in the markup
            // would make its edits do nothing.
            switch (textBox.Name)
            {
                case "Input_X":
                    ChangeX(textBox);
                    break;
                case "Input_Y":
                    ChangeY(textBox);
                    break;
                case "Input_Width":
                    ChangeWidth(textBox);
                    break;
                case "Input_Height":
                    ChangeHeight(textBox);
                    break;
                default:
                    break;
            }
        }

        private void ChangeX(TextBox UsedTextBox)
        {
            // Each change method returns without effect when no region is bound, while the left
            // mouse button is held, or when the text is empty.
            if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || UsedTextBox.Text.Length == 0)
                return;

            UForm_RectangleRegion Instrument = (UForm_RectangleRegion)InstrumentForRedating;

            // Half the width is subtracted so the typed value becomes the centre. With a width of
            // 120, typing 200 sets the left to 140. The box is then refilled from the real
            // position.
            Instrument.SetLeftCanvas(Convert.ToDouble(UsedTextBox.Text) - Instrument.Width / 2);
            UsedTextBox.Text = (Canvas.GetLeft(Instrument) + Instrument.Width / 2).ToString("F0");
        }

        private void ChangeY(TextBox UsedTextBox)
        {
            if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || UsedTextBox.Text.Length == 0)
                return;

            UForm_RectangleRegion Instrument = (UForm_RectangleRegion)InstrumentForRedating;

            // This converts the centre to a top edge in the same way as X, using half the height.
            Instrument.SetTopCanvas(Convert.ToDouble(UsedTextBox.Text) - Instrument.Height / 2);
            UsedTextBox.Text = (Canvas.GetTop(Instrument) + Instrument.Height / 2).ToString("F0");
        }

        private void ChangeWidth(TextBox UsedTextBox)
        {
            if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || UsedTextBox.Text.Length == 0)
                return;

            UForm_RectangleRegion Instrument = (UForm_RectangleRegion)InstrumentForRedating;

            // The old width is kept so the left edge can be moved to hold the centre in place.
            double BeforeRszW = Instrument.Width;

            // Typing 100 with an old width of 80 calls SetWidth(119). The left then moves by (80 -
            // 119) / 2 = -19.5, so the centre stays where it was. The box shows the width that
            // actually resulted.
            Instrument.SetWidth(Convert.ToDouble(UsedTextBox.Text) + 19);
            Instrument.SetLeftCanvas(Canvas.GetLeft(Instrument) + (BeforeRszW - Instrument.Width) / 2);
            UsedTextBox.Text = (Instrument.Width - 19).ToString("F0");
        }

        private void ChangeHeight(TextBox UsedTextBox)
        {
            if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || UsedTextBox.Text.Length == 0)
                return;

            UForm_RectangleRegion Instrument = (UForm_RectangleRegion)InstrumentForRedating;

            double BeforeRszH = Instrument.Height;

            // This works like the width change: add 19, then shift the top by half the change in
            // height so the vertical centre holds.
            Instrument.SetHeight(Convert.ToDouble(UsedTextBox.Text) + 19);
            Instrument.SetTopCanvas(Canvas.GetTop(Instrument) + (BeforeRszH - Instrument.Height) / 2);
            UsedTextBox.Text = (Instrument.Height - 19).ToString("F0");
        }

        public void ClearTextBoxFocus(object sender)
        {
            // Focusing the two size boxes and then the sender moves focus off the sender,
            // whichever box it is. That raises its LostFocus, which applies the edit. Later moves
            // find the flag cleared and only restore each box's own start text.
            Input_Width.Focus();
            Input_Height.Focus();
            (sender as TextBox).Focus();

            System.Windows.Input.Keyboard.ClearFocus();
        }

        public void ShowHide(bool? Show = null)
        {
            // Passing no value toggles the form between shown and hidden.
            if (!Show.HasValue)
            {
                if (isParametrsVisible)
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
