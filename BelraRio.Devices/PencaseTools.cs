using System;

namespace BelraRio.Devices
{
    /// <summary>
    /// 笔盒工具的枚举
    /// </summary>
    [Flags]
    public enum PencaseTools
    {
        /// <summary>
        /// 无工具
        /// </summary>
        None        = 0x00000000,

        /// <summary>
        /// 黑色画笔
        /// </summary>
        Black       = 0x00000001,

        /// <summary>
        /// 蓝色画笔
        /// </summary>
        Blue        = 0x00000002,

        /// <summary>
        /// 红色画笔
        /// </summary>
        Red         = 0x00000004,

        /// <summary>
        /// 绿色画笔
        /// </summary>
        Green       = 0x00000008,

        /// <summary>
        /// 橡皮
        /// </summary>
        Eraser      = 0x00000010,

        /// <summary>
        /// 音量+
        /// </summary>
        VolIncrease = 0x00000020,

        /// <summary>
        /// 音量-
        /// </summary>
        VolDecrease = 0x00000040,

        /// <summary>
        /// 显示右键菜单
        /// </summary>
        RightClick  = 0x00000080,

        /// <summary>
        /// 显示物理键盘
        /// </summary>
        Keyboard    = 0x00000100
    }
}
