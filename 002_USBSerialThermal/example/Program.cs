// Example: the camera library joined to a stand-in camera (stubs/ThermalCamera) that shows a given
// 216x152 grey picture (binary PGM) with given min/max temperatures.
// dotnet run --project 002_USBSerialThermal/example -- [--wifi] picture.pgm MIN MAX
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ThermalCamera;
using USBSerialThermal;

bool wifi = args.Contains("--wifi");
var rest = args.Where(a => a != "--wifi").ToArray();
var c = CultureInfo.InvariantCulture;
// The flag may stand anywhere among the arguments, and the invariant culture makes "36.5" parse
// under any locale. Anything but exactly three remaining arguments ends with the usage line.
if (rest.Length != 3 || !float.TryParse(rest[1], NumberStyles.Float, c, out float min)
    || !float.TryParse(rest[2], NumberStyles.Float, c, out float max))
{
    Console.Error.WriteLine("Usage: [--wifi] picture.pgm MIN MAX");
    return 2;
}
byte[] picture;
try
{
    picture = ReadPgm(rest[0]);
}
catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is FormatException)
{
    Console.Error.WriteLine($"Cannot read '{rest[0]}': {ex.Message}");
    return 1;
}

IDisposable camera;
IUSBSerialThermal thermal;
if (wifi)
{
    var wifiCamera = new TWiFiCamera(picture, min, max);
    camera = wifiCamera;
    thermal = new TWiFiSerialThermal(TWiFiCamera.Host, wifiCamera.Port);
}
else
{
    var serialCamera = new TSerialCamera(picture, min, max);
    camera = serialCamera;
    thermal = new TUSBSerialThermal(serialCamera);
}

int frames = 0;
var done = new ManualResetEventSlim();
thermal.OnFrameCaptured += (data, width, height, _) =>
{
    // Frames that come before any min/max message, and all frames after the third, are ignored,
    // though the handler keeps being raised until Stop.
    if (frames >= 3 || !thermal.IsGotThermalMinMaxData)
        return;
    // One byte out of every four is taken, starting at byte 0: for 216x152 that reads 32832
    // values, the last at index 131324.
    var grey = Enumerable.Range(0, width * height).Select(i => data[i * 4]).ToArray();
    var (tMin, tMax) = (thermal.ThermalData_Min, thermal.ThermalData_Max);
    Console.WriteLine(string.Format(c, "frame {0}: {1}x{2}, grey min {3} max {4} mean {5:F1}; " +
        "temperature min {6} at ({7},{8}), max {9} at ({10},{11})", ++frames, width, height, grey.Min(), grey.Max(),
        grey.Average(b => b), tMin.Temperature, tMin.X, tMin.Y, tMax.Temperature, tMax.X, tMax.Y));
    if (frames == 3)
        done.Set();
};
thermal.Start();
int result = 0;
if (!done.Wait(TimeSpan.FromSeconds(20)))
{
    Console.Error.WriteLine("No frames from the camera.");
    result = 1;
}
else
{
    // Result blocks until the config request completes. A non-null config is printed as every
    // public property with its value, read by reflection.
    var config = thermal.GetThermalConfigAsync().Result;
    Console.WriteLine(config == null ? "No config from the camera." : "config: " + string.Join(", ",
        config.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(config))));
}
thermal.Stop();
thermal.Dispose();
camera.Dispose();
return result;

// A binary PGM (P5) with 8-bit values, 216x152.
static byte[] ReadPgm(string path)
{
    var bytes = File.ReadAllBytes(path);
    int pos = 0;
    // Returns the next whitespace-separated token and leaves pos just past the whitespace byte
    // that ended it. A '#' that starts a token skips to the end of the line.
    string Token()
    {
        var token = new StringBuilder();
        while (pos < bytes.Length)
        {
            char ch = (char)bytes[pos++];
            if (ch == '#' && token.Length == 0)
                while (pos < bytes.Length && bytes[pos++] != '\n') { }
            else if (char.IsWhiteSpace(ch))
            {
                if (token.Length > 0)
                    return token.ToString();
            }
            else
                token.Append(ch);
        }
        return token.ToString();
    }
    if (Token() != "P5")
        throw new FormatException("not a binary PGM (P5)");
    if (!int.TryParse(Token(), out int width) || !int.TryParse(Token(), out int height) || Token() != "255")
        throw new FormatException("bad PGM header");
    if (width != TCameraDevice.Width || height != TCameraDevice.Height)
        throw new FormatException($"the picture is {width}x{height}, the camera's is {TCameraDevice.Width}x{TCameraDevice.Height}");
    // pos now points past the single whitespace after "255", where the pixels start: for "P5\n216
    // 152\n255\n" that is byte 15. Bytes beyond width*height are ignored.
    if (bytes.Length - pos < width * height)
        throw new FormatException("the picture is cut short");
    return bytes.Skip(pos).Take(width * height).ToArray();
}
