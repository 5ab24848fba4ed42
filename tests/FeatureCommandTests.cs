/*
 * Tests the feature command exchange on a device file opened directly. A blank temp file gives no
 * serial number. After a serial is written, the device refuses a get packet sent through
 * SetCommand and a set packet sent through GetCommand.
 */
using System.IO;
using Xunit;

namespace BelraRio.Devices.Tests
{
    public class FeatureCommandTests
    {
        [Fact]
        public void BlankDeviceAnswersNakAndGivesNothing()
        {
            var path = Path.GetTempFileName();
            using (var hid = DeviceHelper.OpenDevice(path, true))
            {
                Assert.Null(DeviceHelper.GetSNFromDevice(hid));
            }
            File.Delete(path);
        }

        [Fact]
        public void PacketsOfTheWrongKindAreRefused()
        {
            var path = Path.GetTempFileName();
            using (var hid = DeviceHelper.OpenDevice(path, true))
            {
                Assert.True(DeviceHelper.SetSNToDevice(hid, "RB-0001"));
                Assert.False(hid.SetCommand(DataPacket.CreateGetCommand(0x10, 0)));
                DataPacket answer;
                // The refused get also leaves its out answer null.
                Assert.False(hid.GetCommand(DataPacket.CreateSetCommand(0x10, 0), out answer));
                Assert.Null(answer);
            }
            File.Delete(path);
        }
    }
}
