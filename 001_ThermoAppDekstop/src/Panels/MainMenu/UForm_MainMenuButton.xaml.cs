/*
 * Draws one main-menu entry whose label, background, label brush and icon path are dependency
 * properties that XAML can bind to, with the CLR setters also raising PropertyChanged.
 * MakeButtonSelected and MakeButtonUnselected act as the state switch: they pull brushes from
 * application resources by key, flip the icon path between its White and Black variants, and
 * disable the selected button so it cannot be clicked again. DarkenMode and SelectedForTutorial
 * only toggle overlay elements and are set by the parent menu.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThermoAppDekstop.Panels.MainMenu
{
    /// <summary>
    /// Логика взаимодействия для UForm_MainMenuButton.xaml
    /// </summary>
    public partial class UForm_MainMenuButton : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults apply to all instances: the string defaults are empty, and each brush default
        /// is one SolidColorBrush object used by every button until a value is assigned.
        /// </summary>
        public static readonly DependencyProperty ButtonLabelProperty =
            DependencyProperty.Register(nameof(ButtonLabel), typeof(string), typeof(UForm_MainMenuButton), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Button_BackgroundProperty =
            DependencyProperty.Register(nameof(Button_Background), typeof(SolidColorBrush), typeof(UForm_MainMenuButton), new PropertyMetadata(new SolidColorBrush()));
        public static readonly DependencyProperty Button_LabelBrushProperty =
            DependencyProperty.Register(nameof(Button_LabelBrush), typeof(SolidColorBrush), typeof(UForm_MainMenuButton), new PropertyMetadata(new SolidColorBrush()));
        public static readonly DependencyProperty ImagePathProperty =
            DependencyProperty.Register(nameof(ImagePath), typeof(string), typeof(UForm_MainMenuButton), new PropertyMetadata(string.Empty));

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// PropertyChanged fires only when the value goes through this wrapper; values set from
        /// XAML or bindings go straight to the dependency property and raise no event here.
        /// </summary>
        public string ButtonLabel
        {
            get { return (string)GetValue(ButtonLabelProperty); }
            set
            {
                SetValue(ButtonLabelProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ButtonLabel)));
            }
        }

        public SolidColorBrush Button_Background
        {
            get { return (SolidColorBrush)GetValue(Button_BackgroundProperty); }
            set
            {
                SetValue(Button_BackgroundProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Button_Background)));
            }
        }

        public SolidColorBrush Button_LabelBrush
        {
            get { return (SolidColorBrush)GetValue(Button_LabelBrushProperty); }
            set
            {
                SetValue(Button_LabelBrushProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Button_LabelBrush)));
            }
        }

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set
            {
                SetValue(ImagePathProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImagePath)));
            }
        }

        private bool darkenMode = false;
        public bool DarkenMode
        {
            get { return darkenMode; }
            set
            {
                darkenMode = value;

                if (value)
                {
                    // Hidden keeps the DarkGrid overlay's layout space while it is not shown.
                    DarkGrid.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    DarkGrid.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private bool selectedForTutorial = false;
        public bool SelectedForTutorial
        {
            get { return selectedForTutorial; }
            set
            {
                selectedForTutorial = value;

                if (value)
                {
                    Border_SelectedForTutorial.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Border_SelectedForTutorial.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        public UForm_MainMenuButton()
        {
            // Инициализация параметров подменю
            InitializeComponent();
        }

        /// <summary>
        /// Установка кнопки выбранной
        /// </summary>
        public void MakeButtonSelected()
        {
            // The resource under this key must be a SolidColorBrush, or the cast throws.
            Button_Background = (SolidColorBrush)System.Windows.Application.Current.Resources["SelectedMode"];
            // Replace swaps every occurrence, so an icon path such as Icons/HomeWhite.png becomes
            // Icons/HomeBlack.png, and an empty path stays empty.
            ImagePath = ImagePath.Replace("White", "Black");
            Button_LabelBrush = (SolidColorBrush)System.Windows.Application.Current.Resources["MainMenuSelectedText"];

            // Disabling the control blocks input to it, so the selected entry cannot be activated
            // again until MakeButtonUnselected re-enables it.
            IsEnabled = false;
        }

        /// <summary>
        /// Установка кнопки не выбранной
        /// </summary>
        public void MakeButtonUnselected()
        {
            Button_Background = (SolidColorBrush)System.Windows.Application.Current.Resources["MainMenuBackGround"];
            // This reverses the selected state: Black becomes White in the path, and the default
            // menu background and text brushes come back.
            ImagePath = ImagePath.Replace("Black", "White");
            Button_LabelBrush = (SolidColorBrush)System.Windows.Application.Current.Resources["TextColor"];

            IsEnabled = true;
        }
    }
}
