namespace BelraRio.Devices
{
    /// <summary>
    /// 用于创建一个设备
    /// </summary>
    public interface IDeviceCreator
    {
        /// <summary>
        /// 判断指定路径的设备是否可以被创建
        /// </summary>
        /// <param name="path">设备路径</param>
        /// <returns>可以被创建时返回 true</returns>
        bool IsSupport(string path);

        /// <summary>
        /// 创建指定路径的设备
        /// </summary>
        /// <param name="path">设备路径</param>
        /// <returns>被创建的设备</returns>
        IDevice Create(string path);
    }
}
