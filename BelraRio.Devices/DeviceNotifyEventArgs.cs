using System;

namespace BelraRio.Devices
{
    public class DeviceNotifyEventArgs : EventArgs
    {
        /// <summary>
        /// 设备路径。
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="path">设备路径。</param>
        public DeviceNotifyEventArgs(string path)
        {
            // The path is stored unchecked; a null or empty path reaches Arrival and Removal
            // handlers unchanged.
            Path = path;
        }
    }
}
