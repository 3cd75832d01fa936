// Stand-in for the thermal camera device (not here) at the other end of the USB serial cable.
// It says READYCMD when opened and streams frames after STARTCMD; Read never blocks.
using System;
using USBSerialThermal;

namespace ThermalCamera
{
    public class TSerialCamera : ISerialPort
    {
        private const int FrameIntervalMs = 50;
        private readonly object sync = new object();
        private byte[] message;
        private int sent;
        private DateTime lastFrame = DateTime.MinValue;
        private bool unplugged;

        public TSerialCamera(byte[] picture, float minTemp, float maxTemp)
        {
            Device = new TCameraDevice(picture, minTemp, maxTemp);
        }

        public TCameraDevice Device { get; }
        public bool IsOpen { get; private set; }
        public string NewLine { get; set; } = "\n";
        public bool IsFoundDevice => !unplugged;
        public string PortName => "CAMERA";
        public int BaudRate => TThermalImagerSerialView.DefaultBaudRate;
        public int ReadBufferSize { get; set; }

        public bool Open()
        {
            lock (sync)
            {
                if (unplugged)
                    return false;
                IsOpen = true;
                message = null;
                Device.PowerOn();
                return true;
            }
        }

        public void Close()
        {
            IsOpen = false;
        }

        public void Search()
        {
        }

        /// <summary>Hands on what the device says, one message at a time, at most buffer.Length bytes.</summary>
        public int Read(byte[] buffer)
        {
            lock (sync)
            {
                if (!IsOpen)
                    throw new System.IO.IOException("The port is closed.");
                if (message == null && (DateTime.Now - lastFrame).TotalMilliseconds >= FrameIntervalMs)
                {
                    lastFrame = DateTime.Now;
                    Device.Capture();
                }
                if (message == null)
                {
                    message = Device.Next();
                    sent = 0;
                }
                if (message == null)
                    return 0;
                int count = Math.Min(buffer.Length, message.Length - sent);
                Array.Copy(message, sent, buffer, 0, count);
                sent += count;
                if (sent == message.Length)
                    message = null;
                return count;
            }
        }

        public void Write(string line)
        {
            Device.Receive(line);
        }

        public void WriteLine(string line)
        {
            Device.Receive(line + NewLine);
        }

        /// <summary>The cable is pulled: the device is no longer found.</summary>
        public void Dispose()
        {
            unplugged = true;
            Close();
        }
    }
}
