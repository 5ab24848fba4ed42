using System;
using System.Reflection;

namespace BelraRio.Devices.Example
{
    /// <summary>
    /// Loads the plug-in, starts its work services and licence providers, prints what they
    /// report, and disposes them when standard input ends or Enter is pressed.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Assembly.Load("BelraRio.Devices");

            using (var app = new AppService())
            {
                var devices = app.GetService<IDeviceService>();
                devices.DeviceCreated += (s, e) => Console.WriteLine("Device created: {0}", e.Device == null ? null : e.Device.Path);
                app.Initialize();
                devices.GetService<IPencaseService>().Changed += (s, e) => Console.WriteLine("Pen tray: {0} {1}", e.Key, e.IsPressed ? "pressed" : "released");

                using (new CertificationService(app, Console.Out))
                {
                    Console.WriteLine("Running; press Enter to stop.");
                    Console.ReadLine();
                }
            }
        }
    }
}
