/*
 * Runs the home page of the thermal camera view: a menu of instrument buttons, a parameters panel,
 * and figures (rectangle, line, circle, point) drawn on a canvas over the camera frame. Clicking a
 * figure button creates a figure, gives it a unique localized name and selects it. Selecting a
 * figure checks its menu button and shows its parameters form through the SelectedElement setter.
 * A background thread polls static flags set elsewhere, then queues work on the UI dispatcher to
 * move the cold and hot markers and recompute every figure's temperatures from the static Image
 * buffer. ElementsOnFrame is shared with the delete panel, which lists figures by name.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Shapes;
using System;
using ThermoAppDekstop.Panels.Home.Instruments;
using ThermoAppDekstop.Panels.Home.Parametrs;
using System.Collections.Generic;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using System.ComponentModel;
using ThermoAppDekstop.Services;
using System.Threading;
using ThermoAppDekstop.Resources;

namespace ThermoAppDekstop.Pages
{
    /// <summary>
    /// Логика взаимодействия для UPage_Home.xaml
    /// </summary>
    public partial class UPage_Home : Page
    {
        /// <summary>
        /// Markers for the coldest and hottest spots. They are taken from the camera settings
        /// singleton, so the same instances outlive this page and are reused by later pages.
        /// </summary>
        public UForm_MinMaxTemperature ColdPoint;
        public UForm_MinMaxTemperature HotPoint;
        /// <summary>
        /// Backing field for SelectedElement. Only the setter keeps IsSelected in step with it.
        /// </summary>
        private IInstrumentOnFrame selectedElement;
        /// <summary>
        /// Setting a new value clears IsSelected on the old figure, sets it on the new one and
        /// opens that figure's parameters form. Setting null only deselects and opens nothing.
        /// </summary>
        public IInstrumentOnFrame SelectedElement 
        {
            get 
            {
                return selectedElement;
            }
            
            set
            {
                if (selectedElement != null)
                {
                    selectedElement.IsSelected = false;
                }

                selectedElement = value;

                // OpenParametrsWindow reads SelectedElement, so the field must already hold the
                // new value before it is called.
                if (value != null)
                {
                    selectedElement.IsSelected = true;
                    OpenParametrsWindow();
                }
            }
        }

        /// <summary>
        /// Every figure placed on the canvas, in creation order. The delete panel holds this same
        /// list instance, and it is the source of the names shown in its ListBox.
        /// </summary>
        public List<IInstrumentOnFrame> ElementsOnFrame = new List<IInstrumentOnFrame>();

        /// <summary>
        /// Flags written by code outside this page and polled by the background thread.
        /// ChangeMaxMinPoint starts one refresh. CheckVisibilityMaxMin also re-applies marker
        /// visibility during that refresh.
        /// </summary>
        public static bool ChangeMaxMinPoint = false;
        public static bool CheckVisibilityMaxMin = false;
        /// <summary>
        /// Background worker running ChangeTemperaturePoints for as long as the process lives.
        /// </summary>
        public Thread ChangeMaxMinTemperature;
        /// <summary>
        /// Latest frame data shared across pages. Each figure reads it to compute its temperatures,
        /// together with the canvas size.
        /// </summary>
        public static byte[] Image;

        public UPage_Home()
        {
            InitializeComponent();

            // Hands the delete panel the same list object, not a copy, so later Add and Remove
            // calls here are visible to it.
            Parametrs.DeleteParametrs.ElementsOnFrame = ElementsOnFrame;

            MakeEvents();
            

            // The markers come from settings rather than being created here, so the same objects
            // carry over when the page is built again.
            ColdPoint = SettingsManager.Instance.settings_camera.ColdPoint;
            HotPoint = SettingsManager.Instance.settings_camera.HotPoint;
            var canvas = CameraFrame.Canvas_InstrumentsOnFrame;
            // The IndexOf check keeps a marker from being added to this canvas a second time.
            if (CameraFrame.Canvas_InstrumentsOnFrame.Children.IndexOf(ColdPoint) < 0)
                canvas.Children.Add(ColdPoint);
            if (CameraFrame.Canvas_InstrumentsOnFrame.Children.IndexOf(HotPoint) < 0)
                canvas.Children.Add(HotPoint);
            VisibleMaxMinPoints();

            // IsBackground is set so this endless loop does not keep the process alive after the
            // UI closes.
            ChangeMaxMinTemperature = new Thread(ChangeTemperaturePoints);
            ChangeMaxMinTemperature.IsBackground = true;
            ChangeMaxMinTemperature.Start();
        }

        /// <summary>
        /// Shows or hides each marker from its own settings switch. Hidden keeps the marker's
        /// layout space, unlike Collapsed.
        /// </summary>
        public void VisibleMaxMinPoints()
        {
            if (SettingsManager.Instance.settings.IsMinimumTemperaturePoint)
                ColdPoint.Visibility = Visibility.Visible;
            else
                ColdPoint.Visibility = Visibility.Hidden;

            if (SettingsManager.Instance.settings.IsMaximumTemperaturePoint)
                HotPoint.Visibility = Visibility.Visible;
            else
                HotPoint.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Polls with no wait between checks. When a refresh is flagged, it queues three UI actions
        /// at Background priority: copy the marker values, optionally re-apply visibility, then
        /// recompute figure temperatures. The dispatcher runs same-priority items in the order they
        /// were queued, so the figures use the marker values already updated.
        /// </summary>
        public void ChangeTemperaturePoints()
        {
            while (true)
            {
                if (ChangeMaxMinPoint)
                {
                    // Application.Current can be null while the app is shutting down, so nothing
                    // is queued then.
                    if (Application.Current != null)
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => 
                        { 
                            ChangeValuesMaxMinTemp();
                        }
                        ));
                    // The flag is cleared as soon as the work is queued, before the UI has run it.
                    // A new request set after this point starts a fresh cycle.
                    ChangeMaxMinPoint = false;
                    
                    if (CheckVisibilityMaxMin && Application.Current != null)
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => 
                        {  
                            VisibleMaxMinPoints(); 
                        }
                        ));
                    CheckVisibilityMaxMin = false;

                    if (Application.Current != null)
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            ChangeMaxMinTemperatureForFigure();
                        }
                        ));
                }
            }
        }

        /// <summary>
        /// Recomputes the temperatures of every figure from Image, scaled to the canvas's current
        /// rendered size. For the selected figure, it also pushes the new values into the open
        /// form.
        /// </summary>
        public void ChangeMaxMinTemperatureForFigure()
        {
            var canvas = CameraFrame.Canvas_InstrumentsOnFrame;

            // The second temperature argument is the span between the markers, not the hottest
            // value. With cold 20 and hot 35, the min is 20 and the value passed is 15.
            float input_temp_max = HotPoint.Temperature - ColdPoint.Temperature;
            float input_temp_min = ColdPoint.Temperature;
            
            foreach (var el in ElementsOnFrame)
            {
                if (el is UForm_RectangleRegion rectangle)
                {
                    rectangle.GetTemperature(Image, (float)canvas.ActualWidth, (float)canvas.ActualHeight, input_temp_min, input_temp_max);
                    // Only the selected figure's form is refreshed, because that form is bound to
                    // one figure at a time.
                    if (el == SelectedElement)
                        Parametrs.RectangleParametrs.SetTemperature(rectangle);
                }
                else if (el is UForm_TemperatureLine line)
                {
                    line.GetTemperature(Image, (float)canvas.ActualWidth, (float)canvas.ActualHeight, input_temp_min, input_temp_max);
                    if (el == SelectedElement)
                        Parametrs.LineParametrs.SetTemperature(line);
                }
                else if (el is UForm_CircleRegion circle)
                {
                    circle.GetTemperature(Image, (float)canvas.ActualWidth, (float)canvas.ActualHeight, input_temp_min, input_temp_max);
                    if (el == SelectedElement)
                        Parametrs.CircleParametrs.SetTemperature(circle);
                }
                else if (el is UForm_TemperaturePoint point)
                {
                    // The point figure takes the same values as the others but in a different
                    // parameter order: minimum, image, span, width, height.
                    point.GetTemperature(input_temp_min, Image, input_temp_max, (float)canvas.ActualWidth, (float)canvas.ActualHeight);
                    if (el == SelectedElement)
                        Parametrs.PointParametrs.SetTemperature(point);
                }
            }
        }

        /// <summary>
        /// Copies marker positions and temperatures from the camera settings into the two marker
        /// controls. Runs on the UI thread through the dispatcher.
        /// </summary>
        public void ChangeValuesMaxMinTemp()
        {
            ColdPoint.Position = SettingsManager.Instance.settings_camera.ColdPosition;
            ColdPoint.Temperature = SettingsManager.Instance.settings_camera.ColdTemp;
            HotPoint.Position = SettingsManager.Instance.settings_camera.HotPosition;
            HotPoint.Temperature = SettingsManager.Instance.settings_camera.HotTemp;
        }

        /// <summary>
        /// Wires the click handlers for every menu button, the delete buttons of the four figure
        /// forms, the canvas click and the Unloaded event. The constructor calls it once.
        /// </summary>
        public void MakeEvents()
        {
            foreach (var obj in InstrumentMenu.InstrumentMenu.Children)
            {
                // Rectangle shapes in the menu are not buttons and are skipped. Any other child is
                // cast to UForm_InstrumentsButton and would throw if it were another type.
                if (obj is Rectangle)
                    continue;
                UForm_InstrumentsButton butn = (UForm_InstrumentsButton)obj;
                // The main menu button gets its own handler and never reaches
                // InstrumentButton_Click.
                if (butn.Name == "Button_MainMenu")
                {
                    butn.Click += Button_MainMenu_Click;
                    continue;
                }
                butn.Click += InstrumentButton_Click;
            }

            // All four forms share one delete handler, which works out which figure to remove from
            // SelectedElement.
            Parametrs.CircleParametrs.Button_Delete.ButtonInUC.Click += Button_DeleteElement_Click;
            Parametrs.RectangleParametrs.Button_Delete.ButtonInUC.Click += Button_DeleteElement_Click;
            Parametrs.LineParametrs.Button_Delete.ButtonInUC.Click += Button_DeleteElement_Click;
            Parametrs.PointParametrs.Button_Delete.ButtonInUC.Click += Button_DeleteElement_Click;

            // A left click on empty canvas clears the current selection.
            CameraFrame.Canvas_InstrumentsOnFrame.MouseLeftButtonDown += Canvas_InstrumentsOnFrame_MouseLeftButtonDown;

            Unloaded += PageHome_Unloaded;
        }

        /// <summary>
        /// Asks the main window to toggle its main menu. It assumes the main window is a
        /// MainWindow.
        /// </summary>
        private void Button_MainMenu_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow.ShowHideMainMenu(null);
        }

        private void PageHome_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Unchecks every menu button except the one passed in and the two display toggles, palette
        /// scale and temperature under cursor. When the passed button is one of those toggles, it
        /// returns early and leaves the other buttons as they are.
        /// </summary>
        public void MakeParametrsCollapsed(UForm_InstrumentsButton SelectedButton = null)
        {
            if (SelectedButton != null)
            {
                // Проверяем, если кнопка имеет имя "Button_PaletteScale", то ничего не делаем
                if (SelectedButton.Name == "Button_PaletteScale")
                {
                    // Если кнопка с именем "Button_PaletteScale" - выходим, чтобы она не выключалась
                    return;
                }
                // Проверяем, если кнопка имеет имя "Button_TempUnderCursor", то ничего не делаем
                else if (SelectedButton.Name == "Button_TempUnderCursor")
                {
                    // Если кнопка с именем "Button_TempUnderCursor" - выходим, чтобы она не выключалась
                    return;
                }
            }

            // With no button passed, every button except the two toggles is unchecked.
            foreach (var butn in InstrumentMenu.InstrumentMenu.Children)
            {
                if (butn is Rectangle)
                    continue;
                if (butn == SelectedButton)
                    continue;
                else
                {
                    var button = (UForm_InstrumentsButton)butn;
                    if (button.Name == "Button_PaletteScale")
                        continue;
                    if (button.Name == "Button_TempUnderCursor")
                        continue;
                    button.IsChecked = false;
                }

            }
        }

        /// <summary>
        /// Maps the clicked button's Name to EButtonsToParametrs and toggles it. Values up to
        /// Button_Video either create a figure or show or hide the parameters form at the same
        /// index. Later values switch camera display options or fire the shutter.
        /// </summary>
        public void InstrumentButton_Click(object sender, RoutedEventArgs e)
        {
            var senderButton = (UForm_InstrumentsButton)sender;
            string NameButton = senderButton.Name;

            // This runs before the name is parsed, so even a button whose name has no enum value
            // still unchecks the other buttons.
            MakeParametrsCollapsed(senderButton);

            EButtonsToParametrs nameButton;
            try
            {
                // Enum.Parse matches the exact name. A name with no matching value throws, and the
                // click is then ignored.
                nameButton = (EButtonsToParametrs)Enum.Parse(typeof(EButtonsToParametrs), NameButton);
            }
            catch (Exception)
            {
                return;
            }


            // The button's checked state is flipped by this code, not by the button itself.
            if (!senderButton.IsChecked)
            {
                senderButton.IsChecked = true;
                // Through Button_Video, the enum value doubles as the child index in
                // ParametrsList, so the enum order must match the order of those children.
                if (nameButton <= EButtonsToParametrs.Button_Video)
                {
                    var button = sender as UForm_InstrumentsButton;
                    // A figure button creates and selects a new figure, and the SelectedElement
                    // setter then shows its form. Any other button shows its form directly.
                    if (button.InstrumentOnFrameType != null)
                        CreateNewInstrumnent(button.InstrumentOnFrameType);
                    else
                        ((IParametrsForm)Parametrs.ParametrsList.Children[(int)nameButton]).IsParametrsVisible = true;
                }
                else
                {
                    switch (nameButton)
                    {
                        case EButtonsToParametrs.Button_TempUnderCursor:
                            CameraFrame.ShowTempUnderCursor = true;
                            break;
                        case EButtonsToParametrs.Button_PaletteScale:
                            CameraFrame.ShowPaletteScale = true;
                            break;
                        case EButtonsToParametrs.Button_Shutter:
                            // The shutter is fired on both check and uncheck, so every click
                            // triggers it.
                            App.uSBCaptureService.CALL_SHUTTER_EVENT();
                            break;
                    }
                }
            }
            else
            {
                senderButton.IsChecked = false;
                // Unchecking hides the form at the matching index. For a figure button, it also
                // drops the current selection.
                if (nameButton <= EButtonsToParametrs.Button_Video)
                {
                    ((IParametrsForm)Parametrs.ParametrsList.Children[(int)nameButton]).IsParametrsVisible = false;
                    if ((sender as UForm_InstrumentsButton).InstrumentOnFrameType != null)
                        RemoveSelection();
                }
                else
                {
                    switch (nameButton)
                    {
                        case EButtonsToParametrs.Button_TempUnderCursor:
                            CameraFrame.ShowTempUnderCursor = false;
                            break;
                        case EButtonsToParametrs.Button_PaletteScale:
                            CameraFrame.ShowPaletteScale = false;
                            break;
                        case EButtonsToParametrs.Button_Shutter:
                            App.uSBCaptureService.CALL_SHUTTER_EVENT();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Handler for a figure's ElementSelected event. It clears the old selection, selects the
        /// sender, lifts it above other figures and highlights its name in the delete list.
        /// </summary>
        public void UpdateSelected(object sender, EventArgs e)
        {
            RemoveSelection();
            SelectedElement = (IInstrumentOnFrame)sender;

            // The Z-index of 1 draws the selected figure above the others. RemoveSelection puts it
            // back to 0.
            Panel.SetZIndex((UIElement)SelectedElement, 1);

            // Finds the figure by name, which works because CreateNewInstrumnent keeps names
            // unique. A name not found gives -1, which clears the ListBox selection.
            int indexSelected = Parametrs.DeleteParametrs.ListBox_ElementsOnFrame.Items.IndexOf(SelectedElement.InstrumentName);
            Parametrs.DeleteParametrs.ListBox_ElementsOnFrame.SelectedIndex = indexSelected;
        }

        /// <summary>
        /// Deselects the current figure, lowers it back to Z-index 0 and unchecks the menu buttons.
        /// It does nothing when nothing is selected.
        /// </summary>
        public void RemoveSelection()
        {
            if (SelectedElement == null)
                return;

            SelectedElement.IsSelected = false;

            Panel.SetZIndex((UIElement)SelectedElement, 0);
            MakeParametrsCollapsed();

            // Going through the setter with null clears IsSelected again and opens no form.
            SelectedElement = null;
        }

        /// <summary>
        /// Shows the form that matches the selected figure's type, points it at that figure, fills
        /// it with the figure's values and checks the matching menu button. MakeParametrsCollapsed
        /// runs first so only that one button ends up checked.
        /// </summary>
        public void OpenParametrsWindow()
        {
            MakeParametrsCollapsed();
            var selected = SelectedElement;

            if (selected is UForm_RectangleRegion)
            {
                var rectForm = Parametrs.RectangleParametrs;
                rectForm.InstrumentForRedating = SelectedElement;
                rectForm.IsParametrsVisible = true;
                rectForm.SetParametrs(SelectedElement);
                InstrumentMenu.Button_Rectangle.IsChecked = true;
            }
            else if (selected is UForm_TemperatureLine)
            {
                var LineForm = Parametrs.LineParametrs;
                LineForm.InstrumentForRedating = SelectedElement;
                LineForm.IsParametrsVisible = true;
                LineForm.SetParametrs(SelectedElement);
                InstrumentMenu.Button_Line.IsChecked = true;
            }
            else if (selected is UForm_CircleRegion)
            {
                var CircleForm = Parametrs.CircleParametrs;
                CircleForm.InstrumentForRedating = SelectedElement;
                CircleForm.IsParametrsVisible = true;
                CircleForm.SetParametrs(SelectedElement);
                InstrumentMenu.Button_Circle.IsChecked = true;
            }
            else if (selected is UForm_TemperaturePoint)
            {
                var PointForm = Parametrs.PointParametrs;
                PointForm.InstrumentForRedating = SelectedElement;
                PointForm.IsParametrsVisible = true;
                PointForm.SetParametrs(SelectedElement);
                InstrumentMenu.Button_Point.IsChecked = true;
            }
        }

        /// <summary>
        /// Handler for PropertyChanged on any figure. It refreshes the form of the currently
        /// selected figure, which may not be the sender, without changing visibility or buttons.
        /// </summary>
        public void SetNewParametrs(object sender, PropertyChangedEventArgs e)
        {
            var selected = SelectedElement;

            if (selected is UForm_RectangleRegion)
            {
                var rectForm = Parametrs.RectangleParametrs;
                rectForm.InstrumentForRedating = SelectedElement;
                rectForm.SetParametrs(SelectedElement);
            }
            else if (selected is UForm_TemperatureLine)
            {
                var LineForm = Parametrs.LineParametrs;
                LineForm.InstrumentForRedating = SelectedElement;
                LineForm.SetParametrs(SelectedElement);
            }
            else if (selected is UForm_CircleRegion)
            {
                var CircleForm = Parametrs.CircleParametrs;
                CircleForm.InstrumentForRedating = SelectedElement;
                CircleForm.SetParametrs(SelectedElement);
            }
            else if (selected is UForm_TemperaturePoint)
            {
                var PointForm = Parametrs.PointParametrs;
                PointForm.InstrumentForRedating = SelectedElement;
                PointForm.SetParametrs(SelectedElement);
            }
        }

        /// <summary>
        /// Builds a figure from the given prototype, names it with the first free number for its
        /// type, subscribes to its events, adds it to the list and canvas, and selects it.
        /// </summary>
        public void CreateNewInstrumnent(IInstrumentOnFrame InstrumentOnFrameType)
        {
            var NewInstrumnent = InstrumentOnFrameType.Create();

            // Searches upward from 1 for an unused number. With "Rectangle 1" and "Rectangle 3"
            // present, it stops at 2, so numbers freed by deletion are reused.
            int index = 1;
            if (NewInstrumnent is UForm_RectangleRegion)
                while (ElementsOnFrame.FindIndex(x => x.InstrumentName == LocalizationResource.Rectangle + " " + index.ToString()) != -1)
                    index++;
            else if (NewInstrumnent is UForm_TemperatureLine)
                while (ElementsOnFrame.FindIndex(x => x.InstrumentName == LocalizationResource.Line + " " + index.ToString()) != -1)
                    index++;
            else if (NewInstrumnent is UForm_CircleRegion)
                while (ElementsOnFrame.FindIndex(x => x.InstrumentName == LocalizationResource.Circle + " " + index.ToString()) != -1)
                    index++;
            else if (NewInstrumnent is UForm_TemperaturePoint)
                while (ElementsOnFrame.FindIndex(x => x.InstrumentName == LocalizationResource.Point + " " + index.ToString()) != -1)
                    index++;

            // The same type test as above picks the label. A type outside the four shown gets no
            // name assigned here.
            if (NewInstrumnent is UForm_RectangleRegion)
                NewInstrumnent.InstrumentName = LocalizationResource.Rectangle + " " + index.ToString();
            else if (NewInstrumnent is UForm_TemperatureLine)
                NewInstrumnent.InstrumentName = LocalizationResource.Line + " " + index.ToString();
            else if (NewInstrumnent is UForm_CircleRegion)
                NewInstrumnent.InstrumentName = LocalizationResource.Circle + " " + index.ToString();
            else if (NewInstrumnent is UForm_TemperaturePoint)
                NewInstrumnent.InstrumentName = LocalizationResource.Point + " " + index.ToString();

            // These subscriptions let a click on the figure select it and let its edits refresh
            // the form.
            NewInstrumnent.ElementSelected += new EventHandler(UpdateSelected);
            NewInstrumnent.PropertyChanged += new PropertyChangedEventHandler(SetNewParametrs);

            ElementsOnFrame.Add(NewInstrumnent);

            // Selecting before the figure is added to the canvas still opens its form, because the
            // setter does not depend on the canvas.
            SelectedElement = NewInstrumnent;
            CameraFrame.Canvas_InstrumentsOnFrame.Children.Add((UIElement)NewInstrumnent);

            // A new query object is assigned each time so the ListBox reads the names again. A
            // plain List raises no change notifications.
            Parametrs.DeleteParametrs.ListBox_ElementsOnFrame.ItemsSource = ElementsOnFrame.Select(x => x.InstrumentName);
        }

        /// <summary>
        /// Removes the selected figure from the canvas and the list, hides its form and clears the
        /// selection. It does nothing when nothing is selected.
        /// </summary>
        public void Button_DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedElement == null)
                return;

            var selected = SelectedElement;

            if (selected is UForm_RectangleRegion rectangle)
            {
                var rectForm = Parametrs.RectangleParametrs;
                // The form is detached from the figure before the figure leaves the canvas.
                rectForm.InstrumentForRedating = null;

                CameraFrame.Canvas_InstrumentsOnFrame.Children.Remove(rectangle);
                rectForm.IsParametrsVisible = false;
            }
            else if (selected is UForm_TemperatureLine line)
            {
                var LineForm = Parametrs.LineParametrs;
                LineForm.InstrumentForRedating = null;

                CameraFrame.Canvas_InstrumentsOnFrame.Children.Remove(line);
                LineForm.IsParametrsVisible = false;
            }
            else if (selected is UForm_CircleRegion circle)
            {
                var CircleForm = Parametrs.CircleParametrs;
                CircleForm.InstrumentForRedating = null;

                CameraFrame.Canvas_InstrumentsOnFrame.Children.Remove(circle);
                CircleForm.IsParametrsVisible = false;
            }
            else if (selected is UForm_TemperaturePoint point)
            {
                var PointForm = Parametrs.PointParametrs;
                PointForm.InstrumentForRedating = null;

                CameraFrame.Canvas_InstrumentsOnFrame.Children.Remove(point);
                PointForm.IsParametrsVisible = false;
            }

            // Unchecks the figure's menu button after its form has been hidden.
            MakeParametrsCollapsed();
            // The removed figure is no longer selected afterwards.
            ElementsOnFrame.Remove(SelectedElement);
            SelectedElement = null;
            // The list box is given a new name query so it stops showing the removed figure.
            Parametrs.DeleteParametrs.ListBox_ElementsOnFrame.ItemsSource = ElementsOnFrame.Select(x => x.InstrumentName);
        }

        /// <summary>
        /// The Delete key removes the selected figure through the same path as the delete buttons.
        /// </summary>
        private void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                Button_DeleteElement_Click(new object(), new RoutedEventArgs());
            }
        }

        private void Canvas_InstrumentsOnFrame_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RemoveSelection();
        }

        /// <summary>
        /// Order matters: the values from Button_Rectangle through Button_Video are used as indexes
        /// into ParametrsList.Children, and the comparison against Button_Video splits them from
        /// the display toggles that follow.
        /// </summary>
        private enum EButtonsToParametrs
        {
            Button_Rectangle, 
            Button_Line,
            Button_Circle,
            Button_Point,
            Button_Bin,
            Button_Palettes,
            Button_Brightness,
            Button_Photo,
            Button_Video,
            /// <summary>
            /// The values from here on have no parameters form. InstrumentButton_Click handles them
            /// in its switch statements.
            /// </summary>
            Button_TempUnderCursor,
            Button_PaletteScale,
            Button_Shutter
        }
    }
}
