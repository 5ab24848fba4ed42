using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelraRio.Devices.Tests
{
    /// <summary>
    /// A folder of device files that the cfgmgr32 stand-in lists as present: plugging in a device
    /// makes its file, pulling it out deletes it.
    /// </summary>
    internal sealed class DeviceFolder : IDisposable
    {
        public const string Col01 = "hid#vid_6615&pid_0c20&col01#7&1a2b3c4&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        public const string Col04 = "hid#vid_6615&pid_0c20&col04#7&1a2b3c4&0&0003#{4d1e55b2-f16f-11cf-88cb-001111000030}";

        private readonly string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hid-" + Guid.NewGuid().ToString("N"));

        public DeviceFolder()
        {
            Directory.CreateDirectory(this.folder);
            setenv("HID_DEVICE_DIR", this.folder, 1);
        }

        public string PathOf(string name)
        {
            return System.IO.Path.Combine(this.folder, name);
        }

        /// <summary>
        /// Plugs a device in whole: its file is written aside and then moved in.
        /// </summary>
        public void Plug(string name, params byte[] reports)
        {
            var staging = this.PathOf("." + name);
            File.WriteAllBytes(staging, reports);
            File.Move(staging, this.PathOf(name));
        }

        public void Pull(string name)
        {
            File.Delete(this.PathOf(name));
        }

        public static void WaitUntil(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 10000));
        }

        public void Dispose()
        {
            setenv("HID_DEVICE_DIR", "", 1);
            Directory.Delete(this.folder, true);
        }

        // .NET's own environment does not reach the native stand-ins' getenv.
        [DllImport("libc.so.6")]
        private static extern int setenv(string name, string value, int overwrite);
    }

    /// <summary>
    /// What the test's add-ins saw.
    /// </summary>
    internal static class Recorder
    {
        public static readonly List<string> Initialized = new List<string>();
        public static readonly List<string> Disposed = new List<string>();
        public static readonly List<string> Tools = new List<string>();

        public static void Clear()
        {
            lock (Tools)
            {
                Initialized.Clear();
                Disposed.Clear();
                Tools.Clear();
            }
        }

        public static void Add(List<string> log, string entry)
        {
            lock (Tools)
            {
                log.Add(entry);
            }
        }
    }
}
