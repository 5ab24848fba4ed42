/*
 * Tracks the interfaces of each physical device and opens them only when all are present. Arrival
 * paths are grouped by an id taken from the path. Each path containing a supported id gets an
 * IDevice from DeviceService.CreateDevice. OpenDevice opens a group once it holds a device for
 * every supported id and marks it ready in deviceStatus. Created devices that are IPencaseDevice
 * are also kept in deviceMonitors by path, with their Changed events forwarded to the pencase
 * service. Removal of a path releases its pencase device and closes and disposes its whole group.
 */
using System;
using System.Collections.Generic;

namespace BelraRio.Devices
{
    [AddIn("DeviceComponents.DevicesMonitor")]
    internal class DevicesMonitor : IDeviceComponent
    {
        private static readonly string DeviceID = "vid_6615";
        /// <summary>
        /// A group becomes ready only when it holds a device whose path contains each of these
        /// entries.
        /// </summary>
        private static readonly string[] SupportDeviceIds = new string[] { "#vid_6615&pid_0c20&col04", "#vid_6615&pid_0c20&col01" };
        /// <summary>
        /// Keyed by the id from GetDeviceId, so several interface paths can share one list.
        /// </summary>
        private Dictionary<string, List<IDevice>> devices;
        /// <summary>
        /// Set to false when a group is first seen and to true once its devices are opened; entries
        /// are removed together with the group.
        /// </summary>
        private Dictionary<string, bool> deviceStatus;
        /// <summary>
        /// Keyed by full device path, unlike devices, which is keyed by group id.
        /// </summary>
        private Dictionary<string, IPencaseDevice> deviceMonitors;
        private IPencaseService pencaseService;
        private IDeviceNotifyService notifyService;
        private bool disposed;

        public DevicesMonitor()
        {
            devices = new Dictionary<string, List<IDevice>>();
            deviceStatus = new Dictionary<string, bool>();
            deviceMonitors = new Dictionary<string, IPencaseDevice>();
        }

        public IDeviceService DeviceService { get; private set; }

        public void Initialize(IDeviceService service)
        {
            this.DeviceService = service;
            // CreateDevice raises DeviceCreated synchronously, so subscribing here fills
            // deviceMonitors while Device_Arrival is still running.
            this.DeviceService.DeviceCreated += DeviceService_DeviceCreated;
            pencaseService = this.DeviceService.GetService<IPencaseService>();
            notifyService = this.DeviceService.GetService<IDeviceNotifyService>();
            notifyService.Arrival += Device_Arrival;
            notifyService.Removal += Device_Removal;
            // Register comes last, after all handlers and services are in place.
            notifyService.Register(DeviceID);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Stop listening first: the notifications may come from another thread.
                    notifyService.Unregister(DeviceID);
                    notifyService.Arrival -= Device_Arrival;
                    notifyService.Removal -= Device_Removal;

                    // Groups are closed and disposed before the collections are dropped, and
                    // pencase devices are released afterwards.
                    CloseDevices();

                    devices = null;

                    deviceStatus.Clear();
                    deviceStatus = null;

                    this.ReleasePencaseDevices();
                    pencaseService = null;

                    this.DeviceService.DeviceCreated -= DeviceService_DeviceCreated;
                    this.DeviceService = null;

                    notifyService = null;
                }
                disposed = true;
            }
        }

        private void DeviceService_DeviceCreated(object sender, DeviceCreatedEventArgs e)
        {
            var d = e.Device as IPencaseDevice;
            if (d != null)
            {
                var path = d.Path;

                // A device already stored for this path is released first, so Add does not throw
                // on a duplicate key.
                if (deviceMonitors.ContainsKey(path))
                {
                    ReleasePencaseDevice(path);
                    deviceMonitors.Remove(path);
                }

                d.Changed += Device_Changed;
                deviceMonitors.Add(path, d);
            }
        }

        private void Device_Arrival(object sender, DeviceNotifyEventArgs e)
        {
            string deviceId = GetDeviceId(e.Path);

            // A new group starts out not ready.
            if (!devices.ContainsKey(deviceId))
            {
                devices.Add(deviceId, new List<IDevice>());
                deviceStatus.Add(deviceId, false);
            }
            foreach (IDevice device in devices[deviceId])
            {
                // A second arrival for a path already in the group is ignored, so no duplicate
                // device is created.
                if (device.Path == e.Path)
                {
                    // already in list
                    return;
                }
            }
            // A path that matches no supported id still leaves an empty group entry behind, but no
            // device is created.
            foreach (string id in SupportDeviceIds)
            {
                if (e.Path.Contains(id))
                {
                    IDevice device = DeviceService.CreateDevice(e.Path);
                    devices[deviceId].Add(device);
                    // OpenDevice scans every group that is not yet ready, not just the one that
                    // changed.
                    this.OpenDevice();
                }
            }
        }

        private void Device_Removal(object sender, DeviceNotifyEventArgs e)
        {
            string path = e.Path;

            if (deviceMonitors.ContainsKey(path))
            {
                ReleasePencaseDevice(path);
                deviceMonitors.Remove(path);
            }

            string deviceId = GetDeviceId(e.Path);

            if (devices.ContainsKey(deviceId))
            {
                // Removing any one path closes and disposes every device in its group, then
                // forgets the group.
                CloseDevice(deviceId);
                devices.Remove(deviceId);
            }
            if (deviceStatus.ContainsKey(deviceId))
            {
                deviceStatus.Remove(deviceId);
            }
        }

        private void Device_Changed(object sender, PencaseEventArgs e)
        {
            pencaseService.OnChanged(sender, e);
        }

        private void OpenDevice()
        {
            foreach (string key in devices.Keys)
            {
                if (!deviceStatus[key])
                {
                    // found not ready device list
                    List<IDevice> l = new List<IDevice>();

                    // try get all supported devices in current device list
                    foreach (string id in SupportDeviceIds)
                    {
                        foreach (IDevice i in devices[key])
                        {
                            if (i.Path.Contains(id))
                            {
                                l.Add(i);
                            }
                        }
                    }

                    // device ready
                    if (l.Count == SupportDeviceIds.Length)
                    {
                        foreach (IDevice device in l)
                        {
                            device.Open();
                        }
                        deviceStatus[key] = true;
                    }
                }
            }
        }

        private void CloseDevice(string deviceId)
        {
            foreach (IDevice device in devices[deviceId])
            {
                // Close is called only on opened devices, but each device is disposed either way.
                if (device.IsOpened)
                {
                    device.Close();
                }
                device.Dispose();
            }
        }

        private void CloseDevices()
        {
            // CloseDevice only reads from the dictionary, so enumerating Keys here is allowed; it
            // is cleared once the loop ends.
            foreach (string deviceId in devices.Keys)
            {
                CloseDevice(deviceId);
            }
            devices.Clear();
        }

        private void ReleasePencaseDevice(string path)
        {
            var d = deviceMonitors[path];
            if (d.IsOpened)
            {
                d.Close();
            }
            d.Changed -= Device_Changed;
            d.Dispose();
        }

        private void ReleasePencaseDevices()
        {
            // Entries are released while the keys are enumerated, and the dictionary is cleared
            // only after the loop so it is not modified during enumeration.
            foreach (var d in deviceMonitors.Keys)
            {
                ReleasePencaseDevice(d);
            }
            deviceMonitors.Clear();
        }

        private string GetDeviceId(string path)
        {
            // Example: "\\?\hid#vid_x&pid_y&col01#7&1a2b&0&0000#{guid}" splits on '#' into four
            // parts; the third, "7&1a2b&0&0000", splits on '&' into four, giving "1a2b". Any other
            // shape returns the whole path.
            string[] pathParts = path.Split(new char[] { '#' });
            if (pathParts.Length == 4)
            {
                string[] instanceIdParts = pathParts[2].Split(new char[] { '&' });
                // The result depends only on the part count being four; the loop index is not
                // used, so the first pass already decides.
                for (int i = 0; i < instanceIdParts.Length; i++)
                {
                    if (instanceIdParts.Length == 4)
                    {
                        return instanceIdParts[1];
                    }
                }
            }
            return path;
        }
    }
}
