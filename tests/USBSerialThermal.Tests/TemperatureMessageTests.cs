using ThermalCamera;
using Xunit;

namespace USBSerialThermal.Tests
{
    public class TemperatureMessageTests
    {
        /// <summary>
        /// Exposes the protected OnInternalCommand, so tests can feed camera messages to the
        /// library as text.
        /// </summary>
        private sealed class Thermal : TUSBSerialThermal
        {
            public Thermal() : base(new TSerialCamera(CameraSession.Picture(), 0, 0)) { }
            public void Says(string message) => OnInternalCommand(message);
        }

        [Fact]
        public void BadOrMissingField_IsRefused_AndTheLastValuesStay()
        {
            using var thermal = new Thermal();
            // Eight fields give min 20.5 at (1, 2) and max 40.25 at (3, 4). The last two fields
            // are not checked.
            thermal.Says("TEMP_MINMAX:20.5;40.25;1;2;3;4;0;1");
            Assert.True(thermal.IsGotThermalMinMaxData);
            Assert.Equal((40.25f, 3, 4), thermal.ThermalData_Max);

            thermal.Says("TEMP_MINMAX:20.5;4x;1;2;3;4;0;1");
            // A field that does not parse clears the min/max flag, and the stored values keep
            // those from the last good message.
            Assert.False(thermal.IsGotThermalMinMaxData);
            Assert.Equal((20.5f, 1, 2), thermal.ThermalData_Min);

            // Only seven fields, so min 21 is not taken and 20.5 stays.
            thermal.Says("TEMP_MINMAX:21;41;1;2;3;4;0");
            Assert.Equal((20.5f, 1, 2), thermal.ThermalData_Min);
        }
    }
}
