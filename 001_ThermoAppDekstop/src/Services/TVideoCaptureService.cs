using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Drawing;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

using MediaFoundation;
using MediaFoundation.Misc;
using MediaFoundation.ReadWrite;
using ThermoAppDekstop.Panels.UsualElements;
using ThermoAppDekstop.Resources;

namespace ThermoAppDekstop.Services
{
    /// <summary>
    /// Сервис записи видео (MP4/H.264) через Media Foundation.
    /// Кадры поступают через <see cref="AddFrame"/>, кодирование выполняется
    /// отдельным потоком, чтобы не блокировать UI.
    /// </summary>
    public class TVideoCaptureService
    {
        /// <summary>Целевая частота кадров видеофайла.</summary>
        private const int VIDEO_FPS = 30;

        /// <summary>Тиков в секунде (единица времени Media Foundation).</summary>
        private const long TICKS_PER_SECOND = 10000000;

        /// <summary>Длительность одного кадра в тиках. Жёсткая привязка к <see cref="VIDEO_FPS"/>.</summary>
        private const long VIDEO_FRAME_DURATION = TICKS_PER_SECOND / VIDEO_FPS;

        /// <summary>Байт на пиксель (BGRA).</summary>
        private const int BYTES_PER_PIXEL = 4;

        /// <summary>Версия Media Foundation для MFStartup.</summary>
        private const int MF_STARTUP_VERSION = 0x20070;

        /// <summary>Код ошибки: запись не запущена.</summary>
        private const HResult ERROR_NOT_STARTED = (HResult)unchecked((int)0xC00D3E91);

        /// <summary>Код ошибки: не удалось заблокировать кадр в памяти.</summary>
        private const HResult ERROR_FRAME_LOCK = (HResult)unchecked((int)0xC00D4268);




        /// <summary>Флаг начала записи видео</summary>
        public bool HasStarted = false;


        /// <summary>Битрейт видео.</summary>
        private int videoBitRate = 800000;

        /// <summary>Полный путь итогового mp4-файла.</summary>
        private string outputFile = "//output.mp4";

        /// <summary>GUID входного формата кадров. RGB32 = BGRA.</summary>
        private Guid InputMediaType = MFMediaType.RGB32;




        /// <summary>Writer Media Foundation. Жив только между Start и Stop.</summary>
        private IMFSinkWriter sinkWriter;

        /// <summary>Индекс созданного выходного видеопотока.</summary>
        private int streamIndex;

        /// <summary>Размер одного кадра в байтах (Width×Height×BYTES_PER_PIXEL).</summary>
        private int frameSizeBytes;

        /// <summary>Счётчик кадров. Считает ТОЛЬКО реально записанные кадры.
        /// Сбрасывается в 0 в Start() и Stop().</summary>
        private long frames = 0;

        /// <summary>Очередь кадров, ожидающих кодирования.</summary>
        private BlockingCollection<Bitmap> FrameQueue = new BlockingCollection<Bitmap>();

        /// <summary> Высота видео.</summary>
        private int videoHeight;

        /// <summary>Ширина видео.</summary>
        private int videoWidth;

        /// <summary>CTS воркера кодирования.</summary>
        private CancellationTokenSource encodeTaskCTS;




        /// <summary>Поток кодирования.</summary>
        private Thread encodeThread;
        /// <summary>
        /// Makes Succeeded show at most one error box per recording; Stop clears it again.
        /// </summary>
        public bool MessageShowned = false;

        private bool disposedValue;


        /// <summary>
        /// Запускает кодирование видео:
        /// отдельный поток вытаскивает кадры из очереди, кодирует в MP4.
        /// </summary>
        /// <param name="OutputFile">путь к файлу</param>
        /// <param name="Width">ширина видео</param>
        /// <param name="Height">высота видео</param>
        /// <param name="BitRate">битрейт видео</param>
        public void Start(string OutputFile, int Width, int Height, int BitRate = 800000)
        {
            // The previous worker finalizes its file first, and frames left from that recording
            // are dropped.
            encodeThread?.Join();
            while (FrameQueue.TryTake(out Bitmap stale)) stale.Dispose();

            this.videoWidth = Width;
            this.videoHeight = Height;
            this.outputFile = OutputFile;
            this.videoBitRate = BitRate;
            this.frames = 0;

            // Example: 640 x 480 x 4 = 1,228,800 bytes; this is also the length given to
            // SetCurrentLength for every sample.
            this.frameSizeBytes = BYTES_PER_PIXEL * videoWidth * videoHeight;

            // Cleared here and set only by the worker after MF init succeeds; Stop cancels the
            // worker either way.
            HasStarted = false;
            this.encodeTaskCTS?.Dispose();
            this.encodeTaskCTS = new CancellationTokenSource();
            var token = encodeTaskCTS.Token;

            // The token is captured by value, so a later Start that replaces encodeTaskCTS does
            // not cancel this thread.
            encodeThread = new Thread(() => EncodeTask(token));
            encodeThread.Priority = ThreadPriority.Highest;
            encodeThread.Start();
        }

        /// <summary>
        /// Останавливает кодирование видео; файл MP4 финализирует поток кодирования.
        /// </summary>
        public void Stop()
        {
            // Only cancellation ends the loop, also while the worker is still initializing; frames
            // left in FrameQueue are dropped by the next Start.
            frames = 0;
            if (encodeTaskCTS != null)
            {
                encodeTaskCTS.Cancel();
                HasStarted = false;
            }
            MessageShowned = false;
        }


        /// <summary>
        /// Принимает кадр извне и вставляет его в очередь для кодирования.
        /// </summary>
        /// <param name="frame">Кадр.</param>
        public void AddFrame(Bitmap frame) =>
            FrameQueue.TryAdd(frame);
        

        /// <summary>
        /// Очередь задач кодирования видео.
        /// </summary>
        private void EncodeTask(CancellationToken token)
        {
            // Инициализируем Media Foundation
            HResult hr = MFExtern.MFStartup(MF_STARTUP_VERSION, MFStartup.Full);
            // Each step runs only if the previous one succeeded; a failure returns before the loop
            // and leaves HasStarted false.
            if (Succeeded(hr))
                hr = InitializeSinkWriter();

            HasStarted = Succeeded(hr);
            if (!HasStarted)
                return;

            bool recordingThreadStopped = false;
            

            // После выхода из цикла воркер закрывает sinkWriter и выключает MF.
            while(!recordingThreadStopped)
            {
                // After the first failed write the loop exits and the file is finalized with the
                // frames written up to then.
                if (!Succeeded(hr)) break;
                    
                try
                {
                    // Cancellation arrives as an exception, which the catch turns into the stop
                    // flag.
                    token.ThrowIfCancellationRequested();

                    // Забираем кадр из очереди и пушим его в энкодер.
                    if (FrameQueue.TryTake(out Bitmap frame, 200)) // Таймаут, чтобы регулярно проверять отмену записи
                    {
                        // A frame taken from the queue when hr has failed is dropped without being
                        // written.
                        if (Succeeded(hr))
                            hr = WriteFrame(frame);
                        frame.Dispose();
                    }
                }
                catch (Exception)
                {
                    recordingThreadStopped = true;
                }
            }


            // После выхода из цикла остаётся освободить ресурсы 
            // и корректно закрыть mp4-файл.
            sinkWriter.Finalize_();
            COMBase.SafeRelease(sinkWriter);
            MFExtern.MFShutdown();
        }


        /// <summary>
        /// Создаёт выходной видеопоток, настраивает входной и выходной типы,
        /// открывает SinkWriter в режим записи.
        /// </summary>
        private HResult InitializeSinkWriter()
        {
            IMFMediaType imfVideoOutType = null;
            IMFMediaType imfVideoInType = null;
            IMFAttributes attrs = null;

            // The chain of checks returns the first failing HRESULT; objects created before it are
            // not released on that path.
            HResult hr = HResult.S_OK;

            // Создаём атрибуты SinkWriter
            if (Succeeded(hr))
                hr = MFExtern.MFCreateAttributes(out attrs, 1);
            else return hr;

            // Подрубаем видяшку, чтобы она энкодила видео
            if (Succeeded(hr))
                hr = attrs.SetUINT32(MFAttributesClsid.MF_READWRITE_ENABLE_HARDWARE_TRANSFORMS, 1);
            else return hr;

            // Уменьшаем задержку
            if (Succeeded(hr))
                hr = attrs.SetUINT32(MFAttributesClsid.MF_LOW_LATENCY, 1);
            else return hr;

            // Запускаем sinkWriter
            if (Succeeded(hr))
                hr = MFExtern.MFCreateSinkWriterFromURL(outputFile, null, attrs, out sinkWriter);
            else return hr;



            // Задаём выходной формат видео (H.264)
            if (Succeeded(hr))
                hr = MFExtern.MFCreateMediaType(out imfVideoOutType);
            else return hr;

            // Для атрибута задаём GUID среды видео
            if (Succeeded(hr))
                hr = imfVideoOutType.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video);
            else return hr;

            // Задаём формат сжатия видео (условие для наибольшей производительности)
            if (Succeeded(hr))
                hr = imfVideoOutType.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, MFMediaType.H264);
            else return hr;

            // Задаём битрейт, по сути качество видео
            if (Succeeded(hr))
                hr = imfVideoOutType.SetUINT32(MFAttributesClsid.MF_MT_AVG_BITRATE, videoBitRate);
            else return hr;

            // Прогрессивная развёртка
            if (Succeeded(hr))
                hr = imfVideoOutType.SetUINT32(MFAttributesClsid.MF_MT_INTERLACE_MODE, 2);
            else return hr;

            // Задаём размеры видео
            if (Succeeded(hr))
                hr = MFExtern.MFSetAttributeSize(imfVideoOutType, MFAttributesClsid.MF_MT_FRAME_SIZE, videoWidth, videoHeight);
            else return hr;

            // Задаём FPS видео
            if (Succeeded(hr))
                hr = MFExtern.MFSetAttributeRatio(imfVideoOutType, MFAttributesClsid.MF_MT_FRAME_RATE, VIDEO_FPS, 1);
            else return hr;

            // Устанавливаем баланс между количеством пикселей по ширине и высоте 
            // Без искажяний при пересчете коэффициентов
            if (Succeeded(hr))
                hr = MFExtern.MFSetAttributeRatio(imfVideoOutType, MFAttributesClsid.MF_MT_PIXEL_ASPECT_RATIO, 1, 1);
            else return hr;

            // Добавляем выходной поток
            if (Succeeded(hr))
                hr = sinkWriter.AddStream(imfVideoOutType, out streamIndex);
            else return hr;



            // Задаём входной формат видео (BGRA)
            if (Succeeded(hr))
                hr = MFExtern.MFCreateMediaType(out imfVideoInType);
            else return hr;

            // Для атрибута задаём GUID среды видео
            if (Succeeded(hr))
                hr = imfVideoInType.SetGUID(MFAttributesClsid.MF_MT_MAJOR_TYPE, MFMediaType.Video);
            else return hr;

            // Задаем формат входных кадров (BGRA)
            if (Succeeded(hr))
                hr = imfVideoInType.SetGUID(MFAttributesClsid.MF_MT_SUBTYPE, InputMediaType);
            else return hr;

            // Прогрессивная развёртка
            if (Succeeded(hr))
                hr = imfVideoInType.SetUINT32(MFAttributesClsid.MF_MT_INTERLACE_MODE, 2);
            else return hr;

            // Input and output size must be equal; the sink writer has no scaling step configured
            // here.
            if (Succeeded(hr))
                hr = MFExtern.MFSetAttributeSize(imfVideoInType, MFAttributesClsid.MF_MT_FRAME_SIZE, videoWidth, videoHeight);
            else return hr;

            // Задаем FPS видео
            if (Succeeded(hr))
                hr = MFExtern.MFSetAttributeRatio(imfVideoInType, MFAttributesClsid.MF_MT_FRAME_RATE, VIDEO_FPS, 1);
            else return hr;

            // Задаем отношение пикселей по ширине и высоте (1:1)
            if (Succeeded(hr))
                hr = MFExtern.MFSetAttributeRatio(imfVideoInType, MFAttributesClsid.MF_MT_PIXEL_ASPECT_RATIO, 1, 1);
            else return hr;

            // Регистрируем входной тип (что кодер энкодит — BGRA).
            if (Succeeded(hr))
                hr = sinkWriter.SetInputMediaType(streamIndex, imfVideoInType, null);
            else return hr;

            // Начинаем запись файла видео
            if (Succeeded(hr))
                hr = sinkWriter.BeginWriting();
            else return hr;

            COMBase.SafeRelease(imfVideoInType);
            COMBase.SafeRelease(imfVideoOutType);
            return hr;
        }


        /// <summary>
        /// Преобразует кадр в sample и подаёт в sink writer.
        /// </summary>
        private HResult WriteFrame(Bitmap Image)
        {
            // Если не было вызова Start(), запись производить нельзя.
            if (!HasStarted)
                return ERROR_NOT_STARTED;

            IMFSample videoSample = null;
            IMFMediaBuffer buffer = null;

            IntPtr pData = IntPtr.Zero;
            HResult hr = MFExtern.MFCreateMemoryBuffer(frameSizeBytes, out buffer);
            if (!Succeeded(hr))
                return hr;

            // Блокируем кадр в памяти для манипуляций (минимизация издержек)
            Rectangle BitmapRect = new Rectangle(0, 0, Image.Width, Image.Height);
            System.Drawing.Imaging.BitmapData BitmapLocked = null;
            byte[] videoFrameBuffer;
            try
            {
                // Forces 32bpp ARGB, which in memory is BGRA byte order and matches the RGB32
                // input type.
                BitmapLocked = Image.LockBits(BitmapRect, System.Drawing.Imaging.ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // Assumes Stride equals Width x 4; the copy below takes the same packed size.
                videoFrameBuffer = new byte[BitmapLocked.Width * BYTES_PER_PIXEL * BitmapLocked.Height];

                Marshal.Copy(BitmapLocked.Scan0, videoFrameBuffer, 0, BitmapLocked.Width * BYTES_PER_PIXEL * BitmapLocked.Height);
                // Unlock is skipped if the copy throws; the frame is then reported with
                // ERROR_FRAME_LOCK.
                Image.UnlockBits(BitmapLocked);
            }
            catch (Exception)
            {
                // Отправляем ошибку при блокировке кадра в памяти
                Succeeded(ERROR_FRAME_LOCK);
                return ERROR_FRAME_LOCK;
            }

            // Reverses row order using Stride as the row length: GDI+ rows run top-down, while
            // RGB32 in Media Foundation is read bottom-up, so without the flip the video comes out
            // upside down.
            videoFrameBuffer = FlipRows(videoFrameBuffer, BitmapLocked.Stride, BitmapLocked.Height);

            // Блокируем буфер IMF для прямой записи и устанавливаем указатель pData в начало буфера
            if (Succeeded(hr))
                hr = buffer.Lock(out pData, out _, out _);
            else return hr;

            // Копируем наш кадр в буфер IMF (строка за строкой с учетом Stride)
            if (Succeeded(hr))
            {
                GCHandle bitmapHandle = GCHandle.Alloc(videoFrameBuffer, GCHandleType.Pinned);
                // Source and destination pitch are both Width x 4, so rows are copied packed with
                // no padding.
                hr = MFExtern.MFCopyImage(pData, BitmapLocked.Width * BYTES_PER_PIXEL, bitmapHandle.AddrOfPinnedObject(), BitmapLocked.Width * BYTES_PER_PIXEL, BitmapLocked.Width * BYTES_PER_PIXEL, BitmapLocked.Height);
                // The pin is held only for the copy, so the GC can move the array again right
                // after.
                bitmapHandle.Free();
            }
            else return hr;

            // Разблокируем буфер
            if (Succeeded(hr))
                hr = buffer.Unlock();
            else return hr;

            // Устанавливаем точное количество байтов в буфере
            if (Succeeded(hr))
                hr = buffer.SetCurrentLength(frameSizeBytes);
            else return hr;

            // Создаем sample и добавляем в него буфер с данными
            if (Succeeded(hr))
                hr = MFExtern.MFCreateSample(out videoSample);
            else return hr;

            if (Succeeded(hr))
                hr = videoSample.AddBuffer(buffer);
            else return hr;

            // Устанавливаем временную метку (Frames / VIDEO_FPS = время в секундах)
            if (Succeeded(hr))
                hr = videoSample.SetSampleTime(TICKS_PER_SECOND * (frames) / VIDEO_FPS);
            else return hr;

            // Устанавливаем длительность кадра (10000000 / VIDEO_FPS = 333333 тика = 1/30 с)
            if (Succeeded(hr))
                hr = videoSample.SetSampleDuration(VIDEO_FRAME_DURATION);
            else return hr;

            // Отправляем sample в Media Foundation
            if (Succeeded(hr))
                hr = sinkWriter.WriteSample(streamIndex, videoSample);
            else return hr;

            // Прибавляем количество кадров при чистой записи
            if (Succeeded(hr))
                // Добавляем учёт кадра в файл.
                frames++;
            else return hr;

            COMBase.SafeRelease(videoSample);
            COMBase.SafeRelease(buffer);
            return hr;
        }

        private bool Succeeded(HResult hr)
        {
            // Negative HRESULTs are failures; this both tests the code and reports the first error
            // to the UI once.
            if((int)hr < 0)
            {
                if (!MessageShowned)
                {
                    // Posted to the UI dispatcher because this runs on the encoder thread.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        UWindow_MessageBox.Show(false, LocalizationResource.Video_Capt_Error + hr.ToString());
                    }));

                    MessageShowned = true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Row swap over width x height bytes: each row h takes source row height - 1 - h, one byte
        /// at a time.
        /// </summary>
        public byte[] FlipRows(byte[]bytearray, int width, int height)
        {
            byte[] destbase = new byte[bytearray.Length];
            for(int h = 0; h < height; h++)
            {
                for(int w = 0;w< width; w++)
                {
                    destbase[h * width + w] = bytearray[(height - 1 - h) * width + w];
                }
            }
            return destbase;
        }

        public void Dispose()
        {
            if (!disposedValue)
            {
                // Остановливает энкодер иначе таск перегружает процессор, хоть и имеет ThrowIfCancellationRequested
                if (HasStarted)
                    Stop();

                disposedValue = true;
            }
        }
    }
}
