/*
 * Shows the coldest and hottest temperatures beside a gradient bar. Setting ColdestTemperature or
 * HottestTemperature stores the float, then writes a one-decimal string with a degree sign into a
 * string dependency property, whose setter also raises PropertyChanged. The constructor fills the
 * bar's brush with three default stops, and UpdateGradientLine replaces them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;

/// <summary>
///     Interaction logic for UForm_PaletteScale.xaml
/// </summary>
public partial class UForm_PaletteScale : UserControl, INotifyPropertyChanged
{
    private static readonly DependencyProperty ColdestTempLabel_ContentProperty = DependencyProperty.Register(
        nameof(ColdestTempLabel_Content),
        typeof(string), typeof(UForm_PaletteScale), new PropertyMetadata(string.Empty));
    
    public float ColdestTemperature
    {
        get => coldestTemperature;
        set
        {
            coldestTemperature = value;
            // Rounds to one decimal, then formats with F1, so -2.234 becomes "-2.2°".
            ColdestTempLabel_Content = Math.Round(value, 1).ToString("F1") + "°";
        }
    }
    
    /// <summary>
    /// Отображение информации о самой холодной точке.
    /// </summary>
    public string ColdestTempLabel_Content
    {
        get => (string)GetValue(ColdestTempLabel_ContentProperty);
        set
        {
            SetValue(ColdestTempLabel_ContentProperty, value);
            // Raised after SetValue on every write, even when the new string equals the old one.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ColdestTempLabel_Content)));
        }
    }

    public float HottestTemperature
    {
        get => hottestTemperature;
        set
        {
            hottestTemperature = value;
            // Same rounding and formatting as the coldest value, e.g. 2.25 becomes "2.2°" because
            // Math.Round rounds a midpoint to even by default.
            HottestTempLabel_Content = Math.Round(value, 1).ToString("F1") + "°";
        }
    }

    private static readonly DependencyProperty HottestTempLabel_ContentProperty = DependencyProperty.Register(
        nameof(HottestTempLabel_Content),
        typeof(string), typeof(UForm_PaletteScale), new PropertyMetadata(string.Empty));

    public string HottestTempLabel_Content
    {
        get => (string)GetValue(HottestTempLabel_ContentProperty);
        set
        {
            SetValue(HottestTempLabel_ContentProperty, value);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HottestTempLabel_Content)));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Field initializers bypass the setters, so both labels stay empty until a temperature is
    /// first assigned.
    /// </summary>
    private float coldestTemperature = -2.23f;
    private float hottestTemperature = 2.23f;

    /// <summary>
    /// ctor
    /// </summary>
    public UForm_PaletteScale()
    {
        InitializeComponent();

        // Placed after InitializeComponent because the brush only exists once the markup has been
        // loaded; the stops span offsets 0 to 1.
        PaletteGradientLineBrush.GradientStops.Add(
            new GradientStop(Color.FromRgb(0x0a, 0x00, 0xb2), 0.0));
        PaletteGradientLineBrush.GradientStops.Add(
            new GradientStop(Color.FromRgb(0xff, 0x00, 0x00), 0.5));
        PaletteGradientLineBrush.GradientStops.Add(
            new GradientStop(Color.FromRgb(0xff, 0xfc, 0x00), 1.0));
    }

    /// <summary>
    /// Сменить градиент линии.
    /// </summary>
    public void UpdateGradientLine(List<GradientStop> gradientStops)
    {
        // Clearing first leaves the brush with exactly the passed stops, added in list order; an
        // empty list leaves it with none.
        PaletteGradientLineBrush.GradientStops.Clear();
        for (int i = 0; i < gradientStops.Count; i++)
        {
            PaletteGradientLineBrush.GradientStops.Add(gradientStops[i]);
        }
    }
}
