// Stand-in for the application framework that loads the plug-in: not the framework itself.
using System;

namespace BelraRio
{
    /// <summary>
    /// Marks a class that the framework creates as an add-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AddInAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">The add-in's name, such as "WorkServices.Devices".</param>
        public AddInAttribute(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Gets the add-in's name.
        /// </summary>
        public string Name { get; private set; }
    }
}
