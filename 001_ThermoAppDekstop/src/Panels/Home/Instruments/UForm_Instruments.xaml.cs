/*
 * Hosts the instrument button menu. At construction it attaches a region, line or point instrument
 * object to four buttons and leaves every button in InstrumentMenu unchecked. Its two flags pass
 * visual state down to those buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels.Home.Instruments
{
    public partial class UForm_Instruments : UserControl
    {
        private bool darkenMode = false;
        private bool selectedForTutorial = false;

        public UForm_Instruments()
        {
            InitializeComponent();
            // Each button carries a new instance of the instrument it stands for.
            Button_Rectangle.InstrumentOnFrameType = new InstrumentsOnFrame.UForm_RectangleRegion();
            Button_Circle.InstrumentOnFrameType = new InstrumentsOnFrame.UForm_CircleRegion();
            Button_Line.InstrumentOnFrameType = new InstrumentsOnFrame.UForm_TemperatureLine();
            Button_Point.InstrumentOnFrameType = new InstrumentsOnFrame.UForm_TemperaturePoint();
            // This runs after InitializeComponent so the XAML children exist. Unchecking also
            // swaps each button's image to its unchecked one, and children of other types are
            // skipped.
            foreach (var item in InstrumentMenu.Children)
            {
                if (item is UForm_InstrumentsButton)
                    (item as UForm_InstrumentsButton).IsChecked = false;
            }
        }

        public bool DarkenMode 
        { 
            get => darkenMode;
            set
            {
                darkenMode = value;
                // Dims or undims every menu button together with the panel.
                foreach (var item in InstrumentMenu.Children)
                {
                    if (item is UForm_InstrumentsButton)
                       (item as UForm_InstrumentsButton).DarkenMode = value;
                }
            }
        }

        public bool SelectedForTutorial
        {
            get => selectedForTutorial;
            set
            {
                // Only the panel's own border shows the highlight. Each child button's highlight
                // is cleared whether the value is true or false.
                selectedForTutorial = value;
                if (value)
                    Border_SelectedForTutorial.Visibility = Visibility.Visible;
                else
                    Border_SelectedForTutorial.Visibility = Visibility.Hidden;
                foreach (var item in InstrumentMenu.Children)
                {
                    if (item is UForm_InstrumentsButton)
                    {
                        (item as UForm_InstrumentsButton).SelectedForTutorial = false;
                    }
                }
            }
        }
    }
}
