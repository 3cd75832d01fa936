/*
 * Lets the user adjust camera brightness and contrast with two sliders, writing each slider change
 * straight into SettingsManager.Instance.settings_camera. The constructor loads the saved values
 * and subscribes to language changes so the labels re-localize. A hook attached on the first mouse
 * entry lets a held left button that slides onto a slider's thumb start a thumb press. Visibility
 * can go through IsParametrsVisible, which also tells the parent UForm_Parametrs, or through
 * ShowHide, which changes only this form.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.Parametrs;

public partial class UForm_BrightnessParametrs : UserControl, IParametrsForm
{
    bool isParametrsVisible = false;
    /// <summary>
    /// Assumes this form sits in a Grid whose parent is a UForm_Parametrs; setting the parent's
    /// SelectedParametrForm hides any other open form and opens or closes the panel as needed.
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

    public UForm_BrightnessParametrs()
    {
        InitializeComponent();
        UpdateLanguage();
        SettingsManager.Instance.LanguageChanged += UpdateLanguage;

        Slider_Brightness.Value = SettingsManager.Instance.settings_camera.Brightness;
        Slider_Contast.Value = SettingsManager.Instance.settings_camera.Contrast;

        // Thumbs are looked up on the first mouse entry instead of here, when the slider's visual
        // tree may not be built yet.
        Slider_Brightness.MouseEnter += Slider_MouseEnter;
        Slider_Contast.MouseEnter += Slider_MouseEnter;
    }

    void UpdateLanguage()
    {
        ParametersBrigthtness.Text = LocalizationResource.Parameters_brigthness_contrast + ":";
        Label_Brightness.Content = LocalizationResource.Brightness + ":";
        Label_Contrast.Content = LocalizationResource.Contrast + ":";
    }

    private void Slider_Brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        SettingsManager.Instance.settings_camera.Brightness = Slider_Brightness.Value;
    }

    private void Slider_Contast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        SettingsManager.Instance.settings_camera.Contrast = Slider_Contast.Value;
    }

    /// <summary>
    /// Возвращает объект Thumb на полузунке если он есть.
    /// Уязвимый к изменениям в визуальном дереве объекта Slider.
    /// </summary>
    private DependencyObject GetThumb(DependencyObject root)
    {
        // Depth-first search; a branch with no Thumb yields null, so the result is null when the
        // subtree holds none.
        DependencyObject value = null;
        if (root is Thumb)
            return root;
        else
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                value = GetThumb(VisualTreeHelper.GetChild(root, i));
                if (value is Thumb)
                    return value;
            }
        }

        return value;
    }

    private void Slider_MouseEnter(object sender, MouseEventArgs e)
    {
        Slider slider = (Slider)sender;
        Thumb thumb = (Thumb)GetThumb(slider);
        // Each slider is unsubscribed after its first entry, so the thumb handler is attached once
        // and not stacked on every entry.
        thumb.MouseEnter += Thumb_MouseEnter;
        slider.MouseEnter -= Slider_MouseEnter;
    }

    private void Thumb_MouseEnter(object sender, MouseEventArgs e)
    {
        // Fires only when the button is already held as the cursor reaches the thumb and nothing
        // holds mouse capture; the synthetic MouseLeftButtonDown lets the Thumb handle it as a
        // fresh press and begin dragging.
        if ((e.LeftButton == MouseButtonState.Pressed) && (e.MouseDevice.Captured == null))
        {
            var args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left)
            {
                RoutedEvent = MouseLeftButtonDownEvent
            };
            (sender as Thumb)?.RaiseEvent(args);
        }
    }

    /// <summary>
    /// The sliders read and write settings_camera, not an instrument, so the argument is not used.
    /// </summary>
    public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
    {
        return;
    }

    /// <summary>
    /// Null toggles the current state; unlike IsParametrsVisible this does not notify
    /// UForm_Parametrs, which is how its SelectedParametrForm setter hides an outgoing form without
    /// re-entering itself.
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
