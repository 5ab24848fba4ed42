// Stand-in for the application framework that loads the plug-in: not the framework itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BelraRio.Framework
{
    /// <summary>
    /// The framework's environment: add-ins, shared services and the program's identity.
    /// </summary>
    public static class Env
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Gets the program's folder.
        /// </summary>
        public static string StartupDirectory
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>
        /// Gets the company named by the program's assembly.
        /// </summary>
        public static string CompanyName
        {
            get { return EntryAttribute<AssemblyCompanyAttribute>()?.Company; }
        }

        /// <summary>
        /// Gets the product named by the program's assembly.
        /// </summary>
        public static string ProductName
        {
            get { return EntryAttribute<AssemblyProductAttribute>()?.Product; }
        }

        /// <summary>
        /// Creates a new instance of each non-abstract add-in class that implements T in the loaded
        /// assemblies.
        /// </summary>
        /// <typeparam name="T">The add-in type.</typeparam>
        /// <returns>The new add-ins.</returns>
        public static T[] GetAddIns<T>()
        {
            var framework = typeof(Env).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == framework || a.GetReferencedAssemblies().Any(n => n.Name == framework.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.IsDefined(typeof(AddInAttribute), false))
                .Select(t => (T)Activator.CreateInstance(t, true))
                .ToArray();
        }

        /// <summary>
        /// Gets the one instance of a shared service, created on first use.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        /// <returns>The service.</returns>
        public static T GetService<T>() where T : class, new()
        {
            lock (services)
            {
                object service;
                if (!services.TryGetValue(typeof(T), out service))
                {
                    service = new T();
                    services.Add(typeof(T), service);
                }
                return (T)service;
            }
        }

        private static T EntryAttribute<T>() where T : Attribute
        {
            return Assembly.GetEntryAssembly()?.GetCustomAttribute<T>();
        }
    }
}
