/*
 * Hosts the device spare services, device creators and device components loaded as add-ins.
 * Initialize subscribes to every service's Initialized event before initializing any of them. This
 * lets Service_Initialized record services in the order they finish, including those initialized
 * early through GetService. Components are initialized after all services and kept for disposal.
 * CreateDevice hands a path to the first creator that claims it and announces the result through
 * DeviceCreated. Dispose releases components first, then the recorded services in reverse order of
 * initialization.
 */
using System;
using System.Collections.Generic;

using BelraRio.Framework;

namespace BelraRio.Devices
{
    [AddIn("WorkServices.Devices")]
    internal class DeviceService : IDeviceService
    {
        /// <summary>
        /// services and creators are null until Initialize, so DeviceSpareServices,
        /// DeviceSpareServiceCount, GetService and CreateDevice need Initialize first.
        /// </summary>
        private IDeviceSpareService[] services;
        private IDeviceCreator[] creators;
        /// <summary>
        /// This is a stack so that Dispose pops the most recently initialized service first.
        /// </summary>
        private Stack<IDeviceSpareService> sequence;
        private List<IDeviceComponent> components;

        private bool disposed;

        public DeviceService()
        {
            components = new List<IDeviceComponent>();
            sequence = new Stack<IDeviceSpareService>();
        }

        public IAppService AppService { get; private set; }

        public bool IsActive { get; private set; }

        public bool IsInitialized { get; private set; }

        public IEnumerable<IDeviceSpareService> DeviceSpareServices
        {
            get { return this.services; }
        }

        public int DeviceSpareServiceCount
        {
            get { return this.services.Length; }
        }

        public event EventHandler Updated;

        public event EventHandler<DeviceCreatedEventArgs> DeviceCreated;

        public void Initialize(IAppService appService)
        {
            // IsInitialized is set before any add-in runs, so services that query this object
            // during their own Initialize see it as initialized.
            this.IsInitialized = true;
            this.AppService = appService;

            this.services = Env.GetAddIns<IDeviceSpareService>();
            this.creators = Env.GetAddIns<IDeviceCreator>();

            // Subscribing before initializing makes nested initializations, where one service's
            // Initialize calls GetService for another, land in the sequence too.
            foreach (var s in this.services)
            {
                s.Initialized += this.Service_Initialized;
            }
            foreach (var s in this.services)
            {
                // A service may already have been initialized through another service's GetService
                // call; it is not initialized twice.
                if (!s.IsInitialized)
                {
                    s.Initialize(this);
                }
            }

            foreach (var c in Env.GetAddIns<IDeviceComponent>())
            {
                c.Initialize(this);
                components.Add(c);
            }
        }

        public void OnUpdated(object sender, EventArgs e)
        {
            if (Updated != null)
            {
                Updated(sender, e);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public object Execute(string command, object args)
        {
            return null;
        }

        public bool Query(string command, object args)
        {
            return false;
        }

        /// <summary>
        /// The first service in add-in order that is a T is returned and initialized on demand;
        /// with no match, the result is default(T), which is null for interface types.
        /// </summary>
        public T GetService<T>() where T : IDeviceSpareService
        {
            foreach (IDeviceSpareService service in services)
            {
                if (service is T)
                {
                    T t = (T)service;

                    if (!t.IsInitialized)
                    {
                        t.Initialize(this);
                    }

                    return t;
                }
            }

            return default(T);
        }

        public IDevice CreateDevice(string path)
        {
            foreach (IDeviceCreator c in creators)
            {
                // The first creator that supports the path wins; if none does, null is returned
                // and DeviceCreated is not raised.
                if (c.IsSupport(path))
                {
                    var d = c.Create(path);
                    // DeviceCreated is raised synchronously before the device is returned, so
                    // subscribers see the device before the caller does.
                    OnDeviceCreated(this, new DeviceCreatedEventArgs(d));
                    return d;
                }
            }

            return null;
        }

        private void Service_Initialized(object sender, EventArgs e)
        {
            var service = sender as IDeviceSpareService;
            // The Contains check keeps a service from being pushed twice if it raises Initialized
            // more than once.
            if (service != null && !sequence.Contains(service))
            {
                sequence.Push(service);
            }
        }

        private void OnDeviceCreated(object sender, DeviceCreatedEventArgs e)
        {
            if (DeviceCreated != null)
            {
                DeviceCreated(sender, e);
            }
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    foreach (IDeviceComponent c in components)
                    {
                        c.Dispose();
                    }
                    components.Clear();
                    components = null;

                    // Only services pushed onto the sequence are detached and disposed here, last
                    // initialized first.
                    if (sequence.Count > 0)
                    {
                        while (sequence.Count > 0)
                        {
                            var r = sequence.Pop();
                            r.Initialized -= Service_Initialized;
                            r.Dispose();
                        }
                        sequence.Clear();
                        sequence = null;
                    }
                }
                disposed = true;
            }
        }
    }
}
