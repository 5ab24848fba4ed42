using System;
using BelraRio.Framework;

namespace BelraRio.Devices
{
    /// <summary>
    /// Turns pen-tray tool presses and releases into application actions for the tools that
    /// IsSupport accepts.
    /// </summary>
    public interface IPencaseToolsProcessor : IDisposable
    {
        /// <summary>
        /// Must be called before Press or Release, which may rely on the given application service.
        /// </summary>
        void Initialize(IAppService appService);

        /// <summary>
        /// 判断是否支持对哪个笔盒工具的命令进行处理。
        /// </summary>
        /// <param name="tool">笔盒工具。</param>
        /// <returns>对此笔盒工具支持时返回 true。</returns>
        bool IsSupport(PencaseTools tool);

        /// <summary>
        /// 对笔盒工具的命令按下时的处理函数
        /// </summary>
        /// <param name="tool">笔盒工具。</param>
        void Press(PencaseTools tool);

        /// <summary>
        /// 对笔盒工具的命令释放时的处理函数。
        /// </summary>
        /// <param name="tool">笔盒工具。</param>
        void Release(PencaseTools tool);
    }
}
