/*
 * Hosts the main menu's seven buttons and applies menu-wide state to them. Setting DarkenMode or
 * SelectedForTutorial changes the menu's own overlay or border, then walks the MainMenu panel's
 * children and updates only those that are UForm_MainMenuButton. Labels are filled from the
 * localization resources at construction and again on every SettingsManager language change.
 * MakeAllButtonsUnselected returns every button to its unselected, enabled look.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ThermoAppDekstop.Panels.MainMenu
{
    /// <summary>
    /// Логика взаимодействия для UForm_MainMenu.xaml
    /// </summary>
    public partial class UForm_MainMenu : UserControl
    {
        private bool darkenMode = false;
        public bool DarkenMode
        {
            get { return darkenMode; }
            set
            {
                darkenMode = value;

                // Only direct children of the MainMenu panel are visited, and children that are
                // not UForm_MainMenuButton are skipped, so a button placed deeper in the tree
                // keeps its own darken state.
                foreach (var item in MainMenu.Children)
                {
                    if (item is UForm_MainMenuButton)
                    {
                        (item as UForm_MainMenuButton).DarkenMode = value;
                    }
                }

                // Hidden rather than Collapsed keeps the logo overlay's layout space in both
                // modes; dark mode uses a grey (115, 115, 115) border and light mode uses white.
                if (value)
                {
                    LogoDarkGrid.Visibility = System.Windows.Visibility.Visible;
                    MainBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(115, 115, 115));
                }
                else
                {
                    LogoDarkGrid.Visibility = System.Windows.Visibility.Hidden;
                    MainBorder.BorderBrush = new SolidColorBrush(Colors.White);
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

                // Whether the menu is being highlighted or cleared, every child button loses its
                // own tutorial highlight, so after this setter runs no button shows its highlight.
                foreach (var item in MainMenu.Children)
                {
                    if (item is UForm_MainMenuButton)
                    {
                        (item as UForm_MainMenuButton).SelectedForTutorial = false;
                    }
                }
            }
        }

        public UForm_MainMenu()
        {
            // Инициализация параметров подменю
            InitializeComponent();

            // Labels are set once before subscribing, so the menu shows the current language
            // immediately; the handler then runs again on each later change.
            UpdateLanguage();
            Services.SettingsManager.Instance.LanguageChanged += UpdateLanguage;
        }

        private void UpdateLanguage()
        {
            Button_Home.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Main;
            Button_Settings.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Settings;
            Button_Palettes.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Palettes;
            Button_Device.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Device;
            Button_Shop.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Shop;
            Button_Info.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Reference;
            Button_Support.ButtonLabel = ThermoAppDekstop.Resources.LocalizationResource.Support;
        }

        /// <summary>
        /// Установка кнопок для всего подменю не выбранными
        /// </summary>
        public void MakeAllButtonsUnselected()
        {
            // Each call restores the default brushes, swaps the icon path back to its White
            // variant and re-enables the button.
            Button_Home.MakeButtonUnselected();
            Button_Settings.MakeButtonUnselected();
            Button_Palettes.MakeButtonUnselected();
            Button_Device.MakeButtonUnselected();
            Button_Shop.MakeButtonUnselected();
            Button_Info.MakeButtonUnselected();
            Button_Support.MakeButtonUnselected();
        }
    }
}
