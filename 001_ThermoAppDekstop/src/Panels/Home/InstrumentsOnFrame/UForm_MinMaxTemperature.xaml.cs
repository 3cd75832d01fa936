using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ThermoAppDekstop.Pages;
using ThermoAppDekstop.Services;

namespace ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;

/// <summary>
///     Interaction logic for UForm_MinMaxTemperature.xaml
/// </summary>
public partial class UForm_MinMaxTemperature : UserControl, INotifyPropertyChanged
{
    /// <summary>
    /// The XAML binds TempLabel to this property by name through RelativeSource, so renaming
    /// TemperatureLabel breaks the label text silently.
    /// </summary>
    private static readonly DependencyProperty TemperatureLabelProperty = DependencyProperty.Register(nameof(TemperatureLabel),
        typeof(string), typeof(UForm_MinMaxTemperature), new PropertyMetadata(string.Empty));
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Температура.
    /// При записи температуры, изменившиеся значения отображаются на экране.
    /// </summary>
    public float Temperature
    {
        get => temperature;
        set
        {
            temperature = value;
            // Rounds to one decimal and appends a degree sign, e.g. 36.47 gives "36.5°". The
            // setter always fires PropertyChanged, even when the text is unchanged.
            TemperatureLabel = Math.Round(value, 1).ToString("F1") + "°";
        }
    }

    /// <summary>
    /// Текущее положение маркера: (Позиция на экране, положение на самой картинке).
    /// При записи координат, меняет положение маркера на экране.
    /// </summary>
    public (float x, float y) Position
    {
        get => position;
        // The stored value is the canvas point ChangeTemp returns, not the image coordinates
        // passed in. While layout is not ready it is the fallback (24, 24).
        set => position = ChangeTemp(value.Item1, value.Item2);
    }

    /// <summary>
    /// Свойство, которое содержит отображаемую температуру (на экране).
    /// Если значение изменилось, то при записи вызывается событие изменения просмотра (Съема какого либо значения).
    /// В качестве отправителя указывается объект этого класса. 
    /// </summary>
    private string TemperatureLabel
    {
        get => (string)GetValue(TemperatureLabelProperty);
        set
        {
            SetValue(TemperatureLabelProperty, value);
            // Вызываем событие, чтобы сообщить об изменении свойства
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TemperatureLabel)));
        }
    }

    public UForm_MinMaxTemperature()
    {
        InitializeComponent();
    }
    private static readonly DependencyProperty ColdPointProperty = DependencyProperty.Register(nameof(ColdPoint),
        typeof(bool), typeof(UForm_MinMaxTemperature), new PropertyMetadata(false));
    
    /// <summary>
    /// Признак холодной точки.
    /// При записи вызывается событие изменения свойства и меняется цвет маркера.
    /// Если значение true, то точка - холодная, false - горячая.
    /// </summary>
    public bool ColdPoint
    {
        get => (bool)GetValue(ColdPointProperty);
        set
        {
            SetValue(ColdPointProperty, value);
            // Вызываем событие, чтобы сообщить об изменении свойства
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ColdPoint)));
            if (value)
            {
                // Both brushes are looked up in application resources; a missing key or a
                // non-SolidColorBrush value throws here.
                Ellipse.Fill = (SolidColorBrush)Application.Current.Resources["ColdPoint"];
            }
            else
            {
                Ellipse.Fill = (SolidColorBrush)Application.Current.Resources["HotPoint"];
            }
        }
    }

    private float temperature = 2.23f;

    private (float, float) position = (0, 0);

    /// <summary>
    /// Меняет положение маркера на Canvas, в зависимости от координат на изображении.
    /// Возвращает новые координаты маркера на Canvas.
    ///  - Меняет положение точки.
    /// </summary>
    /// <param name="x">Координата X на изображении.</param>
    /// <param name="y">Координата Y на изображении.</param>
    public (float, float) ChangeTemp(float x, float y)
    {
        // The cast throws when the parent is something other than a Canvas; only a null parent
        // falls through to the fallback below.
        Canvas? parentCanvas = (Canvas)Parent;

        if (parentCanvas == null)
        {
            return new(24, 24);
        }

        UPage_Home? homePage =
            (UPage_Home?)SettingsManager.Instance.PageList.Find(v => v is UPage_Home);

        if (homePage == null)
        {
            return new(24, 24);
        }

        if (homePage.CameraFrame.Canvas_InstrumentsOnFrame == null)
        {
            return new(24, 24);
        }

        Canvas? instrumentsOnFrame = homePage.CameraFrame.Canvas_InstrumentsOnFrame;

        if (instrumentsOnFrame == null)
        {
            return new(24, 24);
        }

        // A zero image size would make the division below yield infinity or NaN, so the marker
        // stays at the fallback position.
        if (SettingsManager.Instance.settings_camera.HeightImage == 0 ||
            SettingsManager.Instance.settings_camera.WidthImage == 0)
        {
            return new(24, 24);
        }

        // The image is rotated 90 degrees onto the canvas: image Y maps to canvas X, reversed, and
        // image X maps to canvas Y. E.g. on a 240x320 image shown on a 480x640 canvas, pixel (60,
        // 80) lands at X = (1 - 80/320)*480 = 360, Y = 60/240*640 = 160.
        float NewX = (1 - y / SettingsManager.Instance.settings_camera.HeightImage) *
                     (float)instrumentsOnFrame.ActualWidth;
        float NewY = (x / SettingsManager.Instance.settings_camera.WidthImage) *
                     (float)instrumentsOnFrame.ActualHeight;

        // Zero is allowed (the frame edge), but NaN, infinity and subnormal results leave the
        // marker at the fallback.
        if ((!float.IsNormal(NewX) && NewX != 0) || (!float.IsNormal(NewY) && NewY != 0))
        {
            return new(24, 24);
        }

        // Проверка, чтобы текст маркера не вышел за границы.
        UserControl? existElement = null;
        if (!parentCanvas.Equals(instrumentsOnFrame))
        {
            // Assumes the nested canvas sits in a Grid whose parent is a UserControl placed on the
            // main canvas; any other tree throws here.
            existElement = (UserControl)(parentCanvas.Parent as Grid)!.Parent;
            // Если контрол в канвасе - дочернем, то его положение определяется относительно родительского канваса.
            // Вычитаем, чтобы получить его координаты относительно изображения.
            double left = Canvas.GetLeft(existElement);
            double top = Canvas.GetTop(existElement);
            NewX -= (float)left;
            NewY -= (float)top;
        }

        // The label is flipped before the marker is placed, so the ellipse offset read next
        // reflects the new alignment.
        TextAligment(NewX, NewY, parentCanvas, existElement);

        // (3, 3) is the centre of the 6x6 ellipse, so subtracting its translated position puts the
        // ellipse centre on the computed point. The -2 and +2 are fixed pixel nudges.
        var layoutEllipsePosition = GetLeftEllipsePosition(new Point(3, 3), this);

        // Устанавливается положение объекта на экране (Координаты на канвасе).
        Canvas.SetLeft(this, NewX - layoutEllipsePosition.X - 2);
        Canvas.SetTop(this, NewY - layoutEllipsePosition.Y + 2);

        return new(NewX, NewY);
    }

    /// <summary>
    /// Позиционирование текста маркера - Чтобы он не вылез за границы.
    /// </summary>
    /// <param name="NewX">Координата X.</param>
    /// <param name="NewY">Координата Y.</param>
    /// <param name="ParentCanvas">Родительский Canvas.</param>
    /// <param name="Element">Если, этот элемент располагается в дочернем канвасе, то в этом параметре содержится;
    /// контрол - в котором, он располагается.</param>

    public void TextAligment(double NewX, double NewY, Canvas ParentCanvas, UserControl? Element)
    {
        bool nearBottom = false;
        bool nearTop = false;
        // When the canvas is too small to hold 1.25 marker heights, the side is chosen from the
        // enclosing control's room inside its own canvas. Without an enclosing control no flip
        // happens.
        if (ParentCanvas.ActualHeight < 1.25 * ActualHeight)
        {
            if (Element != null)
            {
                // Если контрол в канвасе - дочернем, то его положение определяется относительно родительского канваса.
                double top = Canvas.GetTop(Element);
                double bottom = (Element.Parent as Canvas)!.ActualHeight - Element.ActualHeight - top;
                if (top < 1.25 * ActualHeight)
                {
                    nearTop = true;
                }
                else if (bottom < 1.25 * ActualHeight)
                {
                    nearBottom = true;
                }
            }
        }
        else if (NewY > ParentCanvas.ActualHeight - 1.25 * ActualHeight)
        {
            nearBottom = true;
        }
        else if (NewY < 1.25 * ActualHeight)
        {
            nearTop = true;
        }

        // A flip is applied only from the opposite layout, so repeated calls near the same edge
        // keep the current alignment and do not toggle.
        if (nearBottom)
        {
            if (TempLabel.VerticalAlignment == VerticalAlignment.Bottom &&
                CrossGrid.VerticalAlignment == VerticalAlignment.Top)
            {
                // 14 px keeps the label clear of the cross. The margin moves to the side facing
                // the cross.
                TempLabel.Margin = new(TempLabel.Margin.Left, 0, TempLabel.Margin.Right, 14);
                TempLabel.VerticalAlignment = VerticalAlignment.Top;
                CrossGrid.VerticalAlignment = VerticalAlignment.Bottom;
            }
        }
        else if (nearTop && TempLabel.VerticalAlignment == VerticalAlignment.Top &&
                 CrossGrid.VerticalAlignment == VerticalAlignment.Bottom)
        {
            TempLabel.Margin = new(TempLabel.Margin.Left, 14, TempLabel.Margin.Right, 0);
            TempLabel.VerticalAlignment = VerticalAlignment.Bottom;
            CrossGrid.VerticalAlignment = VerticalAlignment.Top;
        }

        bool nearRight = false;
        bool nearLeft = false;
        // Same rule as the vertical check, applied to width.
        if (ParentCanvas.ActualWidth < 1.25 * ActualWidth)
        {
            if (Element != null)
            {
                // Если контрол в канвасе - дочернем, то его положение определяется относительно родительского канваса.
                double left = Canvas.GetLeft(Element);
                double right = (Element.Parent as Canvas)!.ActualWidth - Element.ActualWidth - left;
                if (left < 1.25 * ActualWidth)
                {
                    nearLeft = true;
                }
                else if (right < 1.25 * ActualWidth)
                {
                    nearRight = true;
                }
            }
        }
        else if (NewX > ParentCanvas.ActualWidth - 1.25 * ActualWidth)
        {
            nearRight = true;
        }
        else if (NewX < 1.25 * ActualWidth)
        {
            nearLeft = true;
        }

        if (nearRight)
        {
            if (TempLabel.HorizontalAlignment == HorizontalAlignment.Right &&
                CrossGrid.HorizontalAlignment == HorizontalAlignment.Left)
            {
                TempLabel.Margin = new(0, TempLabel.Margin.Top, 14, TempLabel.Margin.Bottom);
                TempLabel.HorizontalAlignment = HorizontalAlignment.Left;
                CrossGrid.HorizontalAlignment = HorizontalAlignment.Right;
                // Returning here skips the left-edge check below, which is unreachable anyway once
                // nearRight is set.
                return;
            }
        }
        else if (nearLeft && TempLabel.HorizontalAlignment == HorizontalAlignment.Left &&
            CrossGrid.HorizontalAlignment == HorizontalAlignment.Right)
        {
            TempLabel.Margin = new(14, TempLabel.Margin.Top, 0, TempLabel.Margin.Bottom);
            TempLabel.HorizontalAlignment = HorizontalAlignment.Right;
            CrossGrid.HorizontalAlignment = HorizontalAlignment.Left;
        }
    }

    /// <summary>
    /// Получает перевод координат p в системе координат UserControl Ellipse на координаты в системе координат e. 
    /// </summary>
    /// <param name="p">Координаты точки p в системе координат Ellipse.</param>
    /// <param name="e">Элемент, в якоря которого нужно перевести координаты системы координат UserControl Ellipse.</param>
    public Point GetLeftEllipsePosition(Point p, UIElement e) => Ellipse.TranslatePoint(p, e);
}
