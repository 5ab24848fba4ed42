/*
 * Add-ins that the test application loads by their AddIn names, each logging to Recorder so tests
 * can check what the framework called and in what order. The red processor logs tool presses and
 * releases. The spare services log initialization and disposal by class name. The component logs
 * its disposal as Component.
 */
using System;
using BelraRio.Framework;

namespace BelraRio.Devices.Tests
{
    /// <summary>
    /// The application's processor of the red pen, as the tests' application has it.
    /// </summary>
    [AddIn("Tests.RedProcessor")]
    public class RedProcessor : IPencaseToolsProcessor
    {
        private IAppService appService;

        public void Initialize(IAppService appService)
        {
            this.appService = appService;
        }

        public bool IsSupport(PencaseTools tool)
        {
            return tool == PencaseTools.Red;
        }

        public void Press(PencaseTools tool)
        {
            // The prefix shows whether the tool was used before Initialize gave the processor its
            // application.
            Recorder.Add(Recorder.Tools, (this.appService == null ? "Uninitialized " : "") + "Press " + tool);
        }

        public void Release(PencaseTools tool)
        {
            Recorder.Add(Recorder.Tools, (this.appService == null ? "Uninitialized " : "") + "Release " + tool);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Shared by both spare services so each records under its own class name, which is what the
    /// disposal-order test compares.
    /// </summary>
    public abstract class RecordingSpareService : IDeviceSpareService
    {
        public bool IsInitialized { get; private set; }

        public IDeviceService Service { get; private set; }

        public event EventHandler Initialized;

        public void Initialize(IDeviceService service)
        {
            this.Service = service;
            this.IsInitialized = true;
            Recorder.Add(Recorder.Initialized, this.GetType().Name);
            // Initialized is raised after the name is logged, so handlers see the service already
            // marked initialized.
            this.Initialized?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Recorder.Add(Recorder.Disposed, this.GetType().Name);
        }
    }

    [AddIn("Tests.FirstSpareService")]
    public class FirstSpareService : RecordingSpareService
    {
    }

    [AddIn("Tests.SecondSpareService")]
    public class SecondSpareService : RecordingSpareService
    {
    }

    [AddIn("Tests.RecordingComponent")]
    public class RecordingComponent : IDeviceComponent
    {
        public IDeviceService DeviceService { get; private set; }

        public void Initialize(IDeviceService service)
        {
            this.DeviceService = service;
        }

        public void Dispose()
        {
            // Logged under a fixed name, which the disposal test expects first.
            Recorder.Add(Recorder.Disposed, "Component");
        }
    }
}
