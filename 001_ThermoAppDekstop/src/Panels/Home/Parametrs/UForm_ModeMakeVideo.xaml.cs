/*
 * Records the home page's camera frames into a video file, controlled by the Play, Pause and Stop
 * buttons. StartProcces subscribes FrameCapture_UpdateImage to the home page's CameraFrame event
 * and, unless resuming from a pause, opens the capture service at the path from FileDirectory.
 * Each frame is rotated by 90, coloured with the selected palette, encoded to JPEG, turned into a
 * System.Drawing.Bitmap and passed to the service. A one-second DispatcherTimer advances the shown
 * length and blinks the recording mark only while the status is IsGoing. Pause unsubscribes but
 * keeps the service open, while StopProccess also stops the service and resets the clock.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;
using ThermoAppDekstop.Panels.Home;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;
using ThermoAppDekstop.Pages;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using System.Windows.Threading;
using ResizeMode = System.Windows.ResizeMode;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    /// <summary>
    /// Логика взаимодействия для UForm_ModeMakeVideo.xaml
    /// </summary>
    public partial class UForm_ModeMakeVideo : UserControl, IParametrsForm
    {
        /// <summary>
        /// One service instance serves every recording: Start is called only for a new recording
        /// and Stop only in StopProccess, so a pause keeps the same output open.
        /// </summary>
        private TVideoCaptureService VideoCaptureService = new TVideoCaptureService();
        private DispatcherTimer DispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Elapsed recording time shown as mm:ss; it grows only in timer ticks while recording, so
        /// paused time is not counted, and StopProccess resets it to zero.
        /// </summary>
        private TimeSpan timeSpan = new TimeSpan(0,0,0);

        private bool isParametrsVisible;

        /// <summary>
        /// Decides whether Play resumes the open recording (IsPaused) or starts a new file; the
        /// frame handler and the timer do nothing unless it is IsGoing.
        /// </summary>
        public EStatus ProccessStatus;

        /// <summary>
        /// Frames handed to the service since the last Play; StartProcces resets it, so after a
        /// resume it counts only frames since that resume, and StopProccess writes it to the trace
        /// output.
        /// </summary>
        public int frames;

        /// <summary>
        /// Besides showing or hiding the form, the setter registers it as, or clears it from, the
        /// selected form of the owning UForm_Parametrs; this needs the parent to be a Grid whose
        /// own parent is that form.
        /// </summary>
        public bool IsParametrsVisible
        {
            get => isParametrsVisible;
            set
            {
                isParametrsVisible = value;
                if (isParametrsVisible)
                {
                    Visibility = Visibility.Visible;
                    (((Grid)Parent).Parent as UForm_Parametrs).SelectedParametrForm = this;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                    (((Grid)Parent).Parent as UForm_Parametrs).SelectedParametrForm = null;
                }
                IsEnabled = value;
            }
        }

        /// <summary>
        /// Only Play starts enabled; the timer interval is one second, which is what each tick adds
        /// to the shown length.
        /// </summary>
        public UForm_ModeMakeVideo()
        {
            InitializeComponent();

            MakeEvents();

            UpdateLanguage();

            Button_Play.IsEnabled = true;
            Button_Pause.IsEnabled = false;
            Button_Stop.IsEnabled = false;

            DispatcherTimer.Interval = new TimeSpan(0, 0, 1);
        }

        private void MakeEvents()
        {
            Button_Play.ButtonInUC.Click += Button_Play_Click;
            Button_Pause.ButtonInUC.Click += Button_Pause_Click;
            Button_Stop.ButtonInUC.Click += Button_Stop_Click;

            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
            DispatcherTimer.Tick += DispatcherTimer_Tick;
        }

        private void UpdateLanguage()
        {
            Mode_Video.Text = LocalizationResource.Video_shooting_mode + ":";
            Name.Content = LocalizationResource.Name + ": ";
            Format.Content = LocalizationResource.Format + ": ";
        }

        private void Button_Play_Click(object sender, RoutedEventArgs e)
        {
            StartProcces();
        }

        /// <summary>
        /// Pause unsubscribes the frame handler, so subscribing again here on resume does not
        /// attach it twice.
        /// </summary>
        public void StartProcces()
        {
            Button_Play.IsEnabled = false;
            Button_Pause.IsEnabled = true;
            Button_Stop.IsEnabled = true;

            TextBox_VideoName.IsEnabled = false;
            ComboBox_VideoType.IsEnabled = false;

            VideoRecording.Visibility = Visibility.Visible;
            VideoLength.Visibility = Visibility.Visible;

            ((UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home)).CameraFrame.FrameCaptureEvent += FrameCapture_UpdateImage;

            // A paused recording keeps its file and only switches the status back; any other
            // status opens a new file from the current name and format with the camera's image
            // height and width.
            if (ProccessStatus == EStatus.IsPaused)
            {
                ProccessStatus = EStatus.IsGoing;
            }
            else
            {
                VideoCaptureService.Start(FileDirectory(),(int)SettingsManager.Instance.settings_camera.HeightImage, (int)SettingsManager.Instance.settings_camera.WidthImage, 800000);
                ProccessStatus = EStatus.IsGoing;
            }

            DispatcherTimer.Start();
            frames = 0;

            // Window resizing is blocked while recording and allowed again by both Pause and Stop.
            Application.Current.MainWindow.ResizeMode = ResizeMode.NoResize;
        }
        /// <summary>
        /// Name and format stay disabled during a pause because the service still holds the file
        /// chosen at start; Stop stays enabled so the paused recording can be closed.
        /// </summary>
        private void Button_Pause_Click(object sender, RoutedEventArgs e)
        {
            Button_Play.IsEnabled = true;
            Button_Pause.IsEnabled = false;
            Button_Stop.IsEnabled = true;

            TextBox_VideoName.IsEnabled = false;
            ComboBox_VideoType.IsEnabled = false;

            ((UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home)).CameraFrame.FrameCaptureEvent -= FrameCapture_UpdateImage;

            // Only the recording mark is hidden; VideoLength stays visible and keeps the paused
            // length.
            VideoRecording.Visibility = Visibility.Hidden;

            DispatcherTimer.Stop();
            ProccessStatus = EStatus.IsPaused;

            Application.Current.MainWindow.ResizeMode = ResizeMode.CanResize;
        }

        private void Button_Stop_Click(object sender, RoutedEventArgs e)
        {
            StopProccess();
        }

        /// <summary>
        /// Returns the controls to the idle state (only Play enabled, name and format editable) and
        /// closes the recording in the service.
        /// </summary>
        public void StopProccess()
        {
            Button_Play.IsEnabled = true;
            Button_Pause.IsEnabled = false;
            Button_Stop.IsEnabled = false;

            TextBox_VideoName.IsEnabled = true;
            ComboBox_VideoType.IsEnabled = true;

            VideoRecording.Visibility = Visibility.Hidden;
            VideoLength.Visibility = Visibility.Hidden;

            ((UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home)).CameraFrame.FrameCaptureEvent -= FrameCapture_UpdateImage;

            VideoCaptureService.Stop();

            DispatcherTimer.Stop();

            // Resetting here means the next recording starts its length display from 00:00.
            timeSpan = new TimeSpan(0, 0, 0);

            VideoLength.Content = timeSpan.ToString(@"mm\:ss");

            ProccessStatus = EStatus.IsStoped;

            System.Diagnostics.Trace.WriteLine(frames);

            Application.Current.MainWindow.ResizeMode = ResizeMode.CanResize;
        }
        public void SetParametrs(IInstrumentOnFrame InstrumentOnFrame)
        {

        }

        /// <summary>
        /// Ticks that come while paused or stopped change nothing.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (ProccessStatus != EStatus.IsGoing)
            {
                return;
            }
            // Toggling once per tick makes the recording mark blink: visible for one second,
            // hidden the next.
            ChangeRecImg();

            timeSpan = timeSpan.Add(TimeSpan.FromSeconds(1));

            VideoLength.Content = timeSpan.ToString(@"mm\:ss");
        }

        private async void ChangeRecImg()
        {
            if (VideoRecording.Visibility == Visibility.Hidden)
            {
                VideoRecording.Visibility = Visibility.Visible;
            }
            else
            {
                VideoRecording.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs for each captured frame while subscribed; frames arriving in any status other than
        /// IsGoing are dropped.
        /// </summary>
        private async void FrameCapture_UpdateImage(byte[] ImageBytes, int Width, int Height, int Format)
        {
            if (ProccessStatus != EStatus.IsGoing)
            {
                return;
            }

            // If the service has shown its message, the recording is stopped through the normal
            // stop path.
            if (VideoCaptureService.MessageShowned == true)
            {
                StopProccess();
            }

            // RotateImage returns the width and height of the rotated frame through these out
            // values, and the palette and image steps use them.
            int _NewWidth, _NewHeight;

            // Создаём изображение из Rgba массива байт
            using SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32> image = THelperWithImages.CreateImageFromRgbaArray(
                THelperWithImages.UseGradientToImage(
                    THelperWithImages.RotateImage(ImageBytes, Width, Height, 90,out _NewWidth,out _NewHeight), SettingsManager.Instance.settings_camera.SelectedPalette, _NewWidth, _NewHeight),
                _NewWidth,
                _NewHeight
                );

            // The ImageSharp image is saved as JPEG and read back as a WPF BitmapImage, which is
            // then converted to the System.Drawing.Bitmap the service takes.
            using (MemoryStream m_memoryStream = new MemoryStream())
            {
                image.Save(m_memoryStream, new JpegEncoder());
                m_memoryStream.Position = 0;

                // Создаём BitmapImage
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // The bytes are copied into a separate stream that is not disposed, so the
                // BitmapImage still has a readable source after the using block closes the first
                // stream.
                bitmapImage.StreamSource = new MemoryStream(m_memoryStream.ToArray()); ;
                bitmapImage.EndInit();

                // Конвертируем BitmapImage в Bitmap и записываем в VideoCaptureService
                System.Drawing.Bitmap bitmap = BitmapImage2Bitmap(bitmapImage);
                VideoCaptureService.AddFrame(bitmap);
            }
            frames++;
        }

        /// <summary>
        /// Encodes the WPF image as BMP into a stream and loads it with System.Drawing; the copy
        /// made with new Bitmap(bitmap) lets the returned bitmap outlive the stream and the
        /// temporary bitmap, both disposed when the method returns.
        /// </summary>
        private System.Drawing.Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                using System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);

                return new System.Drawing.Bitmap(bitmap);
            }
        }

        /// <summary>
        /// Builds the full output path: the SaveTo folder if it exists, otherwise My Pictures, then
        /// the name and the selected format item's text appended with no separator. If Name plus
        /// that text exists, it tries Name(1), Name(2) and so on and takes the first free one; e.g.
        /// with Name and Name(1) taken, Name(2) is used.
        /// </summary>
        public string FileDirectory()
        {
            string result = "";
            if (Directory.Exists(SettingsManager.Instance.settings.SaveTo))
            {
                result = SettingsManager.Instance.settings.SaveTo;
            }
            else
            {
                result = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }

            // An empty name is replaced by the default and written back to the text box, so the
            // user sees the name that was used.
            if (TextBox_VideoName.Text == "")
            {
                TextBox_VideoName.Text = "ScreenVideo";
            }

            if (File.Exists(result + "\\" + TextBox_VideoName.Text + (ComboBox_VideoType.SelectedItem as ComboBoxItem).Content.ToString()))
            {
                // No upper bound: the loop runs until it finds an index with no existing file.
                for (int i = 1; ; i++)
                {
                    if (!File.Exists(result + "\\" + $"{TextBox_VideoName.Text}({i})" + (ComboBox_VideoType.SelectedItem as ComboBoxItem).Content.ToString()))
                    {
                        result = result + "\\" + $"{TextBox_VideoName.Text}({i})" + (ComboBox_VideoType.SelectedItem as ComboBoxItem).Content.ToString();
                        break;
                    }
                }
            }
            else
            {
                result = result + "\\" + TextBox_VideoName.Text + (ComboBox_VideoType.SelectedItem as ComboBoxItem).Content.ToString();
            }

            return result;
        }

        /// <summary>
        /// A null argument toggles the current state. Unlike the IsParametrsVisible setter, this
        /// does not change the parent's selected form.
        /// </summary>
        public void ShowHide(bool? Show = null)
        {
            // Определяет, надо ли отображать или скрывать объект.
            // Если параметр установлен в NULL, то инвертирует значение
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
                isParametrsVisible = true;
                Visibility = Visibility.Visible;
                IsEnabled = true;
            }
            else
            {
                isParametrsVisible = false;
                Visibility = Visibility.Collapsed;
                IsEnabled = false;
            }
        }
    }
}
