using System;
using System.Collections.Immutable;
using System.Diagnostics.Tracing;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Panels.Home.Parametrs;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home;

/// <summary>
/// Interaction logic for UForm_Parametrs.xaml
/// </summary>
public partial class UForm_Parametrs : UserControl
{
    bool selectedForTutorial = false;
    public bool SelectedForTutorial 
    {
        get => selectedForTutorial;
        set
        {
            selectedForTutorial = value;
            if (value) Border_SelectedForTutorial.Visibility = Visibility.Visible;
            else Border_SelectedForTutorial.Visibility = Visibility.Hidden;
        }
    }

    IParametrsForm? selectedParametrForm;
    public IParametrsForm? SelectedParametrForm 
    {
        get => selectedParametrForm;
        set
        {
            // The outgoing form is hidden before the new one is stored, so exactly one form shows
            // at a time; a form chosen again stays shown.
            if (selectedParametrForm != null && selectedParametrForm != value) selectedParametrForm.ShowHide(false);
            // The panel opens or closes only when switching between "some form" and "no form";
            // swapping one form for another leaves the panel open.
            if ((selectedParametrForm != null && value == null) || (selectedParametrForm == null && value != null)) ShowHideParametrs(value != null);
            selectedParametrForm = value;
        }
    }

    public UForm_Parametrs()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Показывает или скрывает параметры
    /// </summary>
    public void ShowHideParametrs(bool? Show = null)
    {
        if (Show == null)
        {
            // Toggle mode treats any nonzero width as open, including a width that is still
            // animating.
            if (ActualWidth != 0) Show = false;
            else Show = true;
        }

        if (Show == false)
        {
            // Starting from ActualWidth lets a reversal mid-slide continue from the current width
            // instead of jumping.
            var anim = new System.Windows.Media.Animation.DoubleAnimation();
            anim.From = ActualWidth;
            anim.To = 0;
            anim.Duration = TimeSpan.FromSeconds(0.25);
            this.BeginAnimation(Grid.WidthProperty, anim);
        }
        else
        {
            var anim = new System.Windows.Media.Animation.DoubleAnimation();
            anim.From = ActualWidth;
            // Open width of the panel; the XAML starts it at width 0, i.e. closed.
            anim.To = 427.5;
            anim.Duration = TimeSpan.FromSeconds(0.25);
            this.BeginAnimation(Grid.WidthProperty, anim);
        }
    }
}
