/*
 * A WPF user control that marks a resizable rectangular region on a parent Canvas and reports the
 * coldest and hottest pixel of a byte-valued thermal frame inside it. Dragging Thumb_Move shifts
 * the region. Dragging a resize thumb changes Width or Height through SetWidth/SetHeight and then
 * moves the Canvas position, clamped to the parent canvas. The resize thumbs are enabled only
 * while IsSelected is true, and the first drag sets it. GetTemperature maps ellipse1 and ellipse2
 * into image pixels, scans the frame for extremes and maps bytes 0–255 linearly to temperatures,
 * which ColdPoint and HotPoint then show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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
    /// Логика взаимодействия для UForm_RectangleRegion.xaml
    /// </summary>
    public partial class UForm_RectangleRegion : System.Windows.Controls.UserControl, INotifyPropertyChanged, IInstrumentOnFrame
    {
        /// <summary>
        /// Raised by Thumb_DragStarted only when a drag begins on a region that was not yet
        /// selected.
        /// </summary>
        public event EventHandler ElementSelected;
        public event PropertyChangedEventHandler PropertyChanged;

        public String InstrumentName { get; set; }
        private bool isSelected;

        /// <summary>
        /// Dependency property with a default of Hidden, so selection visuals start hidden.
        /// </summary>
        private static readonly DependencyProperty SelectionVisibilityProperty =
            DependencyProperty.Register("SelectionVisibility", typeof(Visibility), typeof(UForm_RectangleRegion), new PropertyMetadata(Visibility.Hidden));

        public Visibility SelectionVisibility
        {
            get { return (Visibility)GetValue(SelectionVisibilityProperty); }
            // PropertyChanged fires only when the value is set through this wrapper; a direct
            // SetValue on the dependency property skips the wrapper and raises nothing.
            set
            {
                SetValue(SelectionVisibilityProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectionVisibility"));
            }
        }
        /// <summary>
        /// The setter uses named XAML thumbs, so it needs InitializeComponent to have run. It
        /// raises no change notification for IsSelected itself, only for SelectionVisibility.
        /// </summary>
        public bool IsSelected 
        {
            get 
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                if(isSelected)
                {
                    ThumbResize1.IsEnabled = true;
                    ThumbResize2.IsEnabled = true;
                    SelectionVisibility = Visibility.Visible;
                }
                else
                {
                    ThumbResize1.IsEnabled = false;
                    ThumbResize2.IsEnabled = false;
                    SelectionVisibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Start temperatures for the two markers, used by SetInitialValuesForPoints until
        /// GetTemperature first overwrites them.
        /// </summary>
        private float coldTemperature = -2.23f;
        private float heatTemperature = +2.23f;
        /// <summary>
        /// Markers for the minimum and maximum pixel; they are children of Canvas_MinMaxPoints, not
        /// of the parent canvas.
        /// </summary>
        public UForm_MinMaxTemperature ColdPoint = new UForm_MinMaxTemperature() { ColdPoint = true };
        public UForm_MinMaxTemperature HotPoint = new UForm_MinMaxTemperature() { ColdPoint = false };
        /// <summary>
        /// The region starts at (100, 100) on its parent canvas. The IndexOf checks add each marker
        /// to Canvas_MinMaxPoints only once.
        /// </summary>
        public UForm_RectangleRegion()
        {
            InitializeComponent();
            Canvas.SetTop(this, 100.0);
            Canvas.SetLeft(this, 100.0);
            
            if(Canvas_MinMaxPoints.Children.IndexOf(ColdPoint) < 0 )
            {
                Canvas_MinMaxPoints.Children.Add(ColdPoint);
            }
            if (Canvas_MinMaxPoints.Children.IndexOf(HotPoint) < 0)
            {
                Canvas_MinMaxPoints.Children.Add(HotPoint);
            }
            SetInitialValuesForPoints();
        }

        /// <summary>
        /// Puts ColdPoint at (100, 100) with -2.23 and HotPoint at (120, 120) with +2.23. Each
        /// later GetTemperature call that gets past its guard replaces these values through
        /// ChangeMaxMinTemperature.
        /// </summary>
        public void SetInitialValuesForPoints()
        {
            var converter = new BrushConverter();
            ColdPoint.Position = (100, 100);
            ColdPoint.Temperature = coldTemperature;

            HotPoint.Position = (120, 120);
            HotPoint.Temperature = heatTemperature;
        }

        /// <summary>
        /// Factory for the IInstrumentOnFrame interface. It returns a new region with default
        /// position and markers, independent of this instance.
        /// </summary>
        public IInstrumentOnFrame Create()
        {
            IInstrumentOnFrame instrument = new UForm_RectangleRegion();
            return instrument;
        }

        /// <summary>
        /// The hover border is shown only on an unselected region; MouseLeave hides it in every
        /// case.
        /// </summary>
        public void RectangleRegion_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!IsSelected)
            {
                Border_MouseOverMode.Visibility = Visibility.Visible;
            }
        }

        private void RectangleRegion_MouseLeave(object sender, MouseEventArgs e)
        {
            Border_MouseOverMode.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Moves the whole region by the drag delta; HorizontalCanvasChange and
        /// VerticalCanvasChange clamp it to the canvas, so the region stops at the edges.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            HorizontalCanvasChange(e.HorizontalChange);
            VerticalCanvasChange(e.VerticalChange);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position"));
        }

        /// <summary>
        /// The first drag both selects the region and notifies listeners; later drags on a selected
        /// region raise nothing.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (!IsSelected)
            {
                IsSelected = true;
                ElementSelected?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only a selected region reacts. Thumb_Move is collapsed while the pointer is over a
        /// resize grid. Ellipse strokes and rectangle fills in that grid take the application
        /// resource "MouseOver".
        /// </summary>
        public void GridResize_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsSelected)
            {
                Thumb_Move.Visibility = Visibility.Collapsed;
                foreach (var child in (sender as Grid).Children)
                {
                    if (child is Ellipse ell)
                    {
                        ell.Stroke = (SolidColorBrush)Application.Current.Resources["MouseOver"];
                    }
                    else if (child is Rectangle rect)
                    {
                        rect.Fill = (SolidColorBrush)Application.Current.Resources["MouseOver"];
                    }
                }
            }
        }
        /// <summary>
        /// Restores the move thumb and white handle colours whether or not the region is selected.
        /// </summary>
        private void GridResize_MouseLeave(object sender, MouseEventArgs e)
        {
            Thumb_Move.Visibility = Visibility.Visible;
            foreach (var child in (sender as Grid).Children)
            {
                if (child is Ellipse ell)
                {
                    ell.Stroke = new SolidColorBrush(Colors.White);
                }
                else if (child is Rectangle rect)
                {
                    rect.Fill = new SolidColorBrush(Colors.White);
                }
            }
        }

        /// <summary>
        /// Called when a resize hits the minimum size. Swapping Top/Bottom or Left/Right on both
        /// resize grids makes later drag deltas take the opposite branch in ThumbResize_DragDelta,
        /// so the dragged handle now drives the other edge.
        /// </summary>
        public void ChangeElementsPosition()
        {
            // 21.5 matches minSize in ThumbResize_DragDelta; each axis is tested separately
            // against the current size.
            if (Height <= 21.5)
            {
                if (GridForResize1.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    GridForResize1.VerticalAlignment = VerticalAlignment.Top;
                }
                else
                {
                    GridForResize1.VerticalAlignment = VerticalAlignment.Bottom;
                }
                if (GridForResize2.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    GridForResize2.VerticalAlignment = VerticalAlignment.Top;
                }
                else
                {
                    GridForResize2.VerticalAlignment = VerticalAlignment.Bottom;
                }
            }
            if (Width <= 21.5)
            {
                if (GridForResize1.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    GridForResize1.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    GridForResize1.HorizontalAlignment = HorizontalAlignment.Right;
                }
                if (GridForResize2.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    GridForResize2.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    GridForResize2.HorizontalAlignment = HorizontalAlignment.Right;
                }
            }
        }

        /// <summary>
        /// One resize step. The alignment of the thumb's parent grid tells which edges move, and
        /// each axis is handled on its own.
        /// </summary>
        public void ThumbResize_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // A pointer outside the canvas drops the step; CheckMousePosition has already
            // re-clamped the position.
            if (!CheckMousePosition())
            {
                return;
            }

            double minSize = 21.5;
            Grid parentThumb = (sender as Thumb).Parent as Grid;

            switch (parentThumb.HorizontalAlignment)
            {
                // Dragging a left handle by -10 grows the width by 10 and moves Left by -10, so
                // the right edge stays put. Example: Width 100 at Left 50 becomes 110 at Left 40.
                case HorizontalAlignment.Left:
                    if (ActualWidth - e.HorizontalChange < minSize)
                    {
                        Width = minSize;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        // The sender is passed so SetWidth checks only the left edge.
                        ChangeWidth(-e.HorizontalChange, sender);
                    }
                    HorizontalCanvasChange(e.HorizontalChange);
                    break;

                // A right handle changes only the width; the Canvas Left is unchanged.
                case HorizontalAlignment.Right:
                    if (ActualWidth + e.HorizontalChange < minSize)
                    {
                        Width = minSize;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeWidth(e.HorizontalChange, sender);
                    }
                    break;
            }
            switch (parentThumb.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    if (ActualHeight - e.VerticalChange < minSize)
                    {
                        Height = minSize;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeHeight(-e.VerticalChange, sender);
                    }
                    VerticalCanvasChange(e.VerticalChange);
                    break;

                case VerticalAlignment.Bottom:
                    if (ActualHeight + e.VerticalChange < minSize)
                    {
                        Height = minSize;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeHeight(e.VerticalChange, sender);
                    }
                    break;
            }

            // Zero-change calls re-clamp the position after the size changed, so a grown region is
            // pulled back inside the canvas.
            VerticalCanvasChange(0);
            HorizontalCanvasChange(0);

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Size"));
        }

        /// <summary>
        /// Builds the target from ActualWidth; SetWidth applies the edge checks and clamping.
        /// </summary>
        public void ChangeWidth(double WidthChange, object sender = null)
        {
            double NewWidth = ActualWidth + WidthChange;
            SetWidth(NewWidth, false, sender);
        }

        /// <summary>
        /// A height increase is refused when the region already touches the top or bottom edge.
        /// Only the edge that the dragged handle moves is checked; with no sender both edges are
        /// checked, and IgnoreCheck skips both checks. The result is kept within 0 to the canvas
        /// height.
        /// </summary>
        public void SetHeight(double NewHeight, bool IgnoreCheck = false, object sender = null)
        {
            if (Parent == null)
            {
                return;
            }
            double HeightChange = NewHeight - ActualHeight;
            var parent = (Canvas)Parent;
            var yParent = Canvas.GetTop(this);
            // Despite its name, this is the free space below the region: canvas height minus
            // region height minus Top. Example: canvas 300, height 100, Top 200 gives 0, so growth
            // checked at the bottom edge is refused.
            var topLeftDistanceToParent = parent.ActualHeight - ActualHeight - yParent;

            bool topCheck = true;
            bool bottomCheck = true;

            // A Top handle skips the bottom check and a Bottom handle skips the top check; with no
            // sender both stay on.
            if (sender != null)
            {
                Grid parentThumb = (Grid)((Thumb)sender).Parent;
                if (parentThumb.VerticalAlignment == VerticalAlignment.Top)
                {
                    bottomCheck = false;
                }
                else if (parentThumb.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    topCheck = false;
                }
            }

            if (!IgnoreCheck)
            {
                if (yParent <= 0 && HeightChange > 0 && topCheck) return;
                if (topLeftDistanceToParent <= 0 && HeightChange > 0 && bottomCheck) return;
            }

            // The clamp bounds only the height, not Top + height; callers re-clamp the position
            // afterwards.
            var MaxHeight = parent.ActualHeight;

            if (NewHeight < 0)
            {
                NewHeight = 0;
            }
            else if (NewHeight > MaxHeight)
            {
                NewHeight = MaxHeight;
            }

            Height = NewHeight;
        }
        public void ChangeHeight(double HeightChange, object sender = null)
        {
            double NewHeight = ActualHeight + HeightChange;

            SetHeight(NewHeight, false, sender);
        }
        /// <summary>
        /// Horizontal twin of SetHeight. Growth is refused when the region already touches an edge
        /// that the dragged handle moves. A Left handle checks only the left edge and a Right
        /// handle only the right one. IgnoreCheck skips both checks.
        /// </summary>
        public void SetWidth(double NewWidth, bool IgnoreCheck = false, object sender = null)
        {
            if (Parent == null)
            {
                return;
            }

            double WidthChange = NewWidth - ActualWidth;
            var parent = (Canvas)Parent;
            var xParent = Canvas.GetLeft(this);
            // Free space right of the region. Example: canvas 400, width 100, Left 300 gives 0, so
            // a Right handle cannot widen it while a Left handle still can.
            var topLeftDistanceToParent = parent.ActualWidth - ActualWidth - xParent;

            bool leftCheck = true;
            bool rightCheck = true;

            if (sender != null)
            {
                Grid parentThumb = (Grid)((Thumb)sender).Parent;
                if (parentThumb.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    rightCheck = false;
                }
                else if (parentThumb.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    leftCheck = false;
                }
            }

            if (!IgnoreCheck)
            {
                if (xParent <= 0 && WidthChange > 0 && leftCheck) return;
                if (topLeftDistanceToParent <= 0 && WidthChange > 0 && rightCheck) return;
            }

            // The result is kept within 0 to the canvas width.
            var MaxWidth = parent.ActualWidth;

            if (NewWidth < 0)
            {
                NewWidth = 0;
            }
            else if (NewWidth > MaxWidth)
            {
                NewWidth = MaxWidth;
            }

            Width = NewWidth;
        }
        /// <summary>
        /// Relative move; SetLeftCanvas clamps the result.
        /// </summary>
        public void HorizontalCanvasChange(double HorizontalChange)
        {
            double NewLeft = Canvas.GetLeft(this) + HorizontalChange;
            SetLeftCanvas(NewLeft);
        }
        /// <summary>
        /// Clamps x to 0 through canvas width minus Width. It returns the value applied, or -1 when
        /// the control has no parent. Example: canvas 400, Width 100, x 350 gives 300.
        /// </summary>
        public double SetLeftCanvas(double x)
        {
            if (Parent == null)
            {
                return -1;
            }
            var parent = (Canvas)Parent;
            var MaxLeft = parent.ActualWidth - Width;
            if (x < 0)
            {
                x = 0;
            }
            else if (x > MaxLeft)
            {
                x = MaxLeft;
            }

            Canvas.SetLeft(this, x);

            return x;
        }
        /// <summary>
        /// Relative vertical move; SetTopCanvas clamps the result.
        /// </summary>
        public void VerticalCanvasChange(double VerticalChange)
        {
            double NewTop = Canvas.GetTop(this) + VerticalChange;
            SetTopCanvas(NewTop);
        }
        /// <summary>
        /// Clamps y to 0 through canvas height minus Height. It returns the value applied, or -1
        /// with no parent.
        /// </summary>
        public double SetTopCanvas(double y)
        {
            if (Parent == null)
            {
                return -1;
            }

            var parent = (Canvas)Parent;
            var maxTop = parent.ActualHeight - Height;

            if (y < 0)
            {
                y = 0;
            }
            else if (y > maxTop)
            {
                y = maxTop;
            }

            Canvas.SetTop(this, y);
            return y;
        }

        /// <summary>
        /// True while the pointer, in canvas coordinates, lies within (0, ActualWidth] by (0,
        /// ActualHeight]. Otherwise it re-clamps the position and returns false.
        /// </summary>
        public bool CheckMousePosition()
        {
            var parent = (Canvas)Parent;
            var mousePosition = Mouse.GetPosition(parent);
            if (mousePosition.X <= 0 || mousePosition.Y <= 0 || mousePosition.X > parent.ActualWidth || mousePosition.Y > parent.ActualHeight)
            {
                VerticalCanvasChange(0);
                HorizontalCanvasChange(0);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Image is read as one byte per pixel, row by row, with WidthImage bytes per row. A byte b
        /// maps to minTemp + b * difference / 255. Example: minTemp 20, difference 10 gives 20 for
        /// b = 0, 30 for b = 255, and about 25.02 for b = 128.
        /// </summary>
        public unsafe void GetTemperature(Byte[] Image, float xParent, float yParent, float minTemp, float difference)
        {
            // Without image sizes or data the markers keep their current values.
            if (SettingsManager.Instance.settings_camera.HeightImage == 0 || SettingsManager.Instance.settings_camera.WidthImage == 0 || Image == null) return;

            // The point (3, 3) inside ellipse1 and inside ellipse2 is translated into this
            // control's coordinates.
            var LeftDotsPosition = GetLeftDotsPosition(new Point(3, 3), this);
            // Axes are swapped. Canvas vertical position over yParent, scaled by WidthImage, gives
            // the image x. One minus the horizontal fraction of xParent, scaled by HeightImage,
            // gives the image y. Example: 50/200*160 = 40; (1 - 100/400)*120 = 90.
            int x1 = (int)Math.Round((Canvas.GetTop(this) + LeftDotsPosition.Left.Y) / yParent * SettingsManager.Instance.settings_camera.WidthImage);
            int y1 = (int)Math.Round((1 - (Canvas.GetLeft(this) + LeftDotsPosition.Left.X) / xParent) * SettingsManager.Instance.settings_camera.HeightImage);
            int x2 = (int)Math.Round((Canvas.GetTop(this) + LeftDotsPosition.Right.Y) / yParent * SettingsManager.Instance.settings_camera.WidthImage);
            int y2 = (int)Math.Round((1 - (Canvas.GetLeft(this) + LeftDotsPosition.Right.X) / xParent) * SettingsManager.Instance.settings_camera.HeightImage);

            int startX = x1;
            int startY = y1;
            int length = Math.Abs(x1 - x2);
            int width = Math.Abs(y1 - y2);

            // Both spans zero means one pixel, so it is both the minimum and the maximum.
            if (length == 0 && width == 0)
            {
                var min = (minTemp + Image[(int)Math.Round(y1 * SettingsManager.Instance.settings_camera.WidthImage + x1)] * difference / 255, x1, y1);
                var max = (minTemp + Image[(int)Math.Round(y1 * SettingsManager.Instance.settings_camera.WidthImage + x1)] * difference / 255, x1, y1);
                ChangeMaxMinTemperature(min, max);
                return;
            }
            else if (length == 0 || width == 0)
            {
                // Exactly one span is zero, so the pixels between the two points are walked as a
                // line.
                var line = GetLinePoints(x1, y1, x2, y2);
                var minMax = FindMinMaxValuesUnsafe(line, Image, (int)SettingsManager.Instance.settings_camera.WidthImage);
                var min = (minTemp + Image[minMax.Min.y * (int)SettingsManager.Instance.settings_camera.WidthImage + minMax.Min.x] * difference / 255, minMax.Min.x, minMax.Min.y);
                var max = (minTemp + Image[minMax.Max.y * (int)SettingsManager.Instance.settings_camera.WidthImage + minMax.Max.x] * difference / 255, minMax.Max.x, minMax.Max.y);
                ChangeMaxMinTemperature(min, max);
                return;
            }

            // Scanning starts from the smaller coordinate on each axis, whichever dot it came
            // from.
            if (x1 > x2)
            {
                startX = x2;
            }
            if (y1 > y2)
            {
                startY = y2;
            }
            // Maximum starts at -1 and minimum at 256, so the first pixel scanned replaces both.
            // Because the comparisons are strict, a tie keeps the earliest pixel found in row
            // order.
            var maxValues = (TempValue: (float)-1, CoordX: 0, CoordY: 0);
            var minValues = (TempValue: (float)256, CoordX: 0, CoordY: 0);

            // Rows run for width and columns for length, from startX/startY, so the end row and
            // end column are not visited.
            fixed (byte* pField = &Image[0])
            {
                for (int row = 0; row < width; row++)
                {
                    byte* topPixel = pField + ((startY + row) * (int)SettingsManager.Instance.settings_camera.WidthImage + startX);
                    for (int col = 0; col < length; col++)
                    {
                        var pixelValue = topPixel[col];
                        if (pixelValue > maxValues.TempValue)
                        {
                            maxValues = (pixelValue, startX + col, startY + row);
                        }
                        if (pixelValue < minValues.TempValue)
                        {
                            minValues = (pixelValue, startX + col, startY + row);
                        }
                    }
                }
            }
            // The temperature is read back from Image at the found coordinates and mapped with the
            // same formula.
            var coldest = (minTemp + Image[minValues.CoordY * (int)SettingsManager.Instance.settings_camera.WidthImage + minValues.CoordX] * difference / 255, minValues.CoordX, minValues.CoordY);
            var hottest = (minTemp + Image[maxValues.CoordY * (int)SettingsManager.Instance.settings_camera.WidthImage + maxValues.CoordX] * difference / 255, maxValues.CoordX, maxValues.CoordY);
            ChangeMaxMinTemperature(coldest, hottest);
        }

        /// <summary>
        /// Coordinates come from GetTemperature in image pixels; this method only copies them and
        /// the temperatures into the markers.
        /// </summary>
        public void ChangeMaxMinTemperature((float TempiriteInC, int CoordAxisX, int CoordAxisY) min, (float TempiriteInC, int CoordAxisX, int CoordAxisY) max)
        {
            ColdPoint.Temperature = min.TempiriteInC;
            ColdPoint.Position = (min.CoordAxisX, min.CoordAxisY);
            HotPoint.Temperature = max.TempiriteInC;
            HotPoint.Position = (max.CoordAxisX, max.CoordAxisY);
        }

        /// <summary>
        /// Returns ellipse1 then ellipse2, each translating p from its own coordinates into e's
        /// coordinates.
        /// </summary>
        public (Point Left, Point Right) GetLeftDotsPosition(Point p, UIElement e)
        {
            return (ellipse1.TranslatePoint(p, e), ellipse2.TranslatePoint(p, e));
        }

        /// <summary>
        /// Integer Bresenham line walk. It yields both end points inclusive and is lazy, so points
        /// are produced while the caller enumerates. Example: (0,0) to (3,0) yields four points.
        /// </summary>
        private IEnumerable<(int x, int y)> GetLinePoints(int x0, int y0, int x1, int y1)
        {
            // dy is kept negative so a single error term err = dx + dy decides each step.
            int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;

            while (true)
            {
                yield return (x0, y0);
                if (x0 == x1 && y0 == y1) break;
                // e2 > dy steps along x and e2 < dx steps along y; both can happen in one pass,
                // which gives a diagonal step.
                int e2 = 2 * err;
                if (e2 > dy)
                {
                    err += dy; x0 += sx;
                }
                if (e2 < dx)
                {
                    err += dx; y0 += sy;
                }
            }
        }

        /// <summary>
        /// Point x is the column and point y the row, and the index is y * width + x.
        /// </summary>
        private unsafe (
            (byte Value, int x, int y) Min,
            (byte Value, int x, int y) Max)
            FindMinMaxValuesUnsafe(
                IEnumerable<(int x, int y)> linePoints,
                byte[] field,
                int width)
        {
            (byte Min, int x, int y) minValues = (255, 0, 0);
            (byte Max, int x, int y) maxValues = (0, 0, 0);

            // The lazy line enumeration runs inside the fixed block, so the pointer stays valid
            // for every point.
            fixed (byte* pField = field)
            {
                foreach (var point in linePoints)
                {
                    byte* rowPointer = pField + point.y * width;
                    byte value = rowPointer[point.x];
                    if (value > maxValues.Max)
                    {
                        maxValues = (value, point.x, point.y);
                    }
                    if (value < minValues.Min)
                    {
                        minValues = (value, point.x, point.y);
                    }
                }
            }

            return ((minValues.Min, minValues.x, minValues.y),
                (maxValues.Max, maxValues.x, maxValues.y));
        }

        /// <summary>
        /// Returns the hot marker first, then the cold one, each as x, y and temperature taken from
        /// the markers.
        /// </summary>
        public List<(float, float, float)> GetParametrs()
        {
            return new List<(float xParent, float yParent, float Temperature)>
            {
                (HotPoint.Position.x, HotPoint.Position.y, HotPoint.Temperature),
                (ColdPoint.Position.x, ColdPoint.Position.y, ColdPoint.Temperature)
            };
        }
    }
}
