/*
 * Displays the thermal camera stream through an OpenGL control and updates per-palette preview
 * images and the loading overlay. Frames from the USB capture service arrive in FrameCaptured.
 * That method uploads each frame to the renderer, forwards it on the UI thread, feeds the
 * temperature service and queues the frame for a background preview thread. The preview thread
 * drains that queue about every 64 ms. It renders one 128x128 JPEG per palette and hands the
 * streams to the home page on the UI thread. Loaded starts capture and the preview thread, and
 * Unloaded stops both. Start and stop requests are chained so each waits for the previous one and
 * keeps 250 ms from the opposite transition.
 */
using OpenTK.Wpf;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ThermoAppDekstop.OpenGL;
using ThermoAppDekstop.Pages;
using ThermoAppDekstop.Services;
using ThermoAppPC.OpenGL;

namespace ThermoAppDekstop.Panels.Home
{
    public partial class UForm_ThermoCamera : UserControl
    {

        /// <summary>
        /// Requests an OpenGL 4.2 context when the constructor passes these settings to
        /// OpenTkControl.Start.
        /// </summary>
        private GLWpfControlSettings settings = new()
        {
            MajorVersion = 4,
            MinorVersion = 2,
        };

        private TOpenGLRenderer render;
        public bool OnDisplay = true;
        /// <summary>
        /// Width and Height are static, so all instances share them. They are overwritten on the
        /// preview thread from each captured frame and read there as the source size for resizing.
        /// </summary>
        public static int Width = 450;
        public static int Height = 800;

        TTemperatureService temperatureService;
        public bool ShowTempUnderCursor;

        /// <summary>
        /// Only toggles the visibility of PaletteScale. DarkenMode and SelectedForTutorial below
        /// work the same way for their own elements.
        /// </summary>
        private bool showPaletteScale = false; public bool ShowPaletteScale { get => showPaletteScale; set { showPaletteScale = value; if (value) { PaletteScale.Visibility = Visibility.Visible; } else { PaletteScale.Visibility = Visibility.Collapsed; } ; } }

        private bool darkenMode = false; public bool DarkenMode { get => darkenMode; set { darkenMode = value; if (value) { DarkGrid.Visibility = Visibility.Visible; } else { DarkGrid.Visibility = Visibility.Collapsed; } ; } }

        private bool selectedForTutorial = false; public bool SelectedForTutorial { get => selectedForTutorial; set { selectedForTutorial = value; if (value) { Border_SelectedForTutorial.Visibility = Visibility.Visible; } else { Border_SelectedForTutorial.Visibility = Visibility.Collapsed; } ; } }

        /// <summary>
        /// Holds the latest frame. It is assigned only through a queued action run on the preview
        /// thread, and stays null until the first frame arrives, so no previews are built before
        /// then.
        /// </summary>
        internal byte[] imageBytes;

        public UForm_ThermoCamera()
        {
            InitializeComponent();
            OpenTkControl.Start(settings);
            // If the service is already ready, the overlay switches to Connecting right away
            // instead of waiting for a connect event.
            if (App.uSBCaptureService.IsReady)
            {
                USBConnect();
            }

            fpsCounter = new TFPSCounter();
            fpsCounter.Start();
            // fpsCounter is static, so each new instance replaces the counter used by every
            // instance.
            temperatureService = TTemperatureService.Initialize(this);
            MakeEvents();
        }

        /// <summary>
        /// Subscribes to the control's events before the first await, so no load is missed, and
        /// to the capture service's events. The constructor does not wait for this to finish.
        /// </summary>
        public async void MakeEvents()
        {
            Loaded += ThermoCamera_Loaded;
            Unloaded += ThermoCamera_Unloaded;
            // The capture-service handlers are attached on a pool thread after the constructor has
            // returned. OnSerial and OnConnect both lead to USBConnect.
            await Task.Run(() => 
            {
                App.uSBCaptureService.OnSerial += USBConnect;
                App.uSBCaptureService.OnConnect += USBConnect;
                App.uSBCaptureService.OnDisconnect += USBDisconnect;
                App.uSBCaptureService.OnStart += USBStart;
            });
        }
        
        

        private static TFPSCounter fpsCounter;

        private Thread previewThread;
        private CancellationTokenSource previewThreadCts = new CancellationTokenSource();

        /// <summary>
        /// Minimum spacing in milliseconds between a resume and the next pause, in either
        /// direction, enforced by StartCapturingVideo and StopCapturingVideo.
        /// </summary>
        private const double _kMaxDelayMc = 250;
        private DateTime _lastResumeTime = DateTime.MinValue;
        private DateTime _lastPauseTime = DateTime.MinValue;
        /// <summary>
        /// The last start or stop; each one waits for the one before, so they reach the capture
        /// service in the order they were called.
        /// </summary>
        private Task _lastCapturingChange = Task.CompletedTask;


        private void ThermoCamera_Loaded(object sender, RoutedEventArgs e)
        {
            // StartCapturingVideo is not awaited here. A new token source is made on every load
            // because Unloaded cancels the previous one.
            StartCapturingVideo();
            previewThreadCts = new CancellationTokenSource();
            previewThread = new Thread(() => { SetImage(previewThreadCts.Token); });
            previewThread.IsBackground = true;
            previewThread.Name = "PreviewThread";
            previewThread.Start();
        }
        private void ThermoCamera_Unloaded(object sender, RoutedEventArgs e)
        {
            // Neither the stop nor the thread is awaited. The preview thread sees the cancellation
            // only at its next check after finishing its current pass.
            StopCapturingVideo();
            render.Cleanup();
            previewThreadCts.Cancel();
            previewThread = null;
        }

        private void Grid_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!ShowTempUnderCursor)
            {
                return;
            }
            Point position = e.GetPosition(this);
            // Centres the readout horizontally on the cursor and raises it by 35% of its own
            // height.
            Canvas.SetTop(TempUnderCoursor, position.Y - TempUnderCoursor.grid.ActualHeight * 0.35);
            Canvas.SetLeft(TempUnderCoursor, position.X - TempUnderCoursor.grid.ActualWidth / 2);
            if (TempUnderCoursor.Visibility == Visibility.Visible)
            {
                TempUnderCoursor.Position = ((float)position.X, (float)position.Y);
                // The temperature range is passed as hot minus cold. With cold 20 and hot 40, the
                // range is 20. Canvas size is passed so the cursor position can be mapped onto the
                // image.
                TempUnderCoursor.GetTemperature(SettingsManager.Instance.settings_camera.ColdTemp, Pages.UPage_Home.Image, SettingsManager.Instance.settings_camera.HotTemp - SettingsManager.Instance.settings_camera.ColdTemp, (float)Canvas_InstrumentsOnFrame.ActualWidth, (float)Canvas_InstrumentsOnFrame.ActualHeight);
            }

            double spaceAbove = position.Y;
            double spaceBelow = Canvas_InstrumentsOnFrame.ActualHeight - spaceAbove;
            double spaceLeft = position.X;
            double spaceRight = Canvas_InstrumentsOnFrame.ActualWidth - spaceLeft;
            // Alignment flips only when one side has more than twice the readout's size in extra
            // room. Between those limits the previous alignment stays, so the label does not
            // flicker near the middle.
            if (spaceAbove > spaceBelow + TempUnderCoursor.ActualHeight * 2)
            {
                TempUnderCoursor.TempLabel.VerticalAlignment = VerticalAlignment.Top;
            }
            else if (spaceAbove + TempUnderCoursor.ActualHeight * 2 < spaceBelow)
            {
                TempUnderCoursor.TempLabel.VerticalAlignment = VerticalAlignment.Bottom;
            }
            if (spaceLeft > spaceRight + TempUnderCoursor.ActualWidth * 2)
            {
                TempUnderCoursor.TempLabel.HorizontalAlignment = HorizontalAlignment.Left;
                return;
            }
            if (spaceLeft + TempUnderCoursor.ActualWidth * 2 < spaceRight)
            {
                TempUnderCoursor.TempLabel.HorizontalAlignment = HorizontalAlignment.Right;
            }
        }
        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ShowTempUnderCursor)
            {
                TempUnderCoursor.Visibility = Visibility.Visible;
            }
        }
        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            TempUnderCoursor.Visibility = Visibility.Collapsed;
        }

        private void Canvas_InstrumentsOnFrame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // On first layout PreviousSize is 0, so the ratio is infinite or NaN and the method
            // returns. For example, a width change from 400 to 600 gives 1.5, so a tool at left
            // 100 with width 50 moves to left 150 with width 75.
            double delta_XPos = e.NewSize.Width / e.PreviousSize.Width;
            double delta_YPos = e.NewSize.Height / e.PreviousSize.Height;
            if (!double.IsNormal(delta_YPos) || !double.IsNormal(delta_XPos))
            {
                return;
            }
            // The foreach casts every child to UserControl, so the canvas must hold only
            // UserControls. Only those implementing IInstrumentOnFrame are scaled.
            foreach (UserControl control in this.Canvas_InstrumentsOnFrame.Children)
            {
                if (control is InstrumentsOnFrame.IInstrumentOnFrame)
                {
                    control.Width = control.ActualWidth * delta_XPos;
                    Canvas.SetLeft(control, Canvas.GetLeft(control) * delta_XPos);

                    control.Height = control.ActualHeight * delta_YPos;
                    Canvas.SetTop(control, Canvas.GetTop(control) * delta_YPos);
                }
            }
        }

        /// <summary>
        /// Runs on the preview thread. Each pass first applies queued frame updates, so imageBytes,
        /// Width and Height change only here and not during a pass.
        /// </summary>
        private void SetImage(CancellationToken Ct)
        {
            try
            {
                while (true)
                {
                    ProcessUpdateQueue();
                    if (imageBytes != null)
                    {
                        UPage_Home HomePage = (UPage_Home)SettingsManager.Instance.PageList.Find(x => x is UPage_Home);
                        // Palettes are reloaded on every pass, so one preview is built per palette
                        // currently in the settings, in the same index order.
                        List<TPalette> palletes = SettingsManager.Instance.settings.LoadPalletes().ToList();
                        SixLabors.ImageSharp.Image<Rgba32>[] images = new SixLabors.ImageSharp.Image<Rgba32>[palletes.Count];
                        Parallel.For(0, palletes.Count, i =>
                        {
                            byte[] rgbaArray = THelperWithImages.ResizeAndRotateAndGradientImage(imageBytes, palletes[i], Width, Height, 128, 128, 90);
                            images[i] = THelperWithImages.CreateImageFromRgbaArray(rgbaArray, 128, 128);
                        });

                        var memoryStreams = PreloadImages(images);
                        // The images can be disposed here because PreloadImages has already
                        // encoded each one into its own stream.
                        foreach (var image in images) image.Dispose();
                        if (Application.Current != null)
                        {
                            // The streams are handed to the UI thread at Background priority.
                            // HomePage was captured on this thread, so a home page must exist in
                            // PageList.
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                            {
                                HomePage.Parametrs.PalettesParametrs.UpdateImageSource(memoryStreams);

                            }));
                        }
                    }

                    // Cancellation is checked after a pass and before the 64 ms sleep. Any
                    // exception in the loop ends the loop and the thread.
                    if (Ct.IsCancellationRequested)
                        break;
                    Thread.Sleep(64);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Encodes each image as JPEG into its own stream, rewound to 0. The result is
        /// index-aligned with the input array.
        /// </summary>
        public static MemoryStream[] PreloadImages(SixLabors.ImageSharp.Image<Rgba32>[] images)
        {
            int count = images.Length;
            MemoryStream[] memoryStreams = new MemoryStream[count];
            Parallel.For(0, images.Length, i =>
            {
                var memoryStream = new MemoryStream();

                images[i].Save(memoryStream, new JpegEncoder());
                memoryStream.Position = 0;
                lock (memoryStreams)
                {
                    memoryStreams[i] = memoryStream;
                }
            });

            return memoryStreams;
        }
        /// <summary>
        /// Gives each bitmap its own copy of the stream bytes via ToArray. memoryStreams must have
        /// at least as many entries as palletes.
        /// </summary>
        public static void LoadImagesIntoPalletes(MemoryStream[] memoryStreams, List<TPalette> palletes)
        {
            Parallel.For(0, palletes.Count, i =>
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.StreamSource = new MemoryStream(memoryStreams[i].ToArray());
                bitmap.EndInit();
                palletes[i].ImageSource = bitmap;
            });
        }

        /// <summary>
        /// Waits for the previous start or stop, then attaches the frame handler before resuming.
        /// If the last pause was 100 ms ago, it waits another 150 ms. It then sets ENABLE_MINMAX
        /// and sends the thermal config without awaiting it.
        /// </summary>
        public async Task StartCapturingVideo()
        {
            var previous = _lastCapturingChange;
            await (_lastCapturingChange = Task.Run(async () =>
            {
                await previous;
                App.uSBCaptureService.OnFrameCaptured += FrameCaptured;

                // Вычислим, сколько мы сейчас в состоянии паузы и подождём.
                TimeSpan pausedFor = DateTime.UtcNow - _lastPauseTime;

                if (pausedFor < TimeSpan.FromMilliseconds(_kMaxDelayMc))
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(_kMaxDelayMc) - pausedFor);
                }

                App.uSBCaptureService.Resume();
                _lastResumeTime = DateTime.UtcNow;


                App.ThermalConfig.ENABLE_MINMAX = 1;
                App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig);
            }));
        }
        /// <summary>
        /// Waits for the previous change, keeps at least 250 ms after the last resume, pauses, and
        /// only then detaches FrameCaptured.
        /// </summary>
        public async Task StopCapturingVideo()
        {
            var previous = _lastCapturingChange;
            await (_lastCapturingChange = Task.Run(async () =>
            {
                await previous;
                // Вычислим, сколько мы сейчас играем и подождём.
                TimeSpan playedFor = DateTime.UtcNow - _lastResumeTime;

                if (playedFor < TimeSpan.FromMilliseconds(_kMaxDelayMc))
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(_kMaxDelayMc) - playedFor);
                }

                App.uSBCaptureService.Pause();
                _lastPauseTime = DateTime.UtcNow;
                App.uSBCaptureService.OnFrameCaptured -= FrameCaptured;
            }));
        }
        /// <summary>
        /// Runs from capture-service events on any thread, so the overlay change is posted to the
        /// dispatcher. The video surface stays hidden until USBStart.
        /// </summary>
        public void USBConnect()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    LoadingScreen.DeviceStatusParametr = UForm_LoadingScreen.DeviceStatus.Connecting;
                    OpenTkControl.Visibility = Visibility.Hidden;
                }));
            }
        }
        public void USBDisconnect()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    LoadingScreen.DeviceStatusParametr = UForm_LoadingScreen.DeviceStatus.Disconnected;
                    OpenTkControl.Visibility = Visibility.Hidden;
                }));
            }

        }
        /// <summary>
        /// Shows the video surface through the dispatcher. It then waits on the calling thread
        /// until the service reports IsStart, and only after that sends the config with
        /// ENABLE_MINMAX set.
        /// </summary>
        public void USBStart()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    LoadingScreen.DeviceStatusParametr = UForm_LoadingScreen.DeviceStatus.Connected;
                    OpenTkControl.Visibility = Visibility.Visible;
                }));
            }
            while (!App.uSBCaptureService.IsStart)
            {
                if (App.uSBCaptureService.IsStart)
                    break;
            }
            App.ThermalConfig.ENABLE_MINMAX = 1;
            App.uSBCaptureService.SetThermalConfigAsync(App.ThermalConfig);
        }
        /// <summary>
        /// Called by the capture service for each frame. If the texture upload or the dispatch
        /// throws, the method returns early, so the temperature service and the preview queue skip
        /// that frame.
        /// </summary>
        private void FrameCaptured(byte[] imageBytes, int width, int height, int format)
        {
            try
            {
                render.UpdateTexture(imageBytes, width, height);
                // FrameCaptureEvent is raised later on the UI thread, with the same byte array
                // that is passed on below.
                if (Application.Current != null && FrameCaptureEvent != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        FrameCaptureEvent?.Invoke(imageBytes, width, height, format);
                    }));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception in FrameCaptured(1): {ex.Message}\r\n");
                return;
            }

            temperatureService.Update(imageBytes);

            try
            {
                // Queued instead of assigned directly so the preview thread picks up the frame and
                // its size together at the start of its next pass.
                UpdateQueue(() =>
                {
                    this.imageBytes = imageBytes;
                    Width = width;
                    Height = height;
                });

                SettingsManager.Instance.settings_camera.WidthImage = width;
                SettingsManager.Instance.settings_camera.HeightImage = height;



                fpsCounter.Update();

                // Prints the rate at most once per counter interval, measured from the last print.
                if (DateTime.Now - fpsCounter.LastUpdate >= fpsCounter.Interval)
                {
                    fpsCounter.LastUpdate = DateTime.Now;
                    Console.WriteLine($"FPS: {fpsCounter.CurrentFPS}");

                }

            }
            catch (Exception ex)
            {
                Console.WriteLine($"Exception in FrameCaptured(2): {ex.Message}\r\n");
            }

        }
        /// <summary>
        /// Carries actions from the capture thread to the preview thread. ProcessUpdateQueue runs
        /// them in enqueue order until the queue is empty.
        /// </summary>
        private ConcurrentQueue<Action> updateQueue = new ConcurrentQueue<Action>();

        public void UpdateQueue(Action updateAction)
        {
            updateQueue.Enqueue(updateAction);
        }

        private void ProcessUpdateQueue()
        {
            while (updateQueue.TryDequeue(out var updateAction))
            {
                updateAction();
            }
        }

        /// <summary>
        /// Render is created here, so OnRender, UpdateGradientPoints, FrameCaptured and Unloaded
        /// depend on this having run.
        /// </summary>
        private void OpenTkControl_Ready()
        {
            render = TOpenGLRenderer.Initialize();
            render?.LoadResources();
        }

        private void OpenTkControl_OnRender(TimeSpan delta)
        {
            if (!OnDisplay)
                return;
            // Maps settings from 0..100 onto the shader values. Brightness 50 gives 0, 0 gives -1
            // and 100 gives 1. Contrast 50 gives 1 and 100 gives 2.
            render.Brightness = ((float)SettingsManager.Instance.settings_camera.Brightness / 50) - 1;
            render.Contrast = (float)SettingsManager.Instance.settings_camera.Contrast / 50;
            render.Render();
        }
        /// <summary>
        /// Passes the gradient straight to the renderer.
        /// </summary>
        public void UpdateGradientPoints(byte[] gradientPoints)
        {
            render.UpdateGradientPoints(gradientPoints);
        }

        public event Delegat_FrameCaptured FrameCaptureEvent;
        public delegate void Delegat_FrameCaptured(byte[] imageBytes, int width, int height, int format);

        private DateTime lastFpsUpdate = DateTime.Now;
        private readonly TimeSpan fpsInterval = TimeSpan.FromSeconds(1);
        private int frameCount = 0;


    }
}
