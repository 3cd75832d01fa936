/*
 * Displays a draggable, resizable circular region on a Canvas over a thermal image and reports the
 * hottest and coldest pixels inside it. Drag moves pass through
 * HorizontalCanvasChange/VerticalCanvasChange, which clamp the control inside its parent Canvas.
 * Resizing changes Width, copies it into Height and shifts the control by half the change, so the
 * circle stays centred. GetTemperature maps the centre and rim ellipses onto image pixels, scans
 * the circle for extreme byte values, converts them to temperatures and pushes them into the
 * ColdPoint and HotPoint markers. IsSelected gates resizing and drives the selection and hover
 * visuals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.InstrumentsOnFrame
{
    /// <summary>
    /// Логика взаимодействия для UForm_CircleRegion.xaml
    /// </summary>
    public partial class UForm_CircleRegion : UserControl, INotifyPropertyChanged, IInstrumentOnFrame
    {
        /// <summary>
        /// Backing field for IsSelected; the property setter also switches the resize thumb and the
        /// selection visuals.
        /// </summary>
        private bool isSelected;
        public string InstrumentName { get; set; } 
        public event EventHandler ElementSelected;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setter raises PropertyChanged as well as updating the dependency property, so
        /// listeners of either mechanism see the change.
        /// </summary>
        public Visibility SelectionVisibility
        {
            get => (Visibility)GetValue(SelectionVisibilityProperty);
            set
            {
                SetValue(SelectionVisibilityProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectionVisibility)));
            }
        }
        /// <summary>
        /// Defaults to Hidden, so a new region shows no selection frame until IsSelected is set to
        /// true.
        /// </summary>
        private static readonly DependencyProperty SelectionVisibilityProperty = DependencyProperty.Register(
            "SelectionVisibility", 
            typeof(Visibility), 
            typeof(UForm_CircleRegion), 
            new PropertyMetadata(Visibility.Hidden));
        /// <summary>
        /// Selecting enables the radius resize thumb and shows the selection frame; deselecting
        /// disables the thumb, so a deselected region can only be moved, not resized.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                if (isSelected)
                {
                    ThumbResize_Radius.IsEnabled = true;
                    SelectionVisibility = Visibility.Visible;
                }
                else
                {
                    ThumbResize_Radius.IsEnabled = false;
                    SelectionVisibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Initial marker temperatures shown until ChangeMaxMinTemperature supplies measured
        /// values.
        /// </summary>
        float coldTemperature = -2.23f;
        float heatTemperature = 2.23f;

        /// <summary>
        /// Marker for the minimum found by GetTemperature; HotPoint below holds the maximum.
        /// </summary>
        public UForm_MinMaxTemperature ColdPoint = new UForm_MinMaxTemperature() { ColdPoint = true };
        public UForm_MinMaxTemperature HotPoint = new UForm_MinMaxTemperature() { ColdPoint = false };
        public UForm_CircleRegion()
        {
            // The attached Canvas.Top/Left values can be set before the control has a parent; they
            // take effect once it is placed on a Canvas.
            InitializeComponent();

            Canvas.SetTop(this, 100);
            Canvas.SetLeft(this, 100);

            var panelCanvasPoints = Canvas_MaxMinPoints;
            // The IndexOf check keeps each marker from being added to Canvas_MaxMinPoints twice.
            if (Canvas_MaxMinPoints.Children.IndexOf(ColdPoint) < 0)
            {
                panelCanvasPoints.Children.Add(ColdPoint);
            }
            if (Canvas_MaxMinPoints.Children.IndexOf(HotPoint) < 0)
            {
                panelCanvasPoints.Children.Add(HotPoint);
            }
            SetInitialValuesForPoints();

        }

        /// <summary>
        /// Resets both markers to fixed positions, (100,100) and (150,150), and to the initial cold
        /// and hot temperatures.
        /// </summary>
        public void SetInitialValuesForPoints()
        {
            BrushConverter brushConverter = new BrushConverter();
            ColdPoint.Position = (100, 100);

            ColdPoint.Temperature = coldTemperature;
            HotPoint.Position = (150, 150);
            HotPoint.Temperature = heatTemperature;
        }

        /// <summary>
        /// Factory method that returns a fresh region with default position and state; nothing is
        /// copied from this instance.
        /// </summary>
        public IInstrumentOnFrame Create()
        {
            return new UForm_CircleRegion();
        }

        public void CircleRegion_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover frame is shown only for unselected regions, so it does not overlap the
            // selection frame.
            if (!IsSelected)
            {
                Border_MouseOverMode.Visibility = Visibility.Visible;
            }
        }
        private void CircleRegion_MouseLeave(object sender, MouseEventArgs e)
        {
            Border_MouseOverMode.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Moves the region by the drag delta; each axis is clamped separately, so the region
        /// slides along an edge instead of stopping when it reaches one.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            HorizontalCanvasChange(e.HorizontalChange);
            VerticalCanvasChange(e.VerticalChange);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position"));
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The first drag selects the region, and ElementSelected is raised only on that
            // transition, not on every drag of an already selected region.
            if (!IsSelected)
            {
                IsSelected = true;
                ElementSelected?.Invoke(this, new EventArgs());
            }
        }

        public void GridResize_MouseEnter(object sender, MouseEventArgs e)
        {
            // Collapsing the move thumb while the pointer is over a resize handle keeps the move
            // thumb from capturing the drag; the handle's ellipses get a MouseOver stroke and its
            // rectangles a MouseOver fill.
            if (IsSelected)
            {
                Thumb_Move.Visibility = Visibility.Collapsed;
                foreach (var ell in ((Grid)sender).Children)
                {
                    Ellipse elli = ell as Ellipse;
                    if (elli != null)
                    {
                        elli.Stroke = (SolidColorBrush)Application.Current.Resources["MouseOver"];
                    }
                    else
                    {
                        Rectangle rect = ell as Rectangle;
                        if (rect != null)
                        {
                            rect.Fill = (SolidColorBrush)Application.Current.Resources["MouseOver"];
                        }
                    }
                }
            }
        }
        private void GridResize_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the move thumb and resets the handle's ellipses and rectangles to white
            // whether or not the region is selected.
            Thumb_Move.Visibility = Visibility.Visible;
            foreach (var ell in ((Grid)sender).Children)
            {
                Ellipse elli = ell as Ellipse;
                if (elli != null)
                {
                    elli.Stroke = new SolidColorBrush(Colors.White);
                }
                else
                {
                    Rectangle rect = ell as Rectangle;
                    if (rect != null)
                    {
                        rect.Fill = new SolidColorBrush(Colors.White);
                    }
                }
            }
        }

        /// <summary>
        /// At or below the 21.5 minimum width, moves the resize handle grid to the opposite side,
        /// so the next drag in the same direction grows the circle again.
        /// </summary>
        public void ChangeElementsPosition()
        {
            if (Width <= 21.5)
            {
                if (GridForResize.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    GridForResize.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    GridForResize.HorizontalAlignment = HorizontalAlignment.Right;
                }
            }
        }

        public void ThumbResize_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Ignores the drag while the pointer is outside the parent Canvas; CheckMousePosition
            // also re-clamps the position.
            if (!CheckMousePosition())
            {
                return;
            }

            double minWidth = 21.5;
            // The handle's side is read from the alignment of the Grid that contains the dragged
            // thumb.
            Grid g = (Grid)((Thumb)sender).Parent;
            Canvas p = (Canvas)Parent;
            switch (g.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    // On the left handle a negative HorizontalChange grows the circle. Example: a
                    // change of -10 grows Width by 10, shifts Left by -5 and Top by -5, so the
                    // centre stays put.
                    if (Width - e.HorizontalChange < minWidth)
                    {
                        Width = minWidth;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeWidth(-e.HorizontalChange, sender);
                        // The horizontal shift actually applied after clamping, not the requested
                        // one, is reused as the vertical shift, so both axes move by the same
                        // amount.
                        double top = HorizontalCanvasChange(e.HorizontalChange / 2);
                        VerticalCanvasChange(top);
                    }
                    break;
                case HorizontalAlignment.Right:
                    // On the right handle a positive HorizontalChange grows the circle. The region
                    // still moves up and left by half the change to keep the centre fixed.
                    if (Width + e.HorizontalChange < minWidth)
                    {
                        Width = minWidth;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeWidth(e.HorizontalChange, sender);
                        double top = HorizontalCanvasChange(-e.HorizontalChange/2);
                        VerticalCanvasChange(top);
                    }
                    break;
                default:
                    break;
            }
            // Height follows Width after every resize, so the region stays a circle.
            Height = Width;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Size"));
        }

        public void ChangeWidth(double WidthChange, object sender = null)
        {
            // Uses ActualWidth, the last rendered width, as the base for the change.
            double newWidth = ActualWidth + WidthChange;
            SetWidth(newWidth, sender);
        }

        /// <summary>
        /// Mirror of SetWidth for the vertical axis. It clamps to the canvas height and then to the
        /// canvas width, so a square of that size fits the canvas.
        /// </summary>
        public void SetHeight(double NewHeight, object sender = null)
        {
            if (Parent == null)
            {
                return; }
            double movement = NewHeight - ActualHeight;
            Canvas panel = (Canvas)Parent;
            double top = Canvas.GetTop(this);
            double bottom = panel.ActualHeight - ActualHeight - top;
            bool checkTop = true;
            bool checkBottom = true;
            // When a thumb is given, only the edge on the dragged side is checked. A top handle
            // checks only the top, a bottom handle only the bottom.
            if (sender != null)
            {
                Grid grid = (Grid)((Thumb)sender).Parent;
                if (grid.VerticalAlignment == VerticalAlignment.Top)
                {
                    checkBottom = false;
                }
                else if (grid.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    checkTop = false;
                }
            }
            // Growth is refused when the checked edge already touches or passes the canvas border;
            // shrinking is always allowed.
            if ((top <= 0 && movement > 0) && checkTop)
            {
                return;
            }
            if ((bottom <= 0 && movement > 0) && checkBottom)
            {
                return;
            }

            double height_T = panel.ActualHeight;
            if (NewHeight < 0)
            {
                NewHeight = 0;
            }
            else if (NewHeight > height_T)
            {
                NewHeight = height_T;
            }
            if (panel.ActualWidth < NewHeight)
            {
                Height = panel.ActualWidth;
            }
            else
            {
                Height = NewHeight;            
            }
        }

        public void SetWidth(double NewWidth, object sender = null)
        {        
            if (Parent == null)
            {
                return;
            }
            // A positive movement means the region grows. left and right are the free spaces
            // between the region and the canvas borders.
            double movement = NewWidth - ActualWidth;
            Canvas grid = (Canvas)Parent;
            double left = Canvas.GetLeft(this);
            double right = (grid.ActualWidth) - ActualWidth - left;
            bool checkLeft = true;
            bool checkRight = true;

            // A left handle checks only the left border and a right handle only the right; with no
            // thumb, both borders are checked.
            if (sender != null)
            {
                Grid gridResize = (Grid)((Thumb)sender).Parent;
                if (gridResize.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    checkRight = false;
                }
                else if (gridResize.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    checkLeft = false;
                }
            }
            if ((left <= 0 && movement > 0) && checkLeft)
            {
                return;
            }

            if ((right <= 0 && movement > 0) && checkRight)
            {
                return;
            }
            // The width is clamped to 0..canvas width and then capped at the canvas height, so a
            // square of that side fits inside the canvas.
            double width_T = (grid).ActualWidth;
            if (NewWidth < 0)
            {
                NewWidth = 0;
            }
            else if (NewWidth > width_T)
            {
                NewWidth = width_T;
            }
            if (grid.ActualHeight < NewWidth)
            {
                Width = grid.ActualHeight;
            }
            else
            {
                Width = NewWidth;
            }
        }

        /// <summary>
        /// Returns the shift actually applied. Example: Left 5 with a change of -10 is clamped to
        /// 0, so the method returns -5.
        /// </summary>
        public double HorizontalCanvasChange(double HorizontalChange)
        {
            double OldLeft = Canvas.GetLeft(this);
            double newLeft = OldLeft + HorizontalChange;
            newLeft = SetLeftCanvas(newLeft);
            return newLeft - OldLeft;
        }

        /// <summary>
        /// Clamps x to 0..(canvas width - own width) and applies it; returns -1 without moving when
        /// there is no parent.
        /// </summary>
        public double SetLeftCanvas(double x)
        {
            if (Parent == null)
            {
                return -1;
            }
            double width = (((Canvas)Parent)).ActualWidth - ActualWidth;
            if (x < 0)
            {
                x = 0;
            }
            else if (x > width)
            {
                x = width;
            }
            Canvas.SetLeft(this, x);
            return x;
        }

        public void VerticalCanvasChange(double VerticalChange)
        {
            double topOld = Canvas.GetTop(this);
            double topNew = topOld + VerticalChange;
            SetTopCanvas(topNew);
        }

        /// <summary>
        /// Clamps y to 0..(canvas height - own height) and applies it; returns -1 when there is no
        /// parent.
        /// </summary>
        public double SetTopCanvas(double y)
        {
            if (Parent == null)
            {
                return -1;
            }
            double height = (((Canvas)Parent)).ActualHeight - ActualHeight;
            if (y < 0)
            {
                y = 0;
            }

            else if (y > height)
            {
                y = height;
            }
            Canvas.SetTop(this, y);
            return y;
        }

        /// <summary>
        /// Returns false when the pointer is on or outside the canvas border.
        /// </summary>
        public bool CheckMousePosition()
        {
            //Указатель мыши поделки не должен выходить за ее границы
            if (Parent == null)
            {
                return false;
            }
            Canvas canvasParent = (Canvas)Parent;
            System.Windows.Point point = Mouse.GetPosition(canvasParent);
            if (point.X <= 0 || point.Y <= 0 || point.X > canvasParent.ActualWidth || point.Y > canvasParent.ActualHeight)
            {
                // Zero-length changes do not move the region but re-run the clamping, pulling it
                // back inside the canvas.
                VerticalCanvasChange(0);
                HorizontalCanvasChange(0);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each tuple is (temperature, image x, image y) and is copied straight into the marker.
        /// </summary>
        public void ChangeMaxMinTemperature((float, int, int) min, (float, int, int) max)
        {
            ColdPoint.Temperature = min.Item1;
            ColdPoint.Position = (min.Item2, min.Item3);

            HotPoint.Temperature = max.Item1;
            HotPoint.Position = (max.Item2, max.Item3);
        }
        /// <summary>
        /// xParent and yParent are the displayed canvas width and height. Temperatures are minTemp
        /// plus the pixel byte scaled from 0..255 onto difference.
        /// </summary>
        public void GetTemperature(byte[] Image, float xParent, float yParent, float minTemp, float difference)
        {
            // Nothing is measured until the camera image size is known and an image is present.
            if (SettingsManager.Instance.settings_camera.HeightImage == 0 || SettingsManager.Instance.settings_camera.WidthImage == 0 || Image == null) { return; }
            System.Windows.Point PointCenter = PointGetLeftDotsPositionCenter(new Point(4, 4), this);
            System.Windows.Point PointExternal = PointGetLeftDotsPositionExternal(new Point(3, 3), this);
            // Canvas Top scales to the image column and Left, measured from the right, to the
            // image row. Example: Top+centre 50 on yParent 200 with WidthImage 320 gives StartX
            // 80.
            int StartX = (int)Math.Round((Canvas.GetTop(this) + PointCenter.Y) / yParent * SettingsManager.Instance.settings_camera.WidthImage);
            // Example: Left+centre 100 on xParent 400 with HeightImage 240 gives StartY
            // round((1-0.25)*240) = 180.
            int StartY = (int)Math.Round((1 - (Canvas.GetLeft(this) + PointCenter.X) / xParent) * SettingsManager.Instance.settings_camera.HeightImage);


            // The end point is the rim ellipse's point mapped the same way, so its distance to the
            // start point is the radius in image pixels.
            int EndX = (int)Math.Round((Canvas.GetTop(this) + PointExternal.Y) / yParent * SettingsManager.Instance.settings_camera.WidthImage);
            int EndY = (int)Math.Round((1 - (Canvas.GetLeft(this) + PointExternal.X) / xParent) * SettingsManager.Instance.settings_camera.HeightImage);

            // Определение радиуса окружности
            int radius = (int)Math.Sqrt(Math.Pow(EndX - StartX, 2) + Math.Pow(EndY - StartY, 2));

            // Инициализация минимального и максимального значений яркости
            // Starting outside 0..255 lets the first pixel inside the circle set both.
            (float,int,int) maxBrightness = (-1, 0, 0);
            (float,int,int) minBrightness = (256, 0, 0);
            // Pixels are read through a pinned pointer; the image is one byte per pixel in
            // row-major order.
            unsafe
            { // Перебор квадрата, описанного вокруг окружности
                fixed (byte* imagePtr = &Image[0])
                {
                    // Scans the bounding square of the circle. Pixels outside the image are
                    // skipped, so a circle hanging over the image edge measures only the part
                    // inside.
                    for (int y = StartY - radius; y <= StartY + radius; y++)
                    {
                        for (int x = StartX - radius; x <= StartX + radius; x++)
                        {
                            if (x >= 0 && x < SettingsManager.Instance.settings_camera.WidthImage && y >= 0 && y < SettingsManager.Instance.settings_camera.HeightImage)
                            {
                                // Проверка, что пиксель находится внутри окружности
                                if ((x - StartX) * (x - StartX) + (y - StartY) * (y - StartY) <= radius * radius)
                                {
                                    // Strict comparisons keep the first pixel found for each
                                    // extreme when values tie. If no pixel is inside, both
                                    // extremes stay at coordinate (0,0).
                                    byte byteValue = imagePtr[y * (int)SettingsManager.Instance.settings_camera.WidthImage + x];

                                    // Обновление минимального и максимального значений яркости
                                    if (byteValue > maxBrightness.Item1)
                                    {
                                        maxBrightness = (byteValue, x, y);
                                    }
                                    if (byteValue < minBrightness.Item1)
                                    {
                                        minBrightness = (byteValue,x, y);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            (float, int, int) Min = (minTemp + Image[minBrightness.Item3 * (int)SettingsManager.Instance.settings_camera.WidthImage + minBrightness.Item2] * difference / 255, minBrightness.Item2, minBrightness.Item3);
            (float, int, int) Max = (minTemp + Image[maxBrightness.Item3 * (int)SettingsManager.Instance.settings_camera.WidthImage + maxBrightness.Item2] * difference / 255, maxBrightness.Item2, maxBrightness.Item3);
            // Example: minTemp 20, difference 10 and byte 51 give 20 + 51*10/255 = 22 degrees.
            ChangeMaxMinTemperature(Min, Max);
        }

        /// <summary>
        /// Maps the offset p inside the centre ellipse into the coordinates of e; GetTemperature
        /// passes this control.
        /// </summary>
        public System.Windows.Point PointGetLeftDotsPositionCenter(Point p, UIElement e)
        {
            return ellipse_center.TranslatePoint(p, e);
        }

        public System.Windows.Point PointGetLeftDotsPositionExternal(Point p, UIElement e)
        {
            return ellipse_external.TranslatePoint(p, e);
        }

        /// <summary>
        /// Returns two entries of (x, y, temperature): the hot point first, then the cold point.
        /// </summary>
        public List <(float, float, float)> GetParametrs()
        {
            List<(float, float, float)> result = new List<(float, float, float)>();
            result.Add((HotPoint.Position.Item1, HotPoint.Position.Item2, HotPoint.Temperature));
            result.Add((ColdPoint.Position.Item1, ColdPoint.Position.Item2, ColdPoint.Temperature));
            return result;
        }
    }
}
