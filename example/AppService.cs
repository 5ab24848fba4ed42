using System;
using System.Linq;
using BelraRio.Framework;

namespace BelraRio.Devices.Example
{
    /// <summary>
    /// The application's part for the work services: it creates every work service add-in,
    /// initializes it with itself and serves it.
    /// </summary>
    public class AppService : IAppService, IDisposable
    {
        private readonly IWorkService[] services;

        /// <summary>
        /// Creates the work service add-ins of the loaded assemblies.
        /// </summary>
        public AppService()
        {
            this.services = Env.GetAddIns<IWorkService>();
        }

        /// <summary>
        /// Initializes every work service.
        /// </summary>
        public void Initialize()
        {
            foreach (var s in this.services)
            {
                s.Initialize(this);
            }
        }

        public T GetService<T>()
        {
            return this.services.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Disposes the work services, the last initialized first.
        /// </summary>
        public void Dispose()
        {
            foreach (var s in this.services.Reverse())
            {
                s.Dispose();
            }
        }
    }
}
