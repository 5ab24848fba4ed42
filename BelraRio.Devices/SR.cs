using System.Resources;
using System.Reflection;

namespace BelraRio.Devices {
    /// <summary>
    /// 用于获取本地化字符串的类
    /// </summary>
    internal static class SR
    {
        /// <summary>
        /// Must match the embedded resource name, or every lookup throws
        /// MissingManifestResourceException.
        /// </summary>
        private static readonly string BaseName = "BelraRio.Devices.Resources";

        // 用于存储 ResourceManager
        private static ResourceManager reader = null;

        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="name">资源字符串的键名</param>
        /// <returns>相应键的资源字符串</returns>
        public static string Get(string name)
        {
            // Returns null when the key is missing from the resources.
            return Reader.GetString(name);
        }

        /// <summary>
        /// 获取字符串并使用 "string.Format()" 进行格式化
        /// </summary>
        /// <param name="name">资源字符串的键名</param>
        /// <param name="args">"string.Format()" 所用的参数</param>
        /// <returns>相应键的格式化资源字符串</returns>
        public static string Get(string name, params object[] args)
        {
            // A missing key gives a null format string, which makes string.Format throw
            // ArgumentNullException.
            return string.Format(Get(name), args);
        }

        /// <summary>
        /// 获取 ResourceManager
        /// </summary>
        public static ResourceManager Reader {
            get {
                // This lazy creation has no lock, so concurrent first calls may each build a
                // manager; the last assignment wins.
                if (reader == null)
                {
                    reader = new ResourceManager(BaseName, Assembly.GetExecutingAssembly());
                }

                return reader;
            }
        }
    }
}
