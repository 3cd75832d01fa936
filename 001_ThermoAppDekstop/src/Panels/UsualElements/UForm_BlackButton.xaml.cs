/*
 * Black button user control whose label, width and height are string dependency properties, so
 * XAML can set or bind them by name even though the registration fields are private. Each CLR
 * wrapper writes through SetValue and then raises PropertyChanged, so listeners that use the
 * control as an INotifyPropertyChanged source also refresh.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.UsualElements
{
    public partial class UForm_BlackButton : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// All three default to an empty string. Width and height are kept as text, not numbers, so
        /// any conversion happens wherever the markup uses them.
        /// </summary>
        private static readonly DependencyProperty ButtonLabelProperty = DependencyProperty.Register("ButtonLabel", typeof(string), typeof(UForm_BlackButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(string), typeof(UForm_BlackButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(string), typeof(UForm_BlackButton), new PropertyMetadata(string.Empty));

        public string ButtonLabel
        {
            get { return (string)GetValue(ButtonLabelProperty); }
            set
            {
                SetValue(ButtonLabelProperty, value);
                // Values applied by XAML attributes, bindings or styles go straight to SetValue
                // and skip this wrapper, so PropertyChanged fires only for assignments made from
                // code.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonLabel)));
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
        public event PropertyChangedEventHandler? PropertyChanged;

        public UForm_BlackButton()
        {
            InitializeComponent();
        }
    }
}
