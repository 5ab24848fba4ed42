/*
 * Checks what starting the application brings up: the device service, with its notify, pencase and
 * spare services initialized. CreateDevice makes a pencase device only for a known path. Disposing
 * the application disposes the component first, then the spare services in the reverse of their
 * start order.
 */
using System.Linq;
using System.Reflection;
using BelraRio.Devices.Example;
using Xunit;

namespace BelraRio.Devices.Tests
{
    public class DeviceServiceTests
    {
        [Fact]
        public void StartFindsTheServicesCreatesDevicesAndDisposesInOrder()
        {
            using (var folder = new DeviceFolder())
            {
                Recorder.Clear();
                var app = new AppService();
                app.Initialize();
                var service = app.GetService<IDeviceService>();
                Assert.Equal("WorkServices.Devices", service.GetType().GetCustomAttribute<AddInAttribute>().Name);
                Assert.True(service.GetService<IDeviceNotifyService>().IsInitialized);
                Assert.True(service.GetService<IPencaseService>().IsInitialized);
                Assert.All(service.DeviceSpareServices, s => Assert.True(s.IsInitialized));

                IDevice created = null;
                service.DeviceCreated += (s, e) => created = e.Device;
                // The Col04 path gives a pencase device and raises DeviceCreated with that same
                // object; the unknown device path below returns null.
                var device = service.CreateDevice(folder.PathOf(DeviceFolder.Col04));
                Assert.IsAssignableFrom<IPencaseDevice>(device);
                Assert.Same(device, created);
                Assert.Null(service.CreateDevice(folder.PathOf("hid#vid_046d&pid_c52b&col01#7&2b3c4d5&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}")));

                app.Dispose();
                // For example, if the spares started First then Second, the expected order is
                // Component, Second, First.
                var expected = new[] { "Component" }.Concat(Enumerable.Reverse(Recorder.Initialized));
                Assert.Equal(expected, Recorder.Disposed);
            }
        }
    }
}
