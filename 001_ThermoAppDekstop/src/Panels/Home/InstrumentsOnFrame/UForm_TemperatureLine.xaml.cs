/*
 * Provides a draggable, resizable measuring line for a canvas that sits over a camera frame, and
 * reports the lowest and highest temperature found along that line. The control's box is stored as
 * Canvas Left/Top plus Width/Height. The alignments of GridForResize1 and GridForResize2 decide
 * which opposite corners hold the two line ends, and DiagonalData's start and end points draw the
 * diagonal between them. Every move or resize changes the size before the position, then calls
 * GotPointsPositions to refresh P1 and P2, then raises PropertyChanged. GetTemperature turns the
 * handle centres into image pixels, walks the pixels between them with GetLinePoints, picks the
 * extreme bytes with FindMinMaxValuesUnsafe, and writes the resulting temperatures into the
 * ColdPoint and HotPoint markers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.InstrumentsOnFrame
{
    /// <summary>
    /// Interaction logic for UForm_TemperatureLine.xaml
    /// </summary>
    public partial class UForm_TemperatureLine : UserControl, INotifyPropertyChanged, IInstrumentOnFrame
    {
        /// <summary>
        /// Raised only by Thumb_DragStarted, and only when a line that was not selected starts
        /// being dragged.
        /// </summary>
        public event EventHandler ElementSelected;
        /// <summary>
        /// Raised for "SelectionVisibility" from that property's setter, for "Position" after a
        /// drag move, and for "Size" after a handle resize.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        public string InstrumentName { get; set; }
        /// <summary>
        /// Backed by a dependency property so XAML can bind to it; the setter also raises
        /// PropertyChanged for code that listens through INotifyPropertyChanged.
        /// </summary>
        public Visibility SelectionVisibility
        {
            get { return (Visibility)GetValue(SelectionVisibilityProperty); }
            set
            {
                SetValue(SelectionVisibilityProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectionVisibility"));
            }
        }
        /// <summary>
        /// Defaults to Hidden, which matches a line that starts unselected.
        /// </summary>
        private static readonly DependencyProperty SelectionVisibilityProperty =
            DependencyProperty.Register("SelectionVisibility", typeof(Visibility), typeof(UForm_TemperatureLine), new UIPropertyMetadata(Visibility.Hidden));

        private bool isSelected;
        /// <summary>
        /// The setter does not compare against the old value, so assigning the same value again
        /// repeats the thumb and visibility updates and raises PropertyChanged again.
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
                if (isSelected)
                {
                    // Both resize handles can be dragged only while the line is selected; when it
                    // is not selected, only the move thumb responds.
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
        /// Centres of the two handles in the parent canvas's coordinates. P1 follows GridForResize1
        /// and P2 follows the opposite corner; both are rewritten by GotPointsPositions after every
        /// geometry change.
        /// </summary>
        public Vector2 P1;
        public Vector2 P2;

        /// <summary>
        /// Placeholder readings that the markers show until the first ChangeMaxMinTemperature call
        /// replaces them.
        /// </summary>
        private float coldTemperature = -2.23f;
        private float hotTemperature = 2.23f;
        /// <summary>
        /// Marker controls that live in Canvas_MinMaxPoints; the ColdPoint flag set here is the
        /// only difference between the two.
        /// </summary>
        public UForm_MinMaxTemperature ColdPoint = new UForm_MinMaxTemperature() { ColdPoint = true };
        public UForm_MinMaxTemperature HotPoint = new UForm_MinMaxTemperature() { ColdPoint = false };
        public UForm_TemperatureLine()
        {
            // Must run first, because the named elements used below (GridForResize1,
            // Canvas_MinMaxPoints) exist only after InitializeComponent.
            InitializeComponent();

            // The default position must be set before GotPointsPositions reads Canvas.GetLeft and
            // Canvas.GetTop to derive P1 and P2.
            Canvas.SetLeft(this, 100);
            Canvas.SetTop(this, 100);

            GotPointsPositions();

            // Each marker is added only if it is not already a child, so a marker never appears
            // twice in Canvas_MinMaxPoints.
            if (Canvas_MinMaxPoints.Children.IndexOf(ColdPoint) < 0)
            {
                Canvas_MinMaxPoints.Children.Add(ColdPoint);
            }
            if (Canvas_MinMaxPoints.Children.IndexOf(HotPoint) < 0)
            {
                Canvas_MinMaxPoints.Children.Add(HotPoint);
            }

            // Runs last, because it copies P1 and P2, which are known only after
            // GotPointsPositions.
            SetInitialValuesForPoints();
        }

        public void SetInitialValuesForPoints()
        {
            BrushConverter brushConverter = new BrushConverter();
            // The markers start on the handle centres in canvas coordinates, with the placeholder
            // temperatures.
            ColdPoint.Position = (P1.X, P1.Y);
            ColdPoint.Temperature = coldTemperature;

            HotPoint.Position = (P2.X, P2.Y);
            HotPoint.Temperature = hotTemperature;
        }

        /// <summary>
        /// Derives both handle centres from the box, with 9.5 as half a handle. Example: Left =
        /// 100, Top = 100, Width = 59, Height = 49, with handle 1 at Left/Top, gives P1 = (109.5,
        /// 109.5) and P2 = (149.5, 139.5).
        /// </summary>
        public void GotPointsPositions()
        {
            // Only GridForResize1 is read here. GridForResize2 is taken to be in the opposite
            // corner, which SetNewPointPositions and both swap methods keep true.
            if (GridForResize1.HorizontalAlignment == HorizontalAlignment.Left)
            {
                P1.X = (float)(Canvas.GetLeft(this) + 9.5);
                P2.X = (float)(Canvas.GetLeft(this) + this.Width - 9.5);
            }
            else
            {
                P1.X = (float)(Canvas.GetLeft(this) + this.Width - 9.5);
                P2.X = (float)(Canvas.GetLeft(this) + 9.5);
            }
            if (GridForResize1.VerticalAlignment == VerticalAlignment.Top)
            {
                P1.Y = (float)(Canvas.GetTop(this) + 9.5);
                P2.Y = (float)(Canvas.GetTop(this) + this.Height - 9.5);
            }
            else
            {
                P1.Y = (float)(Canvas.GetTop(this) + this.Height - 9.5);
                P2.Y = (float)(Canvas.GetTop(this) + 9.5);
            }
        }

        /// <summary>
        /// Places the line so that its ends sit on (x1,y1) and (x2,y2). The box is grown by one
        /// handle size and shifted by half of it, so the handle centres land on the points.
        /// Example: x1 = 10, x2 = 50 gives width 40 + 19 = 59 and left 10 - 9.5 = 0.5. Size is set
        /// before position because SetLeftCanvas clamps against the current Width. The size is set
        /// directly, capped at the canvas, since SetWidth and SetHeight refuse to grow a box at an
        /// edge, which only a drag needs.
        /// </summary>
        public void SetNewPointPositions(double x1, double y1, double x2, double y2)
        {
            // The parent must already be a Canvas at this point; there is no null check, unlike
            // SetLeftCanvas and SetTopCanvas.
            Width = Math.Min(Math.Abs(x1 - x2) + GridForResize1.Width, ((Canvas)Parent).ActualWidth);
            Height = Math.Min(Math.Abs(y1 - y2) + GridForResize1.Height, ((Canvas)Parent).ActualHeight);

            SetLeftCanvas(Math.Min(x1, x2) - GridForResize1.Width / 2);
            SetTopCanvas(Math.Min(y1, y2) - GridForResize1.Height / 2);

            // When x1 equals x2, handle 1 takes the left side; the vertical test below breaks ties
            // the same way, toward the top.
            if (x1 <= x2)
            {
                GridForResize1.HorizontalAlignment = HorizontalAlignment.Left;
                GridForResize2.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                GridForResize1.HorizontalAlignment = HorizontalAlignment.Right;
                GridForResize2.HorizontalAlignment = HorizontalAlignment.Left;
            }
                
            if (y1 <= y2)
            {
                GridForResize1.VerticalAlignment = VerticalAlignment.Top;
                GridForResize2.VerticalAlignment = VerticalAlignment.Bottom;
            }
            else
            {
                GridForResize1.VerticalAlignment = VerticalAlignment.Bottom;
                GridForResize2.VerticalAlignment = VerticalAlignment.Top;
            }

            // The diagonal runs from top-left to bottom-right whenever either handle sits in the
            // top-left corner, and otherwise from bottom-left to top-right. Example: (10,10) to
            // (50,40) puts handle 1 at Left/Top, which gives (0,0) to (1,1).
            if (GridForResize1.HorizontalAlignment == HorizontalAlignment.Left && GridForResize1.VerticalAlignment == VerticalAlignment.Top ||
                GridForResize2.HorizontalAlignment == HorizontalAlignment.Left && GridForResize2.VerticalAlignment == VerticalAlignment.Top)
            {
                DiagonalData.StartPoint = new Point(0, 0);
                DiagonalData.EndPoint = new Point(1, 1);
            }
            else
            {
                DiagonalData.StartPoint = new Point(0, 1);
                DiagonalData.EndPoint = new Point(1, 0);
            }

            // Refreshes P1 and P2 from the final box and the new alignments.
            GotPointsPositions();
        }

        /// <summary>
        /// Acts as a factory through IInstrumentOnFrame; the new instance has default position,
        /// size and temperatures, and takes nothing from this one.
        /// </summary>
        public IInstrumentOnFrame Create()
        {
            return new UForm_TemperatureLine();
        }

        #region Mouse Events
        public void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover outline is suppressed while the line is selected; leaving the control
            // hides it in every case.
            if (IsSelected) return;
            Border_MouseOverMode.Visibility = Visibility.Visible;
        }

        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            Border_MouseOverMode.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Moves the whole box by the drag delta. Each axis is clamped inside the canvas by
        /// SetLeftCanvas and SetTopCanvas before the handle centres are recomputed and "Position"
        /// is raised.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            HorizontalCanvasChange(e.HorizontalChange);
            VerticalCanvasChange(e.VerticalChange);
            GotPointsPositions();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position"));
        }

        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Listeners are told only when the line changes from unselected to selected, not on
            // every drag.
            if (!IsSelected) 
            {
                IsSelected = true;
                ElementSelected?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only while the line is selected, the move thumb is collapsed and the hovered handle's
        /// ellipses and rectangles are tinted with the "MouseOver" application resource.
        /// </summary>
        public void GridResize_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!IsSelected) return;
            Thumb_Move.Visibility = Visibility.Collapsed;
            foreach (var element in ((Grid)sender).Children)
            {
                if (element is System.Windows.Shapes.Ellipse ellipse)
                    ellipse.Stroke = (SolidColorBrush)Application.Current.Resources["MouseOver"];
                if (element is System.Windows.Shapes.Rectangle rectangle)
                    rectangle.Fill = (SolidColorBrush)Application.Current.Resources["MouseOver"];
            }
        }

        private void GridResize_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the move thumb and resets the colours to white whether or not the line is
            // selected, so the line never stays tinted after a hover.
            Thumb_Move.Visibility = Visibility.Visible;
            foreach (var element in ((Grid)sender).Children)
            {
                if (element is System.Windows.Shapes.Ellipse ellipse)
                    ellipse.Stroke = new SolidColorBrush(Colors.White);
                if (element is System.Windows.Shapes.Rectangle rectangle)
                    rectangle.Fill = new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// 21.5 is the minimum size that ThumbResize_DragDelta pins to. When a dimension has
        /// collapsed to it, the handles trade sides on that axis, so a drag that continues past the
        /// other end flips the line. Example: dragging the left handle rightward until Width -
        /// change &lt; 21.5 pins Width at 21.5 and swaps the handles horizontally.
        /// </summary>
        public void ChangeElementsPosition()
        {
            if (this.ActualHeight <= 21.5)
            {
                SwapVerticalElements();
            }

            if (this.ActualWidth <= 21.5)
            {
                SwapHorizontalElements();
            }
        }

        /// <summary>
        /// Flips both handles between top and bottom and mirrors the diagonal's Y values (y becomes
        /// 1 - y). Example: (0,0) to (1,1) becomes (0,1) to (1,0), so the drawn line follows the
        /// handles.
        /// </summary>
        public void SwapVerticalElements()
        {
            if (GridForResize1.VerticalAlignment == VerticalAlignment.Bottom)
                GridForResize1.VerticalAlignment = VerticalAlignment.Top;
            else
                GridForResize1.VerticalAlignment = VerticalAlignment.Bottom;

            if (GridForResize2.VerticalAlignment == VerticalAlignment.Bottom)
                GridForResize2.VerticalAlignment = VerticalAlignment.Top;
            else
                GridForResize2.VerticalAlignment = VerticalAlignment.Bottom;

            DiagonalData.StartPoint = new Point(DiagonalData.StartPoint.X, 1 - DiagonalData.StartPoint.Y);
            DiagonalData.EndPoint = new Point(DiagonalData.EndPoint.X, 1 - DiagonalData.EndPoint.Y);
        }

        /// <summary>
        /// Horizontal counterpart of SwapVerticalElements: the handles trade left and right, and
        /// the diagonal's X values are mirrored.
        /// </summary>
        public void SwapHorizontalElements()
        {
            if (GridForResize1.HorizontalAlignment == HorizontalAlignment.Right)
                GridForResize1.HorizontalAlignment = HorizontalAlignment.Left;
            else
                GridForResize1.HorizontalAlignment = HorizontalAlignment.Right;

            if (GridForResize2.HorizontalAlignment == HorizontalAlignment.Right)
                GridForResize2.HorizontalAlignment = HorizontalAlignment.Left;
            else
                GridForResize2.HorizontalAlignment = HorizontalAlignment.Right;

            DiagonalData.StartPoint = new Point(1 - DiagonalData.StartPoint.X, DiagonalData.StartPoint.Y);
            DiagonalData.EndPoint = new Point(1 - DiagonalData.EndPoint.X, DiagonalData.EndPoint.Y);
        }

        public void ThumbResize_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The drag is ignored while the pointer is outside the canvas; CheckMousePosition also
            // pulls the box back inside in that case.
            if (!CheckMousePosition()) return;
            double size = 21.5;
            // The alignment of the dragged thumb's parent grid tells which edge this handle sits
            // on, so the same handler serves both handles.
            var item = (Grid)((Thumb)sender).Parent;
            switch (item.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    // On a left edge the width changes by the negated delta and the box moves by
                    // the delta, so the right edge stays fixed. Example: Width 100, change +30
                    // gives ChangeWidth(-30), a width of 70, and Left increased by 30.
                    if (this.Width - e.HorizontalChange < size)
                    {
                        this.Width = size;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeWidth(-e.HorizontalChange, sender);
                    }

                    // Applied on both branches above, so the left edge follows the pointer even
                    // when the width has been pinned to the minimum.
                    HorizontalCanvasChange(e.HorizontalChange);
                    break;
                case HorizontalAlignment.Right:
                    // On a right edge only the width changes; Left stays where it is.
                    if (this.Width + e.HorizontalChange < size)
                    {
                        this.Width = size;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeWidth(e.HorizontalChange, sender);
                    }
                    break;
            }
            switch (item.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    // Vertical version of the same rule: a top handle changes the height by the
                    // negated delta and also moves Top, while a bottom handle changes only the
                    // height.
                    if (this.Height - e.VerticalChange < size)
                    {
                        this.Height = size;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeHeight(-e.VerticalChange, sender);
                    }
                    VerticalCanvasChange(e.VerticalChange);
                    break;
                case VerticalAlignment.Bottom:
                    if (this.Height + e.VerticalChange < size)
                    {
                        this.Height = size;
                        ChangeElementsPosition();
                    }
                    else
                    {
                        ChangeHeight(e.VerticalChange, sender);
                    }
                    break;
            }
            // Width and Height are updated before P1 and P2 are recomputed, so listeners to "Size"
            // see the new handle centres.
            GotPointsPositions();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Size"));
        }
        /// <summary>
        /// The new size is based on ActualWidth from the last layout pass. The thumb is passed on
        /// so that SetWidth checks only the edge being dragged.
        /// </summary>
        public void ChangeWidth(double WidthChange, object sender = null)
        {
            var newWidth = base.ActualWidth + WidthChange;
            SetWidth(newWidth, sender);
        }

        public void ChangeHeight(double HeightChange, object sender = null)
        {
            var newHeight = base.ActualHeight + HeightChange;
            SetHeight(newHeight, sender);
        }
        /// <summary>
        /// Refuses to grow when the edge being grown is already at the canvas border. A top handle
        /// checks only top &lt;= 0, a bottom handle checks only the space below, and a null sender
        /// checks both edges. Otherwise the new height is clamped to between 0 and the canvas
        /// height. Example: canvas 400, height 100, top 300 gives availableHeight 0, so growth from
        /// the bottom handle is refused.
        /// </summary>
        public void SetHeight(double NewHeight, object sender = null)
        {
            if (this.Parent == null) return;
            double HeightChange = NewHeight - ActualHeight;
            Canvas canvas = (Canvas)Parent;
            double top = Canvas.GetTop(this);
            double availableHeight = canvas.ActualHeight - this.ActualHeight - top;
            bool checkStartEdge = true, checkEndEdge = true;
            if (sender != null)
            {
                var item = (Grid)((Thumb)sender).Parent;
                switch (item.VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        checkEndEdge = false;
                        break;
                    case VerticalAlignment.Bottom:
                        checkStartEdge = false;
                        break;
                }
            }
            // Only growth is blocked here; shrinking is always allowed through, even at a border.
            if (top <= 0 && HeightChange > 0 && checkStartEdge) return;
            else
            if (availableHeight <= 0 && HeightChange > 0 && checkEndEdge) return;

            double parentHeight = canvas.ActualHeight;
            if (NewHeight < 0)
                NewHeight = 0;
            else if (NewHeight > parentHeight)
                NewHeight = parentHeight;
            Height = NewHeight;
        }
        /// <summary>
        /// Mirrors SetHeight on the horizontal axis, using Left, ActualWidth and the canvas width
        /// in place of the vertical values.
        /// </summary>
        public void SetWidth(double NewWidth, object sender = null)
        {
            if (this.Parent == null) return;
            double WidthChange = NewWidth - ActualWidth;
            Canvas canvas = (Canvas)Parent;
            double left = Canvas.GetLeft(this);
            double availableWidth = canvas.ActualWidth - this.ActualWidth - left;
            bool checkStartEdge = true, checkEndEdge = true;
            if (sender != null)
            {
                var item = (Grid)((Thumb)sender).Parent;
                switch (item.HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        checkEndEdge = false;
                        break;
                    case HorizontalAlignment.Right:
                        checkStartEdge = false;
                        break;
                }
            }
            if (left <= 0 && WidthChange > 0 && checkStartEdge) return;
            else
            if (availableWidth <= 0 && WidthChange > 0 && checkEndEdge) return;

            double parentWidth = canvas.ActualWidth;
            if (NewWidth < 0)
                NewWidth = 0;
            else if (NewWidth > parentWidth)
                NewWidth = parentWidth;
            Width = NewWidth;
        }
        /// <summary>
        /// Shifts the box relative to its current Left; the result is clamped by SetLeftCanvas.
        /// </summary>
        public void HorizontalCanvasChange(double HorizontalChange)
        {
            double newLeft = Canvas.GetLeft(this) + HorizontalChange;
            SetLeftCanvas(newLeft);
        }
        /// <summary>
        /// Clamps to zero first and then to the canvas width minus Width. It returns the value
        /// actually applied, or -1 without touching anything when the control has no parent. Width
        /// rather than ActualWidth is used, so a size assigned just before is respected.
        /// </summary>
        public double SetLeftCanvas(double x)
        {
            if (this.Parent == null) return -1;
            var parent = (Canvas)Parent;
            double maxX = parent.ActualWidth - this.Width;
            if (x < 0)
            {
                x = 0;
            }
            else if (x > maxX)
            {
                x = maxX;
            }
            Canvas.SetLeft(this, x);
            return x;
        }
        public void VerticalCanvasChange(double VerticalChange)
        {
            double newTop = Canvas.GetTop(this) + VerticalChange;
            SetTopCanvas(newTop);
        }
        /// <summary>
        /// Vertical counterpart of SetLeftCanvas: it clamps against the canvas height minus Height
        /// and returns -1 when there is no parent.
        /// </summary>
        public double SetTopCanvas(double y)
        {
            if (this.Parent == null) return -1;
            var parent = (Canvas)Parent;
            double maxY = parent.ActualHeight - this.Height;
            if (y < 0)
            {
                y = 0;
            }
            else if (y > maxY)
            {
                y = maxY;
            }
            Canvas.SetTop(this, y);
            return y;
        }
        /// <summary>
        /// The pointer counts as outside when it is at or below zero, or beyond the canvas size. In
        /// that case zero-length moves re-apply the clamps so the box is pulled back inside the
        /// current canvas, and false is returned.
        /// </summary>
        public bool CheckMousePosition()
        {
            var parent = (Canvas)Parent;
            System.Windows.Point mousePosition = Mouse.GetPosition(parent);

            if (mousePosition.X <= 0 || mousePosition.Y <= 0 ||
                mousePosition.X > parent.ActualWidth || mousePosition.Y > parent.ActualHeight)
            {
                VerticalCanvasChange(0);
                HorizontalCanvasChange(0);
                return false;
            }
            return true;
        }
        #endregion        

        /// <summary>
        /// Copies each tuple into its marker. GetTemperature passes positions as image pixel
        /// indices, whereas SetInitialValuesForPoints places the markers in canvas coordinates.
        /// </summary>
        public void ChangeMaxMinTemperature((float temp, int x, int y) min, (float temp, int x, int y) max)
        {
            ColdPoint.Temperature = min.temp;
            ColdPoint.Position = (min.x, min.y);

            HotPoint.Temperature = max.temp;
            HotPoint.Position = (max.x, max.y);
        }
        /// <summary>
        /// xParent and yParent are the displayed frame size that GetCoords divides by. Nothing
        /// happens when there is no image or a camera dimension is zero.
        /// </summary>
        public void GetTemperature(byte[] Image, float xParent, float yParent, float minTemp, float difference)
        {
            if (SettingsManager.Instance.settings_camera.HeightImage == 0 || SettingsManager.Instance.settings_camera.WidthImage == 0
                || Image == null)
                return;
            // Point (3,3) inside each ellipse is translated into this control's space; GetCoords
            // then adds the control's canvas offset to it.
            var element_dots = GetLeftDotsPosition(new Point(3, 3), this);
            var coords_min = GetCoords(xParent, yParent, (float)element_dots.leftDot.X, (float)element_dots.leftDot.Y);
            var coords_max = GetCoords(xParent, yParent, (float)element_dots.rightDot.X, (float)element_dots.rightDot.Y);
            // Both ends have been clamped into the frame by GetCoords, and every Bresenham point
            // lies between its ends. This keeps the unsafe reads below inside the array, provided
            // Image holds WidthImage × HeightImage bytes.
            IEnumerable<(int x, int y)> linePoints = GetLinePoints(coords_min.x, coords_min.y, coords_max.x, coords_max.y);

            var values = FindMinMaxValuesUnsafe(linePoints, Image, (int)SettingsManager.Instance.settings_camera.WidthImage);
            // A byte maps linearly onto the range from minTemp to minTemp + difference. Example:
            // minTemp 20, difference 15, byte 51 gives 20 + 51 × 15 / 255 = 23.
            var Data_min = (minTemp + Image[values.minMath.y * (int)SettingsManager.Instance.settings_camera.WidthImage + values.minMath.x] * difference / 255, values.minMath.x, values.minMath.y);
            var Data_max = (minTemp + Image[values.maxMath.y * (int)SettingsManager.Instance.settings_camera.WidthImage + values.maxMath.x] * difference / 255, values.maxMath.x, values.maxMath.y);
            ChangeMaxMinTemperature(Data_min, Data_max);
        }
        /// <summary>
        /// Bresenham's integer line walk, yielded lazily and including both end points. Example:
        /// (0,0) to (3,1) yields (0,0), (1,0), (2,1), (3,1); identical end points yield a single
        /// point.
        /// </summary>
        private IEnumerable<(int x, int y)> GetLinePoints(int x0, int y0, int x1, int y1)
        {
            int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            // err tracks how far the line has drifted from the ideal one, using dx and a negated
            // dy. Each step moves along x, along y, or along both depending on 2 × err.
            int err = dx + dy, e2;

            while (true)
            {
                yield return (x0, y0);

                if (x0 == x1 && y0 == y1)
                {
                    break;
                }

                e2 = 2 * err;
                if (e2 > dy)
                {
                    err += dy;
                    x0 += sx;
                }
                if (e2 < dx)
                {
                    err += dx;
                    y0 += sy;
                }
            }
        }

        /// <summary>
        /// Scans every line point once and keeps the first pixel that reaches the lowest and the
        /// highest byte; later equal values do not move a marker. Starting at 256 and -1 means the
        /// first pixel replaces both. An empty sequence returns (0,0,0) and (255,0,0). Points are not
        /// range-checked, so each one must already lie inside the field, or the pointer reads
        /// outside the array.
        /// </summary>
        private unsafe ((byte minVal, int x, int y) minMath, (byte maxVal, int x, int y) maxMath) FindMinMaxValuesUnsafe(IEnumerable<(int x, int y)> linePoints, byte[] field, int width)
        {
            int minVal = 256;
            int maxVal = -1;
            (int x, int y) minPoint = (0, 0);
            (int x, int y) maxPoint = (0, 0);

            // Pins the array so that the garbage collector cannot move it while the raw pointer is
            // in use.
            fixed (byte* fieldPtr = field)
            {
                foreach (var point in linePoints)
                {
                    // The image is row-major, and point.x is the column index, where GetCoords has
                    // already placed its screen-Y-based value.
                    var ptr = fieldPtr + point.y * width + point.x;
                    byte currentValue = *ptr;

                    if (currentValue > maxVal)
                    {
                        maxVal = currentValue;
                        maxPoint = point;
                    }

                    if (currentValue < minVal)
                    {
                        minVal = currentValue;
                        minPoint = point;
                    }
                }
            }
            return (((byte)minVal, minPoint.x, minPoint.y), ((byte)maxVal, maxPoint.x, maxPoint.y));
        }

        /// <summary>
        /// Maps a point inside this control to image pixel indices. The image is rotated relative
        /// to the screen: the screen's vertical fraction is scaled by WidthImage and the flipped
        /// horizontal fraction by HeightImage, each kept inside the frame. The pair comes back swapped, so the caller's .x is
        /// the screen-Y-based value. Example: top + yEllipse = 50, yParent = 100, WidthImage = 160
        /// gives 80; left + xEllipse = 30, xParent = 120, HeightImage = 120 gives (1 - 0.25) * 120
        /// = 90; the result is (80, 90).
        /// </summary>
        public (int x, int y) GetCoords(float xParent, float yParent, float xEllipse, float yEllipse)
        {
            // Screen Y is scaled by WidthImage and screen X by HeightImage, following the rotation
            // described above.
            int y = Math.Clamp((int)Math.Round((Canvas.GetTop(this) + yEllipse) / yParent * SettingsManager.Instance.settings_camera.WidthImage), 0, (int)SettingsManager.Instance.settings_camera.WidthImage - 1);
            int x = Math.Clamp((int)Math.Round((1 - (Canvas.GetLeft(this) + xEllipse) / xParent) * SettingsManager.Instance.settings_camera.HeightImage), 0, (int)SettingsManager.Instance.settings_camera.HeightImage - 1);

            return (y, x);
        }
        /// <summary>
        /// Returns point p of ellipse1 and point p of ellipse2, each expressed in e's coordinates;
        /// GetTemperature passes (3,3) and this control.
        /// </summary>
        public (Point leftDot, Point rightDot) GetLeftDotsPosition(Point p, UIElement e)
        {
            return (ellipse1.TranslatePoint(p, e), ellipse2.TranslatePoint(p, e));
        }
        /// <summary>
        /// The list holds exactly two entries, hot first and then cold, each with that marker's
        /// current position and temperature.
        /// </summary>
        public List<(float, float, float)> GetParametrs()
        {
            List<(float X, float Y, float temp)> parameters = new List<(float X, float Y, float temp)>();
            parameters.Add((HotPoint.Position.x, HotPoint.Position.y, HotPoint.Temperature));
            parameters.Add((ColdPoint.Position.x, ColdPoint.Position.y, ColdPoint.Temperature));
            return parameters;
        }
    }
}
