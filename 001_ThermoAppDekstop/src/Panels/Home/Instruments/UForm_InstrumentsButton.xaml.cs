/*
 * A user control that wraps an inner button with a swappable image. IsChecked picks the checked or
 * unchecked image and writes it into ImageOnButton, whose setter stores it in a dependency
 * property and raises PropertyChanged. Clicks on the inner button are raised again as this
 * control's Click event. DarkenMode and SelectedForTutorial show or hide overlay elements.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThermoAppDekstop.Panels.Home.Instruments
{
    public partial class UForm_InstrumentsButton : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// It is registered as a dependency property so XAML can bind the image. No default
        /// metadata is given, so the value starts as null.
        /// </summary>
        private static readonly DependencyProperty ImageOnButtonProperty = DependencyProperty.Register(
            nameof(ImageOnButton), typeof(ImageSource), typeof(UForm_InstrumentsButton));

        public event RoutedEventHandler Click;
        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource ImageOnButton
        {
            get { return (ImageSource)GetValue(ImageOnButtonProperty); }
            set
            {
                SetValue(ImageOnButtonProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImageOnButton))); //события в wpf, get, уведомлять снаружи,  элемент изменился, подписываемся по имени, и нужно использовать это при set
            }
        }

        public ImageSource ImagePathChecked { get; set; }
        public ImageSource ImagePathUnChecked { get; set; }
        /// <summary>
        /// Writing this field directly skips the image swap that IsChecked performs.
        /// </summary>
        public bool isChecked = false;
        private bool darkenMode = false;
        private bool selectedForTutorial = false;
        /// <summary>
        /// Stays null until a container assigns it. UForm_Instruments sets it for its four buttons.
        /// </summary>
        public InstrumentsOnFrame.IInstrumentOnFrame InstrumentOnFrameType = null;

        public bool IsChecked
        {
            get => isChecked; 
            set
            {
                isChecked = value;
                // If the chosen image property was never set, ImageOnButton becomes null.
                if (value)
                    ImageOnButton = ImagePathChecked;
                else
                    ImageOnButton = ImagePathUnChecked;
            }
        }

        public UForm_InstrumentsButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards the inner button's click with this control as the sender, so handlers receive
        /// the UForm_InstrumentsButton rather than the inner button.
        /// </summary>
        private void ButtonInUC_Click(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(this, e);
        }

        public bool DarkenMode
        {
            get => darkenMode;
            set
            {
                darkenMode = value;
                // Hidden keeps the overlay's layout space, so toggling it does not shift the other
                // elements.
                if (value)
                    DarkGrid.Visibility = Visibility.Visible;
                else
                    DarkGrid.Visibility = Visibility.Hidden;
            }
        }

        public bool SelectedForTutorial
        {
            get => selectedForTutorial;
            set
            {
                selectedForTutorial = value;
                if (value)
                    Border_SelectedForTutorial.Visibility = Visibility.Visible;
                else
                    Border_SelectedForTutorial.Visibility = Visibility.Hidden;
            }
        }
    }
}
