/*
 * Passes pen tray key changes on, first to its own Changed subscribers, then to the tools
 * processor add-ins. Each change's flag set is split into single tools, and Press or Release goes
 * to every processor that supports that tool. Until Initialize runs, and again after Dispose, the
 * processor list is empty, so OnChanged only raises Changed.
 */
using System;
using BelraRio.Framework;

namespace BelraRio.Devices
{
    /// <summary>
    /// Tells of the pen tray's keys, and hands each pressed or released tool to the application's
    /// tools processors that support it.
    /// </summary>
    [AddIn("DeviceSpareServices.PencaseService")]
    internal class PencaseService : IPencaseService
    {
        private IPencaseToolsProcessor[] processors = new IPencaseToolsProcessor[0];

        public bool IsInitialized { get; private set; }

        public IDeviceService Service { get; private set; }

        public event EventHandler Initialized;

        public event EventHandler<PencaseEventArgs> Changed;

        public void Initialize(IDeviceService service)
        {
            this.Service = service;
            // Each call creates new processor instances, and each one gets the device service's
            // application service.
            this.processors = Env.GetAddIns<IPencaseToolsProcessor>();
            foreach (var p in this.processors)
            {
                p.Initialize(service.AppService);
            }
            this.IsInitialized = true;
            this.Initialized?.Invoke(this, EventArgs.Empty);
        }

        public void OnChanged(object sender, PencaseEventArgs e)
        {
            this.Changed?.Invoke(sender, e);
            // One change can carry several keys: a Key with two flags set and IsPressed true gives
            // two Press calls to each supporting processor. None is skipped because HasFlag(None)
            // is always true.
            foreach (PencaseTools tool in Enum.GetValues(typeof(PencaseTools)))
            {
                if (tool == PencaseTools.None || !e.Key.HasFlag(tool))
                {
                    continue;
                }
                foreach (var p in this.processors)
                {
                    if (!p.IsSupport(tool))
                    {
                        continue;
                    }
                    if (e.IsPressed)
                    {
                        p.Press(tool);
                    }
                    else
                    {
                        p.Release(tool);
                    }
                }
            }
        }

        public void Dispose()
        {
            foreach (var p in this.processors)
            {
                p.Dispose();
            }
            // With the list emptied, later OnChanged calls only raise Changed.
            this.processors = new IPencaseToolsProcessor[0];
        }
    }
}
