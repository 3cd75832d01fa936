/*
 * Transparent square icon button control holding an image path, button size, image size and corner
 * radius, each as a string dependency property with an empty default. Wrappers write with SetValue
 * and then raise PropertyChanged, like the other button controls. The values are plain text, and
 * any parsing into lengths, radii or image sources happens where the markup binds them. Unlike the
 * grey square button, it supplies no size default, so an instance without an explicit width and
 * height gets empty strings for both.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.UsualElements
{
    public partial class UForm_TransparentSquareButton : UserControl, INotifyPropertyChanged
    {
        private static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(UForm_TransparentSquareButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(string), typeof(UForm_TransparentSquareButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(string), typeof(UForm_TransparentSquareButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(string), typeof(UForm_TransparentSquareButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(string), typeof(UForm_TransparentSquareButton), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The corner radius is also stored as text. Which formats it accepts depends on the
        /// binding that reads it, so a value such as "5" has meaning only there.
        /// </summary>
        private static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(string), typeof(UForm_TransparentSquareButton), new PropertyMetadata(string.Empty));

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set
            {
                SetValue(ImagePathProperty, value);
                // Assignments through XAML attributes, bindings or styles call SetValue directly,
                // skip this wrapper and raise no PropertyChanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImagePath)));
            }
        }
        public string ButtonWidth
        {
            get { return (string)GetValue(ButtonWidthProperty); }
            set
            {
                SetValue(ButtonWidthProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonWidth)));
            }
        }
        public string ButtonHeight
        {
            get { return (string)GetValue(ButtonHeightProperty); }
            set
            {
                SetValue(ButtonHeightProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonHeight)));
            }
        }
        public string ImageWidth
        {
            get { return (string)GetValue(ImageWidthProperty); }
            set
            {
                SetValue(ImageWidthProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageWidth)));
            }
        }
        public string ImageHeight
        {
            get { return (string)GetValue(ImageHeightProperty); }
            set
            {
                SetValue(ImageHeightProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageHeight)));
            }
        }
        public string CornerRadius
        {
            get { return (string)GetValue(CornerRadiusProperty); }
            set
            {
                SetValue(CornerRadiusProperty, value);
                // Using nameof keeps the event's property name matched to the property if it is
                // renamed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CornerRadius)));
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        public UForm_TransparentSquareButton()
        {
            InitializeComponent();
        }
    }
}
