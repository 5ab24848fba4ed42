using System;
using System.Collections.Generic;
using BelraRio.Framework;

namespace BelraRio.Devices
{
    /// <summary>
    /// 表示设备服务
    /// </summary>
    public interface IDeviceService : IWorkService, ICommander
    {
        #region 辅助服务
        /// <summary>
        /// 获取所有辅助服务
        /// </summary>
        IEnumerable<IDeviceSpareService> DeviceSpareServices { get; }

        /// <summary>
        /// 获取辅助服务的个数
        /// </summary>
        int DeviceSpareServiceCount { get; }

        /// <summary>
        /// 当设备被创建的时候
        /// </summary>
        event EventHandler<DeviceCreatedEventArgs> DeviceCreated;

        /// <summary>
        /// 获取辅助服务
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <returns>服务，如果未找到，则返回空。</returns>
        T GetService<T>() where T : IDeviceSpareService;
        #endregion

        /// <summary>
        /// Creates the device of the given path through an IDeviceCreator whose IsSupport accepts it.
        /// </summary>
        /// <param name="path">The device's path.</param>
        /// <returns>The device, or null when no creator supports the path.</returns>
        IDevice CreateDevice(string path);
    }
}
