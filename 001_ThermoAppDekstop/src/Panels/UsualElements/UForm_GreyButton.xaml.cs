/*
 * Grey button user control following the same pattern as the black button, with a numeric font
 * size added. Label, width and height are string dependency properties and ButtonFontSize is a
 * double. Each wrapper setter calls SetValue first and then raises PropertyChanged under the
 * property's own name. This keeps dependency-property bindings and INotifyPropertyChanged
 * listeners in step whenever a value is set from code.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.UsualElements
{
    public partial class UForm_GreyButton : UserControl, INotifyPropertyChanged
    {
        private static readonly DependencyProperty ButtonLabelProperty = DependencyProperty.Register("ButtonLabel", typeof(string), typeof(UForm_GreyButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(string), typeof(UForm_GreyButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(string), typeof(UForm_GreyButton), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Unlike the string properties, the font size defaults to double.NaN rather than a number.
        /// Code reading it before it is set must handle NaN: for example, NaN compared with 12 is
        /// never equal, and NaN is not even equal to itself.
        /// </summary>
        private static readonly DependencyProperty ButtonFontSizeProperty = DependencyProperty.Register("ButtonFontSize", typeof(double), typeof(UForm_GreyButton), new PropertyMetadata(double.NaN));

        public string ButtonLabel
        {
            get { return (string)GetValue(ButtonLabelProperty); }
            set
            {
                SetValue(ButtonLabelProperty, value);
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
        public double ButtonFontSize
        {
            get { return (double)GetValue(ButtonFontSizeProperty); }
            set
            {
                // Setting through this wrapper raises PropertyChanged even when the value is
                // unchanged. A binding or style that writes the dependency property directly
                // raises no such event.
                SetValue(ButtonFontSizeProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonFontSize)));
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        public UForm_GreyButton()
        {
            InitializeComponent();
        }
    }
}
