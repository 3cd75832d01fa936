/*
 * Page that shows whether the capture device is connected, along with its calibration values from
 * SettingsManager, and lets the user pick a serial port and device pair. Two WMI watchers detect
 * serial ports being added or removed and rebuild the combo box list on the UI dispatcher.
 * UpdatePage switches between two views. When connected, the parameters are visible and the
 * watchers are stopped. When disconnected, the port list is visible and the watchers run. Picking
 * an entry stores the port and name in settings and disposes the capture service. A background
 * thread then waits up to 20 seconds for IsStart, then re-enables the UI and reports a failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ThermoAppDekstop.Resources;
using ThermoAppDekstop.Services;
using ThermoAppDekstop.Utilits;

namespace ThermoAppDekstop.Pages.Device
{
    /// <summary>
    /// Логика взаимодействия для UPage_Device.xaml
    /// </summary>
    public partial class UPage_Device : Page, System.ComponentModel.INotifyPropertyChanged
    {
        // Поле для хранения имен устройств и портов, связанных с ними
        public List<string> SerialPortsAndDeviceNames
        {
            get
            {
                return (List<string>)GetValue(SerialPortsAndDeviceNamesProperty);
            }
            set
            {
                SetValue(SerialPortsAndDeviceNamesProperty, value);
                // Raised only when the property is assigned, not when UpdateComboBox clears and
                // refills the list in place.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(SerialPortsAndDeviceNames)));
            }
        }
        /// <summary>
        /// The metadata default is one List instance shared by every UPage_Device that never
        /// assigns the property, and UpdateComboBox mutates that instance.
        /// </summary>
        public static readonly DependencyProperty SerialPortsAndDeviceNamesProperty =
            DependencyProperty.Register(nameof(SerialPortsAndDeviceNames), typeof(List<string>), typeof(UPage_Device), new PropertyMetadata(new List<string>()));
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// WMI polls for Win32_SerialPort deletions every 10 seconds, so a removed port can take up
        /// to 10 seconds to leave the list.
        /// </summary>
        ManagementEventWatcher Disconnectmanager = new ManagementEventWatcher("SELECT * FROM __InstanceDeletionEvent WITHIN 10 WHERE TargetInstance ISA \"Win32_SerialPort\"");
        /// <summary>
        /// Same polling for newly created serial ports.
        /// </summary>
        ManagementEventWatcher Connectmanager = new ManagementEventWatcher("SELECT * FROM __InstanceCreationEvent WITHIN 10 WHERE TargetInstance ISA \"Win32_SerialPort\"");
        public UPage_Device()
        {
            InitializeComponent();
            // Handlers are attached before UpdateValues fills the list and before the watchers
            // start, so no early event is lost.
            MakeEvents();
            UpdateLanguage();
            UpdateValues();
            Disconnectmanager.Start();
            Connectmanager.Start();
        }
        private void MakeEvents()
        {
            SettingsManager.Instance.LanguageChanged += UpdateLanguage;
            Loaded += OnLoad;
            Disconnectmanager.EventArrived += UpdateComboBox;
            Connectmanager.EventArrived += UpdateComboBox;
        }
        /// <summary>
        /// Called from WMI worker threads, and also directly from UpdateValues with null arguments,
        /// which it ignores. The rebuild is posted to the dispatcher because it touches the combo
        /// box. It is skipped when there is no current Application.
        /// </summary>
        public void UpdateComboBox(object sender, EventArrivedEventArgs e)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                {
                    var devicesAndPorts = TUSBDeviceHelper.GetDevicesAndPorts();
                    SerialPortsAndDeviceNames.Clear();
                    foreach (var pair in devicesAndPorts)
                    {
                        // Each entry is "key / value". The selection handler splits on the same
                        // separator, storing the first part as the COM port and the second as the
                        // device name.
                        SerialPortsAndDeviceNames.Add($"{pair.Key} / {pair.Value}");
                    }
                    // A plain List raises no change notifications, so the combo box only sees the
                    // new entries after Refresh.
                    Combobox_COMPortsAndDevices.Items.Refresh();
                }));
            }
        }
        public void OnLoad(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdatePage();
        }
        public void UpdatePage()
        {
            // Port hot-plug tracking is only needed while no device is connected, so the watchers
            // run in this branch and stop in the other.
            if (!App.uSBCaptureService.IsStart)
            {
                Value_Condition_Icon.Source = new BitmapImage(new Uri($"{AppDomain.CurrentDomain.BaseDirectory}Resources\\Device\\Decline.png"));
                Value_Condition.Foreground = new SolidColorBrush(Colors.Red);
                ParametersStackPanel.Visibility = System.Windows.Visibility.Collapsed;
                StackPanel_COMPortsAndDevices.Visibility = System.Windows.Visibility.Visible;
                Disconnectmanager.Start();
                Connectmanager.Start();
            }
            else
            {
                Value_Condition_Icon.Source = new BitmapImage(new Uri($"{AppDomain.CurrentDomain.BaseDirectory}Resources\\Device\\Accept.png"));
                Value_Condition.Foreground = new SolidColorBrush(Colors.Green);
                ParametersStackPanel.Visibility = System.Windows.Visibility.Visible;
                StackPanel_COMPortsAndDevices.Visibility = System.Windows.Visibility.Collapsed;
                Disconnectmanager.Stop();
                Connectmanager.Stop();
            }
            UpdateValues();
        }

        void UpdateLanguage()
        {
            Title.Text = LocalizationResource.Device;
            Condition.Content = LocalizationResource.Condition + ": ";
            Parameters.Text = LocalizationResource.Parameters_console;
            Temperature_shift.Content = LocalizationResource.Temperature_shift + ": ";
            Measurement_distance.Content = LocalizationResource.Measurement_distance + ": ";
            Reflection_temperature.Content = LocalizationResource.Reflection_temperature + ": ";
            Air_temperature.Content = LocalizationResource.Air_temperature + ": ";
            Radiation_coeffcient.Content = LocalizationResource.Radiation_coeffcient + ": ";
            Transparency_atmosphere.Content = LocalizationResource.Transparency_atmosphere + ": ";
            Gain_mode.Content = LocalizationResource.Gain_mode + ": ";
            Automatic_shutter_mode.Content = LocalizationResource.Automatic_shutter_mode + ": ";


            Value_Automatic_shutter_mode.Content = SettingsManager.Instance.settings.Calibration_AutoShutterMode ? LocalizationResource.On : LocalizationResource.Off;
            Value_Gain_mode.Content = SettingsManager.Instance.settings.Calibration_GainMode ? LocalizationResource.On : LocalizationResource.Off;
            Value_Condition.Content = App.uSBCaptureService.IsStart ? LocalizationResource.Connected : LocalizationResource.Unconnected;
            Label_COMPortsAndDevices.Content = LocalizationResource.COMPortsAndDevices;
        }
        private void UpdateValues()
        {
            // The shift goes through GetTemperatureShift and is rounded to 2 decimals. Reflection
            // and air temperatures go through GetTemperature and are shown as integers.
            Value_Temperature_shift.Content = $"{Math.Round(GetTemperatureShift(SettingsManager.Instance.settings.Calibration_TemperatureShift), 2)} {SettingsManager.Instance.settings.GetUnits()}";
            Value_Measurement_distance.Content = SettingsManager.Instance.settings.Calibration_Distance.ToString() + " " + LocalizationResource.Metr;
            Value_Reflection_temperature.Content = $"{((int)Math.Round(GetTemperature(SettingsManager.Instance.settings.Calibration_TemperatureReflection)))} {SettingsManager.Instance.settings.GetUnits()}";
            Value_Air_temperature.Content = $"{((int)Math.Round(GetTemperature(SettingsManager.Instance.settings.Calibration_TemperatureAir)))} {SettingsManager.Instance.settings.GetUnits()}";
            Value_Radiation_coeffcient.Content = SettingsManager.Instance.settings.Calibration_CoeffRadiation.ToString();
            Value_Transparency_atmosphere.Content = SettingsManager.Instance.settings.Calibration_TransparencyAtmosphere.ToString();
            Value_Gain_mode.Content = SettingsManager.Instance.settings.Calibration_GainMode ? LocalizationResource.On : LocalizationResource.Off;
            Value_Automatic_shutter_mode.Content = SettingsManager.Instance.settings.Calibration_AutoShutterMode ? LocalizationResource.On : LocalizationResource.Off;
            Value_Condition.Content = App.uSBCaptureService.IsStart ? LocalizationResource.Connected : LocalizationResource.Unconnected;
            // Rebuilds the port list as part of every value refresh.
            UpdateComboBox(null, null);
        }
        /// <summary>
        /// Only CurrentTemperature 1 changes the value, scaling it by 1.8 with no offset, e.g. 2.5
        /// becomes 4.5. Codes 0, 2 and any other value return the input unchanged.
        /// </summary>
        public float GetTemperatureShift(float Temperature)
        {
            switch (SettingsManager.Instance.settings.CurrentTemperature)
            {
                case 1:
                    return Temperature * 1.8f;
                case 0:
                case 2:
                default:
                    return Temperature;
            }
        }
        public float GetTemperature(float Temperature)
        {
            return TTemperatureService.ConvertKelvinTemperature(Temperature);
        }

        private void Combobox_COMPortsAndDevices_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The item is null when the selection is cleared, e.g. after a failed attempt sets
                // SelectedIndex to -1. Returning here stops that from starting another attempt.
                if ((sender as ComboBox).SelectedItem == null) return;
                // An item without " / " leaves a single element, so DeviceInfo[1] throws and the
                // catch below shows the connection error.
                string[] DeviceInfo = ((sender as ComboBox).SelectedItem as string).Split(" / ");
                SettingsManager.Instance.settings.Device_Name = DeviceInfo[1];
                SettingsManager.Instance.settings.Device_COMPort = DeviceInfo[0];
                // The page does not restart the service itself. DeviceConnectingProccess only
                // waits for IsStart to become true.
                App.uSBCaptureService.Dispose();
                Combobox_COMPortsAndDevices.IsEnabled = false;
                // The wait runs off the UI thread so the page stays responsive. As a background
                // thread it does not keep the process alive on exit.
                System.Threading.Thread thread = new System.Threading.Thread(() => { DeviceConnectingProccess(); }) { IsBackground = true, Name = "DeviceConnectingThread" };
                thread.Start();
                LoadingElement.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception) { Panels.UsualElements.UWindow_MessageBox.Show(false, LocalizationResource.Device_Connection_Error); }
        }
        /// <summary>
        /// Spins without sleeping for at most 20 seconds, leaving early once IsStart is true. It
        /// then restores the combo box and loading indicator on the dispatcher.
        /// </summary>
        public void DeviceConnectingProccess()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            while (stopwatch.Elapsed.TotalSeconds <= 20)
            {
                if (App.uSBCaptureService.IsStart) break;
            }
            stopwatch.Stop();
            if (Application.Current != null)
            {
                // This code runs on the worker thread, so all control changes are posted to the UI
                // dispatcher.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                {
                    Combobox_COMPortsAndDevices.IsEnabled = true;
                    LoadingElement.Visibility = System.Windows.Visibility.Collapsed;
                    if (!App.uSBCaptureService.IsStart)
                    {
                        // Clearing the selection raises SelectionChanged with a null item, which
                        // that handler ignores.
                        Combobox_COMPortsAndDevices.SelectedIndex = -1;
                        Panels.UsualElements.UWindow_MessageBox.Show(false, LocalizationResource.Device_Connection_Error);
                    }
                }));
            }
        }
    }
}
