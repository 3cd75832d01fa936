/*
 * A settings button control whose image path and label are dependency properties, both empty by
 * default, so XAML can bind them; setting either through its wrapper also raises PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.Settings
{
    /// <summary>
    /// Логика взаимодействия для UForm_SettingsButton.xaml
    /// </summary>
    public partial class UForm_SettingsButton : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ImagePathProperty =
           DependencyProperty.Register("ImagePath", typeof(string), typeof(UForm_SettingsButton),
           new PropertyMetadata(string.Empty)
           );

        /// <summary>
        /// PropertyChanged fires only through this wrapper; values set by SetValue or a binding
        /// skip it.
        /// </summary>
        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set
            {
                SetValue(ImagePathProperty, value);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ImagePath"));
            }
        }
        public static readonly DependencyProperty ButtonLabelProperty =
           DependencyProperty.Register("ButtonLabel", typeof(string), typeof(UForm_SettingsButton),
           new PropertyMetadata(string.Empty)
           );
        public string ButtonLabel
        {
            get { return (string)GetValue(ButtonLabelProperty); }
            set
            {
                SetValue(ButtonLabelProperty, value);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ButtonLabel"));
            }
        }

        /// <summary>
        /// Raised by the two property wrappers with the matching property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public UForm_SettingsButton()
        {
            InitializeComponent();
        }
    }
}
