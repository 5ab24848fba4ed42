using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 表示可以使用笔盒工具的设备
    /// </summary>
    public interface IPencaseDevice : IDevice, IDisposable
    {
        /// <summary>
        /// 当笔盒状态发生更新的时候
        /// </summary>
        event EventHandler<PencaseEventArgs> Changed;
    }
}
