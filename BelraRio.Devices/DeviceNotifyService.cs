using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace BelraRio.Devices
{
    /// <summary>
    /// Tells of the arrival and removal of the HID devices of the registered IDs, by polling the
    /// present HID device interfaces about once a second.
    /// </summary>
    [AddIn("DeviceSpareServices.DeviceNotifyService")]
    internal class DeviceNotifyService : IDeviceNotifyService
    {
        private const int PollInterval = 1000;

        private readonly object pollLock = new object();
        private readonly List<string> registeredIDs = new List<string>();
        private string[] present = new string[0];
        private EventHandler<DeviceNotifyEventArgs> arrival;
        private EventHandler<DeviceNotifyEventArgs> removal;
        private Timer timer;
        private bool disposed;

        public bool IsInitialized { get; private set; }

        public IDeviceService Service { get; private set; }

        public bool IsEnabled { get; private set; }

        public event EventHandler Initialized;

        public event EventHandler Updated;

        /// <summary>
        /// Raised from the polling thread; once a handler is removed, no poll calls it.
        /// </summary>
        public event EventHandler<DeviceNotifyEventArgs> Arrival
        {
            add { lock (this.pollLock) { this.arrival += value; } }
            remove { lock (this.pollLock) { this.arrival -= value; } }
        }

        /// <summary>
        /// Raised from the polling thread; once a handler is removed, no poll calls it.
        /// </summary>
        public event EventHandler<DeviceNotifyEventArgs> Removal
        {
            add { lock (this.pollLock) { this.removal += value; } }
            remove { lock (this.pollLock) { this.removal -= value; } }
        }

        public event EventHandler IsEnableChanged;

        public void Initialize(IDeviceService service)
        {
            this.Service = service;
            this.Poll();
            this.timer = new Timer(s => this.Poll(), null, PollInterval, PollInterval);
            this.SetEnabled(true);
            this.IsInitialized = true;
            this.Initialized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Registers an ID; the devices of it that are present arrive at once.
        /// </summary>
        public void Register(string deviceID)
        {
            lock (this.pollLock)
            {
                this.registeredIDs.Add(deviceID);
                foreach (var path in this.present.Where(p => p.Contains(deviceID)))
                {
                    this.arrival?.Invoke(this, new DeviceNotifyEventArgs(path));
                }
            }
        }

        /// <summary>
        /// Takes back one registration of an ID.
        /// </summary>
        public void Unregister(string deviceID)
        {
            lock (this.pollLock)
            {
                this.registeredIDs.Remove(deviceID);
            }
        }

        /// <summary>
        /// Reads the SN and key of the first present device of a registered ID that answers both.
        /// </summary>
        /// <returns>The SN and key, or null when no device answers.</returns>
        public RegisterInformation GetRegisterInformation()
        {
            foreach (var path in this.GetRegisteredDevices())
            {
                try
                {
                    using (var hid = DeviceHelper.OpenDevice(path, true))
                    {
                        var sn = DeviceHelper.GetSNFromDevice(hid);
                        var key = sn == null ? null : DeviceHelper.GetKeyFromDevice(hid);
                        if (key != null)
                        {
                            return new RegisterInformation(sn, key);
                        }
                    }
                }
                catch (IOException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the SN and key to the first present device of a registered ID.
        /// </summary>
        /// <returns>True when the device took both; false without a device.</returns>
        public bool SetRegisterInformation(RegisterInformation sn)
        {
            var path = this.GetRegisteredDevices().FirstOrDefault();
            if (path == null)
            {
                return false;
            }
            using (var hid = DeviceHelper.OpenDevice(path, true))
            {
                return DeviceHelper.SetSNToDevice(hid, sn.SerialNumber) && DeviceHelper.SetKeyToDevice(hid, sn.Key);
            }
        }

        public void Dispose()
        {
            lock (this.pollLock)
            {
                if (this.disposed)
                {
                    return;
                }
                this.disposed = true;
                this.timer?.Dispose();
                this.registeredIDs.Clear();
            }
            this.SetEnabled(false);
        }

        private string[] GetRegisteredDevices()
        {
            lock (this.pollLock)
            {
                return this.present.Where(this.IsRegistered).ToArray();
            }
        }

        private bool IsRegistered(string path)
        {
            return this.registeredIDs.Any(id => path.Contains(id));
        }

        private void Poll()
        {
            if (!Monitor.TryEnter(this.pollLock))
            {
                return;
            }
            try
            {
                if (this.disposed)
                {
                    return;
                }
                var now = ListDevices();
                var removed = this.present.Except(now).ToArray();
                var arrived = now.Except(this.present).ToArray();
                this.present = now;
                foreach (var path in removed.Where(this.IsRegistered))
                {
                    this.removal?.Invoke(this, new DeviceNotifyEventArgs(path));
                }
                foreach (var path in arrived.Where(this.IsRegistered))
                {
                    this.arrival?.Invoke(this, new DeviceNotifyEventArgs(path));
                }
                if (removed.Length > 0 || arrived.Length > 0)
                {
                    this.Updated?.Invoke(this, EventArgs.Empty);
                }
            }
            finally
            {
                Monitor.Exit(this.pollLock);
            }
        }

        /// <summary>
        /// Lists the present HID device interfaces in lower case, as the callers match them.
        /// </summary>
        private static string[] ListDevices()
        {
            Guid guid;
            HidD.HidD_GetHidGuid(out guid);
            int length, result;
            char[] buffer;
            do
            {
                if (CfgMgr32.CM_Get_Device_Interface_List_Size(out length, ref guid, null, 0) != CfgMgr32.CR_SUCCESS)
                {
                    return new string[0];
                }
                buffer = new char[length];
                result = CfgMgr32.CM_Get_Device_Interface_List(ref guid, null, buffer, length, 0);
            }
            while (result == CfgMgr32.CR_BUFFER_SMALL);
            if (result != CfgMgr32.CR_SUCCESS)
            {
                return new string[0];
            }
            return new string(buffer).Split('\0', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.ToLowerInvariant())
                .OrderBy(p => p, StringComparer.Ordinal)
                .ToArray();
        }

        private void SetEnabled(bool value)
        {
            if (this.IsEnabled != value)
            {
                this.IsEnabled = value;
                this.IsEnableChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
