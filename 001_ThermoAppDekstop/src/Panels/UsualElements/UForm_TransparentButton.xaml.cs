/*
 * Transparent button user control exposing label, width, height and font size, all as string
 * dependency properties with empty defaults. Every wrapper setter writes the dependency property
 * and then raises PropertyChanged under the property's name. Changes made from code therefore
 * reach both dependency-property bindings and INotifyPropertyChanged listeners.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.UsualElements
{
    /// <summary>
    /// Interação lógica para UForm_TransparentButton.xam
    /// </summary>
    public partial class UForm_TransparentButton : UserControl, INotifyPropertyChanged
    {
        private static readonly DependencyProperty ButtonLabelProperty = DependencyProperty.Register("ButtonLabel", typeof(string), typeof(UForm_TransparentButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonWidthProperty = DependencyProperty.Register("ButtonWidth", typeof(string), typeof(UForm_TransparentButton), new PropertyMetadata(string.Empty));
        private static readonly DependencyProperty ButtonHeightProperty = DependencyProperty.Register("ButtonHeight", typeof(string), typeof(UForm_TransparentButton), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Font size here is a string, not the double used by the grey button. Values are passed as
        /// text such as "14", and whatever binds to the property does any conversion.
        /// </summary>
        private static readonly DependencyProperty ButtonFontSizeProperty = DependencyProperty.Register("ButtonFontSize", typeof(string), typeof(UForm_TransparentButton), new PropertyMetadata(string.Empty));

        public string ButtonLabel
        {
            get { return (string)GetValue(ButtonLabelProperty); }
            set
            {
                SetValue(ButtonLabelProperty, value);
                // A binding or style that sets the dependency property bypasses this setter, so no
                // PropertyChanged event is raised in that case.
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

        public string ButtonFontSize
        {
            get { return (string)GetValue(ButtonFontSizeProperty); }
            set
            {
                SetValue(ButtonFontSizeProperty, value);
                // The event fires on every assignment from code, even when the new text equals the
                // old one.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonFontSize)));
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        public UForm_TransparentButton()
        {
            InitializeComponent();
        }
    }
}
