/*
 * Plugs two device files into the watched folder and checks the results. The device service opens
 * each device. The pencase service reports Col04's pen-tray reports as key changes. Only the red
 * tool's press and release reach the test's red processor. Pulling the files must close both
 * devices.
 */
using System.Collections.Concurrent;
using System.Linq;
using BelraRio.Devices.Example;
using Xunit;

namespace BelraRio.Devices.Tests
{
    public class PencaseTests
    {
        [Fact]
        public void PluggedDevicesOpenReportThePenTrayAndCloseWhenPulled()
        {
            using (var folder = new DeviceFolder())
            {
                Recorder.Clear();
                var app = new AppService();
                app.Initialize();
                var service = app.GetService<IDeviceService>();
                var created = new ConcurrentQueue<IDevice>();
                service.DeviceCreated += (s, e) => created.Enqueue(e.Device);
                var changes = new ConcurrentQueue<string>();
                service.GetService<IPencaseService>().Changed += (s, e) => changes.Enqueue(e.Key + (e.IsPressed ? " pressed" : " released"));

                // Col01 is plugged with no reports, so all three changes come from Col04's bytes.
                folder.Plug(DeviceFolder.Col01);
                // Red, then Red and Blue, then nothing held down.
                folder.Plug(DeviceFolder.Col04, 4, 0x04, 0, 4, 0x06, 0, 4, 0, 0);

                DeviceFolder.WaitUntil(() => changes.Count == 3);
                // Releasing both keys comes as one change naming both, while RedProcessor, which
                // supports only Red, logs one press and one release.
                Assert.Equal(new[] { "Red pressed", "Blue pressed", "Blue, Red released" }, changes);
                Assert.Equal(new[] { "Press Red", "Release Red" }, Recorder.Tools);
                Assert.Equal(2, created.Count);
                Assert.All(created, d => Assert.True(d.IsOpened));

                folder.Pull(DeviceFolder.Col01);
                folder.Pull(DeviceFolder.Col04);
                DeviceFolder.WaitUntil(() => created.All(d => !d.IsOpened));
                app.Dispose();
            }
        }
    }
}
