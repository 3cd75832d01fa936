/*
 * Checks that RotateImage90R turns a row-major byte image a quarter turn clockwise, swapping its
 * width and height.
 */
using USBSerialThermal.Encoding;
using Xunit;

namespace USBSerialThermal.Tests
{
    public class ImageProcessingTests
    {
        [Fact]
        public void RotateImage90R_TurnsClockwise()
        {
            // 3 wide, 2 tall: 1 2 3 / 4 5 6 turns into 2 wide, 3 tall: 4 1 / 5 2 / 6 3.
            Assert.Equal(new byte[] { 4, 1, 5, 2, 6, 3 }, TThermalImageProcessing.RotateImage90R(new byte[] { 1, 2, 3, 4, 5, 6 }, 3, 2));
        }
    }
}
