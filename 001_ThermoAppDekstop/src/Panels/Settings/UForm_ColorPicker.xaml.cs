/*
 * Lets the user pick a colour four ways that stay in step: a hue slider, a thumb dragged over a
 * saturation–value rectangle, HSV and RGB number boxes, and a six-digit hex box. The slider value
 * and the thumb's canvas position hold the colour, and every path ends in UpdateCurrentColor. That
 * method first moves the slider and thumb to match any edited box, then rebuilds CurrentColor from
 * them and rewrites the other boxes. Typed text is filtered as it is typed, clamped when committed
 * by Enter or focus loss, and compared with StartText, the text a box held on focus.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ThermoAppDekstop.Utilits;
using System.Windows.Controls.Primitives;
using System.Text.RegularExpressions;
using ThermoAppDekstop.Panels.UsualElements;

namespace ThermoAppDekstop.Panels.Settings
{
    /// <summary>
    /// Логика взаимодействия для UForm_ColorPicker.xaml
    /// </summary>
    public partial class UForm_ColorPicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Pure hue at full saturation and value for the current slider position, refreshed by
        /// GradientLineSlider_ValueChanged; defaults to red.
        /// </summary>
        public static readonly DependencyProperty RegionColorProperty =
            DependencyProperty.Register("RegionColor", typeof(Color), typeof(UForm_ColorPicker),
            new PropertyMetadata(Colors.Red)
            );

        /// <summary>
        /// PropertyChanged is raised only when this CLR wrapper is used; a value set through
        /// SetValue or a binding changes the property without it.
        /// </summary>
        public Color RegionColor
        {
            get { return (Color)GetValue(RegionColorProperty); }
            set
            {
                SetValue(RegionColorProperty, value);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("RegionColor"));
            }
        }
        /// <summary>
        /// The colour the picker currently shows, rebuilt by UpdateCurrentColor from the slider and
        /// thumb positions; defaults to red.
        /// </summary>
        public static readonly DependencyProperty CurrentColorProperty =
            DependencyProperty.Register("CurrentColor", typeof(Color), typeof(UForm_ColorPicker),
            new PropertyMetadata(Colors.Red)
            );

        public Color CurrentColor
        {
            get { return (Color)GetValue(CurrentColorProperty); }
            set
            {
                SetValue(CurrentColorProperty, value);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("CurrentColor"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Text a box held when it got focus: Input_LostFocus skips the update when it is
        /// unchanged, Text_ConvertToInt falls back to it on unparsable input, and a rejected hex
        /// entry is restored to it.
        /// </summary>
        string StartText = "";
        public UForm_ColorPicker()
        {
            InitializeComponent();
            // The slider's inner Thumb exists only once its template is applied, so hooking it
            // waits for the first mouse entry.
            GradientLineSlider.MouseEnter += GradientLineSlider_MouseEnter;
        }
        /// <summary>
        /// Loads a colour from outside: converts it to HSV, places slider and thumb, then refreshes
        /// everything from that position. For a 213 by 213 rectangle the track is 200, so S 0.5
        /// puts the thumb at left 100 and V 0.25 at top 200 − 50 = 150, since top 0 is full value.
        /// </summary>
        public void SetCurrentColor(Color color)
        {
            CurrentColor = color;
            float CurrentH, CurrentS, CurrentV;
            TColorConverter.RGBToHSV(color, out CurrentH, out CurrentS, out CurrentV);
            GradientLineSlider.Value = (double)CurrentH;
            Canvas.SetLeft(RectangelThumb, (ColorRectangle.Width - 13) * CurrentS);
            Canvas.SetTop(RectangelThumb, (ColorRectangle.Height - 13) - ((ColorRectangle.Height - 13) * CurrentV));
            // Null means no box was edited, so the positions just set are kept and every box is
            // rewritten.
            UpdateCurrentColor(null);
        }
        /// <summary>
        /// UsedTextBox is the box whose text triggered the update, or null. The group it belongs to
        /// (HSV or RGB) is not rewritten, so the values the user typed stay; the other group and
        /// the hex box are rewritten from the new colour.
        /// </summary>
        private void UpdateCurrentColor(TextBox UsedTextBox)
        {
            SetNewPositionForColorThumbs(UsedTextBox);
            // Saturation is the thumb's left offset over the track width; value is its distance
            // from the track bottom over the track height, so left 100 and top 150 on a 200 track
            // give S 0.5 and V 0.25.
            CurrentColor = TColorConverter.HSVToRGB(
                (float)GradientLineSlider.Value,
                (float)(Canvas.GetLeft(RectangelThumb) / (ColorRectangle.Width - 13)),
                (float)((ColorRectangle.Height - 13 - Canvas.GetTop(RectangelThumb)) / (ColorRectangle.Height - 13))
                );
            if(UsedTextBox != Input_H && UsedTextBox != Input_S && UsedTextBox != Input_V)
            {
                Input_H.Text = Math.Round(GradientLineSlider.Value).ToString();
                Input_S.Text = Math.Round((Canvas.GetLeft(RectangelThumb) / (ColorRectangle.Width - 13)) * 100).ToString();
                Input_V.Text = Math.Round(((ColorRectangle.Height - 13 - Canvas.GetTop(RectangelThumb)) / (ColorRectangle.Height - 13)) * 100).ToString();
            }
            if (UsedTextBox != Input_R && UsedTextBox != Input_G && UsedTextBox != Input_B)
            {
                Input_B.Text = CurrentColor.B.ToString();
                Input_G.Text = CurrentColor.G.ToString();
                Input_R.Text = CurrentColor.R.ToString();
            }                
            // Color.ToString gives #AARRGGBB; the six characters from index 3 are RRGGBB without
            // the alpha.
            Input_Hex.Text = CurrentColor.ToString().Substring(3, 6);

        }
        /// <summary>
        /// Moves slider and thumb to match the edited box after CheckInput has clamped or rejected
        /// its text; null leaves them where they are. HSV boxes are read all three together, as are
        /// RGB boxes, so one edited box combines with the current text of its siblings.
        /// </summary>
        private void SetNewPositionForColorThumbs(TextBox UsedTextBox)
        {
            if (UsedTextBox == null) { return; }
            CheckInput(UsedTextBox);
            if (UsedTextBox == Input_H || UsedTextBox == Input_S || UsedTextBox == Input_V)
            {
                // H goes straight to the slider; S and V are percentages scaled onto the track, V
                // inverted because top 0 is full value, so V 25 on a 200 track gives top 150.
                GradientLineSlider.Value = Convert.ToDouble(Input_H.Text);
                Canvas.SetLeft(RectangelThumb, (ColorRectangle.Width - 13) * Convert.ToDouble(Input_S.Text) / 100);
                Canvas.SetTop(RectangelThumb, (ColorRectangle.Height - 13) - ((ColorRectangle.Height - 13) * Convert.ToDouble(Input_V.Text) / 100));
            }
            if (UsedTextBox == Input_R || UsedTextBox == Input_G || UsedTextBox == Input_B)
            {
                float CurrentH, CurrentS, CurrentV;
                TColorConverter.RGBToHSV(Convert.ToByte(Input_R.Text), Convert.ToByte(Input_G.Text), Convert.ToByte(Input_B.Text), out CurrentH, out CurrentS, out CurrentV);
                GradientLineSlider.Value = CurrentH;
                Canvas.SetLeft(RectangelThumb, (ColorRectangle.Width - 13) * CurrentS);
                Canvas.SetTop(RectangelThumb, (ColorRectangle.Height - 13) - ((ColorRectangle.Height - 13) * CurrentV));
            }
            if (UsedTextBox == Input_Hex)
            {
                float CurrentH, CurrentS, CurrentV;
                // Prefixing FF forces full opacity onto the six hex digits.
                TColorConverter.RGBToHSV((Color)ColorConverter.ConvertFromString("#FF" + UsedTextBox.Text), out CurrentH, out CurrentS, out CurrentV);
                GradientLineSlider.Value = CurrentH;
                Canvas.SetLeft(RectangelThumb, (ColorRectangle.Width - 13) * CurrentS);
                Canvas.SetTop(RectangelThumb, (ColorRectangle.Height - 13) - ((ColorRectangle.Height - 13) * CurrentV));
            }
        }
        /// <summary>
        /// Places the thumb from the absolute pointer position, shifted by 6.5 so the pointer sits
        /// in the middle of the 13-unit margin, kept inside the rectangle, and recomputes the
        /// colour at each drag step.
        /// </summary>
        private void RectangelThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Получаем позицию мыши относительно цветового прямоугольника
            Point mousePosition = Mouse.GetPosition(ColorRectangle);
            // Вычисляем новую позицию перемещаемого элемента 
            double newX = mousePosition.X - 6.5;
            double newY = mousePosition.Y - 6.5;
            // Ограничиваем значения newX в пределах размеров родительского элемента
            double maxX = ColorRectangle.Width - 13;

            if (newX < 0)
            {
                newX = 0;
            }
            else if (newX > maxX)
            {
                newX = maxX;
            }
            // Ограничиваем значения newY в пределах размеров родительского элемента 
            double maxY = ColorRectangle.Height - 13;
            if (newY < 0)
            {
                newY = 0;
            }
            else if (newY > maxY)
            {
                newY = maxY;
            }
            // Задаем новую позицию перемещаемого элемента 
            Canvas.SetLeft(RectangelThumb, newX);
            Canvas.SetTop(RectangelThumb, newY);
            UpdateCurrentColor(null);
        }

        /// <summary>
        /// Jumps the thumb to a clicked point in the rectangle; a press while the left button is
        /// up, such as a right click alone, is ignored.
        /// </summary>
        private void ColorRectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Released) { return; }
            Point mousePosition = e.GetPosition(ColorRectangle);
            // Clamped like DragDelta, and the colour follows at once, even without a move.
            double newX = Math.Clamp(mousePosition.X - 6.5, 0, ColorRectangle.Width - 13);
            double newY = Math.Clamp(mousePosition.Y - 6.5, 0, ColorRectangle.Height - 13);
            Canvas.SetLeft(RectangelThumb, newX);
            Canvas.SetTop(RectangelThumb, newY);
            UpdateCurrentColor(null);
            // Re-raises the same press on the thumb so the thumb receives it as its own
            // mouse-down.
            RectangelThumb.RaiseEvent(e);
        }

        private void GradientLineSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // RegionColor is refreshed for every slider change, including those made in code.
            RegionColor = TColorConverter.HSVToRGB((float)GradientLineSlider.Value, 1, 1);
            // Only the user's own slider changes (drag, click, wheel or keys) update the colour;
            // slider changes made in code, as in SetCurrentColor, are followed by their own update.
            if (GradientLineSlider.IsMouseOver || GradientLineSlider.IsKeyboardFocusWithin) {
                UpdateCurrentColor(null);
            }
        }

        /// <summary>
        /// Runs when the pointer enters the slider's thumb. If the left button is already held and
        /// nothing has captured the mouse, as after pressing on the track and moving onto the
        /// thumb, a synthetic left-button-down makes the Thumb react as if pressed there.
        /// </summary>
        private void Thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                var args = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
                args.RoutedEvent = MouseLeftButtonDownEvent;
                (sender as Thumb).RaiseEvent(args);
            }
        }
        /// <summary>
        /// Attaches Thumb_MouseEnter to the thumb found in the slider's visual tree, then
        /// unsubscribes itself so the hook is made only once.
        /// </summary>
        private void GradientLineSlider_MouseEnter(object sender, MouseEventArgs e)
        {
            (GetThumb(GradientLineSlider) as Thumb).MouseEnter += Thumb_MouseEnter;
            GradientLineSlider.MouseEnter -= GradientLineSlider_MouseEnter;
        }
        /// <summary>
        /// Depth-first search of the visual tree that returns the first Thumb met, or null if there
        /// is none; a branch without a Thumb yields null and the loop moves on to the next child.
        /// </summary>
        private DependencyObject GetThumb(DependencyObject root)
        {
            if (root is Thumb)
                return root;

            DependencyObject thumb = null;
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                thumb = GetThumb(VisualTreeHelper.GetChild(root, i));
                if (thumb is Thumb)
                {
                    break;
                }
            }
            return thumb;
        }
        /// <summary>
        /// Normalises the edited box before it is read: numbers are clamped to H 0–360, S and V
        /// 0–100, RGB 0–255 and rewritten in plain form, so 400 in H becomes 360 and 007 in R
        /// becomes 7. Hex text is only tested; on failure it is restored to StartText, focus is
        /// dropped and a message is shown.
        /// </summary>
        private void CheckInput(TextBox UsedTextBox)
        {
            switch (UsedTextBox.Name)
            {
                case "Input_H":
                    if (Text_ConvertToInt(UsedTextBox) < 0)
                    {
                        UsedTextBox.Text = "0";
                    }
                    else if (Text_ConvertToInt(UsedTextBox) > 360)
                    {
                        UsedTextBox.Text = "360";
                    }
                    else
                    {
                        UsedTextBox.Text = Text_ConvertToInt(UsedTextBox).ToString();
                    }
                     break;
                case "Input_S":
                    if (Text_ConvertToInt(UsedTextBox) < 0)
                    {
                        UsedTextBox.Text = "0";
                    }
                    else if (Text_ConvertToInt(UsedTextBox) > 100)
                    {
                        UsedTextBox.Text = "100";
                    }
                    else
                    {
                        UsedTextBox.Text = Text_ConvertToInt(UsedTextBox).ToString();
                    }
                    break;
                case "Input_V":
                    if (Text_ConvertToInt(UsedTextBox) < 0)
                    {
                        UsedTextBox.Text = "0";
                    }
                    else if (Text_ConvertToInt(UsedTextBox) > 100)
                    {
                        UsedTextBox.Text = "100";
                    }
                    else
                    {
                        UsedTextBox.Text = Text_ConvertToInt(UsedTextBox).ToString();
                    }
                    break;
                case "Input_R":
                    if (Text_ConvertToInt(UsedTextBox) < 0)
                    {
                        UsedTextBox.Text = "0";
                    }
                    else if (Text_ConvertToInt(UsedTextBox) > 255)
                    {
                        UsedTextBox.Text = "255";
                    }
                    else
                    {
                        UsedTextBox.Text = Text_ConvertToInt(UsedTextBox).ToString();
                    }
                    break;
                case "Input_G":
                    if (Text_ConvertToInt(UsedTextBox) < 0)
                    {
                        UsedTextBox.Text = "0";
                    }
                    else if (Text_ConvertToInt(UsedTextBox) > 255)
                    {
                        UsedTextBox.Text = "255";
                    }
                    else
                    {
                        UsedTextBox.Text = Text_ConvertToInt(UsedTextBox).ToString();
                    }
                    break;
                case "Input_B":
                    if (Text_ConvertToInt(UsedTextBox) < 0)
                    {
                        UsedTextBox.Text = "0";
                    }
                    else if (Text_ConvertToInt(UsedTextBox) > 255)
                    {
                        UsedTextBox.Text = "255";
                    }
                    else
                    {
                        UsedTextBox.Text = Text_ConvertToInt(UsedTextBox).ToString();
                    }
                    break;
                case "Input_Hex":
                    try
                    {
                        // Only six digits are taken; shorter text would parse as a short colour form.
                        if (UsedTextBox.Text.Length != 6) throw new FormatException();
                        Color test = (Color)ColorConverter.ConvertFromString("#FF" + UsedTextBox.Text);
                    }
                    catch
                    {
                        UsedTextBox.Text = StartText;
                        Keyboard.ClearFocus();
                        UWindow_MessageBox.Show(false, ThermoAppDekstop.Resources.LocalizationResource.NotRightColor);
                    }
                    break;

            }
        }
        /// <summary>
        /// Returns the box's number, or the number in StartText when the text does not parse, for
        /// example when it is too large for an int.
        /// </summary>
        private int Text_ConvertToInt(TextBox UsedTextBox)
        {
            int a = 0;
            if (Int32.TryParse(UsedTextBox.Text, out a))
                a = Convert.ToInt32(UsedTextBox.Text);
            else
                a = Convert.ToInt32(StartText);
            return a;
        }
        /// <summary>
        /// Marking the event handled drops the typed text before it reaches the box: number boxes
        /// take digits only, the hex box also letters and #, leaving the full check to CheckInput.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Регулярное выражение для ограничения ввода только цифр
            Regex regex = new Regex(@"[^0-9]");

            if (textBox == Input_Hex)
            {
                regex = new Regex(@"[^0-9a-zA-Z#]");
            }
            else
            {
                regex = new Regex(@"[^0-9]");
            }
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Snapshots the text for the later comparison and fallbacks.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            StartText = textBox.Text;
        }

        /// <summary>
        /// Enter commits a non-empty box at once and then drops keyboard focus; an empty box is
        /// left as it is.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (e.Key == Key.Enter)
            {
                if (textBox.Text == "")
                    return;
                else {
                    ChangeParametrs = true;
                    UpdateCurrentColor(textBox);
                    Keyboard.ClearFocus();
                }               
            }

        }

        bool ChangeParametrs = false;
        /// <summary>
        /// Commits the box when focus leaves, unless its text is the same as when focus arrived, so
        /// tabbing through boxes changes nothing.
        /// </summary>
        private void Input_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (StartText == textBox.Text) { return; }
            UpdateCurrentColor(textBox);
        }
    }
}
