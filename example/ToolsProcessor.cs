/*
 * Prints each pen tray tool that is pressed or released to the console. It accepts every tool
 * except None, and it keeps the application service only until Dispose.
 */
using System;
using BelraRio.Framework;

namespace BelraRio.Devices.Example
{
    /// <summary>
    /// Stands for the application's actions on the pen tray's tools: it prints them.
    /// </summary>
    [AddIn("PencaseToolsProcessors.Example")]
    public class ToolsProcessor : IPencaseToolsProcessor
    {
        private IAppService appService;

        public void Initialize(IAppService appService)
        {
            this.appService = appService;
        }

        public bool IsSupport(PencaseTools tool)
        {
            // Rejecting None keeps a value with no key in it from being printed.
            return tool != PencaseTools.None;
        }

        public void Press(PencaseTools tool)
        {
            Console.WriteLine("Press {0}", tool);
        }

        public void Release(PencaseTools tool)
        {
            Console.WriteLine("Release {0}", tool);
        }

        public void Dispose()
        {
            this.appService = null;
        }
    }
}
