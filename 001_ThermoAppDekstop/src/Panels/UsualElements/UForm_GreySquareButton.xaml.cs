/*
 * Square grey icon button control holding an image path and the button and image dimensions as
 * string dependency properties for its XAML to consume. Each CLR setter stores the value with
 * SetValue and only then raises PropertyChanged, so a handler that reads the property sees the new
 * value. Only the button size has a non-empty default, which makes the button 40 by 40 when a
 * caller sets nothing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.UsualElements
{
    /// <summary>
    /// Interação lógica para UForm_GreySquareButton.xam
    /// </summary>
    public partial class UForm_GreySquareButton : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The image path is kept as plain text and is empty by default. Turning it into an image
        /// source is left to the markup that binds to it.
        /// </summary>
        private static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(UForm_GreySquareButton), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Width and height both default to the string "40", so an instance with no explicit size
        /// is square. Setting only one side breaks that symmetry, for example a width of "60" gives
        /// a 60 by 40 button.
        /// </summary>
        private static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(string), typeof(UForm_GreySquareButton), new PropertyMetadata("40"));
        private static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(string), typeof(UForm_GreySquareButton), new PropertyMetadata("40"));
        /// <summary>
        /// Image dimensions default to empty text, unlike the button's own size.
        /// </summary>
        private static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(string), typeof(UForm_GreySquareButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(string), typeof(UForm_GreySquareButton), new PropertyMetadata(string.Empty));

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set
            {
                SetValue(ImagePathProperty, value);
                // Writes from XAML or bindings go to the dependency property directly and skip
                // this notification, which runs only for assignments made in code.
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

        public event PropertyChangedEventHandler? PropertyChanged;

        public UForm_GreySquareButton()
        {
            InitializeComponent();
        }
    }
}
