/*
 * Shows and edits the two endpoints of a temperature line drawn on a canvas, along with its cold,
 * hot and average readings. SetParametrs fills the four coordinate boxes from the line and
 * SetTemperature refreshes only the readings. Edits run through a focus cycle: GotFocus saves the
 * text, Enter sets a flag and drops focus, and LostFocus either restores the saved text or parses
 * it and calls ParametrChanged. That method clamps all four values to the canvas, moves the line
 * and writes back the points the line then reports. InstrumentForRedating must be a
 * UForm_TemperatureLine on a Canvas for edits to apply.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    public partial class UForm_LineParametrs : UserControl, IParametrsForm
    {
        bool isParametrsVisible;

        public bool IsParametrsVisible
        {
            get { return isParametrsVisible; }
            set
            {
                isParametrsVisible = value;

                if (isParametrsVisible)
                {
                    Visibility = Visibility.Visible;
                    ((Parent as Grid).Parent as UForm_Parametrs).SelectedParametrForm = this;
                }
                else
                {
                    Visibility = Visibility.Hidden;
                    ((Parent as Grid).Parent as UForm_Parametrs).SelectedParametrForm = null;
                }

                IsEnabled = value;
            }
        }

        /// <summary>
        /// The line being edited; while null, ParametrChanged returns without doing anything.
        /// </summary>
        public IInstrumentOnFrame InstrumentForRedating;
        /// <summary>
        /// Set only by Enter and read then reset by LostFocus, so any other focus loss cancels the
        /// edit.
        /// </summary>
        private bool ChangeParametrs;
        /// <summary>
        /// Text a box held when it gained focus; restored on cancel or when parsing fails.
        /// </summary>
        private string StartText = "";

        public UForm_LineParametrs()
        {
            InitializeComponent();

            UpdateLanguage();
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
        }

        private void UpdateLanguage()
        {
            ParametersLine.Text = LocalizationResource.Temperature_line_parameters + ":";
            Label_PointOne.Content = LocalizationResource.Point + " 1";
            Label_PointTwo.Content = LocalizationResource.Point + " 2";
            Label_ColdTempPoint.Content = LocalizationResource.Cold_temperature_point + ":";
            Label_HotTempPoint.Content = LocalizationResource.Hot_temperature_point + ":";
            Label_AverageTemp.Content = LocalizationResource.Average_temperature + ":";
        }

        public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
        {
            // Throws InvalidCastException if the instrument is not a temperature line.
            UForm_TemperatureLine UFTL = (UForm_TemperatureLine)InstrumentOnFrame;

            // F0 shows whole numbers, rounding any fractional coordinate.
            Input_1X.Text = UFTL.P1.X.ToString("F0");
            Input_1Y.Text = UFTL.P1.Y.ToString("F0");
            Input_2X.Text = UFTL.P2.X.ToString("F0");
            Input_2Y.Text = UFTL.P2.Y.ToString("F0");

            SetTemperature(InstrumentOnFrame);
        }

        public void SetTemperature(IInstrumentOnFrame InstrumentOnFrame)
        {
            UForm_TemperatureLine UFTL = (UForm_TemperatureLine)InstrumentOnFrame;

            LineLowTemp.Content = $"{Math.Round(UFTL.ColdPoint.Temperature, 1).ToString("F1")} {SettingsManager.Instance.settings.GetUnits()}";
            LineHotTemp.Content = $"{Math.Round(UFTL.HotPoint.Temperature, 1).ToString("F1")} {SettingsManager.Instance.settings.GetUnits()}";
            // Average is the midpoint of the cold and hot readings: cold 20.0 and hot 30.4 give
            // 25.2.
            LineAverTemp.Content = $"{Math.Round(((UFTL.ColdPoint.Temperature + UFTL.HotPoint.Temperature) / 2), 1).ToString("F1")} {SettingsManager.Instance.settings.GetUnits()}";
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // Rejects any typed text containing a non-digit, so minus signs and decimal separators
            // cannot be entered.
            Regex regex = new Regex(@"[^0-9]");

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
                // Enter on an empty box is ignored and the box keeps focus.
                if ((sender as TextBox).Text == "") { return; }

                ChangeParametrs = true;
                // Dropping focus raises LostFocus, which applies the edit because the flag is set.
                ClearTextBoxFocus(sender);
            }
            else if (e.Key == Key.Escape)
            {
                ChangeParametrs = false;
                // Dropping focus with the flag cleared makes LostFocus restore StartText.
                ClearTextBoxFocus(sender);
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            // Clicking elsewhere without pressing Enter also lands here and reverts the text.
            if (ChangeParametrs is false) { textBox.Text = StartText; return; }
            ChangeParametrs = false;

            double value = 0;

            // Parses with the current culture and rewrites the normalized number, e.g. "007"
            // becomes "7".
            if (Double.TryParse(textBox.Text, out value)) { textBox.Text = value.ToString(); }
            else { textBox.Text = StartText; }

            // All four boxes are re-applied, not only the one just edited.
            ParametrChanged(textBox);
        }

        private void CheckParametrs()
        {
            // The line's parent canvas supplies the bounds used for clamping.
            Canvas canvas = (Canvas)((UForm_TemperatureLine)InstrumentForRedating).Parent;

            if (Input_1X.Text == "") { Input_1X.Text = "0"; }
            if (Input_1Y.Text == "") { Input_1Y.Text = "0"; }
            if (Input_2X.Text == "") { Input_2X.Text = "0"; }
            if (Input_2Y.Text == "") { Input_2Y.Text = "0"; }

            double Point_1X = Convert.ToDouble(Input_1X.Text);
            double Point_1Y = Convert.ToDouble(Input_1Y.Text);
            double Point_2X = Convert.ToDouble(Input_2X.Text);
            double Point_2Y = Convert.ToDouble(Input_2Y.Text);

            // Each coordinate is clamped to the canvas: with width 640, an X of 900 becomes 640
            // and a negative X becomes 0.
            if (Point_1X < 0) { Point_1X = 0; }
            else if (Point_1X > canvas.ActualWidth) { Point_1X = canvas.ActualWidth; }

            if (Point_2X < 0) { Point_2X = 0; }
            else if (Point_2X > canvas.ActualWidth) { Point_2X = canvas.ActualWidth; }

            if (Point_1Y < 0) { Point_1Y = 0; }
            else if (Point_1Y > canvas.ActualHeight) { Point_1Y = canvas.ActualHeight; }

            if (Point_2Y < 0) { Point_2Y = 0; }
            else if (Point_2Y > canvas.ActualHeight) { Point_2Y = canvas.ActualHeight; }

            Input_1X.Text = Point_1X.ToString("F0");
            Input_1Y.Text = Point_1Y.ToString("F0");
            Input_2X.Text = Point_2X.ToString("F0");
            Input_2Y.Text = Point_2Y.ToString("F0");
        }

        private void ParametrChanged(TextBox UsedTextBox)
        {
            // No change is applied when no line is set or while the left mouse button is held
            // down.
            if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed) { return; }

            CheckParametrs();

            UForm_TemperatureLine UFTL = (UForm_TemperatureLine)InstrumentForRedating;

            UFTL.SetNewPointPositions(Convert.ToDouble(Input_1X.Text),
                                            Convert.ToDouble(Input_1Y.Text),
                                            Convert.ToDouble(Input_2X.Text),
                                            Convert.ToDouble(Input_2Y.Text));

            // Shows the positions the line reports after moving rather than the typed values.
            Input_1X.Text = UFTL.P1.X.ToString("F0");
            Input_1Y.Text = UFTL.P1.Y.ToString("F0");
            Input_2X.Text = UFTL.P2.X.ToString("F0");
            Input_2Y.Text = UFTL.P2.Y.ToString("F0");
        }

        /// <summary>
        /// Passing focus through the boxes makes the edited box lose focus first; each box passed
        /// through saves its own text on GotFocus and, with the flag already reset, restores that
        /// same text on LostFocus, so only the edited box is applied. ClearFocus then leaves no box
        /// focused.
        /// </summary>
        public void ClearTextBoxFocus(object sender)
        {
            Input_1X.Focus();
            Input_1Y.Focus();
            (sender as TextBox).Focus();
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// A null argument toggles the state; unlike the property setter, SelectedParametrForm is
        /// not changed.
        /// </summary>
        public void ShowHide(bool? Show = null)
        {
            if (Show == null)
            {
                Show = !isParametrsVisible;
            }

            if (Show == true)
            {
                isParametrsVisible = true;
                Visibility = Visibility.Visible;
                IsEnabled = true;
            }
            else
            {
                isParametrsVisible = false;
                Visibility = Visibility.Hidden;
                IsEnabled = false;
            }
        }
    }
}
