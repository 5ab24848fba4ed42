using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 笔盒状态更新事件参数
    /// </summary>
    public class PencaseEventArgs: EventArgs
    {
        /// <summary>
        /// 获取状态更新的键。
        /// </summary>
        public PencaseTools Key { get; private set; }

        /// <summary>
        /// 获取状态更新的键按下状态。
        /// </summary>
        public bool IsPressed { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="key">笔盒按键。</param>
        /// <param name="isPressed">笔盒按键的按下状态。</param>
        public PencaseEventArgs(PencaseTools key, bool isPressed)
        {
            // Key is a flags value, so one event may report several tools, or None.
            Key = key;
            // The pressed state applies to every tool set in Key; a release is a separate event
            // with this false.
            IsPressed = isPressed;
        }
    }
}
