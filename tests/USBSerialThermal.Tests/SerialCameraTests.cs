/*
 * Tests that drive TUSBSerialThermal against a TSerialCamera through CameraSession, checking what
 * reaches the app and what reaches the camera. Each test first waits for one frame, so the link is
 * up before it acts, and disposes the session at the end, which stops the library.
 */
using System.Linq;
using System.Threading.Tasks;
using ThermalCamera;
using USBSerialThermal.Structs;
using Xunit;

namespace USBSerialThermal.Tests
{
    public class SerialCameraTests
    {
        [Fact]
        public void Connect_HandsOnTheDecodedPicture()
        {
            using var session = CameraSession.Serial(out _);
            var frame = session.NextFrame();
            Assert.Equal(0, CameraSession.Differences(frame, CameraSession.Picture()));
            Assert.True(session.Thermal.IsStart);
            // One connect, counted by the session's OnConnect handler, before any further action.
            Assert.Equal(1, session.Connects);
        }

        [Fact]
        public void EveryCompressionMode_GivesBackThePicture()
        {
            using var session = CameraSession.Serial(out var camera);
            // The first frame comes in the default mode. Waiting for it ensures the connection is
            // up before the first switch.
            session.NextFrame();
            var picture = CameraSession.Picture();
            foreach (var mode in new[] { EThermalCompressionMethod.LineR1, EThermalCompressionMethod.Quadratic,
                EThermalCompressionMethod.LineR7, EThermalCompressionMethod.TileU1, EThermalCompressionMethod.TileU2,
                EThermalCompressionMethod.CLR_LL, EThermalCompressionMethod.None })
            {
                session.Thermal.SET_COMPRESSION_METHOD(mode);
                // SET_COMPRESSION_METHOD returns before the camera has switched, so the test polls
                // the camera's mode.
                CameraSession.Wait(() => camera.Device.Mode == mode, mode.ToString());
                // Skipping two frames passes over any frame that was already on its way in the
                // previous mode.
                int differences = CameraSession.Differences(session.NextFrame(skip: 2), picture);
                // Quadratic frames are sent at half size: only the column or row before each block edge blurs.
                Assert.True(mode == EThermalCompressionMethod.Quadratic ? differences <= 3 * 152 + 3 * 216 : differences == 0,
                    $"{mode}: {differences} pixels differ");
            }
        }

        [Fact]
        public void MinMaxTemperatures_AreHandedOn()
        {
            using var session = CameraSession.Serial(out _);
            (float Temperature, int X, int Y) min = default, max = default;
            // The handler keeps only the latest min/max pair reported by the library.
            session.Thermal.OnTemperatureData += (a, b) => { min = a; max = b; };
            // The check on max.Temperature waits until the handler has run, since the default
            // tuple holds 0.
            CameraSession.Wait(() => session.Thermal.IsGotThermalMinMaxData && max.Temperature != 0, "temperatures");
            Assert.Equal((CameraSession.MinTemp, 0, 0), min);
            // The brightest pixel is at (162, 0), where 162 / 54 = 3 gives grey level 85 * 3 =
            // 255. The camera was built with MaxTemp for that level.
            Assert.Equal((CameraSession.MaxTemp, 162, 0), max);
            Assert.Equal(max, session.Thermal.ThermalData_Max);
        }

        [Fact]
        public async Task Config_IsReadAndWritten()
        {
            using var session = CameraSession.Serial(out var camera);
            session.NextFrame();
            var thermal = (TUSBSerialThermal)session.Thermal;
            var read = await thermal.GetThermalConfigAsync();
            // The read config must match the camera's own config field for field.
            Assert.Equal(camera.Device.Config.ToString(), read.ToString());

            read.TPD_PROP_TA = 302;
            read.TPD_PROP_TAU = 14000;
            // After writing, the camera must hold exactly the config that was sent.
            Assert.True(await thermal.SetThermalConfigAsync(read));
            Assert.Equal(read.ToString(), camera.Device.Config.ToString());
            // The camera reports its properties back; TAU must not be taken for TA.
            CameraSession.Wait(() => thermal.TPD_PROP_TAU != null, "TPD_PROP_TAU");
            // TA and TAU were both changed, to different values, so a mix-up between them would
            // fail one of these checks.
            Assert.Equal(302, thermal.TPD_PROP_TA);
            Assert.Equal(14000, thermal.TPD_PROP_TAU);
        }

        [Fact]
        public async Task ShutterAndRecalibration_ReachTheCamera()
        {
            using var session = CameraSession.Serial(out var camera);
            session.NextFrame();
            session.Thermal.CALL_SHUTTER_EVENT();
            // CALL_SHUTTER_EVENT is not awaited, so the test polls the camera's shutter counter.
            CameraSession.Wait(() => camera.Device.ShutterCount == 1, "shutter");

            Assert.True(await session.Thermal.RECAL_ONE_POINT(25));
            // Recalibration holds the temperatures of the last request. One-point gives one value
            // and two-point gives two.
            Assert.Equal(new[] { 25 }, camera.Device.Recalibration);
            Assert.True(await session.Thermal.RECAL_TWO_POINT(25, 35));
            Assert.Equal(new[] { 25, 35 }, camera.Device.Recalibration);
        }

        [Fact]
        public async Task Recalibration_OutOfRange_IsNotSent()
        {
            using var session = CameraSession.Serial(out var camera);
            session.NextFrame();
            // A value the library refuses yields null rather than true or false.
            Assert.Null(await session.Thermal.RECAL_ONE_POINT(-1));
            Assert.Null(await session.Thermal.RECAL_TWO_POINT(25, 10000));
            // The camera's Recalibration is still null, so neither refused request was sent.
            Assert.Null(camera.Device.Recalibration);
        }

        [Fact]
        public void PauseAndResume_StopAndRestartTheFrames()
        {
            using var session = CameraSession.Serial(out var camera);
            session.NextFrame();
            session.Thermal.Pause();
            CameraSession.Wait(() => camera.Device.IsPaused, "pause");
            // The first sleep lets frames already in flight land before the count is taken. The
            // second shows that no new frames arrive while paused.
            System.Threading.Thread.Sleep(300);
            int frames = session.Frames;
            System.Threading.Thread.Sleep(300);
            Assert.Equal(frames, session.Frames);

            session.Thermal.Resume();
            // A fresh frame after Resume shows that the stream restarted.
            session.NextFrame();
        }

        [Fact]
        public void AfterTheCameraSaysReadyAgain_StartReconnects()
        {
            using var session = CameraSession.Serial(out _);
            session.NextFrame();
            session.Thermal.Stop();
            // Stop must raise OnDisconnect exactly once and clear IsStart.
            CameraSession.Wait(() => session.Disconnects == 1 && !session.Thermal.IsStart, "disconnect");

            session.Thermal.Start();
            // Start on the same session connects again, so the connect count reaches 2.
            CameraSession.Wait(() => session.Connects == 2, "second connect");
            session.NextFrame();
        }
    }
}
