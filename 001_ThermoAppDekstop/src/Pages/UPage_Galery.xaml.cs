/*
 * Shows a WPF gallery page of image tiles in a wrap panel and lets the user select tiles and then
 * delete them, copy their files to the clipboard or save copies into a folder. The constructor
 * fills the panel, then wires button and checkbox events, then makes the page its own data context
 * so bindings can reach ChosenFileCount. The Checked and Unchecked handlers keep that count and
 * remember the last checked tile, which anchors shift-click range selection. The toolbar handlers
 * switch the page between browsing and selecting by toggling checkbox state, checkbox enabling and
 * button visibility.
 */
using Microsoft.Win32;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ThermoAppDekstop.Panels.Galery;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Pages
{
    public partial class UPage_Galery : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing field for ChosenFileCount; it is changed one step at a time by the handlers,
        /// never recounted from the tiles.
        /// </summary>
        private int сhosenImageCount;
        /// <summary>
        /// Anchor for shift-click ranges: the tile checked most recently, or null once that tile is
        /// unchecked.
        /// </summary>
        private object PreviousCheckedGaleryMediaMaterial;

        public int ChosenFileCount
        {
            get => сhosenImageCount;
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                сhosenImageCount = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ChosenFileCount)));
            }
        }
        public UPage_Galery()
        {
            InitializeComponent();

            UpdateLanguage();

            // Fifteen tiles in total: the same five sample images, added three times, with paths
            // built from the application base directory.
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/WhiteHot.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/BlackHot.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Iron.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Rainbow.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Arctic.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/WhiteHot.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/BlackHot.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Iron.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Rainbow.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Arctic.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/WhiteHot.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/BlackHot.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Iron.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Rainbow.png"));
            GaleryWrapPanel.Children.Add(new UForm_GaleryFile(AppDomain.CurrentDomain.BaseDirectory + "/Resources/CameraExamples/Arctic.png"));

            // Must run after the tiles are added, because MakeEvents hooks checkbox handlers only
            // on the children present at that moment.
            MakeEvents();


            // Lets XAML bindings on this page resolve against ChosenFileCount.
            DataContext = this;
        }
        void MakeEvents()
        {
            // Relabels the page whenever the shared settings report a language change.
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;

            Button_Choose.ButtonInUC.Click += Button_Choose_Click;
            Button_ChooseAll.ButtonInUC.Click += Button_ChooseAll_Click;
            Button_Cancel.ButtonInUC.Click += Button_Cancel_Click;
            Button_DeleteChosen.ButtonInUC.Click += Button_DeleteChosen_Click;
            Button_CopyChosen.ButtonInUC.Click += Button_CopyChosen_Click;
            Button_SaveChosen.ButtonInUC.Click += Button_SaveChosen_Click;

            for (int i = 0; i < GaleryWrapPanel.Children.Count; i++)
            {
                // A hard cast, so every child of the panel must be a UForm_GaleryFile.
                UForm_GaleryFile file = (UForm_GaleryFile)GaleryWrapPanel.Children[i];
                file.ButtonInUC.Checked += CheckBox_Checked;
                file.ButtonInUC.Unchecked += CheckBox_Unchecked;
            }
        }
        public void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Finds the tile from its toggle button: the button's parent Grid has the tile as its
            // parent.
            UForm_GaleryFile clickedFile = (UForm_GaleryFile)((sender as System.Windows.Controls.Primitives.ToggleButton).Parent as Grid).Parent;

            // Matches only when Shift is the sole modifier held, so Ctrl+Shift gives a plain
            // single selection.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                int clickedIndex = GaleryWrapPanel.Children.IndexOf(clickedFile);
                int previousIndex = GaleryWrapPanel.Children.IndexOf(PreviousCheckedGaleryMediaMaterial as UForm_GaleryFile); // Индекс ранее отмеченного элемента

                // Определяем диапазон элементов между предыдущим и текущим индексами
                int startIndex = Math.Min(clickedIndex, previousIndex);
                int endIndex = Math.Max(clickedIndex, previousIndex);

                // Отмечаем все элементы в этом диапазоне, которые находятся между начальным и конечным индексами
                for (int i = startIndex + 1; i < endIndex; i++)
                {
                    UForm_GaleryFile file = (UForm_GaleryFile)GaleryWrapPanel.Children[i];
                    if (file.ButtonInUC.IsChecked == false)
                    {
                        // Setting IsChecked raises this handler again for that tile, so each
                        // filled tile adds its own increment to ChosenFileCount.
                        file.ButtonInUC.IsChecked = true;
                    }
                }
            }

            // One increment per Checked event, which keeps the count equal to the number of
            // checked tiles.
            ChosenFileCount++;



            // Обновляем ссылку на последний отмеченный элемент
            PreviousCheckedGaleryMediaMaterial = clickedFile;
        }
        public void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            UForm_GaleryFile clickedFile = (UForm_GaleryFile)((sender as System.Windows.Controls.Primitives.ToggleButton).Parent as Grid).Parent;
            ChosenFileCount--;
            // Drops the anchor so a later shift-click does not start a range from a tile that is
            // no longer checked.
            if (PreviousCheckedGaleryMediaMaterial == clickedFile)
            {
                PreviousCheckedGaleryMediaMaterial = null;
            }
        }

        private void Button_Cancel_Click(object sender, EventArgs e)
        {
            // Unchecking runs before disabling, and each uncheck fires CheckBox_Unchecked, so the
            // count falls back as the selection clears.
            MakeAllCheckboxChosen(false);
            ChangeAllImageEnable(false);
            Button_Choose.Visibility = Visibility.Visible;
            Button_ChooseAll.Visibility = Visibility.Visible;
            Button_Cancel.Visibility = Visibility.Collapsed;

            GaleryInstruments.Visibility = Visibility.Collapsed;
        }

        private void Button_ChooseAll_Click(object sender, EventArgs e)
        {
            // Every tile not yet checked fires CheckBox_Checked, so the count rises by the number
            // of newly checked tiles.
            MakeAllCheckboxChosen(true);
            ChangeAllImageEnable(true);
            Button_Choose.Visibility = Visibility.Collapsed;
            Button_ChooseAll.Visibility = Visibility.Collapsed;
            Button_Cancel.Visibility = Visibility.Visible;

            GaleryInstruments.Visibility = Visibility.Visible;
        }

        private void Button_Choose_Click(object sender, EventArgs e)
        {
            // Starts a manual selection from an empty state, with the checkboxes enabled for
            // clicking.
            MakeAllCheckboxChosen(false);
            ChangeAllImageEnable(true);
            Button_Choose.Visibility = Visibility.Collapsed;
            Button_ChooseAll.Visibility = Visibility.Collapsed;
            Button_Cancel.Visibility = Visibility.Visible;

            GaleryInstruments.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only tiles whose state actually changes fire Checked or Unchecked, so ChosenFileCount is
        /// updated through those handlers rather than here.
        /// </summary>
        private void MakeAllCheckboxChosen(bool Flag)
        {
            for (int i = 0; i < GaleryWrapPanel.Children.Count; i++)
            {

                ((UForm_GaleryFile)GaleryWrapPanel.Children[i]).ButtonInUC.IsChecked = Flag;
            }
        }

        /// <summary>
        /// Controls whether the user can click each tile's checkbox at all.
        /// </summary>
        private void ChangeAllImageEnable(bool Flag)
        {
            for (int i = 0; i < GaleryWrapPanel.Children.Count; i++)
            {

                ((UForm_GaleryFile)GaleryWrapPanel.Children[i]).ButtonInUC.IsEnabled = Flag;
            }
        }

        private void UpdateLanguage()
        {
            Title.Text = LocalizationResource.Gallery;

            Button_Choose.ButtonLabel = LocalizationResource.Select;
            // Puts the label on two lines, with the second line indented by four spaces.
            Button_ChooseAll.ButtonLabel = LocalizationResource.Select + "\n" + "    " + LocalizationResource.All;
            Button_Cancel.ButtonLabel = LocalizationResource.Cancel;


            Label_ObjectsChosen.Content = LocalizationResource.Objects_select + ": ";
        }

        public void Button_DeleteChosen_Click(object setter, RoutedEventArgs e)
        {
            // Walks from the last child to the first, so that if disposing a tile takes it out of
            // Children, the indexes still to visit stay valid.
            for (int i = GaleryWrapPanel.Children.Count - 1; i >= 0; i--)
            {
                if (GaleryWrapPanel.Children[i] is UForm_GaleryFile)
                {
                    UForm_GaleryFile file = (UForm_GaleryFile)GaleryWrapPanel.Children[i];

                    if (file.ButtonInUC.IsChecked == true)
                    {
                        file.Dispose();
                        // Lowered here directly rather than through CheckBox_Unchecked, since the
                        // tile is not unchecked.
                        ChosenFileCount--;
                    }
                }
            }
        }

        public void Button_CopyChosen_Click(object setter, RoutedEventArgs e)
        {
            // Cleared first, so with nothing selected the clipboard is left empty.
            System.Windows.Clipboard.Clear();
            StringCollection files = new StringCollection();
            foreach (var child in GaleryWrapPanel.Children)
            {
                if (child is UForm_GaleryFile)
                {
                    UForm_GaleryFile file = child as UForm_GaleryFile;

                    if (file.ButtonInUC.IsChecked == true)
                    {
                        files.Add(file.FilePath);
                    }
                }
            }
            // Sets a file drop list only when at least one path was collected.
            if (files.Count > 0) System.Windows.Clipboard.SetFileDropList(files);
        }

        public void Button_SaveChosen_Click(object setter, RoutedEventArgs e)
        {
            // Lets the user pick a single destination folder for copies of the checked files.
            var dialog = new Microsoft.Win32.OpenFolderDialog();
            dialog.Multiselect = false;
            dialog.Title = LocalizationResource.SelectFolder;
            // True when the stored SaveTo folder exists; only when it is missing does the chosen
            // folder become the new SaveTo value.
            bool Flag = false;
            if (Path.Exists(SettingsManager.Instance.settings.SaveTo))
            {
                dialog.InitialDirectory = SettingsManager.Instance.settings.SaveTo;
                Flag = true;
            }
            var result = dialog.ShowDialog();
            if (result == true)
            {
                if (!Flag)
                {
                    SettingsManager.Instance.settings.SaveTo = dialog.FolderName;
                }
                string SavePath = dialog.FolderName;
                foreach (var child in GaleryWrapPanel.Children)
                {
                    if (child is UForm_GaleryFile)
                    {
                        UForm_GaleryFile file = child as UForm_GaleryFile;

                        if (file.ButtonInUC.IsChecked == true)
                        {
                            // On a name clash, numbered names are tried from 1 upward; saving all
                            // three Iron tiles into an empty folder writes Iron.png, Iron(1).png
                            // and Iron(2).png.
                            string finalpath = SavePath + "\\" + file.FileName;
                            if (File.Exists(finalpath))
                            {
                                string name = Path.GetFileNameWithoutExtension(file.FileName);
                                string extension = Path.GetExtension(file.FileName);
                                int count = 1;
                                do
                                {
                                    finalpath = SavePath + "\\" + name + "(" + count.ToString() + ")" + extension;
                                    count++;
                                } while (File.Exists(finalpath));
                            }
                            // Copies without the overwrite flag, to a path that was just found not
                            // to exist.
                            File.Copy(file.FilePath, finalpath);
                        }
                    }
                }
            }
        }
    }
}
