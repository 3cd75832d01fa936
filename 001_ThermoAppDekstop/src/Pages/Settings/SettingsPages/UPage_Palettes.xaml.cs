/*
 * Lets the user edit thermal color palettes and previews each edit live on the camera image. Each
 * palette is an ordered list of points, each with a 0..1 position and a color, shown as draggable
 * markers above a gradient line. Palettes are loaded from SettingsManager on construction and
 * edited in place. After each edit the selected palette is pushed into
 * settings_camera.SelectedPalette, so frames from the home page camera are colored with it.
 * Palettes are saved when navigating back or to a new page. On unload, the camera selection falls
 * back to the first stored palette if its name is no longer stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using ThermoAppDekstop.Panels.Home;
using ThermoAppDekstop.Panels.Settings;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace ThermoAppDekstop.Pages.Settings.SettingsPages
{
    public partial class UPage_Palettes : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by both property setters right after SetValue, so bindings that listen through
        /// INotifyPropertyChanged also see the change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        //Св-ва
        public static readonly DependencyProperty PalletesListProperty = DependencyProperty.Register(nameof(PalletesList), typeof(ObservableCollection<TPalette>), typeof(UPage_Palettes), new PropertyMetadata(new ObservableCollection<TPalette>())); // Регистрация Dependency Property
        /// <summary>
        /// Until SetValue is called, the getter returns the metadata default, which is one
        /// collection instance shared by every instance of this page; CreatePalettes refills that
        /// collection in place.
        /// </summary>
        public ObservableCollection<TPalette> PalletesList // Setter и Getter
        {
            get { return (ObservableCollection<TPalette>)GetValue(PalletesListProperty); }
            set { SetValue(PalletesListProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PalletesList))); }
        }

        TPalette selectedPalette;
        /// <summary>
        /// The setter also points SelectedPalettePoints at the same Points list object rather than
        /// a copy, so edits to the palette's points show through both. A null value leaves
        /// SelectedPalettePoints on the previous palette's list.
        /// </summary>
        TPalette SelectedPalette // Setter и Getter
        {
            get { return selectedPalette; }
            set { selectedPalette = value; if (value != null) SelectedPalettePoints = value.Points; }
        }
        public static readonly DependencyProperty SelectedPalettePointsProperty = DependencyProperty.Register(nameof(SelectedPalettePoints), typeof(List<TPalettePoint>), typeof(UPage_Palettes), new PropertyMetadata(new List<TPalettePoint>())); // Регистрация Dependency Property
        public List<TPalettePoint> SelectedPalettePoints // Setter и Getter
        {
            get { return (List<TPalettePoint>)GetValue(SelectedPalettePointsProperty); }
            set { SetValue(SelectedPalettePointsProperty, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPalettePoints))); }
        }

        /// <summary>
        /// The marker being edited; the color picker, slider, drag handlers and point deletion all
        /// act on it.
        /// </summary>
        UForm_PalettePoint SelectedMarker;
        /// <summary>
        /// Holds one marker per point of the selected palette. SortPointMarkers keeps it in the
        /// same order as SelectedPalette.Points, and the gradient stops are rebuilt from it in that
        /// order.
        /// </summary>
        List<UForm_PalettePoint> ListMarkers = new();

        /// <summary>
        /// Holds the text a text box had when it got focus; LostFocus restores it unless Enter was
        /// pressed.
        /// </summary>
        string StartText = "";
        /// <summary>
        /// Kept so that Unloaded detaches Navigating from the same service instance it was attached
        /// to on Loaded.
        /// </summary>
        NavigationService _navsvc;
        /// <summary>
        /// Set to true by Enter and to false by Escape; LostFocus reads it to decide between commit
        /// and revert, then resets it to false.
        /// </summary>
        bool ChangeParametrs;

        //Конструктор
        public UPage_Palettes()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it subscribes to named controls. It runs
            // before CreatePalettes so that the selections made there reach the selection
            // handlers.
            MakeEvents();
            UpdateLanguage();

            CreatePalettes();
        }

        /// <summary>
        /// Refills the palette list from storage and reselects the palette whose name matches the
        /// camera's current palette. Setting SelectedItem runs ListBoxPalettes_SelectionChanged,
        /// which builds the markers.
        /// </summary>
        public void CreatePalettes()
        {
            PalletesList.Clear();

            foreach (var pallete in SettingsManager.Instance.settings.LoadPalletes().ToList())
            {
                PalletesList.Add(pallete);
            }

            // Palettes are matched by name, not by reference, because the stored copies are new
            // objects. When no name matches, IndexOf(null) gives -1 and the first palette is
            // chosen.
            int FindIndex = PalletesList.IndexOf(PalletesList.FirstOrDefault(x => x.PalletName == SettingsManager.Instance.settings_camera.SelectedPalette.PalletName));
            if (FindIndex == -1) ListBox_PalettesList.SelectedItem = ListBox_PalettesList.Items.GetItemAt(0);
            else ListBox_PalettesList.SelectedItem = ListBox_PalettesList.Items.GetItemAt(FindIndex);

            ListBox_PointList.SelectedItem = ListBox_PointList.Items.GetItemAt(0);

            SortPoints();
            ChangeSettingPalette();
            // Shows a transparent image from the application folder until the first camera frame
            // replaces it.
            ImageForCamera.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"\Resources\Test\Transparent.png"));
        }
        public void MakeEvents()
        {
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;

            //Buttons
            ListBox_PalettesList.SelectionChanged += ListBoxPalettes_SelectionChanged;
            ColorPicker.PropertyChanged += ColorChanged;
            ListBox_PointList.SelectionChanged += ListBoxPoints_SelectionChanged;

            Button_AddPoint.ButtonInUC.Click += ButtonAddPoint_Click;
            Button_AddPalletes.ButtonInUC.Click += ButtonAddPallete_Click;

            Button_DeletePoint.ButtonInUC.Click += ButtonDeletePoint_Click;
            Button_DeletePalletes.ButtonInUC.Click += ButtonDeletePallete_Click;


            Loaded += PagePalettes_Loaded;
            Unloaded += PagePalettes_Unloaded;

            // The slider's thumb is looked up on the first hover, when the slider's template is in
            // the visual tree. Slider_MouseEnter then unsubscribes itself so the thumb handler is
            // attached only once.
            Slider_PointPosition.MouseEnter += Slider_MouseEnter;
        }

        private void PagePalettes_Loaded(object sender, RoutedEventArgs e)
        {
            _navsvc = NavigationService;
            _navsvc.Navigating += NavigationService_Navigating;

            // Pushes the selected palette to the camera settings again so the preview uses it from
            // the first frame.
            ChangeSettingPalette();

            // Finds the home page by type in the shared page list and borrows its camera. Unloaded
            // stops the capture and removes the same handler.
            UPage_Home _Home = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
            _Home.CameraFrame.StartCapturingVideo();
            _Home.CameraFrame.FrameCaptureEvent += FrameCapture_UpdateImage;
        }
        private void PagePalettes_Unloaded(object sender, RoutedEventArgs e)
        {
            _navsvc.Navigating -= NavigationService_Navigating;
            _navsvc = null;

            UPage_Home _Home = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
            _Home.CameraFrame.StopCapturingVideo();
            _Home.CameraFrame.FrameCaptureEvent -= FrameCapture_UpdateImage;

            // Lets the home page refresh its palette choices after this page has edited them.
            _Home.Parametrs.PalettesParametrs.SetPalletes();

            // LoadPalletes returns what SavePalletes last stored. For example, if the selected
            // palette was deleted and the user navigated back, its name is missing from the stored
            // array, so the camera falls back to LoadPalettes[0].
            TPalette[] LoadPalettes = SettingsManager.Instance.settings.LoadPalletes();
            foreach (var Palette in LoadPalettes)
            {
                if (Palette.PalletName == SettingsManager.Instance.settings_camera.SelectedPalette.PalletName)
                {
                    return;
                }
            }
            SettingsManager.Instance.settings_camera.SelectedPalette = LoadPalettes[0];
        }

        /// <summary>
        /// Rotates each frame by 90 degrees and colors it with the palette currently in the camera
        /// settings, so palette edits appear on the next frame. It then encodes the result to JPEG
        /// in memory for a WPF BitmapImage.
        /// </summary>
        private void FrameCapture_UpdateImage(byte[] ImageBytes, int Width, int Height, int Format)
        {
            int newWidth, newHeight;

            // RotateImage reports the rotated size through newWidth and newHeight; the gradient
            // and image creation must use these, not the incoming Width and Height.
            var RotatedAndColoredImage = THelperWithImages.UseGradientToImage(
                                         THelperWithImages.RotateImage(ImageBytes, Width, Height, 90, out newWidth, out newHeight),
                                         SettingsManager.Instance.settings_camera.SelectedPalette, newWidth, newHeight);

            using var ImageToShow = THelperWithImages.CreateImageFromRgbaArray(RotatedAndColoredImage, newWidth, newHeight);

            MemoryStream stream = new MemoryStream();
            ImageToShow.Save(stream, new SixLabors.ImageSharp.Formats.Jpeg.JpegEncoder());
            stream.Position = 0; 
            BitmapImage bitmapimage = new BitmapImage();

            bitmapimage.BeginInit();
            // The BitmapImage decodes from its own stream built from a byte copy of the encoded
            // JPEG.
            bitmapimage.StreamSource = new MemoryStream(stream.ToArray());
            bitmapimage.EndInit();

            ImageForCamera.Source = bitmapimage;
        }
        private void NavigationService_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Saves only on Back or New navigation; other modes such as Refresh or Forward leave
            // storage unchanged.
            if (e.NavigationMode == NavigationMode.Back || e.NavigationMode == NavigationMode.New) SettingsManager.Instance.settings.SavePalletes(PalletesList.ToArray());
        }

        //Работа Списка палитр
        public void ListBoxPalettes_SelectionChanged(object sender, EventArgs e)
        {
            // SelectedItem can be null when the selection is cleared, for example after the
            // selected palette is removed from the list.
            SelectedPalette = (TPalette)ListBox_PalettesList.SelectedItem;
            if (SelectedPalette == null) return;

            TextBox_PaletteName.Text = SelectedPalette.PalletName;

            // Rebuilds the canvas markers and the gradient from scratch for the newly selected
            // palette. SortPoints then orders the points and restores the gradient stops from the
            // markers.
            PaletteGradientLineBrush.GradientStops.Clear(); //Удаление градиентов линии 
            CanvasForPoints.Children.Clear();  //Удаление маркеров
            ListMarkers.Clear();                            //Удаление ссылок о маркере
            foreach (var point in SelectedPalette.Points) CreateGradientPoints(point);

            SortPoints();

            // Moving to the last index and then to 0 turns the second assignment into a real
            // change whenever two or more points exist. ListBoxPoints_SelectionChanged then runs
            // and SelectedMarker refers to a marker of the new palette.
            if (ListBox_PointList.Items.Count != 0)
            {
                ListBox_PointList.SelectedIndex = ListBox_PointList.Items.Count - 1;
                ListBox_PointList.SelectedIndex = 0;
            }
            // A palette keeps at least one point.
            Button_DeletePoint.IsEnabled = SelectedPalette.Points.Count > 1;

            ChangeSettingPalette();
        }

        //Работа Списка Точек
        public void ListBoxPoints_SelectionChanged(object sender, EventArgs e)
        {
            var ListBox = (ListBox)sender;
            if (ListBox_PointList.SelectedItem == null) return;
            // Markers are matched to the selected point by PointName, so point names within a
            // palette are expected to be distinct; ButtonAddPoint_Click picks an unused name for
            // this reason.
            SelectedMarker = ListMarkers.Find(x => x.PalettePoint.PointName == (ListBox_PointList.SelectedItem as TPalettePoint).PointName);

            if (SelectedMarker == null) return;
            PalettePoint_SelectionChanged(SelectedMarker);
        }

        /// <summary>
        /// Marks only the given marker as chosen and loads its color into the picker. It also moves
        /// the slider to its offset as a percent, so an offset of 0.374 becomes 37.
        /// </summary>
        public void PalettePoint_SelectionChanged(UForm_PalettePoint SelectedMarkerPoint)
        {
            foreach (var item in ListMarkers) item.IsChoosed = false;

            SelectedMarkerPoint.IsChoosed = true;
            ColorPicker.SetCurrentColor(SelectedMarkerPoint.MarkerColor.Color);

            Slider_PointPosition.Value = (Math.Round(SelectedMarker.Offset * 100));
        }

        /// <summary>
        /// When the user starts dragging a marker other than the selected one, its point is
        /// selected in the list first. The selection handler then updates SelectedMarker before
        /// DragDelta moves it.
        /// </summary>
        private void PointMarkerThumb_DragDeltaStart(object sender, DragStartedEventArgs e)
        {
            Thumb SelectedMarkerThumb = (Thumb)sender;

            if (SelectedMarker.PointMarkerThumb != SelectedMarkerThumb)
            {
                var FindMarker = ListMarkers.Find(x => x.PointMarkerThumb == SelectedMarkerThumb);

                for (int i = 0; i < ListBox_PointList.Items.Count; i++)
                {
                    if (FindMarker.PalettePoint == ListBox_PointList.Items[i])
                    {
                        ListBox_PointList.SelectedItem = ListBox_PointList.Items[i];
                        return;
                    }
                }
            }
        }
        private void PointMarkerThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Markers are placed with Left = position × canvas width − 12.5 throughout, so
            // clamping Left to −12.5 .. width − 12.5 keeps the position in 0..1. For example, with
            // width 400, Left 187.5 and a change of 10, the new position is (197.5 + 12.5) / 400 =
            // 0.525.
            double NewMarkerPosition = Canvas.GetLeft(SelectedMarker) + e.HorizontalChange;
            if (NewMarkerPosition < -12.5)
            {
                NewMarkerPosition = -12.5;
            }
            else if (NewMarkerPosition > CanvasForPoints.Width - 12.5)
            {
                NewMarkerPosition = CanvasForPoints.Width - 12.5;
            }

            PositionChanged((NewMarkerPosition + 12.5) / CanvasForPoints.Width);
        }

        /// <summary>
        /// Chooses where the new point goes. With no points it goes at 0, and with one point at p
        /// it goes at 1 − p, so 0.2 gives 0.8. Otherwise it goes at the midpoint of the widest gap
        /// between neighbors, which assumes Points is sorted. For 0, 0.3 and 1 the gaps are 0.3 and
        /// 0.7, so the point goes at 0.65. On equal gaps the first one wins because the test is
        /// strict.
        /// </summary>
        public void ButtonAddPoint_Click(object sender, RoutedEventArgs e)
        {
            //Pontoffset
            double point = 0;
            if (SelectedPalette.Points.Count == 0) point = 0;
            if (SelectedPalette.Points.Count == 1) point = 1 - SelectedPalette.Points[0].PointPosition;
            if (SelectedPalette.Points.Count > 1)
            {
                double distance = 0;
                for (int i = 1; i < SelectedPalette.Points.Count; i++)
                {
                    var currentDistance = SelectedPalette.Points[i].PointPosition - SelectedPalette.Points[i - 1].PointPosition;
                    if (currentDistance > distance)
                    {
                        distance = currentDistance;
                        point = (SelectedPalette.Points[i].PointPosition + SelectedPalette.Points[i - 1].PointPosition) / 2;
                    }
                }
            }

            //ищем следующее имя точки
            int FindName = 1;
            // Finds the smallest number N for which the localized "Point N" is not yet used in
            // this palette.
            while (true)
            {
                var FindIndex = SelectedPalette.Points.FindIndex(x => x.PointName == (LocalizationResource.Point + $" {FindName}"));
                if (FindIndex == -1) break;
                FindName++;
            }

            TPalettePoint newPoint = new()
            {
                PointName = $"{LocalizationResource.Point} {FindName}",
                PointPosition = point,
                PointColor = Colors.Black
            };

            SelectedPalette.Points.Add(newPoint);
            CreateGradientPoints(newPoint);

            // SortPoints puts the new point and its marker in position order and rebuilds the
            // gradient stops. The list is then refreshed so the new point can be selected.
            SortPoints();
            ChangeSettingPalette();
            ListBox_PointList.Items.Refresh();

            ListBox_PointList.SelectedItem = newPoint;

            if (SelectedPalette.Points.Count > 1) Button_DeletePoint.IsEnabled = true;
        }

        /// <summary>
        /// Creates the canvas marker for a point, wires its drag handlers and registers it in
        /// ListMarkers. It adds no gradient stop itself; SortPointMarkersOnGradientLine does that.
        /// The marker is returned so SortPointMarkers can place a marker it had to create.
        /// </summary>
        public UForm_PalettePoint CreateGradientPoints(TPalettePoint Point)
        {
            UForm_PalettePoint _OnePoint = new(Point);

            _OnePoint.PointMarkerThumb.DragStarted += PointMarkerThumb_DragDeltaStart; //Выделение точки для отредактирования
            _OnePoint.PointMarkerThumb.DragDelta += PointMarkerThumb_DragDelta;

            _OnePoint.MarkerColor = new SolidColorBrush(Point.PointColor);
            _OnePoint.Offset = Point.PointPosition;
            // Uses the canvas's set Width; CanvasForPoints_SizeChanged later repositions the
            // markers using ActualWidth.
            Canvas.SetLeft(_OnePoint, Point.PointPosition * CanvasForPoints.Width - 12.5); //Установка на место  

            CanvasForPoints.Children.Add(_OnePoint);
            ListMarkers.Add(_OnePoint);
            return _OnePoint;
        }

        /// <summary>
        /// Adds a palette named with the smallest unused "NewPalette N" and two default points at 0
        /// and 1. Selecting it builds its markers through the selection handler.
        /// </summary>
        public void ButtonAddPallete_Click(object sender, RoutedEventArgs e)
        {
            var currentPalettes = PalletesList.ToList();
            int FindName = 1;
            while (true)
            {
                var FindIndex = currentPalettes.FindIndex(x => x.PalletName == $"NewPalette {FindName}");
                if (FindIndex == -1) break;
                FindName++;
            }

            TPalette newPalette = new()
            {
                PalletName = $"NewPalette {FindName}",
                Points = [
                    new TPalettePoint(){
                        PointName = $"{LocalizationResource.Point} " + "1",
                        PointPosition = 0,
                        PointColor = Color.FromRgb(39,45,133),
                    },
                    new TPalettePoint(){
                        PointName = $"{LocalizationResource.Point} " + "2",
                        PointPosition = 1,
                        PointColor = Color.FromRgb(108,196,206),
                    }
                ],
            };

            PalletesList.Add(newPalette);

            ListBox_PalettesList.Items.Refresh();
            ListBox_PalettesList.SelectedItem = newPalette;
        }

        public void ButtonDeletePoint_Click(object sender, RoutedEventArgs e)
        {
            // Removes the point behind the selected marker, then rebuilds every marker from the
            // remaining points and selects the first point.
            SelectedPalette.Points.Remove(SelectedMarker.PalettePoint);

            PaletteGradientLineBrush.GradientStops.Clear();
            CanvasForPoints.Children.Clear();
            ListMarkers.Clear();
            foreach (var point in SelectedPalette.Points) CreateGradientPoints(point);

            ListBox_PointList.Items.Refresh();
            ListBox_PointList.SelectedIndex = 0;
            ChangeSettingPalette();

            if (SelectedPalette.Points.Count == 1) Button_DeletePoint.IsEnabled = false;
        }
        /// <summary>
        /// If palettes remain after the removal, the first one is selected, which rebuilds the
        /// markers through ListBoxPalettes_SelectionChanged.
        /// </summary>
        public void ButtonDeletePallete_Click(object sender, RoutedEventArgs e)
        {
            PalletesList.Remove(SelectedPalette);

            if (ListBox_PalettesList.Items.Count > 0) ListBox_PalettesList.SelectedIndex = 0;
        }

        /// <summary>
        /// Called from the constructor and on every LanguageChanged event, so the labels follow the
        /// current language.
        /// </summary>
        private void UpdateLanguage()
        {
            Title.Text = LocalizationResource.Palettes;
            Button_AddPalletes.ButtonLabel = LocalizationResource.Add_pallete;

            Label_NamePalettes.Content = LocalizationResource.Name_palettes + ":";
            List_point.Content = LocalizationResource.List_point + ":";

            Button_AddPoint.ButtonLabel = LocalizationResource.Add_point;

            Label_ParametersPoint.Content = LocalizationResource.Parameters_point;
            Label_PointPosition.Content = LocalizationResource.Point_position;

            Button_DeletePalletes.ButtonLabel = LocalizationResource.Delete_palette;
            Button_DeletePoint.ButtonLabel = LocalizationResource.Delete_point;

            CameraDisconected.Text = LocalizationResource.Device_Disconnected;
        }

        private void CanvasForPoints_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Repositions markers with the same position × width − 12.5 rule, using the rendered
            // width.
            foreach (var marker in ListMarkers) Canvas.SetLeft(marker, marker.PalettePoint.PointPosition * CanvasForPoints.ActualWidth - 12.5);
        }

        private void GridForCamera_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as Grid;
            // Hides the disconnected-device text when the camera area is narrower than 200.
            if (grid.ActualWidth < 200) CameraDisconected.Visibility = Visibility.Collapsed;
            else CameraDisconected.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Applies the picker's color to the selected marker and the camera settings, and refreshes
        /// the point list so it shows the new color.
        /// </summary>
        public void ColorChanged(object sender, EventArgs e)
        {
            SelectedMarker.MarkerColor = new SolidColorBrush(ColorPicker.CurrentColor);
            ChangeSettingPalette();
            ListBox_PointList.Items.Refresh();
        }
        /// <summary>
        /// Moves the selected point to Position in the 0..1 range and updates its marker, the
        /// slider, the camera settings and the point order. Setting the slider can re-enter through
        /// Slider_ValueChanged with the rounded value. For example, 0.5234 sets the slider to 52,
        /// which calls back with 0.52. The slider is already at 52 on the second pass, so the loop
        /// stops there.
        /// </summary>
        public void PositionChanged(double Position)
        {
            SelectedMarker.Offset = Position;
            SelectedMarker.PalettePoint.PointPosition = Position;
            Slider_PointPosition.Value = (Math.Round(Position * 100));

            Canvas.SetLeft(SelectedMarker, (CanvasForPoints.Width * Position) - 12.5);

            ChangeSettingPalette();
            SortPoints();
            ListBox_PointList.Items.Refresh();
        }

        public void ChangeSettingPalette()
        {
            SettingsManager.Instance.settings_camera.SelectedPalette = SelectedPalette;
        }

        /// <summary>
        /// Excluding the selected palette lets it keep its own name. A name used by another palette
        /// gets the smallest free suffix from (1) to (999). For example, with "Iron" and "Iron(1)"
        /// taken, the name becomes "Iron(2)". If all suffixes are taken, the name stays unchanged.
        /// </summary>
        private void ChangeNamePalette(TextBox UsedTextBox)
        {
            var currentPalettes = PalletesList.Where(x => x != SelectedPalette).ToList();

            if (currentPalettes.FindIndex(x => x.PalletName == UsedTextBox.Text) == -1)
            {
                SelectedPalette.PalletName = UsedTextBox.Text;
                ListBox_PalettesList.Items.Refresh();
                ChangeSettingPalette();
                return;
            }

            int size = 1;
            while (size < 1000)
            {
                int FindIndex = currentPalettes.FindIndex(x => x.PalletName == UsedTextBox.Text + $"({size})");
                if (FindIndex == -1)
                {
                    SelectedPalette.PalletName = UsedTextBox.Text + $"({size})";
                    ListBox_PalettesList.Items.Refresh();
                    ChangeSettingPalette();
                    return;
                }
                size++;
            }
        }

        /// <summary>
        /// Converts the slider's 0..100 scale back to a 0..1 position.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;
            PositionChanged(slider.Value / 100);
        }
        /// <summary>
        /// Searches the visual tree depth-first and returns the first Thumb found, or null if there
        /// is none.
        /// </summary>
        private DependencyObject GetThumb(DependencyObject root)
        {
            if (root is Thumb) return root;
            DependencyObject thumb = null;
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                thumb = GetThumb(VisualTreeHelper.GetChild(root, i));
                if (thumb is Thumb) return thumb;
            }
            return thumb;
        }
        private void Slider_MouseEnter(object sender, MouseEventArgs e)
        {
            var slider = (Slider)sender;
            ((Thumb)GetThumb(slider)).MouseEnter += Thumb_MouseEnter;
            slider.MouseEnter -= Slider_MouseEnter;
        }
        /// <summary>
        /// If the pointer enters the thumb with the left button held and no element has captured
        /// the mouse, a synthetic left-button-down is raised on the thumb. The thumb can then start
        /// dragging without a new click.
        /// </summary>
        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                MouseButtonEventArgs e2 = new(e.MouseDevice, e.Timestamp, MouseButton.Left) { RoutedEvent = MouseLeftButtonDownEvent };
                (sender as Thumb).RaiseEvent(e2);
            }
        }
        /// <summary>
        /// Orders the points by position in ascending order, then brings the markers and gradient
        /// stops into the same order. It does nothing when no palette is selected.
        /// </summary>
        private void SortPoints()
        {
            if (SelectedPalette == null) return;
            SelectedPalette.Points.Sort((x, y) => x.PointPosition.CompareTo(y.PointPosition));

            SortPointMarkers();
        }
        private void SortListBoxPoints() { }
        /// <summary>
        /// Moves each point's marker to the point's index in ListMarkers, creating a marker if the
        /// point has none. The first Points.Count markers then follow the point order.
        /// </summary>
        private void SortPointMarkers()
        {
            for (int i = 0; i < SelectedPalette.Points.Count; i++)
            {
                UForm_PalettePoint currentMarker = ListMarkers.Find(x => x.PalettePoint == SelectedPalette.Points[i]);
                if (currentMarker == null) currentMarker = CreateGradientPoints(SelectedPalette.Points[i]);
                ListMarkers.Remove(currentMarker);
                ListMarkers.Insert(i, currentMarker);
            }
            SortPointMarkersOnGradientLine();
        }
        /// <summary>
        /// Gradient stops are added in marker order, so the gradient line matches the sorted
        /// points.
        /// </summary>
        private void SortPointMarkersOnGradientLine()
        {
            PaletteGradientLineBrush.GradientStops.Clear();
            for (int i = 0; i < ListMarkers.Count; i++) PaletteGradientLineBrush.GradientStops.Add(ListMarkers[i].MarkerGradientStop);
        }

        //Проверки
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var UsedTextBox = (TextBox)sender;

            // Rejects any typed text that contains a non-digit, so a decimal point or a minus sign
            // cannot be entered.
            Regex regex = new("[^0-9]");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var UsedTextBox = (TextBox)sender;
            StartText = UsedTextBox.Text;
        }

        /// <summary>
        /// Enter commits and Escape discards; both then remove focus so TextBox_LostFocus applies
        /// the choice.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ChangeParametrs = true;
                ClearTextBoxFocus(sender);
            }
            if (e.Key == Key.Escape)
            {
                ChangeParametrs = false;
                ClearTextBoxFocus(sender);
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var UsedTextBox = (TextBox)sender;

            // Without Enter, any typed text is thrown away and the text from GotFocus is restored.
            if (!ChangeParametrs)
            {
                UsedTextBox.SetCurrentValue(TextBox.TextProperty, StartText);
                return;
            }

            switch (UsedTextBox.Name)
            {
                case "TextBox_PaletteName": ChangeNamePalette(UsedTextBox); break;

                case "TextBox_PointPosition":
                    // The slider takes the typed 0..100 and moves the point through Slider_ValueChanged.
                    if (double.TryParse(UsedTextBox.Text, out double position))
                        Slider_PointPosition.Value = position;
                    break;
            }
            // Resets the flag so the next focus loss without Enter reverts the text.
            ChangeParametrs = false;
        }
        /// <summary>
        /// Passes focus across both text boxes before clearing it. The box that held focus loses it
        /// while ChangeParametrs still holds the Enter or Escape choice. Later focus losses find
        /// the flag reset and restore the text each box had when it last got focus.
        /// </summary>
        public void ClearTextBoxFocus(object sender)
        {
            TextBox_PaletteName.Focus();
            TextBox_PointPosition.Focus();

            (sender as TextBox).Focus();
            Keyboard.ClearFocus();
        }
    }
}
