/*
 * A draggable temperature marker placed on a Canvas over the thermal frame. Dragging its Thumb
 * first flips the label to the side with more free room, then moves the control by the drag delta.
 * Both Canvas.Left and Canvas.Top are clamped to the parent. HorizontalOffset and VerticalOffset
 * carry the shift that a flip causes through the rest of a drag and are cleared when it completes.
 * Starting a drag selects the marker and raises ElementSelected. GetTemperature samples the frame
 * at a fixed point inside the ellipse, using the same axis mapping as the cursor label.
 */
using ThermoAppDekstop.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ThermoAppDekstop.Panels.Home.InstrumentsOnFrame
{
    public partial class UForm_TemperaturePoint : UserControl, INotifyPropertyChanged, IInstrumentOnFrame
    {
        /// <summary>
        /// Set only through Temperature. Unlike the other properties here, it raises no
        /// PropertyChanged.
        /// </summary>
        private static readonly DependencyProperty TemperatureLabelProperty =
                        DependencyProperty.Register("TemperatureLabel", typeof(string), typeof(UForm_TemperaturePoint), new PropertyMetadata(string.Empty));
        private string TemperatureLabel
        {
            get => (string)GetValue(TemperatureLabelProperty);
            set => SetValue(TemperatureLabelProperty, value);
        }
        private static readonly DependencyProperty SelectionVisibilityProperty =
            DependencyProperty.Register("SelectionVisibility", typeof(Visibility), typeof(UForm_TemperaturePoint), new PropertyMetadata(Visibility.Hidden));
        public Visibility SelectionVisibility
        {
            get => (Visibility)GetValue(SelectionVisibilityProperty);
            set
            {
                SetValue(SelectionVisibilityProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectionVisibility)));
            }
        }

        public string InstrumentName { get; set; }
        public event EventHandler ElementSelected;

        private bool isSelected;
        /// <summary>
        /// Only toggles the selection outline. ElementSelected is raised from Thumb_DragStarted,
        /// not from here.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                if (isSelected)
                {
                    SelectionVisibility = Visibility.Visible;
                }
                else
                {
                    SelectionVisibility = Visibility.Hidden;
                }
            }
        }

        public UForm_TemperaturePoint()
        {
            InitializeComponent();
            // New markers start at (100, 100) on the canvas.
            Canvas.SetTop(this, 100);
            Canvas.SetLeft(this, 100);
            Temperature = 2.23f;
        }
        /// <summary>
        /// Returns a fresh default marker. Its position, temperature and selection are not copied
        /// from this one.
        /// </summary>
        public IInstrumentOnFrame Create() => new UForm_TemperaturePoint();
        /// <summary>
        /// The hover border appears only on unselected markers, while MouseLeave hides it in every
        /// case.
        /// </summary>
        public void TemperaturePoint_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!IsSelected)
            {
                Border_MouseOverMode.Visibility = Visibility.Visible;
            }
        }

        private void TemperaturePoint_MouseLeave(object sender, MouseEventArgs e)
        {
            Border_MouseOverMode.Visibility = Visibility.Hidden;
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Runs before the move so any offset added by a label flip is applied in this same
            // step. The offsets stay added to every later delta of the drag until
            // Thumb_DragCompleted clears them.
            ChangeElementsPosition();

            HorizontalCanvasChange(e.HorizontalChange + HorizontalOffset);
            VerticalCanvasChange(e.VerticalChange + VerticalOffset);
            // Raised under the name "Position" so listeners can re-read the placement, for example
            // to resample the temperature.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Position"));
        }
        private void ChangeElementsPosition()
        {
            // Parent is assumed to be a Canvas, since its ActualHeight and ActualWidth are read
            // without a null check.
            var MyParent = Parent as Canvas;

            var UpPartHeight = Canvas.GetTop(this);
            var DownPartWidth = MyParent.ActualHeight - UpPartHeight - grid.ActualHeight;
            
            var LeftPartWidth = Canvas.GetLeft(this);
            var RightPartWidth = MyParent.ActualWidth - LeftPartWidth - grid.ActualWidth;
            // The label moves above the point only when the room above exceeds the room below by
            // more than twice the control's height. The opposite case works the same way, so a
            // middle band keeps the current layout. Example: parent 600 high, control and grid 40
            // high, Top 350 gives 210 below; 350 > 290, so it flips. At Top 300, 260 is below and
            // neither test passes.
            if (UpPartHeight > DownPartWidth + ActualHeight * 2)
            {
                //Высота грида с лэйблом осталась той же, но лэйбл и грид поменялись местами, и высоту грида с лэйблом надо "убрать" из OffsetTop
                //Так же расстояние между лэйблом и кружочком стало 14
                //А еще убрать влияние Margin-a грида на ActualHeight, учесть его

                if (TempLabel.VerticalAlignment != VerticalAlignment.Top && CrossGrid.VerticalAlignment != VerticalAlignment.Bottom)
                {
                    // The alignment checks make the flip happen once per side change rather than
                    // on every drag delta. The subtracted amount is the label part's height,
                    // meaning the control's height minus the cross grid and its vertical margins.
                    VerticalOffset -= ActualHeight - CrossGrid.ActualHeight - CrossGrid.Margin.Top - CrossGrid.Margin.Bottom;
                    TempLabel.Margin = new Thickness(TempLabel.Margin.Left, 0, TempLabel.Margin.Right, 14);

                    TempLabel.VerticalAlignment = VerticalAlignment.Top;
                    CrossGrid.VerticalAlignment = VerticalAlignment.Bottom;
                }
            }
            else if (UpPartHeight + ActualHeight * 2 < DownPartWidth)
            {
                if (TempLabel.VerticalAlignment != VerticalAlignment.Bottom && CrossGrid.VerticalAlignment != VerticalAlignment.Top)
                {
                    // This mirrors the upward flip. It adds back the same label-part height when
                    // the label returns below the cross.
                    VerticalOffset += ActualHeight - CrossGrid.ActualHeight - CrossGrid.Margin.Top - CrossGrid.Margin.Bottom;
                    TempLabel.Margin = new Thickness(TempLabel.Margin.Left, 14, TempLabel.Margin.Right, 0);
                    TempLabel.VerticalAlignment = VerticalAlignment.Bottom;
                    CrossGrid.VerticalAlignment = VerticalAlignment.Top;
                }
            }

            // This is the same hysteresis rule on widths. Once the room on the left is larger by
            // more than twice the control width, the label moves left of the cross.
            if (LeftPartWidth > RightPartWidth + ActualWidth * 2)
            {
                if (TempLabel.HorizontalAlignment != HorizontalAlignment.Left && CrossGrid.HorizontalAlignment != HorizontalAlignment.Right)
                {
                    // The subtracted amount is the label part's width, meaning the control's width
                    // minus the cross grid and its horizontal margins.
                    HorizontalOffset -= ActualWidth - (CrossGrid.ActualWidth + CrossGrid.Margin.Left + CrossGrid.Margin.Right);
                    TempLabel.Margin = new Thickness(0, TempLabel.Margin.Top, 14, TempLabel.Margin.Bottom);

                    TempLabel.HorizontalAlignment = HorizontalAlignment.Left;
                    CrossGrid.HorizontalAlignment = HorizontalAlignment.Right;
                }
            }
            else if (LeftPartWidth + ActualWidth * 2 < RightPartWidth)
            {
                if (TempLabel.HorizontalAlignment != HorizontalAlignment.Right && CrossGrid.HorizontalAlignment != HorizontalAlignment.Left)
                {
                    // This mirrors the left flip and adds back the label-part width.
                    HorizontalOffset += ActualWidth - (CrossGrid.ActualWidth + CrossGrid.Margin.Left + CrossGrid.Margin.Right);
                    TempLabel.Margin = new Thickness(14, TempLabel.Margin.Top, 0, TempLabel.Margin.Bottom);

                    TempLabel.HorizontalAlignment = HorizontalAlignment.Right;
                    CrossGrid.HorizontalAlignment = HorizontalAlignment.Left;
                }
            }
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The event fires only on the transition from unselected to selected. Dragging a
            // marker that is already selected raises nothing.
            if (!IsSelected)
            {
                IsSelected = true;
                ElementSelected?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// These hold the compensation from layout flips during the current drag only.
        /// </summary>
        private double HorizontalOffset = 0;
        private double VerticalOffset = 0;
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Cleared so the next drag starts with no leftover shift.
            VerticalOffset = 0;
            HorizontalOffset = 0;
        }

        /// <summary>
        /// Adds the change to the current Left and leaves the clamping to SetLeftCanvas. The
        /// returned value is not used.
        /// </summary>
        public void HorizontalCanvasChange(double HorizontalChange)
        {
            var TemCanvasX = Canvas.GetLeft(this);
            TemCanvasX += HorizontalChange;

            SetLeftCanvas(TemCanvasX);
        }

        /// <summary>
        /// Clamps x to the range 0 to parent width minus grid width and returns the value applied,
        /// or -1 when the control has no parent. Example: with a parent 500 wide and a grid 60
        /// wide, 480 becomes 440 and -5 becomes 0.
        /// </summary>
        public double SetLeftCanvas(double x)
        {
            var parent = (Canvas)Parent;
            if (parent == null)
                return -1;

            double maxWidth = parent.ActualWidth - this.grid.ActualWidth;

            if (x < 0)
                x = 0;
            else if (x > maxWidth)
                x = maxWidth;

            Canvas.SetLeft(this, x);

            return x;
        }

        public void VerticalCanvasChange(double VerticalChange)
        {
            var TemCanvasY = Canvas.GetTop(this);
            TemCanvasY += VerticalChange;

            SetTopCanvas(TemCanvasY);
        }

        /// <summary>
        /// This is the vertical counterpart. It clamps to the range 0 to parent height minus grid
        /// height and returns -1 when there is no parent.
        /// </summary>
        public double SetTopCanvas(double y)
        {
            var parent = (Canvas)Parent;
            if (parent == null)
                return -1;

            double maxHeight = parent.ActualHeight - this.grid.ActualHeight;

            if (y < 0)
                y = 0;
            else if (y > maxHeight)
                y = maxHeight;

            Canvas.SetTop(this, y);

            return y;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The raw value is stored, and the label shows it rounded to one decimal with a degree
        /// sign.
        /// </summary>
        public float Temperature
        {
            get => temperature;
            set
            {
                temperature = value;
                var valFixed = Math.Round(value, 1);
                TemperatureLabel = valFixed.ToString("F1") + "°";
            }
        }
        private float temperature = 2.23f;
        /// <summary>
        /// Converts p from the ellipse's coordinate space into e's coordinate space.
        /// </summary>
        public Point GetLeftEllipsePosition(Point p, UIElement e) => ellipse.TranslatePoint(p, e);
        public (int x, int y) GetCoord(float xParent, float yParent)
        {
            // The sample point sits (3, 3) inside the ellipse. It is converted into this control's
            // coordinates and then offset by Canvas.Top and Canvas.Left to get parent coordinates.
            Point pRizeShape = new(3, 3);

            var ShapeOnCanvasPoint = GetLeftEllipsePosition(pRizeShape, this);
            var ShapeOffsetOnFrame = Canvas.GetTop(this) + ShapeOnCanvasPoint.Y;

            var CamSettings = SettingsManager.Instance.settings_camera;
            // The parent's vertical offset picks the image column, and the horizontal offset picks
            // the row counted back from HeightImage. This is the same swapped mapping used by the
            // cursor label.
            int WidthCoordinate = (int)Math.Round(ShapeOffsetOnFrame / yParent * CamSettings.WidthImage);

            var ShapeOffsetOnFrameFromRight = Canvas.GetLeft(this) + ShapeOnCanvasPoint.X;
            int HeightCoordinate = (int)Math.Round((1 - ShapeOffsetOnFrameFromRight / xParent) * CamSettings.HeightImage);

            return (WidthCoordinate, HeightCoordinate);
        }
        public void GetTemperature(float minTemp, byte[] Image, float difference, float xParent, float yParent)
        {
            // Unlike the cursor label, this also skips sampling when no frame has arrived, so
            // Temperature keeps its last value.
            if (SettingsManager.Instance.settings_camera.HeightImage == 0 || SettingsManager.Instance.settings_camera.WidthImage == 0 || Image == null)
            {
                return;
            }
            var (WidthCoordinate, HeightCoordinate) = GetCoord(xParent, yParent);

            if (WidthCoordinate < 0 || HeightCoordinate < 0)
            {
                return;
            }

            var CamSettings = SettingsManager.Instance.settings_camera;
            // This is a row-major index into the frame. Any index at or past the end leaves the
            // temperature unchanged.
            var ind = (int)Math.Round((double)(HeightCoordinate * CamSettings.WidthImage + WidthCoordinate));
            if (ind >= Image.Length)
            {
                return;
            }
            float temperature = minTemp + Image[ind] * difference / 255;

            Temperature = temperature;
        }
        /// <summary>
        /// Returns a single entry of left, top and temperature. This is the control's top-left
        /// corner, not the ellipse point that is sampled. The element names are not part of the
        /// return type, so callers see Item1 to Item3.
        /// </summary>
        public List<(float, float, float)> GetParametrs() => new List<(float X, float Y, float Temp)>{
            (
                (float)Canvas.GetLeft(this),
                (float)Canvas.GetTop(this),
                (float)Temperature
            )
        };
    }
}
