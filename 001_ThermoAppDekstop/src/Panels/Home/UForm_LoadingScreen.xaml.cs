/*
 * Shows the device connection state as a looping loading video, a status text and a button that
 * leads to the device page. Assigning DeviceStatusParametr runs ChangeStatus, which calls one of
 * three state methods. Those methods set the video, text and button visibility for that state.
 * Video looping, the text size, the language of the text and the navigation button are each
 * handled by their own event handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;
using ThermoAppDekstop.Utilits;

namespace ThermoAppDekstop.Panels.Home
{
    public partial class UForm_LoadingScreen : UserControl
    {
        public UForm_LoadingScreen()
        {
            this.InitializeComponent();
            this.MediaForLoading.Play();
            this.MediaForLoading.Source = new Uri(AppDomain.CurrentDomain.BaseDirectory + "\\Resources\\Test\\Loading.mp4");
            MediaForLoading.Effect = new DeeperColorEffect();
            // Assigning through the property runs Disconnect(), so the control starts paused on a
            // still frame, with the disconnected text and the device button shown.
            DeviceStatusParametr = DeviceStatus.Disconnected;
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
            Button_ToPageDevice.ButtonInUC.Click += Button_ToPageDevice_Click;
        }

        /// <summary>
        /// Every assignment reruns the state method, even when the value is unchanged, so setting
        /// the same status again reapplies its visuals.
        /// </summary>
        public DeviceStatus DeviceStatusParametr { get => deviceStatusParametr; set { deviceStatusParametr = value; ChangeStatus(value); } }
        public enum DeviceStatus
        {
            Disconnected,
            Connecting,
            Connected
        }
        private DeviceStatus deviceStatusParametr;
        private void ChangeStatus(DeviceStatus Status)
        {
            switch (Status)
            {
                case DeviceStatus.Disconnected:
                    Disconnect();
                    break;

                case DeviceStatus.Connecting:
                    Connecting();
                    break;

                case DeviceStatus.Connected:
                    Connected();
                    break;

                default:
                    break;
            }
        }

        private void Disconnect()
        {
            this.LoadingText.Visibility = Visibility.Visible;
            this.LoadingText.Text = LocalizationResource.Device_Disconnected;
            MediaForLoading.Pause();
            // TimeSpan(0, 0, 0, 1, 500) is 1 second 500 ms, so the paused video rests on the frame
            // at 1.5 s while disconnected.
            MediaForLoading.Position = new TimeSpan(0, 0, 0, 1, 500);
            this.MediaForLoading.Visibility = Visibility.Visible;
            System.Diagnostics.Trace.WriteLine("Disconnect");
            Button_ToPageDevice.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Visibility of LoadingText and MediaForLoading is left as it was. They are visible here
        /// only if an earlier state, such as Disconnect, made them so.
        /// </summary>
        private void Connecting()
        {
            this.LoadingText.Text = LocalizationResource.Device_Connecting;
            MediaForLoading.Play();
            System.Diagnostics.Trace.WriteLine("Connecting");
            Button_ToPageDevice.Visibility = Visibility.Hidden;
        }
        private void Connected()
        {
            this.LoadingText.Visibility = Visibility.Hidden;
            MediaForLoading.Pause();
            this.MediaForLoading.Visibility = Visibility.Hidden;
            System.Diagnostics.Trace.WriteLine("Connected");
            Button_ToPageDevice.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Rewinds to zero and plays again, so the video loops for as long as no state method
        /// pauses it.
        /// </summary>
        private void MediaForLoading_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaForLoading.Position = new TimeSpan(0, 0, 0);
            MediaForLoading.Play();
        }

        private void UpdateLanguage()
        {
            // Connected() hides LoadingText, so the text chosen here for Connected is not seen
            // until a later Disconnect shows it.
            if ((DeviceStatusParametr == DeviceStatus.Connected) || (DeviceStatusParametr == DeviceStatus.Disconnected))
            {
                LoadingText.Text = LocalizationResource.Device_Disconnected;
            }
            else
            {
                LoadingText.Text = LocalizationResource.Device_Connecting;
            }
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is Grid Grid_LoadingText)
            {
                // Scales the font by height (56 per 1200 px) and clamps it to 22..26. For example,
                // height 400 gives 18.67, which rounds to 19 and is raised to 22. Height 1200
                // gives 56, which is cut to 26. Height 0 gives 0, so the font is left unchanged.
                int NewSizeFont = (int)Math.Round(Grid_LoadingText.ActualHeight * 56 / 1200);
                if (NewSizeFont > 0)
                {
                    LoadingText.FontSize = Math.Max(22, Math.Min(NewSizeFont, 26));
                }

            }

        }

        /// <summary>
        /// Reapplies the current status with the same mapping as ChangeStatus once the media
        /// element has loaded, so the pause, position and visibility apply to the loaded video.
        /// </summary>
        private void MediaForLoading_Loaded(object sender, RoutedEventArgs e)
        {
            switch (DeviceStatusParametr)
            {
                case UForm_LoadingScreen.DeviceStatus.Disconnected:
                    Disconnect();
                    break;

                case UForm_LoadingScreen.DeviceStatus.Connecting:
                    Connecting();
                    break;

                case UForm_LoadingScreen.DeviceStatus.Connected:
                    Connected();
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// The cast requires Application.Current.MainWindow to be a MainWindow. The menu is shown
        /// before the device page is opened.
        /// </summary>
        public void Button_ToPageDevice_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).ShowHideMainMenu(true);
            ((MainWindow)Application.Current.MainWindow).OpenDevicePage(null, null);
        }

    }
}
