// Stand-in for MediaFoundation.Net (Windows' Media Foundation), which no registry here serves.
// The OS's H.264/MP4 writer is not rebuilt: media types only keep their attributes, buffers are
// real memory, and the sink writer writes the bytes of each sample it is given, one after another,
// to the file it was made for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using MediaFoundation.Misc;
using MediaFoundation.ReadWrite;

namespace MediaFoundation
{
    public enum HResult
    {
        S_OK = 0,
        E_FAIL = unchecked((int)0x80004005),
        MF_E_NOT_INITIALIZED = unchecked((int)0xC00D36B6),
    }

    public enum MFStartup
    {
        Full = 0,
    }

    public static class MFMediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
        public static readonly Guid RGB32 = new Guid("00000016-0000-0010-8000-00aa00389b71");
        public static readonly Guid H264 = new Guid("34363248-0000-0010-8000-00aa00389b71");
    }

    public static class MFAttributesClsid
    {
        public static readonly Guid MF_READWRITE_ENABLE_HARDWARE_TRANSFORMS = new Guid("a634a91c-822b-41b9-a494-4de4643612b0");
        public static readonly Guid MF_LOW_LATENCY = new Guid("9c27891a-ed7a-40e1-88e8-b22727a024ee");
        public static readonly Guid MF_MT_MAJOR_TYPE = new Guid("48eba18e-f8c9-4687-bf11-0a74c9f96a8f");
        public static readonly Guid MF_MT_SUBTYPE = new Guid("f7e34c9a-42e8-4714-b74b-cb29d72c35e5");
        public static readonly Guid MF_MT_AVG_BITRATE = new Guid("20332624-fb0d-4d9e-bd0d-cbf6786c102e");
        public static readonly Guid MF_MT_INTERLACE_MODE = new Guid("e2724bb8-e676-4806-b4b2-a8d6efb44ccd");
        public static readonly Guid MF_MT_FRAME_SIZE = new Guid("1652c33d-d6b2-4012-b834-72030849a37d");
        public static readonly Guid MF_MT_FRAME_RATE = new Guid("c459a2e8-3d2c-4e44-b132-fee5156c7bb0");
        public static readonly Guid MF_MT_PIXEL_ASPECT_RATIO = new Guid("c6376a1e-8d0a-4027-be45-6d9a0ad39bb6");
    }

    public interface IMFAttributes
    {
        HResult SetUINT32(Guid key, int value);
        HResult SetGUID(Guid key, Guid value);
    }

    public interface IMFMediaType : IMFAttributes
    {
    }

    public interface IMFMediaBuffer
    {
        HResult Lock(out IntPtr buffer, out int maxLength, out int currentLength);
        HResult Unlock();
        HResult SetCurrentLength(int length);
    }

    public interface IMFSample
    {
        HResult AddBuffer(IMFMediaBuffer buffer);
        HResult SetSampleTime(long time);
        HResult SetSampleDuration(long duration);
    }

    public static class MFExtern
    {
        private static int started;

        public static HResult MFStartup(int version, MFStartup flags)
        {
            started++;
            return HResult.S_OK;
        }

        public static HResult MFShutdown()
        {
            started--;
            return HResult.S_OK;
        }

        public static HResult MFCreateAttributes(out IMFAttributes attributes, int initialSize)
        {
            attributes = new TAttributes();
            return HResult.S_OK;
        }

        public static HResult MFCreateMediaType(out IMFMediaType mediaType)
        {
            mediaType = new TAttributes();
            return HResult.S_OK;
        }

        /// <summary>Width and height packed in one 64-bit attribute, as Media Foundation keeps them.</summary>
        public static HResult MFSetAttributeSize(IMFAttributes attributes, Guid key, int width, int height) =>
            ((TAttributes)attributes).Set(key, ((long)width << 32) | (uint)height);

        public static HResult MFSetAttributeRatio(IMFAttributes attributes, Guid key, int numerator, int denominator) =>
            ((TAttributes)attributes).Set(key, ((long)numerator << 32) | (uint)denominator);

        public static HResult MFCreateSinkWriterFromURL(string url, object byteStream, IMFAttributes attributes, out IMFSinkWriter sinkWriter)
        {
            sinkWriter = null;
            if (started <= 0)
                return HResult.MF_E_NOT_INITIALIZED;
            if (string.IsNullOrEmpty(url))
                return HResult.E_FAIL;
            sinkWriter = new TSinkWriter(url);
            return HResult.S_OK;
        }

        public static HResult MFCreateMemoryBuffer(int maxLength, out IMFMediaBuffer buffer)
        {
            buffer = new TMemoryBuffer(maxLength);
            return HResult.S_OK;
        }

        public static HResult MFCreateSample(out IMFSample sample)
        {
            sample = new TSample();
            return HResult.S_OK;
        }

        /// <summary>Copies lines bytes wide from one image to another, each with its own pitch.</summary>
        public static HResult MFCopyImage(IntPtr dest, int destStride, IntPtr src, int srcStride, int widthInBytes, int lines)
        {
            var line = new byte[widthInBytes];
            for (int y = 0; y < lines; y++)
            {
                Marshal.Copy(src + y * srcStride, line, 0, widthInBytes);
                Marshal.Copy(line, 0, dest + y * destStride, widthInBytes);
            }
            return HResult.S_OK;
        }
    }

    internal class TAttributes : IMFMediaType
    {
        private readonly Dictionary<Guid, object> values = new Dictionary<Guid, object>();

        public HResult Set(Guid key, object value)
        {
            values[key] = value;
            return HResult.S_OK;
        }

        public HResult SetUINT32(Guid key, int value) => Set(key, value);
        public HResult SetGUID(Guid key, Guid value) => Set(key, value);
    }

    internal class TMemoryBuffer : IMFMediaBuffer, IDisposable
    {
        private readonly int maxLength;
        private int currentLength;
        private IntPtr memory;

        public TMemoryBuffer(int maxLength)
        {
            this.maxLength = maxLength;
            memory = Marshal.AllocHGlobal(maxLength);
        }

        public HResult Lock(out IntPtr buffer, out int maxLength, out int currentLength)
        {
            buffer = memory;
            maxLength = this.maxLength;
            currentLength = this.currentLength;
            return HResult.S_OK;
        }

        public HResult Unlock() => HResult.S_OK;

        public HResult SetCurrentLength(int length)
        {
            if (length < 0 || length > maxLength)
                return HResult.E_FAIL;
            currentLength = length;
            return HResult.S_OK;
        }

        public byte[] ToArray()
        {
            var data = new byte[currentLength];
            Marshal.Copy(memory, data, 0, currentLength);
            return data;
        }

        public void Dispose()
        {
            if (memory != IntPtr.Zero)
                Marshal.FreeHGlobal(memory);
            memory = IntPtr.Zero;
        }
    }

    internal class TSample : IMFSample
    {
        public readonly List<TMemoryBuffer> Buffers = new List<TMemoryBuffer>();

        public HResult AddBuffer(IMFMediaBuffer buffer)
        {
            Buffers.Add((TMemoryBuffer)buffer);
            return HResult.S_OK;
        }

        /// <summary>
        /// Sample time and duration are dropped in this stub, while Media Foundation stores them on
        /// the sample and the sink writer uses them to time the output.
        /// </summary>
        public HResult SetSampleTime(long time) => HResult.S_OK;
        public HResult SetSampleDuration(long duration) => HResult.S_OK;
    }
}

namespace MediaFoundation.Misc
{
    public static class COMBase
    {
        /// <summary>Frees what the object holds; COM reference counting is not rebuilt.</summary>
        public static void SafeRelease(object o)
        {
            (o as IDisposable)?.Dispose();
        }
    }
}

namespace MediaFoundation.ReadWrite
{
    public interface IMFSinkWriter
    {
        HResult AddStream(IMFMediaType targetMediaType, out int streamIndex);
        HResult SetInputMediaType(int streamIndex, IMFMediaType inputMediaType, IMFAttributes encodingParameters);
        HResult BeginWriting();
        HResult WriteSample(int streamIndex, IMFSample sample);
        HResult Finalize_();
    }

    internal class TSinkWriter : IMFSinkWriter, IDisposable
    {
        private readonly string url;
        private readonly List<IMFMediaType> streams = new List<IMFMediaType>();
        private FileStream file;

        public TSinkWriter(string url)
        {
            this.url = url;
        }

        public HResult AddStream(IMFMediaType targetMediaType, out int streamIndex)
        {
            streams.Add(targetMediaType);
            streamIndex = streams.Count - 1;
            return HResult.S_OK;
        }

        /// <summary>
        /// Only the stream index is checked here. Media Foundation also fails when it finds no
        /// conversion from the input type to the stream's target type.
        /// </summary>
        public HResult SetInputMediaType(int streamIndex, IMFMediaType inputMediaType, IMFAttributes encodingParameters) =>
            streamIndex >= 0 && streamIndex < streams.Count ? HResult.S_OK : HResult.E_FAIL;

        public HResult BeginWriting()
        {
            try
            {
                file = new FileStream(url, FileMode.Create, FileAccess.Write);
                return HResult.S_OK;
            }
            catch (Exception)
            {
                return HResult.E_FAIL;
            }
        }

        /// <summary>
        /// The buffers' bytes are written as they are, with no encoding and no container. Media
        /// Foundation instead encodes each sample to the stream's target type and muxes it into the
        /// file.
        /// </summary>
        public HResult WriteSample(int streamIndex, IMFSample sample)
        {
            if (file == null || streamIndex < 0 || streamIndex >= streams.Count)
                return HResult.E_FAIL;
            foreach (var buffer in ((TSample)sample).Buffers)
            {
                var data = buffer.ToArray();
                file.Write(data, 0, data.Length);
            }
            return HResult.S_OK;
        }

        public HResult Finalize_()
        {
            file?.Dispose();
            file = null;
            return HResult.S_OK;
        }

        public void Dispose() => Finalize_();
    }
}
