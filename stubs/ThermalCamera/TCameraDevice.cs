// Stand-in for the thermal camera device (not here): the camera's side of the protocol, shared by
// the serial and the Wi-Fi stand-ins. It takes its picture and temperatures from its caller.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using USBSerialThermal;
using USBSerialThermal.Encoding;
using USBSerialThermal.Structs;

namespace ThermalCamera
{
    public class TCameraDevice
    {
        public const int Width = TUSBSerialThermal.Width;
        public const int Height = TUSBSerialThermal.Height;

        private readonly object sync = new object();
        private readonly Queue<byte[]> outgoing = new Queue<byte[]>();
        private string pending = string.Empty;
        private bool inAux;
        private readonly byte[] picture;
        private readonly float minTemp;
        private readonly float maxTemp;
        private bool isStreaming;

        /// <summary>A 216x152 grey picture, row by row, and the temperatures of its darkest and brightest pixel.</summary>
        public TCameraDevice(byte[] picture, float minTemp, float maxTemp)
        {
            if (picture.Length != Width * Height)
                throw new ArgumentException($"The picture must be {Width}x{Height} bytes.");
            this.picture = (byte[])picture.Clone();
            this.minTemp = minTemp;
            this.maxTemp = maxTemp;
        }

        public SThermalConfig Config { get; } = new SThermalConfig();
        public EThermalCompressionMethod Mode { get; private set; } = EThermalCompressionMethod.None;
        public bool IsPaused { get; private set; }
        public int ShutterCount { get; private set; }
        /// <summary>Temperatures of the last recalibration that the device accepted.</summary>
        public int[] Recalibration { get; private set; }

        /// <summary>Says READYCMD: the device waits for STARTCMD.</summary>
        public void PowerOn()
        {
            lock (sync)
            {
                isStreaming = false;
                IsPaused = false;
                outgoing.Clear();
                Say("READYCMD\r\n");
            }
        }

        /// <summary>What the host writes. A command is the 8 bytes before CR LF; an aux block runs from CMDAUXIL to CMDAXEND.</summary>
        public void Receive(string text)
        {
            lock (sync)
            {
                pending += text;
                int end;
                while ((end = pending.IndexOf("\r\n", StringComparison.Ordinal)) >= 0)
                {
                    string command = end >= 8 ? pending.Substring(end - 8, 8) : string.Empty;
                    string body = end >= 8 ? pending.Substring(0, end - 8) : string.Empty;
                    pending = pending.Substring(end + 2);
                    if (command == "CMDAUXIL")
                        inAux = true;
                    else if (command == "CMDAXEND" && inAux)
                    {
                        inAux = false;
                        OnAux(body);
                    }
                    else if (!inAux)
                        OnCommand(command);
                }
            }
        }

        /// <summary>The next message the device sends, or null.</summary>
        public byte[] Next()
        {
            lock (sync)
                return outgoing.Count > 0 ? outgoing.Dequeue() : null;
        }

        /// <summary>Queues one frame in the current mode and the min/max temperatures, while streaming.</summary>
        public void Capture()
        {
            lock (sync)
            {
                if (!isStreaming || IsPaused)
                    return;
                string header = Encode(Mode, out byte[] payload);
                outgoing.Enqueue(Frame(header + "\r\n", payload, "FRAMEEND\r\n"));
                SayAux(TemperatureMessage());
            }
        }

        /// <summary>A TileU2 frame as the Wi-Fi camera streams it: header, length, payload, footer, no CR LF.</summary>
        public byte[] CaptureTileU2()
        {
            lock (sync)
            {
                if (!isStreaming || IsPaused)
                    return null;
                Encode(EThermalCompressionMethod.TileU2, out byte[] payload);
                SayAux(TemperatureMessage());
                return Frame("FRAMECU2", payload, "FRAMEEND");
            }
        }

        private static byte[] Frame(string header, byte[] payload, string footer)
        {
            var frame = new List<byte>(Encoding.ASCII.GetBytes(header));
            frame.AddRange(BitConverter.GetBytes(payload.Length));
            frame.AddRange(payload);
            frame.AddRange(Encoding.ASCII.GetBytes(footer));
            return frame.ToArray();
        }

        private void Say(string text) => outgoing.Enqueue(Encoding.ASCII.GetBytes(text));

        private void SayAux(string body) => Say("CMDAUXIL\r\n" + body + "CMDAXEND\r\n");

        private void OnCommand(string command)
        {
            switch (command)
            {
                case "STARTCMD":
                    isStreaming = true;
                    IsPaused = false;
                    Say("STARTCMD\r\n");
                    break;
                case "STOP_CMD":
                    PowerOn();
                    break;
                case "PAUSECMD": IsPaused = true; break;
                case "RESUMCMD": IsPaused = false; break;
                case "CMDSHTTR": ShutterCount++; break;
                case "ENCOD_NO": Mode = EThermalCompressionMethod.None; break;
                case "ENCOD_R1": Mode = EThermalCompressionMethod.LineR1; break;
                case "ENCOD_Q4": Mode = EThermalCompressionMethod.Quadratic; break;
                case "ENCOD_R7": Mode = EThermalCompressionMethod.LineR7; break;
                case "ENCOD_U1": Mode = EThermalCompressionMethod.TileU1; break;
                case "ENCOD_U2": Mode = EThermalCompressionMethod.TileU2; break;
                case "ENCOD_LL": Mode = EThermalCompressionMethod.CLR_LL; break;
            }
        }

        /// <summary>7: config get; 8LLL&lt;hex&gt;: config set; 3TTTT and 4TTTTtttt: one- and two-point recalibration.</summary>
        private void OnAux(string body)
        {
            if (body == "7")
                SayAux("CONFIG=" + Config);
            else if (body.StartsWith("8") && body.Length >= 4 && int.TryParse(body.Substring(1, 3), out int length)
                && body.Length == 4 + length && Config.FromString(body.Substring(4)))
            {
                SayAux("CONFIG_OK");
                SayAux("TPD_PROP_DISTANCE=" + Config.TPD_PROP_DISTANCE);
                SayAux("TPD_PROP_TU=" + Config.TPD_PROP_TU);
                SayAux("TPD_PROP_TA=" + Config.TPD_PROP_TA);
                SayAux("TPD_PROP_EMS=" + Config.TPD_PROP_EMS);
                SayAux("TPD_PROP_TAU=" + Config.TPD_PROP_TAU);
                SayAux("TPD_PROP_GAIN_SEL=" + Config.TPD_PROP_GAIN_SEL);
            }
            else if (body.Length == 5 && body[0] == '3' && int.TryParse(body.Substring(1), out int t))
            {
                // The calibration temperature is a whole 0..120.
                bool ok = t >= 0 && t <= 120;
                if (ok)
                    Recalibration = new[] { t };
                SayAux("CMD_LONG_KTBT_RECAL_ONE_POINT=" + (ok ? "True" : "False"));
            }
            else if (body.Length == 9 && body[0] == '4' && int.TryParse(body.Substring(1, 4), out int t1)
                && int.TryParse(body.Substring(5), out int t2))
            {
                // The second temperature lies within 15 degrees of the first.
                bool ok = t1 >= 0 && t1 <= 120 && t2 >= 0 && t2 <= 120 && Math.Abs(t2 - t1) <= 15;
                if (ok)
                    Recalibration = new[] { t1, t2 };
                SayAux("CMD_LONG_KTBT_RECAL_TWO_POINT=" + (ok ? "True" : "False"));
            }
        }

        /// <summary>TEMP_MINMAX:min;max;minX;minY;maxX;maxY;aux;gain, at the first darkest and brightest pixel.</summary>
        private string TemperatureMessage()
        {
            int minAt = 0, maxAt = 0;
            for (int i = 1; i < picture.Length; i++)
            {
                if (picture[i] < picture[minAt]) minAt = i;
                if (picture[i] > picture[maxAt]) maxAt = i;
            }
            var c = CultureInfo.InvariantCulture;
            return string.Format(c, "TEMP_MINMAX:{0};{1};{2};{3};{4};{5};{6};{7}", minTemp, maxTemp,
                minAt % Width, minAt / Width, maxAt % Width, maxAt / Width, 0, Config.TPD_PROP_GAIN_SEL);
        }

        /// <summary>The frame header and payload of the picture in a mode, with the library's encoders where it has them.</summary>
        private string Encode(EThermalCompressionMethod mode, out byte[] payload)
        {
            switch (mode)
            {
                case EThermalCompressionMethod.LineR1:
                    payload = EncodeRuns(false);
                    return "FRAMECR1";
                case EThermalCompressionMethod.Quadratic:
                    TEncodeQ4.EncodeImage(picture, Width, Height, out payload, out _);
                    return "FRAMECQ4";
                case EThermalCompressionMethod.LineR7:
                    payload = EncodeRuns(true);
                    return "FRAMECR7";
                case EThermalCompressionMethod.TileU1:
                    TEncodeU1.EncodeImage(picture, 4, out payload, out _);
                    return "FRAMECU1";
                case EThermalCompressionMethod.TileU2:
                    TEncodeU2.EncodeImage(picture, 8, out payload, out _);
                    return "FRAMECU2";
                case EThermalCompressionMethod.CLR_LL:
                    TEncodeCLRLL.EncodeImage(picture, 8, out payload, out _);
                    return "FRAMECLL";
                default:
                    payload = (byte[])picture.Clone();
                    return "FRAMERAW";
            }
        }

        /// <summary>
        /// Runs of one value: LineR1 as (value, count) pairs; LineR7 as an unused first byte, then
        /// (count, slope 0 as Int16, value) records.
        /// </summary>
        private byte[] EncodeRuns(bool lineR7)
        {
            var data = new List<byte>();
            if (lineR7)
                data.Add(0);
            for (int i = 0; i < picture.Length;)
            {
                int count = 1;
                while (i + count < picture.Length && count < 255 && picture[i + count] == picture[i])
                    count++;
                if (lineR7)
                    data.AddRange(new byte[] { (byte)count, 0, 0, picture[i] });
                else
                    data.AddRange(new byte[] { picture[i], (byte)count });
                i += count;
            }
            return data.ToArray();
        }
    }
}
