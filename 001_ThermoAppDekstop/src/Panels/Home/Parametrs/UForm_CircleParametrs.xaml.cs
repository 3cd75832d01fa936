/*
 * Shows and edits a circular measurement region: its center, radius and cold, hot and mean
 * temperatures. SetParametrs fills the boxes from a UForm_CircleRegion, and SetTemperature can
 * refresh the readings alone. Edits are committed through a focus cycle: GotFocus saves the text,
 * Enter sets ChangeParametrs, and LostFocus either restores the saved text or dispatches by box
 * name to ChangeX, ChangeY or ChangeRadius. These apply the value to InstrumentForRedating and
 * write back what the region actually took.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.Parametrs;

public partial class UForm_CircleParametrs : UserControl, IParametrsForm
{
    bool isParametrsVisible = false;
    /// <summary>
    /// Assumes this form's parent is a Grid inside a UForm_Parametrs, whose SelectedParametrForm
    /// setter hides any other form and opens or closes the panel.
    /// </summary>
    public bool IsParametrsVisible
    {
        get => isParametrsVisible;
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
                Visibility = Visibility.Collapsed;
                ((Parent as Grid).Parent as UForm_Parametrs).SelectedParametrForm = null;
            }
            IsEnabled = value;
        }
    }

    /// <summary>
    /// Region the text boxes edit; while null, every Change method returns without doing anything.
    /// </summary>
    public IInstrumentOnFrame InstrumentForRedating;

    /// <summary>
    /// Text held when the box gained focus; restored on Escape, on plain focus loss, or when the
    /// entry will not parse.
    /// </summary>
    string StartText = "";
    /// <summary>
    /// Set only by Enter and read by TextBox_LostFocus; each Change method clears it once it has
    /// applied the value.
    /// </summary>
    private bool ChangeParametrs = false;

    public UForm_CircleParametrs()
    {
        InitializeComponent();
        UpdateLanguage();
        SettingsManager.Instance.LanguageChanged += UpdateLanguage;
    }

    void UpdateLanguage()
    {
        Parameters_Circle.Text = LocalizationResource.Parameters_circular_area + ":";
        Label_Center.Content = LocalizationResource.Center_circle + ": ";
        Label_Radius.Content = LocalizationResource.Radius + ": ";
        Label_ColdTempPoint.Content = LocalizationResource.Cold_temperature_point + ": ";
        Label_HotTempPoint.Content = LocalizationResource.Hot_temperature_point + ": ";
        Label_AverageTemp.Content = LocalizationResource.Average_temperature + ": ";
    }

    public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
    {
        var circleRegion = (UForm_CircleRegion)InstrumentOnFrame;

        // Radius is half of Height minus 19, e.g. Height 119 gives 50; ChangeRadius uses the
        // inverse.
        Inpute_Radius.Text = ((circleRegion.Height - 19) / 2).ToString("F0");
        // Center is left edge plus half the width, e.g. Left 40 and Width 120 give 100.
        Inpute_X.Text = (circleRegion.Width / 2 + Canvas.GetLeft(circleRegion)).ToString("F0");
        Inpute_Y.Text = (circleRegion.Height / 2 + Canvas.GetTop(circleRegion)).ToString("F0");
        SetTemperature(InstrumentOnFrame);
    }
    public void SetTemperature(IInstrumentOnFrame InstrumentOnFrame)
    {
        var circleRegion = (UForm_CircleRegion)InstrumentOnFrame;

        CircleLowTemp.Content = Math.Round(circleRegion.ColdPoint.Temperature, 1).ToString("F1") + " " + SettingsManager.Instance.settings.GetUnits();
        CircleHotTemp.Content = Math.Round(circleRegion.HotPoint.Temperature, 1).ToString("F1") + " " + SettingsManager.Instance.settings.GetUnits();
        // Shown as the midpoint of the cold and hot point temperatures, e.g. 20.0 and 30.0 give
        // 25.0.
        CircleAverTemp.Content = Math.Round((circleRegion.ColdPoint.Temperature + circleRegion.HotPoint.Temperature) / 2, 1).ToString("F1") + " " + SettingsManager.Instance.settings.GetUnits();
    }

    #region Проверка корректности ввода

    private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        TextBox textBox = (TextBox)sender;
        // Any character other than a digit is rejected, so typed input can only form non-negative
        // whole numbers.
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
            // Enter on an empty box is ignored and focus stays, so nothing is committed.
            if ((sender as TextBox).Text == "") return;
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

        if (!ChangeParametrs)
        {
            textBox.Text = StartText;
            return;
        }

        // Reformats the parsed number, e.g. "007" becomes "7".
        if (double.TryParse(textBox.Text, out _)) textBox.Text = double.Parse(textBox.Text).ToString();
        else textBox.Text = StartText;
        // Case labels must match the x:Name values of the boxes in the XAML.
        switch (textBox.Name)
        {
            case "Inpute_X": ChangeX(textBox); return;
            case "Inpute_Y": ChangeY(textBox); return;
            case "Inpute_Radius": ChangeRadius(textBox); return;
            default: return;
        }
    }

    private void ChangeX(TextBox textBox)
    {
        // While the left mouse button is down the edit is skipped and ChangeParametrs is left set.
        if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || textBox.Text.Length == 0) return;

        var circleRegion = (UForm_CircleRegion)InstrumentForRedating;

        // Turns the typed center into a left edge, e.g. center 100 with Width 120 gives Left 40.
        double X = Convert.ToDouble(textBox.Text) - circleRegion.Width / 2;
        circleRegion.SetLeftCanvas(X);

        // When the region's left edge differs from the request, the box shows the center it really
        // has.
        if (X != Canvas.GetLeft(circleRegion))
        {
            textBox.Text = (Canvas.GetLeft(circleRegion) + circleRegion.Width / 2).ToString("F0");
        }

        ChangeParametrs = false;
    }

    private void ChangeY(TextBox textBox)
    {
        if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || textBox.Text.Length == 0) return;

        var circleRegion = (UForm_CircleRegion)InstrumentForRedating;

        double Y = Convert.ToDouble(textBox.Text) - circleRegion.Height / 2;
        circleRegion.SetTopCanvas(Y);

        if (Y != Canvas.GetTop(circleRegion))
        {
            textBox.Text = (Canvas.GetTop(circleRegion) + circleRegion.Height / 2).ToString("F0");
        }

        ChangeParametrs = false;
    }

    private void ChangeRadius(TextBox textBox)
    {
        if (InstrumentForRedating == null || Mouse.LeftButton == MouseButtonState.Pressed || textBox.Text.Length == 0) return;

        var circleRegion = (UForm_CircleRegion)InstrumentForRedating;

        double WH = circleRegion.Width / 2;
        // Inverse of the radius formula, e.g. radius 50 gives a size of 119.
        double newWH = 2 * Convert.ToDouble(textBox.Text) + 19;
        circleRegion.SetWidth(newWH);
        circleRegion.SetHeight(newWH);

        // Shifting by the old minus new half-size keeps the center fixed, e.g. 119 to 219 moves
        // left and top by -50.
        circleRegion.SetLeftCanvas(Canvas.GetLeft((UForm_CircleRegion)InstrumentForRedating) + (WH - circleRegion.Width / 2));
        circleRegion.SetTopCanvas(Canvas.GetTop((UForm_CircleRegion)InstrumentForRedating) + (WH - circleRegion.Height / 2));

        // If the region did not take the requested size, show the radius of the width it has.
        if (circleRegion.Width != newWH)
        {
            textBox.Text = ((circleRegion.Width - 19) / 2).ToString("F0");
        }
        // Both center boxes are rewritten because the move above may have left the center
        // elsewhere.
        Inpute_Y.Text = (Canvas.GetTop(circleRegion) + circleRegion.Height / 2).ToString("F0");
        Inpute_X.Text = (Canvas.GetLeft(circleRegion) + circleRegion.Width / 2).ToString("F0");

        ChangeParametrs = false;
    }

    /// <summary>
    /// Moving focus through Inpute_Radius and Inpute_X before returning to the sender makes the
    /// sender lose focus at least once, whichever of the three boxes it is, so TextBox_LostFocus
    /// runs while ChangeParametrs still holds the Enter or Escape decision.
    /// </summary>
    public void ClearTextBoxFocus(object sender)
    {
        Inpute_Radius.Focus();
        Inpute_X.Focus();
        (sender as TextBox).Focus();
        Keyboard.ClearFocus();
    }
    #endregion

    /// <summary>
    /// Null toggles; this changes only this form and does not tell UForm_Parametrs, so its
    /// SelectedParametrForm setter can hide the outgoing form with it.
    /// </summary>
    public void ShowHide(bool? Show = null)
    {
        if (Show == null)
        {
            if (isParametrsVisible) Show = false;
            else Show = true;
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
            Visibility = Visibility.Collapsed;
            IsEnabled = false;
        }
    }
}
