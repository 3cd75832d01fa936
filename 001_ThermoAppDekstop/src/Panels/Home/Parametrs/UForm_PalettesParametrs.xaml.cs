/*
 * Lists the saved palettes as tiles and lets the user pick one. Showing the form through
 * IsParametrsVisible reloads the palettes from settings and rebuilds the tiles, checking the one
 * whose name matches the current camera palette. Checking a tile unchecks every other tile and
 * stores its palette in the camera settings. UpdateImageSource replaces the tile previews in order
 * from a set of streams, but only when there is one stream per tile.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    /// <summary>
    /// Логика взаимодействия для UForm_PalettesParametrs.xaml
    /// </summary>
    public partial class UForm_PalettesParametrs : UserControl, IParametrsForm
    {
        /// <summary>
        /// Replaced on each SetPalletes call with whatever the settings load.
        /// </summary>
        private TPalette[] PalettesList;

        private bool isParametrsVisible;
        /// <summary>
        /// Every show rebuilds the tiles from settings, so palettes added since the last show
        /// appear; ShowHide changes visibility without rebuilding.
        /// </summary>
        public bool IsParametrsVisible
        {
            get => isParametrsVisible;
            set
            {
                isParametrsVisible = value;
                if (isParametrsVisible)
                {
                    SetPalletes();

                    Visibility = Visibility.Visible;
                    (((Grid)Parent).Parent as UForm_Parametrs).SelectedParametrForm = this;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                    (((Grid)Parent).Parent as UForm_Parametrs).SelectedParametrForm = null;
                }
                IsEnabled = value;
            }
        }

        public UForm_PalettesParametrs()
        {
            InitializeComponent();

            UpdateLanguage();

            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
        }

        /// <summary>
        /// Keeps the choice exclusive: sender is the tile's inner button, and every other tile's
        /// button is set unchecked. Only the Checked event is handled, so these unchecks do not
        /// re-enter this method. Every child of the panel is cast to UForm_PaletteView, which
        /// SetPalletes ensures.
        /// </summary>
        public void PaletteView_Checked(object sender, EventArgs e)
        {
            UForm_PaletteView? SelectedPaletteView = null;

            foreach (UForm_PaletteView PaletteView in WrapPanel_PalettesList.Children)
            {
                if (sender == PaletteView.ButtonInUC)
                {
                    SelectedPaletteView = PaletteView;
                    continue;
                }
                else
                {
                    PaletteView.ButtonInUC.IsChecked = false;
                }
            }
            if (SelectedPaletteView != null)
            {
                SettingsManager.Instance.settings_camera.SelectedPalette = SelectedPaletteView.Palette;
            }
        }

        private void UpdateLanguage()
        {
            List_palettes.Text = LocalizationResource.List_palettes + ":";
        }

        /// <summary>
        /// A tile's initial check is set before its Checked handler is attached, so building the
        /// list does not write the selection back to settings. Tiles match the current palette by
        /// name only, so palettes sharing that name would all start checked.
        /// </summary>
        public void SetPalletes()
        {
            PalettesList = SettingsManager.Instance.settings.LoadPalletes();
            WrapPanel_PalettesList.Children.Clear();

            foreach (TPalette palette in PalettesList)
            {
                UForm_PaletteView PaletteVariant = new UForm_PaletteView(palette.PalletName, palette.ImageSource, palette);
                if (palette.PalletName == SettingsManager.Instance.settings_camera.SelectedPalette.PalletName)
                {
                    PaletteVariant.ButtonInUC.IsChecked = true;
                }


                PaletteVariant.ButtonInUC.Checked += PaletteView_Checked;
                WrapPanel_PalettesList.Children.Add(PaletteVariant);
            }
        }

        public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
        {

        }

        /// <summary>
        /// Stream i goes to the i-th tile in panel order. With no tiles, or a count that differs
        /// from the stream count, nothing changes. ToArray copies the whole stream whatever its
        /// Position, and each BitmapImage reads from its own new stream.
        /// </summary>
        public void UpdateImageSource(MemoryStream[] memoryStreams)
        {
            int i = 0;

            if (WrapPanel_PalettesList.Children.Count > 0)
            {
                if (WrapPanel_PalettesList.Children.Count != memoryStreams.Length)
                {
                    return;
                }

                foreach (UForm_PaletteView PaletteView in WrapPanel_PalettesList.Children)
                {
                    BitmapImage Image = new BitmapImage();
                    Image.BeginInit();
                    Image.StreamSource = new MemoryStream(memoryStreams[i].ToArray());
                    Image.EndInit();
                    PaletteView.PaletteImageSource = Image;
                    i++;
                }
            }
        }

        /// <summary>
        /// A null argument toggles the current state; unlike the IsParametrsVisible setter, it
        /// neither reloads the palettes nor changes the parent's selected form.
        /// </summary>
        public void ShowHide(bool? Show = null)
        {
            // Определяет, надо ли отображать или скрывать объект.
            // Если параметр установлен в NULL, то инвертирует значение
            if (Show == null)
            {
                if (isParametrsVisible)
                {
                    Show = false;
                }
                else
                {
                    Show = true;
                }
            }

            if (Show == true)
            {
                isParametrsVisible = true;
                Visibility = Visibility.Visible;
                IsEnabled = true;
            }
            else
            {
                isParametrsVisible = false;
                Visibility = Visibility.Collapsed;
                IsEnabled = false;
            }
        }
    }
}
