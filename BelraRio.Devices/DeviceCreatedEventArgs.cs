using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 设备被创建的事件参数类。
    /// </summary>
    public class DeviceCreatedEventArgs: EventArgs
    {
        /// <summary>
        /// 新创建的设备。
        /// </summary>
        public IDevice Device { get; private set;}

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="device">新创建的设备。</param>
        public DeviceCreatedEventArgs(IDevice device)
        {
            // The device is stored as given with no null check, so handlers must allow a null
            // device.
            Device = device;
        }
    }
}
