using System;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace BelraRio.Devices
{
    /// <summary>
    /// The whiteboard's pen tray collection (col04). While it is open it reads input reports of
    /// three bytes: the report ID (4), then the PencaseTools bits of the keys held down, low byte
    /// first. Reading ends on Close or at the end of the file; a read that waits on a FIFO ends
    /// with its next report, which is then dropped.
    /// </summary>
    internal class PencaseDevice : HidDevice, IPencaseDevice
    {
        public const int ReportSize = 3;

        public event EventHandler<PencaseEventArgs> Changed;

        public override void Open()
        {
            base.Open();
            var handle = this.Handle;
            new Thread(() => this.Read(handle)) { IsBackground = true }.Start();
        }

        private void Read(SafeFileHandle handle)
        {
            var report = new byte[ReportSize];
            var held = PencaseTools.None;
            var stream = new FileStream(handle, FileAccess.Read, 0);
            try
            {
                while (this.Handle == handle)
                {
                    for (int filled = 0; filled < ReportSize; )
                    {
                        int n = stream.Read(report, filled, ReportSize - filled);
                        if (n == 0)
                        {
                            return;
                        }
                        filled += n;
                    }
                    if (this.Handle != handle)
                    {
                        return;
                    }
                    var tools = (PencaseTools)(report[1] | report[2] << 8);
                    var pressed = tools & ~held;
                    var released = held & ~tools;
                    held = tools;
                    if (pressed != PencaseTools.None)
                    {
                        this.Changed?.Invoke(this, new PencaseEventArgs(pressed, true));
                    }
                    if (released != PencaseTools.None)
                    {
                        this.Changed?.Invoke(this, new PencaseEventArgs(released, false));
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
