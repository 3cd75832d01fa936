/*
 * Each test starts a TWiFiCamera built from CameraSession's picture and temperature range, then
 * points a TWiFiSerialThermal at that camera's host and port through a CameraSession. The tests
 * check that frames, minimum and maximum temperatures, configuration reads and writes, and
 * one-point recalibration reach the camera.
 */
using System.Threading.Tasks;
using ThermalCamera;
using Xunit;

namespace USBSerialThermal.Tests
{
    public class WiFiCameraTests
    {
        /// <summary>
        /// The camera is created first because the client needs its Port.
        /// </summary>
        private static CameraSession Connect(out TWiFiCamera camera)
        {
            camera = new TWiFiCamera(CameraSession.Picture(), CameraSession.MinTemp, CameraSession.MaxTemp);
            return new CameraSession(new TWiFiSerialThermal(TWiFiCamera.Host, camera.Port));
        }

        [Fact]
        public void Connect_HandsOnFramesAndTemperatures()
        {
            using var session = Connect(out var camera);
            // The camera is disposed at the end of this block, before the session is disposed at
            // the end of the method.
            using (camera)
            {
                Assert.Equal(0, CameraSession.Differences(session.NextFrame(), CameraSession.Picture()));
                Assert.Equal(1, session.Connects);
                // Min/max data arrives after the first frame, so the test polls for it instead of
                // asserting at once.
                CameraSession.Wait(() => session.Thermal.IsGotThermalMinMaxData, "temperatures");
                Assert.Equal((CameraSession.MinTemp, 0, 0), session.Thermal.ThermalData_Min);
                Assert.Equal((CameraSession.MaxTemp, 162, 0), session.Thermal.ThermalData_Max);
            }
        }

        [Fact]
        public async Task ConfigAndRecalibration_ReachTheCamera()
        {
            using var session = Connect(out var camera);
            using (camera)
            {
                // The test waits for a frame first, so the config requests travel over a link that
                // is already delivering data.
                session.NextFrame();
                var read = await session.Thermal.GetThermalConfigAsync();
                Assert.Equal(camera.Device.Config.ToString(), read.ToString());
                // A repeated request must still get an answer.
                Assert.NotNull(await session.Thermal.GetThermalConfigAsync());

                read.TPD_PROP_DISTANCE = 150;
                Assert.True(await session.Thermal.SetThermalConfigAsync(read));
                // The new value must appear in the camera's own config, not just in the returned
                // flag.
                Assert.Equal(150, camera.Device.Config.TPD_PROP_DISTANCE);

                session.Thermal.RECAL_ONE_POINT(30);
                // The request reaches the camera asynchronously, so the test polls until the
                // camera has recorded it.
                CameraSession.Wait(() => camera.Device.Recalibration != null, "recalibration");
                Assert.Equal(new[] { 30 }, camera.Device.Recalibration);
            }
        }
    }
}
