using System;
using System.Threading;
using ThermalCamera;
using Xunit;

namespace USBSerialThermal.Tests
{
    /// <summary>A camera library joined to a stand-in camera as the app joins it, with what it hands on.</summary>
    internal sealed class CameraSession : IDisposable
    {
        public const float MinTemp = 21.5f;
        public const float MaxTemp = 36.6f;
        private readonly object sync = new object();
        private byte[] lastFrame;

        public CameraSession(IUSBSerialThermal thermal)
        {
            Thermal = thermal;
            Thermal.OnConnect += () => Interlocked.Increment(ref Connects);
            Thermal.OnDisconnect += () => Interlocked.Increment(ref Disconnects);
            Thermal.OnFrameCaptured += (data, width, height, _) =>
            {
                Assert.Equal((216, 152), (width, height));
                lock (sync)
                {
                    lastFrame = (byte[])data.Clone();
                    Frames++;
                }
            };
            Thermal.Start();
        }

        public static CameraSession Serial(out TSerialCamera camera)
        {
            camera = new TSerialCamera(Picture(), MinTemp, MaxTemp);
            return new CameraSession(new TUSBSerialThermal(camera));
        }

        public IUSBSerialThermal Thermal { get; }
        public int Connects;
        public int Disconnects;
        public int Frames;

        /// <summary>
        /// Four grey levels in blocks of 54x38 pixels, so that every encoding keeps it apart from
        /// the edges of its blocks: row-major, the darkest pixel is at (0, 0), the brightest at (162, 0).
        /// </summary>
        public static byte[] Picture()
        {
            var picture = new byte[216 * 152];
            for (int i = 0; i < picture.Length; i++)
                picture[i] = (byte)(85 * ((i % 216 / 54 + i / 216 / 38) % 4));
            return picture;
        }

        /// <summary>Waits for a frame that arrived after the next <paramref name="skip"/> ones.</summary>
        public byte[] NextFrame(int skip = 0)
        {
            int start = Frames;
            Wait(() => Frames > start + skip, "a frame");
            lock (sync)
                return lastFrame;
        }

        public static void Wait(Func<bool> condition, string what, int seconds = 15)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until)
                    throw new TimeoutException("No " + what + " in " + seconds + " s.");
                Thread.Sleep(20);
            }
        }

        /// <summary>How many grey pixels of a BGRA frame differ from the picture by more than one level.</summary>
        public static int Differences(byte[] frame, byte[] picture)
        {
            Assert.Equal(picture.Length * 4, frame.Length);
            int count = 0;
            for (int i = 0; i < picture.Length; i++)
            {
                Assert.Equal(255, frame[i * 4 + 3]);
                if (Math.Abs(frame[i * 4] - picture[i]) > 1 || frame[i * 4 + 1] != frame[i * 4] || frame[i * 4 + 2] != frame[i * 4])
                    count++;
            }
            return count;
        }

        public void Dispose()
        {
            Thermal.Stop();
            Thermal.Dispose();
        }
    }
}
