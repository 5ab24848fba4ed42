/*
 * Checks that registration needs a present device. With none plugged, setting fails and getting
 * returns null. Once a plugged device has raised Updated, the serial number and key written
 * through the notify service are read back unchanged.
 */
using System.Threading;
using BelraRio.Devices.Example;
using Xunit;

namespace BelraRio.Devices.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void RegisterInformationIsWrittenToAndReadFromThePresentDevice()
        {
            using (var folder = new DeviceFolder())
            {
                var app = new AppService();
                app.Initialize();
                var notify = app.GetService<IDeviceService>().GetService<IDeviceNotifyService>();
                var information = new RegisterInformation("RB-0001", "KEY-0001");
                Assert.False(notify.SetRegisterInformation(information));
                Assert.Null(notify.GetRegisterInformation());

                var updates = 0;
                notify.Updated += (s, e) => Interlocked.Increment(ref updates);
                folder.Plug(DeviceFolder.Col01);
                // Waiting for the update makes sure the notify service has found the device before
                // the information is written.
                DeviceFolder.WaitUntil(() => updates == 1);
                Assert.True(notify.SetRegisterInformation(information));
                var read = notify.GetRegisterInformation();
                Assert.Equal("RB-0001", read.SerialNumber);
                Assert.Equal("KEY-0001", read.Key);
                app.Dispose();
            }
        }
    }
}
