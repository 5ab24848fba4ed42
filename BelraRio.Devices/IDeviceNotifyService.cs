using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 设备通知服务。
    /// </summary>
    public interface IDeviceNotifyService:IDeviceSpareService
    {
        /// <summary>
        /// 获取设备通知是否已启用。
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// 引发设备更新事件时。
        /// </summary>
        event EventHandler Updated;

        /// <summary>
        /// 引发设备到达(插入)事件时。
        /// </summary>
        event EventHandler<DeviceNotifyEventArgs> Arrival;

        /// <summary>
        /// 引发设备移除(拔出)事件时。
        /// </summary>
        event EventHandler<DeviceNotifyEventArgs> Removal;

        /// <summary>
        /// 引发设备启用状态更新时。
        /// </summary>
        event EventHandler IsEnableChanged;

        /// <summary>
        /// 注册一个设备。
        /// </summary>
        /// <param name="deviceID">设备ID。</param>
        void Register(string deviceID);

        /// <summary>
        /// 注销一个设备。
        /// </summary>
        /// <param name="deviceID">设备ID。</param>
        void Unregister(string deviceID);

        /// <summary>
        /// 获取已经注册的序列号信息。
        /// </summary>
        /// <returns>已注册的序列号信息。</returns>
        RegisterInformation GetRegisterInformation();

        /// <summary>
        /// 设置要注册的序列号信息。
        /// </summary>
        /// <param name="sn">要注册的序列号信息。</param>
        bool SetRegisterInformation(RegisterInformation sn);
    }
}
