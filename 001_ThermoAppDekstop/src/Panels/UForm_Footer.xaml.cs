/*
 * Footer panel code-behind exposing two boolean switches, each storing its flag and at once
 * restyling named XAML elements. Neither switch affects the other, and until a setter first runs
 * the visuals are whatever the markup declares, because the backing fields start false without the
 * setters being called.
 */
using System.Windows;
using System.Windows.Controls;

namespace ThermoAppDekstop.Panels
{
    public partial class UForm_Footer : UserControl
    {
        bool darkenMode = false;
        public bool DarkenMode
        {
            get
            {
                return darkenMode;
            }
            set
            {
                // Every assignment reapplies the visuals, even an unchanged value, and builds a
                // new brush each time. True shows DarkGrid with a grey border (RGB 115,115,115).
                // False hides DarkGrid and sets a white border.
                darkenMode = value;
                if (value)
                {
                    DarkGrid.Visibility = Visibility.Visible;
                    FooterBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(115, 115, 115));
                }
                else
                {
                    DarkGrid.Visibility = Visibility.Hidden;
                    FooterBorder.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
        }

        bool selectedForTutorial = false;
        public bool SelectedForTutorial
        {
            get
            {
                return selectedForTutorial;
            }
            set
            {
                selectedForTutorial = value;
                // Only the visibility of Border_SelectedForTutorial follows the flag. Hidden
                // rather than Collapsed keeps its layout space either way.
                if (value)
                    Border_SelectedForTutorial.Visibility = Visibility.Visible;
                else
                    Border_SelectedForTutorial.Visibility = Visibility.Hidden;
            }
        }

        public UForm_Footer()
        {
            InitializeComponent();
        }
    }
}
