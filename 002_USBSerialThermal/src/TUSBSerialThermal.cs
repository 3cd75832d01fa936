/*
 * Receives frames and text replies from a thermal camera over a serial port, turns each frame into
 * a contrast-stretched image of four bytes per pixel, and sends commands to the camera. The
 * constructor wraps the port in a TThermalImagerSerialView, gives it OnGetRawFrame as the frame
 * callback and subscribes to its command and connection events, then starts a background thread
 * that runs ProcessFramesLoop. OnGetRawFrame stores the latest frame under RawFrameLock. The loop
 * takes a copy, decodes it by its compression method and raises OnFrameCaptured. Text replies
 * reach OnInternalCommand, which fills properties that the async request methods poll until a
 * reply arrives or their wait runs out.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using USBSerialThermal.Structs;
using USBSerialThermal.Encoding;

namespace USBSerialThermal
{
    public class TUSBSerialThermal : IUSBSerialThermal, IThermalAPI, IDisposable
    {
        public event Action OnSerial;
        public event Action OnConnect;
        public event Action OnDisconnect;
        public event Action OnStart;
        /// <summary>
        /// Raised from the decode thread with the pixel buffer, Width, Height and 0. The buffer is
        /// the loop's reused output array, so the next frame overwrites it.
        /// </summary>
        public event Action<byte[], int, int, int> OnFrameCaptured;
        /// <summary>
        /// Carries the minimum and maximum readings, each with its pixel position, parsed from a
        /// TEMP_MINMAX reply.
        /// </summary>
        public event Action<(float Temperature, int X, int Y), (float Temperature, int X, int Y)> OnTemperatureData;

        /// <summary>
        /// Becomes true after a TEMP_MINMAX reply parses fully and false after one that fails to
        /// parse. A reply with fewer than eight fields throws inside the handler and leaves it
        /// unchanged.
        /// </summary>
        public bool IsGotThermalMinMaxData { get; private set; } = false;
        public (float Temperature, int X, int Y) ThermalData_Min { get; private set; }
        public (float Temperature, int X, int Y) ThermalData_Max { get; private set; }
        public DateTime ThermalDataUpdateTime { get; private set; } = DateTime.MinValue;


        /// <summary>
        /// These sizes fix the decode buffers and are passed to every decoder, whatever size the
        /// raw frame has.
        /// </summary>
        public const int Width = 216;
        public const int Height = 152;
        public bool IsStart => ThermalImagerSerialView.IsStart;
        public bool IsReady => ThermalImagerSerialView.IsReady;
        /// <summary>
        /// Each TPD_PROP value stays null until the camera reports it. A later reply that fails to
        /// parse keeps the previous value.
        /// </summary>
        public int? TPD_PROP_DISTANCE { get; private set; } = null;
        public int? TPD_PROP_TU { get; private set; } = null;
        public int? TPD_PROP_TA { get; private set; } = null;
        public int? TPD_PROP_EMS { get; private set; } = null;
        public int? TPD_PROP_TAU { get; private set; } = null;
        public int? TPD_PROP_GAIN_SEL { get; private set; } = null;
        /// <summary>
        /// Set from the camera's recalibration reply. The matching RECAL method reads it and resets
        /// it to null.
        /// </summary>
        public bool? CMD_LONG_KTBT_RECAL_ONE_POINT { get; private set; } = null;
        public bool? CMD_LONG_KTBT_RECAL_TWO_POINT { get; private set; } = null;


        protected ISerialPort Serial;
        protected TThermalImagerSerialView ThermalImagerSerialView;
        public static string DebugText;
        protected System.Threading.Thread Thread_SerialDecode;
        /// <summary>
        /// Initial raw buffer of one byte per sensor pixel; OnGetRawFrame enlarges it if a frame is
        /// longer.
        /// </summary>
        protected byte[] RawFrame = new byte[Width * Height];
        /// <summary>
        /// Number of valid bytes in RawFrame. Zero means no frame is waiting; the decode loop sets
        /// it to zero once it has copied the frame.
        /// </summary>
        protected int RawFrameLength;
        protected EThermalCompressionMethod FrameCompression;
        /// <summary>
        /// Guards RawFrame, RawFrameLength and FrameCompression together, so the loop never copies
        /// one frame's bytes with another frame's compression method.
        /// </summary>
        protected object RawFrameLock = new object();
        /// <summary>
        /// Makes OnStart fire once per run. Start and the decode loop's idle branch reset it.
        /// </summary>
        protected bool IsSendStartEvent = false;
        protected string InternalDebugText = string.Empty;
        public TUSBSerialThermal(ISerialPort serial)
        {
            Serial = serial;
            // OnGetRawFrame is given to the view as its frame callback, so the view calls it with
            // each raw frame and its compression method.
            ThermalImagerSerialView = new TThermalImagerSerialView(Serial, OnGetRawFrame);
            ThermalImagerSerialView.OnInternalCommand += OnInternalCommand;
            ThermalImagerSerialView.OnSerial += ThermalImagerSerialView_OnSerial;
            ThermalImagerSerialView.OnConnect += ThermalImagerSerialView_OnConnect;
            ThermalImagerSerialView.OnDisconnect += ThermalImagerSerialView_OnDisconnect;

            // A background thread does not keep the process alive. The thread is started here,
            // before Start is called, and sleeps until the view reports that it has started.
            Thread_SerialDecode = new System.Threading.Thread(ProcessFramesLoop);
            Thread_SerialDecode.Name = "Thread_SerialDecode";
            Thread_SerialDecode.IsBackground = true;
            Thread_SerialDecode.Start();
        }

        /// <summary>
        /// Each forwarding handler swallows exceptions thrown by subscribers, so they do not
        /// propagate back into the view.
        /// </summary>
        protected void ThermalImagerSerialView_OnConnect()
        {
            try
            {
                OnConnect?.Invoke();
            }
            catch (Exception)
            {
            }
        }

        protected void ThermalImagerSerialView_OnSerial()
        {
            try
            {
                OnSerial?.Invoke();
            }
            catch (Exception)
            {
            }
        }
        protected void ThermalImagerSerialView_OnDisconnect()
        {
            try
            {
                OnDisconnect?.Invoke();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the start flag first, so the next decoded frame raises OnStart again.
        /// </summary>
        public void Start()
        {
            IsSendStartEvent = false;
            ThermalImagerSerialView.Start();
        }

        public void Stop()
        {
            ThermalImagerSerialView.Stop();
        }


        /// <summary>
        /// The buffer only grows: a 40,000-byte frame enlarges it, and a later 20,000-byte frame
        /// reuses the same array with RawFrameLength set to 20,000. A frame that the loop has not
        /// yet taken is overwritten, so only the newest one is decoded.
        /// </summary>
        protected void OnGetRawFrame(byte[] data, EThermalCompressionMethod Compression)
        {
            lock (RawFrameLock)
            {
                if (RawFrame.Length < data.Length)
                {
                    Array.Resize(ref RawFrame, data.Length);
                }
                Array.Copy(data, RawFrame, data.Length);
                FrameCompression = Compression;
                RawFrameLength = data.Length;
            }
        }

        /// <summary> Обработчик входящих пакетов с термокамеры </summary>
        protected void ProcessFramesLoop()
        {
            byte[] localRawFrame;
            // Output buffer reused for every frame, one four-byte pixel per sensor pixel.
            byte[] FrameDataRaw = new byte[Width * Height * 4];
            while (true)
            {
                try
                {
                    // While the view is stopped, the loop polls every 10 ms and re-arms OnStart
                    // for the next run.
                    if (!ThermalImagerSerialView.IsStart)
                    {
                        IsSendStartEvent = false;
                        System.Threading.Thread.Sleep(10);
                        continue;
                    }
                    if(RawFrameLength<=0)
                    {
                        System.Threading.Thread.Sleep(10);
                        continue;
                    }
                    EThermalCompressionMethod compMethod;
                    // Copies out under the lock and zeroes the length there too, so each stored
                    // frame is decoded at most once and the callback can write a new frame while
                    // this one decodes.
                    lock (RawFrameLock)
                    {
                        localRawFrame = new byte[RawFrameLength];
                        Array.Copy(RawFrame, localRawFrame, RawFrameLength);
                        compMethod = FrameCompression;
                        RawFrameLength = 0;
                    }
                    if (localRawFrame == null || localRawFrame.Length == 0) continue;
                    if(!IsSendStartEvent)
                    {
                        IsSendStartEvent = true;
                        OnStart?.Invoke();
                    }
                    // Every branch decodes to grayscale with its own decoder, converts into
                    // FrameDataRaw, stretches the contrast and raises OnFrameCaptured. A
                    // compression value with no case drops the frame. Each branch prints its own
                    // exception and goes on to the next frame.
                    switch (compMethod)
                    {
                        case EThermalCompressionMethod.None:
                            {
                                try
                                {
                                    TThermalImageProcessing.ConvertGrayscaleToBGRA(localRawFrame, FrameDataRaw, Width, Height);
                                    var data = InterpolationData(FrameDataRaw);

                                    OnFrameCaptured?.Invoke(data, Width, Height, 0);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                break;
                            }

                        case EThermalCompressionMethod.LineR1:
                            {
                                try
                                {

                                    TThermalImageProcessing.ConvertGrayscaleToBGRA(
                                        TThermalImageProcessing.DecompressImage_LineR1(localRawFrame, Width, Height),
                                        FrameDataRaw, Width, Height);
                                    var data = InterpolationData(FrameDataRaw);
                                    OnFrameCaptured?.Invoke(data, Width, Height, 0);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                break;
                            }
                        case EThermalCompressionMethod.Quadratic:
                            {
                                try
                                {
                                    TThermalImageProcessing.ConvertGrayscaleToBGRA(
                                        TEncodeQ4.DecodeImage(localRawFrame, Width, Height), FrameDataRaw, Width, Height);
                                    var data = InterpolationData(FrameDataRaw);
                                    OnFrameCaptured?.Invoke(data, Width, Height, 0);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                break;
                            }
                        case EThermalCompressionMethod.LineR7:
                            {
                                try
                                {
                                    TThermalImageProcessing.ConvertGrayscaleToBGRA(
                                        TThermalImageProcessing.DecompressImage_LineR7(localRawFrame, Width, Height),
                                        FrameDataRaw, Width, Height);
                                    var data = InterpolationData(FrameDataRaw);
                                    OnFrameCaptured?.Invoke(data, Width, Height, 0);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                break;
                            }
                        case EThermalCompressionMethod.TileU1:
                            {
                                try
                                {
                                    // The decoder receives this factor together with the frame
                                    // size.
                                    int zoomFactor = 4;
                                    TThermalImageProcessing.ConvertGrayscaleToBGRA(
                                        TEncodeU1.DecodeImage(localRawFrame, Width, Height, zoomFactor), FrameDataRaw, Width, Height);
                                    var data = InterpolationData(FrameDataRaw);
                                    OnFrameCaptured?.Invoke(data, Width, Height, 0);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                break;
                            }
                        case EThermalCompressionMethod.TileU2:
                            {
                                try
                                {
                                    int zoomFactor = 8;
                                    TThermalImageProcessing.ConvertGrayscaleToBGRA(
                                        TEncodeU2.DecodeImage(localRawFrame, Width, Height, zoomFactor), FrameDataRaw, Width, Height);
                                    var data = InterpolationData(FrameDataRaw);
                                    OnFrameCaptured?.Invoke(data, Width, Height, 0);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                break;
                            }
                        case EThermalCompressionMethod.CLR_LL:
                            {
                                try
                                {
                                    // The decoder receives this block size together with the frame
                                    // size.
                                    int BlockSize = 8;
                                    TThermalImageProcessing.ConvertGrayscaleToBGRA(
                                        TEncodeCLRLL.DecodeImage(localRawFrame, Width, Height, BlockSize),
                                        FrameDataRaw, Width, Height);
                                    var data = InterpolationData(FrameDataRaw);
                                    OnFrameCaptured?.Invoke(data, Width, Height, 0);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                break;
                            }

                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Handles text messages from the camera. Matching is by prefix and the first match wins,
        /// so order matters: "TPD_PROP_TA=" is matched with its '=' so that "TPD_PROP_TAU" passes on
        /// to the TAU branch.
        /// </summary>
        protected void OnInternalCommand(string command)
        {
            try
            {
                // Expects eight ';'-separated fields: min and max temperature, min X and Y, max X
                // and Y, and two further integers that are parsed but not stored. For example,
                // "TEMP_MINMAX:21.5;36.6;10;20;100;80;0;1" gives Min (21.5, 10, 20) and Max (36.6,
                // 100, 80).
                if (command.StartsWith("TEMP_MINMAX:"))
                {
                    var args = command.Replace("TEMP_MINMAX:", "").Split(';');
                    float min_temperature = 0;
                    float max_temperature = 0;
                    int minX = 0;
                    int minY = 0;
                    int maxX = 0;
                    int maxY = 0;
                    int AuxValue = 0;
                    int FrameGain = 0;
                    bool result = true;
                    // Temperatures parse with the invariant culture, so '.' is the decimal
                    // separator. The && chain stops parsing at the first field that fails.
                    result = result && float.TryParse(args[0], NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out min_temperature);
                    result = result && float.TryParse(args[1], NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out max_temperature);
                    result = result && int.TryParse(args[2], out minX);
                    result = result && int.TryParse(args[3], out minY);
                    result = result && int.TryParse(args[4], out maxX);
                    result = result && int.TryParse(args[5], out maxY);
                    result = result && int.TryParse(args[6], out AuxValue);
                    result = result && int.TryParse(args[7], out FrameGain);
                    if (!result)
                    {
                        IsGotThermalMinMaxData = false;
                        return;
                    }
                    ThermalData_Min = (min_temperature, minX, minY);
                    ThermalData_Max = (max_temperature, maxX, maxY);
                    ThermalDataUpdateTime = DateTime.Now;
                    IsGotThermalMinMaxData = true;
                    OnTemperatureData?.Invoke(ThermalData_Min, ThermalData_Max);
                    return;
                }
                // Split('=') followed by str[1] throws when there is no '='. The outer catch
                // absorbs that and the property keeps its value.
                if (command.StartsWith("TPD_PROP_DISTANCE"))
                {
                    var str = command.Split('=');
                    if(int.TryParse(str[1], out int Data))
                    {
                        TPD_PROP_DISTANCE = Data;
                    }
                    return;
                }
                if (command.StartsWith("TPD_PROP_TU"))
                {
                    var str = command.Split('=');
                    if (int.TryParse(str[1], out int Data))
                    {
                        TPD_PROP_TU = Data;
                    }
                    return;
                }
                // The '=' stops this prefix from matching "TPD_PROP_TAU...", which the TAU branch
                // below handles.
                if (command.StartsWith("TPD_PROP_TA="))
                {
                    var str = command.Split('=');
                    if (int.TryParse(str[1], out int Data))
                    {
                        TPD_PROP_TA = Data;
                    }
                    return;
                }
                if (command.StartsWith("TPD_PROP_EMS"))
                {
                    var str = command.Split('=');
                    if (int.TryParse(str[1], out int Data))
                    {
                        TPD_PROP_EMS = Data;
                    }
                    return;
                }
                if (command.StartsWith("TPD_PROP_TAU"))
                {
                    var str = command.Split('=');
                    if (int.TryParse(str[1], out int Data))
                    {
                        TPD_PROP_TAU = Data;
                    }
                    return;
                }
                if (command.StartsWith("TPD_PROP_GAIN_SEL"))
                {
                    var str = command.Split('=');
                    if (int.TryParse(str[1], out int Data))
                    {
                        TPD_PROP_GAIN_SEL = Data;
                    }
                    return;
                }
                // bool.TryParse accepts "True" or "False" in any letter case. Other text leaves
                // the flag null, so RECAL_ONE_POINT keeps waiting.
                if (command.StartsWith("CMD_LONG_KTBT_RECAL_ONE_POINT"))
                {
                    var str = command.Split('=');
                    if (bool.TryParse(str[1], out bool Data))
                    {
                        CMD_LONG_KTBT_RECAL_ONE_POINT = Data;
                    }
                    return;
                }
                if (command.StartsWith("CMD_LONG_KTBT_RECAL_TWO_POINT"))
                {
                    var str = command.Split('=');
                    if (bool.TryParse(str[1], out bool Data))
                    {
                        CMD_LONG_KTBT_RECAL_TWO_POINT = Data;
                    }
                    return;
                }
                // This branch has no return, so the check below is still evaluated for the same
                // message.
                if (command.StartsWith("CONFIG="))
                {
                    var args = command.Replace("CONFIG=", "");
                    // GetThermalConfigAsync polls this property, so it is set only after the config
                    // has parsed.
                    var config = new SThermalConfig();
                    bool result = config.FromString(args);
                    if (!result)
                    {
                        Console.WriteLine("Ошибка чтения команды конфигурации: '" + args + "'");
                    }
                    else Received_ThermalConfig = config;
                }
                // Any of the three acknowledgements completes a pending SetThermalConfigAsync.
                if (command.StartsWith("CONFIG_OK") || command.StartsWith("CFG_OK") || command.StartsWith("AUX_OK"))
                {
                    Send_ThermalConfig = true;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the view's result for the send. The camera's reply, if any, arrives later
        /// through OnInternalCommand.
        /// </summary>
        public bool SendCommand(string command)
        {
            return ThermalImagerSerialView.SendCommand(command);
        }

        /// <summary>
        /// Pause and Resume send their commands without checking IsStart.
        /// </summary>
        public void Pause()
        {
            ThermalImagerSerialView.SendCommand("PAUSECMD");
        }
        public void Resume()
        {
            ThermalImagerSerialView.SendCommand("RESUMCMD");
        }

        protected SThermalConfig Received_ThermalConfig { get; set; }
        protected bool Send_ThermalConfig { get; set; }
        /// <summary>
        /// Returns null at once if the view is stopped. Otherwise it clears the last config, sends
        /// the request and checks every 10 ms for up to 5000 ms, returning null if no CONFIG= reply
        /// parses in that time.
        /// </summary>
        public async Task<SThermalConfig> GetThermalConfigAsync()
        {
            if(!ThermalImagerSerialView.IsStart)
            {
                return null;
            }
            Received_ThermalConfig = null;
            ThermalImagerSerialView.SendCommand("CMDAUXIL\r\n7CMDAXEND");
            DateTime start = DateTime.Now;
            while ((DateTime.Now - start).TotalMilliseconds < 5000)
            {
                if (Received_ThermalConfig != null)
                {
                    return Received_ThermalConfig;
                }
                await Task.Delay(10);
            }
            return null;
        }
        public async Task<bool> SetThermalConfigAsync(SThermalConfig ThermalConfig)
        {
            if (!ThermalImagerSerialView.IsStart)
            {
                return false;
            }
            Send_ThermalConfig = false;
            var Message = ThermalConfig.ToString();
            // The payload length goes in as at least three digits: a 42-character config is sent
            // as "8042" followed by the config text. The method returns true on an acknowledgement
            // and false after 5000 ms, or at once if the view is stopped.
            ThermalImagerSerialView.SendCommand("CMDAUXIL\r\n8" + Message.Length.ToString("D3") + Message + "CMDAXEND");
            DateTime start = DateTime.Now;
            while ((DateTime.Now - start).TotalMilliseconds < 5000)
            {
                if (Send_ThermalConfig)
                {
                    return true;
                }
                await Task.Delay(10);
            }
            return false;
        }




        /// <summary>
        /// Only asks the camera to switch encoding. Frames are still decoded by the compression
        /// method reported with each frame, so frames already in transit decode correctly. An
        /// unlisted value sends nothing.
        /// </summary>
        public void SET_COMPRESSION_METHOD(EThermalCompressionMethod Method)
        {
            switch (Method)
            {
                case EThermalCompressionMethod.None:
                    ThermalImagerSerialView.SendCommand("ENCOD_NO");
                    break;
                case EThermalCompressionMethod.LineR1:
                    ThermalImagerSerialView.SendCommand("ENCOD_R1");
                    break;
                case EThermalCompressionMethod.Quadratic:
                    ThermalImagerSerialView.SendCommand("ENCOD_Q4");
                    break;
                case EThermalCompressionMethod.LineR7:
                    ThermalImagerSerialView.SendCommand("ENCOD_R7");
                    break;
                case EThermalCompressionMethod.TileU1:
                    ThermalImagerSerialView.SendCommand("ENCOD_U1");
                    break;
                case EThermalCompressionMethod.TileU2:
                    ThermalImagerSerialView.SendCommand("ENCOD_U2");
                    break;
                case EThermalCompressionMethod.CLR_LL:
                    ThermalImagerSerialView.SendCommand("ENCOD_LL");
                    break;
                default:
                    break;
            }
        }

        public void CALL_SHUTTER_EVENT()
        {
            ThermalImagerSerialView.SendCommand("CMDSHTTR");
        }

        /// <summary>
        /// Returns InternalDebugText, which starts empty.
        /// </summary>
        public string GetDebugText()
        {
            return InternalDebugText;
        }

        public async Task<bool?> RECAL_ONE_POINT(int temp)
        {
            // The 0..9999 range keeps the {0:D4} field at exactly four digits. For example, 365 is
            // sent as "0365".
            if (temp < 0 || temp > 9999)
                return null;
            if (!ThermalImagerSerialView.IsStart)
            {
                return null;
            }
            ThermalImagerSerialView.SendCommand(string.Format("CMDAUXIL\r\n3{0:D4}CMDAXEND", temp));
            // With 50 and a 100 ms delay, the flag is checked 51 times, which is about 5 seconds,
            // before null is returned for no reply.
            int Limit = 50;
            while (true)
            {
                if (CMD_LONG_KTBT_RECAL_ONE_POINT != null)
                {
                    var b = CMD_LONG_KTBT_RECAL_ONE_POINT.Value;
                    // Resetting the flag consumes the reply, so the next call waits for a new
                    // answer.
                    CMD_LONG_KTBT_RECAL_ONE_POINT = null;
                    return b;
                }
                Limit -= 1;
                if (Limit < 0)
                    return null;
                await Task.Delay(100);
            }
        }
        public async Task<bool?> RECAL_TWO_POINT(int temp1, int temp2)
        {
            if (temp1 < 0 || temp1 > 9999)
                return null;
            if (temp2 < 0 || temp2 > 9999)
                return null;
            if (!ThermalImagerSerialView.IsStart)
            {
                return null;
            }
            // Both temperatures are sent as four-digit fields back to back. For example, 300 and
            // 1000 become "03001000".
            ThermalImagerSerialView.SendCommand(string.Format("CMDAUXIL\r\n4{0:D4}{1:D4}CMDAXEND", temp1, temp2));
            int Limit = 50;
            while (true)
            {
                if (CMD_LONG_KTBT_RECAL_TWO_POINT != null)
                {
                    var b = CMD_LONG_KTBT_RECAL_TWO_POINT.Value;
                    CMD_LONG_KTBT_RECAL_TWO_POINT = null;
                    return b;
                }
                Limit -= 1;
                if (Limit < 0)
                    return null;
                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Each step is in its own try, so a failure to abort the thread does not stop the view
        /// from being disposed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Thread_SerialDecode.Abort();
            }
            catch (Exception)
            {
            }
            try
            {
                ThermalImagerSerialView.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stretches the contrast in place and returns the same array. Min and max come only from
        /// the first byte of each four-byte pixel.
        /// </summary>
        public byte[] InterpolationData(byte[] imageBytes)
        {
            byte max = 0x00;
            byte min = 0xFF;
            int count = 0;
            for (int i = 0; i < imageBytes.Length; i += 4)
            {
                if (imageBytes[i] < min)
                {
                    min = imageBytes[i];

                }
                if (imageBytes[i] > max)
                {
                    max = imageBytes[i];
                }

            }
            // For example, with min 50 and max 150 the amplitude is 100, so a byte of 100 maps to
            // (100-50)/100*255, which is 127 after the cast.
            float amplitude = max - min;

            for (int i = 0; i < imageBytes.Length; i++)
            {
                // The counter skips every fourth byte, the last byte of each pixel, which is left
                // as it is. Bytes 0 to 2 are rescaled using the first byte's min and max.
                if (count == 3)
                {
                    count = 0;
                    continue;
                }
                float temp = (imageBytes[i] - min) / amplitude;
                imageBytes[i] = (byte)(temp * 255);
                count++;
            }


            return imageBytes;
        }
    }
}
