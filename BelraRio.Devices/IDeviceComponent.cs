using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 表示设备使用的组件
    /// </summary>
    public interface IDeviceComponent:IDisposable
    {
        /// <summary>
        /// 获取设备服务
        /// </summary>
        IDeviceService DeviceService { get; }

        /// <summary>
        /// 初始化组件
        /// </summary>
        /// <param name="service">设备服务</param>
        void Initialize(IDeviceService service);
    }
}
