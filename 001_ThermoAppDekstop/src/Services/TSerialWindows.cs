/*
 * Finds a USB serial device and wraps a System.IO.Ports.SerialPort for it behind ISerialPort. Open
 * resolves a port name through TryGetDevice: first the COM port saved in settings, then a port
 * looked up by device name through TUSBDeviceHelper. It then builds the port from the stored
 * defaults, sends a "start" line, and saves the chosen name back to settings, so the next lookup
 * takes the saved-port branch. Read, Write and WriteLine do nothing while no port exists. Close
 * drops the port so that a later Open builds a fresh one.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ThermoAppDekstop.Utilits;
using USBSerialThermal;

namespace ThermoAppDekstop.Services
{
    public class TSerialWindows : ISerialPort, IDisposable
    {
        /// <summary>
        /// Runs the full TryGetDevice lookup on every read, so the answer tracks the ports present
        /// at that moment; the setter stores nothing.
        /// </summary>
        public bool IsFoundDevice { 
            get => TryGetDevice(out _);
            set { }
        }

        /// <summary>
        /// These read from the live port and give null, 0 or false while no port has been created,
        /// even though default values are held in the fields below.
        /// </summary>
        public string? PortName => Serial?.PortName; 
        
        public int BaudRate => Serial?.BaudRate ?? 0;
        
        public bool IsOpen { get => Serial is not null && Serial.IsOpen; private set { } }

        public int ReadBufferSize 
        { 
            get => Serial?.ReadBufferSize ?? 0;
            // The value is kept in DefaultReadBufferSize for the next Open and is also applied at
            // once if a port exists; the getter still returns 0 when there is no port.
            set
            {
                DefaultReadBufferSize = value;
                if (Serial is not null)
                    Serial.ReadBufferSize = value;
            }
        }

        public string NewLine
        { 
            get => Serial?.NewLine ?? null; 
            // Same pattern as ReadBufferSize: the value is stored for the next Open and applied
            // now to an existing port, while the getter gives null without one.
            set
            {
                DefaultNewLine = value;
                if (Serial is not null)
                    Serial.NewLine = value;
            }
        }

        

        /// <summary>
        /// Null until Open creates it and again after Close; every member checks it before use.
        /// </summary>
        private SerialPort? Serial;

        private int DefaultBaudRate = 9600;
        private int DefaultReadBufferSize = 128000;
        private string DefaultNewLine = "\r\n";

        /// <summary>
        /// Milliseconds: a blocking read or write on the port gives up after 3 seconds with
        /// TimeoutException, which Write and WriteLine absorb.
        /// </summary>
        private const int ReadTimeout = 3000;
        private const int WriteTimeout = 3000;

        public TSerialWindows(int baudRate = 9600)
        {
            DefaultBaudRate = baudRate;
        }



        public bool Open()
        {
            // An open port returns true at once, without checking that it is still the port named
            // in settings.
            if (IsOpen) return true;

            // The out variable shadows the PortName property for the rest of this method.
            if (!TryGetDevice(out string? PortName))
                return false;

            try
            {
                Console.WriteLine($"Opening port {PortName}");
                
                Serial = new SerialPort()
                {
                    PortName = PortName,
                    BaudRate = DefaultBaudRate,
                    ReadBufferSize = DefaultReadBufferSize,
                    ReadTimeout = ReadTimeout,
                    WriteTimeout = WriteTimeout,
                    NewLine = DefaultNewLine,
                    DtrEnable = true
                };

                

                Serial.Open();
                // The device gets half a second after the port opens, with DTR raised, before the
                // "start" line is sent.
                Thread.Sleep(500);
                // WriteLine absorbs IOException and timeouts, so a failed start command does not
                // make Open fail.
                WriteLine("start");

                if (!Serial.IsOpen)
                {
                    return false;
                }
            }
            catch (System.IO.IOException)
            {
                // If Serial.Open throws, Serial stays assigned to an unopened port and IsOpen
                // reads false, so the next Open call builds a new port.
                return false;
            }
            // The port is held by another program.
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            // Saved only on success; the next TryGetDevice finds this name in its first branch as
            // long as the system still lists it.
            SettingsManager.Instance.settings.Device_COMPort = PortName;

            return true;
        }

        public void Close()
        {

            // The port is released whether it is still open or closed by itself.
            if (Serial is not null)
            {
                Serial.Close();
                Serial.Dispose();
                // Clearing the field makes IsOpen false and lets Open create a new port.
                Serial = null;
            }
        }

        public int Read(byte[] buffer)
        {
            if (Serial is null) return 0;
            // Returning early when nothing is pending keeps Read from waiting up to ReadTimeout;
            // otherwise it may return fewer bytes than the buffer holds.
            if (Serial.BytesToRead == 0) return 0;
            return Serial.Read(buffer, 0, buffer.Length);
        }

        public void Write(string text)
        {
            if (Serial is null) return;

            // Only a timeout is absorbed here; an IOException from Write reaches the caller,
            // unlike in WriteLine.
            try
            {
                Serial.Write(text);
            }
            catch (TimeoutException)
            {

            }
        }

        public void WriteLine(string line)
        {
            if (Serial is null) return;

            try
            {
                Serial.WriteLine(line);
            }
            // A broken port is not written again; the next read fails the same way and the read
            // loop reopens the port.
            catch (System.IO.IOException)
            {
                return;
            }
            catch (TimeoutException)
            {

            }
        }

        /// <summary>
        /// Lookup order: a saved port name containing "COM" that exists now, then the port found for
        /// the configured Device_Name, then the port found for the built-in device name.
        /// </summary>
        protected bool TryGetDevice(out string? PortName)
        {  
            if (SettingsManager.Instance.settings.Device_COMPort != null && SettingsManager.Instance.settings.Device_COMPort != "")
                if(SettingsManager.Instance.settings.Device_COMPort.Contains("COM") && SerialPort.GetPortNames().Contains(SettingsManager.Instance.settings.Device_COMPort))
                {
                    PortName = SettingsManager.Instance.settings.Device_COMPort;
                    return true;
                }

            // When a device name is configured but no port matches it, the lookup ends here with
            // false and the built-in name is not tried.
            if (SettingsManager.Instance.settings.Device_Name != null && SettingsManager.Instance.settings.Device_Name != "")
            {
                PortName = TUSBDeviceHelper.GetCOMPortByDeviceName(SettingsManager.Instance.settings.Device_Name);

                if (PortName == null || PortName == "")
                    return false;

                return true;
            }
            
            PortName = null;
            // Last resort: a fixed device name written into the code.
            string KnownDeviceName = "USB JTAG dsdasdasd";

            PortName = TUSBDeviceHelper.GetCOMPortByDeviceName(KnownDeviceName);
            if (PortName == null || PortName == "")
                return false;

            return true;
        }

        public void Dispose()
        {
            // Closes and disposes the port the same way Close does, but keeps the reference in
            // Serial.
            if(Serial is not null)
            {
                Serial.Close();
                Serial.Dispose();
            }
        }

        public void Search()
        {
            
        }


        public void OnDisconnect()
        {
            IsOpen = false;
            IsFoundDevice = false;
        }
    }
}
