using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 表示一个设备。
    /// </summary>
    public interface IDevice : IDisposable
    {
        /// <summary>
        /// 获取设备路径。
        /// </summary>
        string Path { get; }

        /// <summary>
        /// 获取设备是否已打开。
        /// </summary>
        bool IsOpened { get; }

        /// <summary>
        /// 初始化设备。
        /// </summary>
        /// <param name="path">设备路径。</param>
        void Initialize(string path);

        /// <summary>
        /// 打开设备。
        /// </summary>
        void Open();

        /// <summary>
        /// 关闭设备。
        /// </summary>
        void Close();
    }
}
