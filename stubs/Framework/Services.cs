// Stand-in for the application framework that loads the plug-in: not the framework itself.
using System;

namespace BelraRio.Framework
{
    /// <summary>
    /// The application, as its work services see it.
    /// </summary>
    public interface IAppService
    {
        /// <summary>
        /// Gets a work service of the application.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        /// <returns>The service, or null when there is none.</returns>
        T GetService<T>();
    }

    /// <summary>
    /// A service that the application starts and disposes.
    /// </summary>
    public interface IWorkService : IDisposable
    {
        /// <summary>
        /// Gets the application that started the service.
        /// </summary>
        IAppService AppService { get; }

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="appService">The application.</param>
        void Initialize(IAppService appService);
    }

    /// <summary>
    /// Takes the application's commands.
    /// </summary>
    public interface ICommander
    {
        /// <summary>
        /// Executes a command.
        /// </summary>
        object Execute(string command, object args);

        /// <summary>
        /// Tells whether a command can be executed.
        /// </summary>
        bool Query(string command, object args);
    }
}
