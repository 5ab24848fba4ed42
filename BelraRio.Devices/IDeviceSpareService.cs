using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 表示设备辅助服务
    /// </summary>
    public interface IDeviceSpareService : IDisposable
    {
        /// <summary>
        /// 获取已经初始化
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// 获取设备服务
        /// </summary>
        IDeviceService Service { get; }

        /// <summary>
        /// 当服务初始化完成的时候
        /// </summary>
        event EventHandler Initialized;

        /// <summary>
        /// 初始化服务
        /// </summary>
        /// <param name="service">设备服务</param>
        void Initialize(IDeviceService service);
    }
}
