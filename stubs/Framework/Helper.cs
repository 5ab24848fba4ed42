// Stand-in for the application framework that loads the plug-in: not the framework itself.
using System;

namespace BelraRio.Framework
{
    /// <summary>
    /// Checks shared by the framework's users.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Throws an ArgumentException with the message when the condition holds.
        /// </summary>
        /// <param name="condition">The condition that is an error.</param>
        /// <param name="message">The error's message.</param>
        public static void ThrowIf(bool condition, string message)
        {
            if (condition)
            {
                throw new ArgumentException(message);
            }
        }
    }
}
