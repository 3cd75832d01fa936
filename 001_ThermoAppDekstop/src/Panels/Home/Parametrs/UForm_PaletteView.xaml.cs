/*
 * A palette tile: it holds a TPalette together with a label and a preview image kept in dependency
 * properties, and raises PropertyChanged when either value is set through its property wrapper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    /// <summary>
    /// Логика взаимодействия для UForm_PaletteView.xaml
    /// </summary>
    public partial class UForm_PaletteView : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Label defaults to an empty string and the image to null until the constructor sets them.
        /// </summary>
        private static readonly DependencyProperty PaletteLabelProperty =
            DependencyProperty.Register("PaletteLabel", typeof(string), typeof(UForm_PaletteView), new PropertyMetadata(string.Empty));

        private static readonly DependencyProperty PaletteImageSourceProperty =
            DependencyProperty.Register("PaletteImageSource", typeof(ImageSource), typeof(UForm_PaletteView), new PropertyMetadata(null));

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        public TPalette Palette;
        /// <summary>
        /// Only this wrapper raises PropertyChanged; a value set directly with SetValue on the
        /// dependency property sends no notification.
        /// </summary>
        public string PaletteLabel
        {
            get => (string)GetValue(PaletteLabelProperty);
            set
            {
                SetValue(PaletteLabelProperty, value);
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(PaletteLabel)));
            }
        }
        public ImageSource PaletteImageSource
        {
            get => (ImageSource)GetValue(PaletteImageSourceProperty);
            set
            {
                SetValue(PaletteImageSourceProperty, value);
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(PaletteImageSource)));
            }
        }

        /// <summary>
        /// Label and image are set after InitializeComponent, through the wrappers, so the
        /// dependency properties hold them once the view exists.
        /// </summary>
        public UForm_PaletteView(string PaletteLabel, ImageSource PaletteImageSource, TPalette Palette)
        {
            InitializeComponent();

            this.PaletteLabel = PaletteLabel;
            this.PaletteImageSource = PaletteImageSource;
            this.Palette= Palette;
        }
    }
}
