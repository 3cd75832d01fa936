/*
 * Provides the screenshot panel. When its button is clicked, it renders the home page's camera
 * frame into a bitmap, encodes it by the selected extension and saves it under a unique name in
 * the settings folder or the user's Pictures folder. Next to the image it writes a text file with
 * the same base name. That file holds the calibration settings, palette points, hot, cold and
 * marker point temperatures, and a JSON list of per-pixel temperatures rebuilt from the raw camera
 * bytes. The home page is looked up in SettingsManager's page list on each call, and its camera
 * frame supplies both the visual and the byte buffer. Visibility is switched through
 * IsParametrsVisible, which also updates the parent parameters form, or through ShowHide, which
 * changes only this control.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Services;
using ThermoAppDekstop.Pages;
using ThermoAppDekstop.Resources;
using System.IO;
using Newtonsoft.Json;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    /// <summary>
    /// Interaction logic for UForm_ModeMakePhoto.xaml
    /// </summary>
    public partial class UForm_ModeMakePhoto : UserControl, IParametrsForm
    {
        /// <summary>
        /// Backing field shared by IsParametrsVisible and ShowHide, so the toggle in ShowHide sees
        /// changes made through either path.
        /// </summary>
        private bool isParametrsVisible;
        public bool IsParametrsVisible
        {
            get
            {
                return isParametrsVisible;
            }
            set
            {
                // The parent is reached as Grid then UForm_Parametrs. Showing registers this
                // control as the parent's selected form, and hiding clears it.
                isParametrsVisible = value;
                if (isParametrsVisible)
                {
                    this.Visibility = Visibility.Visible;
                    ((this.Parent as Grid)?.Parent as UForm_Parametrs).SelectedParametrForm = this;
                }
                else
                {
                    this.Visibility = Visibility.Hidden;
                    ((this.Parent as Grid)?.Parent as UForm_Parametrs).SelectedParametrForm = null;
                }

                // Hidden rather than Collapsed keeps the layout space. Disabling the control also
                // stops its inputs while hidden.
                this.IsEnabled = value;
            }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        public UForm_ModeMakePhoto()
        {
            InitializeComponent();
            // Called once here so the labels are filled before the first LanguageChanged event
            // arrives.
            UpdateLanguage();

            SettingsManager.Instance.LanguageChanged += UpdateLanguage;

            // The click handler is attached to the inner ButtonInUC of the custom button control,
            // not to the control itself.
            Button_MakeScreenShot.ButtonInUC.Click += Button_MakeScreenshot;
        }
        /// <summary>
        /// Обновляет язык согласно установленному языку
        /// </summary>
        private void UpdateLanguage()
        {
            // Rebuilds every label from LocalizationResource with a trailing colon, so it can run
            // again on each language change.
            ShootingMode.Text = LocalizationResource.Shooting_mode + ":";
            Name.Content = LocalizationResource.Name + ": ";
            Format.Content =LocalizationResource.Format+": ";
        }
        /// <summary>
        /// Метод захвата и сохранения изображения в папку из настроек
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void Button_MakeScreenshot(object sender, RoutedEventArgs e)
        {
            // The render size comes from the camera frame's current ActualWidth and ActualHeight,
            // truncated to whole pixels at 96 DPI. The visual drawn is MainGrid, so any overlays
            // inside it appear in the image.
            UPage_Home UPage_Home = SettingsManager.Instance.PageList.Find(x => x is UPage_Home) as UPage_Home;
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)UPage_Home.CameraFrame.ActualWidth, (int)UPage_Home.CameraFrame.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            renderTarget.Render(UPage_Home.CameraFrame.MainGrid);

            BitmapEncoder encoder;

            // The combo item text is both the encoder choice here and the file extension in
            // MakeFilePath, so the two stay in step.
            string ext= (ComboBox_ImageTypes.SelectedItem as ComboBoxItem).Content.ToString();
            switch (ext)
            {
                case ".jpg":
                    encoder = new JpegBitmapEncoder();
                    break;
                case ".png":
                    encoder = new PngBitmapEncoder();
                    break;
                case ".gif":
                    encoder = new GifBitmapEncoder();
                    break;
                default:
                    // Any other text is encoded as JPEG, while the file name still keeps the
                    // combo's extension.
                    encoder = new JpegBitmapEncoder(); // Значение по умолчанию
                    break;
            }

            encoder.Frames.Add(BitmapFrame.Create(renderTarget));

            // The path is chosen first so that the text file written by CreateFile gets the same
            // base name as the image.
            string filePath = MakeFilePath();
            CreateFile(filePath);


            // File.Create overwrites an existing file, but MakeFilePath has already picked a name
            // that did not exist.
            using (Stream stream = System.IO.File.Create(filePath))
            {
                encoder.Save(stream);
            }
        }
        /// <summary>
        /// создает путь файла из настроек
        /// </summary>
        /// <returns></returns>
        public string MakeFilePath()
        {
            string FilePath = "";
            // Uses the configured SaveTo folder only while it exists on disk, otherwise the user's
            // Pictures folder.
            if (Directory.Exists(SettingsManager.Instance.settings.SaveTo))
            {
                FilePath = SettingsManager.Instance.settings.SaveTo;
            }
            else
            {
                FilePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures); // путь к папке "Изображения"
            }
            if(TextBox_ImageName.Text=="")
            {
                // An empty name is replaced by Screenshot and written back into the text box, so
                // the user sees the name used.
                TextBox_ImageName.Text = "Screenshot";
            }
            if (File.Exists(FilePath + "\\" + TextBox_ImageName.Text + (ComboBox_ImageTypes.SelectedItem as ComboBoxItem).Content.ToString()))
            {
                int i = 1;
                // Tries increasing suffixes until a free name is found. If Screenshot.png and
                // Screenshot(1).png exist, the result is Screenshot(2).png.
                while (true)
                {
                    if (!File.Exists(FilePath + "\\" + $"{TextBox_ImageName.Text}({i}){(ComboBox_ImageTypes.SelectedItem as ComboBoxItem).Content.ToString()}"))
                    {
                        break;
                    }
                    i++;
                }
                FilePath = FilePath + "\\" + $"{TextBox_ImageName.Text}({i}){(ComboBox_ImageTypes.SelectedItem as ComboBoxItem).Content.ToString()}";
            }
            else
            {
                FilePath = FilePath + "\\" + TextBox_ImageName.Text + (ComboBox_ImageTypes.SelectedItem as ComboBoxItem).Content.ToString();
            }
            return FilePath;
        }
        /// <summary>
        /// Передает настройки из выбранного объекта
        /// </summary>
        /// <param name="InstrumentOnFrame"></param>
        public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
        {
        }
        /// <summary>
        /// Метод показа элемента
        /// </summary>
        /// <param name="Show">true - показать, false - скрыть, null - обратить</param>
        public void ShowHide(bool? Show = null)
        {
            // With no argument the current state is inverted, so repeated ShowHide() calls
            // alternate between shown and hidden.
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
                // Sets the field directly, so unlike IsParametrsVisible this does not change the
                // parent's SelectedParametrForm.
                isParametrsVisible = true;
                this.Visibility = Visibility.Visible;
                this.IsEnabled = true;
            }
            else
            {
                isParametrsVisible = false;
                this.Visibility = Visibility.Hidden;
                this.IsEnabled = false;
            }
        }
        public async Task CreateFile(string FilePath)
        {
            try
            {
                // Swaps the image extension for .txt in the same folder, so
                // C:\Pics\Screenshot(2).png becomes C:\Pics\Screenshot(2).txt.
                FilePath = Path.GetDirectoryName(FilePath) + "\\" + Path.GetFileNameWithoutExtension(FilePath) + ".txt";
                UPage_Home UPage_Home = SettingsManager.Instance.PageList.Find(x => x is UPage_Home) as UPage_Home;
                Canvas Canvas_InstrumentsOnFrame= UPage_Home.CameraFrame.Canvas_InstrumentsOnFrame;

                if (Canvas_InstrumentsOnFrame != null)
                {
                    // With a zero image height or width there is no pixel grid to write, so no
                    // text file is created.
                    if(SettingsManager.Instance.settings_camera.HeightImage==0 || SettingsManager.Instance.settings_camera.WidthImage==0)
                    {
                        return;
                    }
                    string TEMPERATURE_UNITS = SettingsManager.Instance.settings.GetUnits();
                    // One byte per camera pixel, taken from the frame's RGBA buffer by
                    // ConvertToOneArrayUnsafe.
                    byte[] image_data = ConvertToOneArrayUnsafe();
                    double t_max = SettingsManager.Instance.settings_camera.HotPoint.Temperature;
                    double t_min = SettingsManager.Instance.settings_camera.ColdPoint.Temperature;
                    // Bytes are mapped linearly between the cold and hot point temperatures. With
                    // t_min 20 and t_max 40, byte 0 gives 20, byte 255 gives 40, and byte 128
                    // gives 20 + 128 × 20 / 255 ≈ 30.04, stored as 30.0.
                    double temprange = Math.Abs(t_max - t_min);
                    List<PixelTemperature> pixelTemperatures = new List<PixelTemperature>();
                    for (int y = 0; y < SettingsManager.Instance.settings_camera.HeightImage; y++)
                    {
                        for (int x = 0; x < SettingsManager.Instance.settings_camera.WidthImage; x++)
                        {
                            // Row-major indexing, so the buffer needs at least WidthImage ×
                            // HeightImage bytes. A shorter buffer throws, and the catch below
                            // swallows it.
                            double temperature = t_min + image_data[y * (int)SettingsManager.Instance.settings_camera.WidthImage + x] * temprange / 255.0;

                            // X is computed from the row index y as (1 − y / HeightImage) × canvas
                            // width, and Y from the column index x as x / WidthImage × canvas
                            // height. Rows and columns therefore swap onto the canvas axes.
                            PixelTemperature pixelTemperature = new PixelTemperature
                            {
                                X = (int)((1f - y / SettingsManager.Instance.settings_camera.HeightImage) * (float)Canvas_InstrumentsOnFrame.ActualWidth),
                                Y = (int)((double)x / SettingsManager.Instance.settings_camera.WidthImage * (float)Canvas_InstrumentsOnFrame.ActualHeight),
                                Temperature = (float)Math.Round(temperature, 1)
                            };
                            pixelTemperatures.Add(pixelTemperature);
                        }
                    }

                    PixelTemperatureData pixelTemperatureData = new PixelTemperatureData();
                    pixelTemperatureData.PixelTemperatures = pixelTemperatures;
                    // Only the list itself is serialized, as an indented array of objects with X,
                    // Y and Temperature.
                    string jsonFormattedData = JsonConvert.SerializeObject(pixelTemperatures, Newtonsoft.Json.Formatting.Indented);

                    // StreamWriter on a path replaces any existing text file with that name. await
                    // using disposes it asynchronously after the last line.
                    await using (StreamWriter writer = new StreamWriter(FilePath))
                    {
                        writer.WriteLine($"Thermal camera settings:");
                        writer.WriteLine();
                        writer.WriteLine($"Firmware version: {"1.0"}");
                        writer.WriteLine($"Temperature shift, {TEMPERATURE_UNITS} = {SettingsManager.Instance.settings.Calibration_TemperatureShift}");
                        writer.WriteLine($"Measuring distance, m = {SettingsManager.Instance.settings.Calibration_Distance}");
                        writer.WriteLine($"Reflection temperature, K = {SettingsManager.Instance.settings.Calibration_TemperatureReflection}");
                        writer.WriteLine($"Atmospheric temperature, K = {SettingsManager.Instance.settings.Calibration_TemperatureAir}");
                        writer.WriteLine($"Emissivity = {SettingsManager.Instance.settings.Calibration_CoeffRadiation}");
                        writer.WriteLine($"Atmospheric transparency = {SettingsManager.Instance.settings.Calibration_TransparencyAtmosphere}");
                        writer.WriteLine($"Boost mode = {SettingsManager.Instance.settings.Calibration_GainMode}");
                        writer.WriteLine($"Auto shutter mode = {SettingsManager.Instance.settings.Calibration_AutoShutterMode}");
                        writer.WriteLine();
                        writer.WriteLine($"Palette Options:");
                        // Writes one line per point of the selected palette, with its position and
                        // color.
                        for (int i=0;i< SettingsManager.Instance.settings_camera.SelectedPalette.Points.Count; i++)
                        {
                            writer.WriteLine($"Position: {SettingsManager.Instance.settings_camera.SelectedPalette.Points[i].PointPosition} Color: {SettingsManager.Instance.settings_camera.SelectedPalette.Points[i].PointColor};");
                        }
                        writer.WriteLine();
                        writer.WriteLine($"Point max temperature: x = {Math.Round(SettingsManager.Instance.settings_camera.HotPoint.Position.Item1, 0)}, y = {Math.Round(SettingsManager.Instance.settings_camera.HotPoint.Position.Item2, 0)}, temperature = {Math.Round(SettingsManager.Instance.settings_camera.HotPoint.Temperature, 1)}{TEMPERATURE_UNITS}");
                        writer.WriteLine($"Point min temperature: x = {Math.Round(SettingsManager.Instance.settings_camera.ColdPoint.Position.Item1, 0)}, y = {Math.Round(SettingsManager.Instance.settings_camera.ColdPoint.Position.Item2, 0)}, temperature = {Math.Round(SettingsManager.Instance.settings_camera.ColdPoint.Temperature, 1)}{TEMPERATURE_UNITS}");
                        writer.WriteLine($"Other points:");
                        // Each frame element returns its own list of (x, y, temperature) tuples,
                        // and every tuple becomes one Point line.
                        for (int i=0;i<UPage_Home.ElementsOnFrame.Count;i++)
                        {
                            List<(float, float, float)> list = UPage_Home.ElementsOnFrame[i].GetParametrs();
                            for (int j=0;j<list.Count;j++)
                            {
                                writer.WriteLine($"Point: x = {Math.Round(list[j].Item1, 0)}, y = {Math.Round(list[j].Item2, 0)}, temperature = {Math.Round(list[j].Item3, 1)}{TEMPERATURE_UNITS}");
                            }
                        }
                        writer.WriteLine();
                        writer.WriteLine("Coordinate values: pixel - temperature");
                        // The JSON array goes last, after the header, palette and point sections.
                        writer.WriteLine(jsonFormattedData);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }
        /// <summary>
        /// Builds a one-byte-per-pixel array from the home page camera buffer by keeping the first
        /// byte of each 4-byte pixel. For the 8-byte buffer [a,b,c,d,e,f,g,h] the result is [a,e].
        /// </summary>
        public unsafe byte[] ConvertToOneArrayUnsafe()//rgba
        {
            UPage_Home UPage_Home = SettingsManager.Instance.PageList.Find(x => x is UPage_Home) as UPage_Home;
            // A length that is not a multiple of 4 cannot be split into whole pixels, so it
            // throws. When called from CreateFile, that method's catch handles it.
            if (UPage_Home.CameraFrame.imageBytes.Length % 4 != 0)
                throw new ArgumentException("Некорректная длина массива RGBA.");

            byte[] grayscaleArray = new byte[UPage_Home.CameraFrame.imageBytes.Length / 4];

            // Both arrays are pinned so the garbage collector cannot move them while the raw
            // pointers walk through them.
            fixed (byte* rgbaPtr = UPage_Home.CameraFrame.imageBytes)
            fixed (byte* grayscalePtr = grayscaleArray)
            {
                byte* src = rgbaPtr;
                byte* dest = grayscalePtr;

                for (int i = 0; i < grayscaleArray.Length; i++)
                {
                    *dest = *src;
                    // Steps over the remaining three bytes of the pixel, and the destination
                    // advances by one, so the loop runs once per pixel.
                    src += 4;
                    dest++;
                }
            }
            return grayscaleArray;
        }
        /// <summary>
        /// Объект хранения температур пикселей
        /// </summary>
        public class PixelTemperature
        {
            /// <summary>
            /// X and Y are canvas coordinates from CreateFile's mapping, and Temperature is rounded
            /// to one decimal.
            /// </summary>
            public int X { get; set; }
            public int Y { get; set; }
            public float Temperature { get; set; }
        }
        public class PixelTemperatureData
        {
            /// <summary>
            /// Container for a pixel list. CreateFile fills one but serializes the list directly.
            /// </summary>
            public List<PixelTemperature> PixelTemperatures { get; set; }
        }
    }
}
