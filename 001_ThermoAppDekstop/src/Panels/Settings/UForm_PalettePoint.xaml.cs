/*
 * Shows one palette point as a marker and keeps three copies of its data in step: the wrapped
 * TPalettePoint, a GradientStop for drawing, and the control's own properties. Setting Offset or
 * MarkerColor writes the same value into the stop and the wrapped point, and setting PalettePoint
 * pushes the point's position and colour back through those setters. IsChoosed only shows or hides
 * the check marker.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ThermoAppDekstop.Services;
using ThermoAppDekstop.Utilits;

namespace ThermoAppDekstop.Panels.Settings
{
    /// <summary>
    /// Логика взаимодействия для UForm_PalettePoint.xaml
    /// </summary>
    public partial class UForm_PalettePoint : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty CheckedMarkerVisibilityProperty =
            DependencyProperty.Register("CheckedMarkerVisibility", typeof(Visibility), typeof(UForm_PalettePoint),
            new PropertyMetadata(Visibility.Hidden)
            );
        /// <summary>
        /// The constructor always sets a brush built from the point's colour, so this default is
        /// replaced at once.
        /// </summary>
        public static readonly DependencyProperty MarkerColorProperty =
            DependencyProperty.Register("MarkerColor", typeof(SolidColorBrush), typeof(UForm_PalettePoint),
            new PropertyMetadata(new SolidColorBrush())
            );
        public Visibility CheckedMarkerVisibility
        {
            get { return (Visibility)GetValue(CheckedMarkerVisibilityProperty); }
            set
            {
                SetValue(CheckedMarkerVisibilityProperty, value);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CheckedMarkerVisibility"));
            }
        }
        public SolidColorBrush MarkerColor
        {
            get { return (SolidColorBrush)GetValue(MarkerColorProperty); }
            // Mirrors the brush colour into the gradient stop and the wrapped point; PalettePoint
            // must already be set, which its setter ensures by assigning the field first.
            set
            {
                SetValue(MarkerColorProperty, value);
                MarkerGradientStop.Color = value.Color;
                PalettePoint.PointColor = value.Color;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("MarkerColor"));
            }
        }
        private bool isChossed;
        public bool IsChoosed
        {
            get { return isChossed; }
            set
            {
                isChossed = value;
                if (isChossed)
                {
                    CheckedMarkerVisibility = Visibility.Visible;
                }
                else
                {
                    CheckedMarkerVisibility = Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Public stop that draws this point in a gradient; white at offset 0 until the constructor
        /// copies the point's values into it.
        /// </summary>
        public GradientStop MarkerGradientStop = new GradientStop(Colors.White, 0);
        public double offset;
        /// <summary>
        /// Moves the gradient stop and the wrapped point to the same position; writing the public
        /// field offset directly updates neither.
        /// </summary>
        public double Offset
        {
            get { return offset; }
            set
            {
                offset = value;
                MarkerGradientStop.Offset = value;
                PalettePoint.PointPosition = value;

            }
        }

        private TPalettePoint palettePoint;
        /// <summary>
        /// The field is assigned before Offset and MarkerColor because those setters write into
        /// PalettePoint, so they update the new point, with its own position and colour, rather
        /// than the old one or none.
        /// </summary>
        public TPalettePoint PalettePoint
        {
            get { return palettePoint; }
            set {
                palettePoint = value;
                Offset = value.PointPosition;
                MarkerColor = new SolidColorBrush(value.PointColor);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public UForm_PalettePoint(TPalettePoint PalettePoint)
        {
            InitializeComponent();
            this.PalettePoint = PalettePoint;
        }
        /// <summary>
        /// Raises PropertyChanged with the calling member's name when none is given.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
