using Microsoft.Win32.SafeHandles;

namespace BelraRio.Devices
{
    /// <summary>
    /// A HID collection of the whiteboard, held open for reading and writing.
    /// </summary>
    internal class HidDevice : IDevice
    {
        public string Path { get; private set; }

        public bool IsOpened
        {
            get { return this.Handle != null; }
        }

        /// <summary>
        /// Gets the handle of the open device, or null while it is closed.
        /// </summary>
        protected SafeFileHandle Handle { get; private set; }

        public void Initialize(string path)
        {
            this.Path = path;
        }

        public virtual void Open()
        {
            this.Handle = DeviceHelper.OpenDevice(this.Path, true);
        }

        public void Close()
        {
            if (this.Handle != null)
            {
                this.Handle.Dispose();
                this.Handle = null;
            }
        }

        public void Dispose()
        {
            this.Close();
        }
    }
}
