using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 笔盒服务接口。
    /// </summary>
    public interface IPencaseService : IDeviceSpareService
    {
        /// <summary>
        /// 当笔盒工具键被点击的时候。
        /// </summary>
        /// <param name="sender">笔盒工具键的发送者。</param>
        /// <param name="e">笔盒工具键的事件参数。</param>
        void OnChanged(object sender, PencaseEventArgs e);

        /// <summary>
        /// 当笔盒工具键状态发生更改的时候。
        /// </summary>
        event EventHandler<PencaseEventArgs> Changed;
    }
}
