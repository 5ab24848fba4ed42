// Stand-in for the application framework that loads the plug-in: not the framework itself.
using System;
using System.IO;
using BelraRio.Framework;

namespace BelraRio.Common
{
    /// <summary>
    /// What the installation left behind.
    /// </summary>
    public static class InstallationParameters
    {
        /// <summary>
        /// Gets when the program's folder was made, as the file system tells it.
        /// </summary>
        public static DateTime InstallationTime
        {
            get { return Directory.GetCreationTime(Env.StartupDirectory); }
        }
    }

    /// <summary>
    /// The licence check of a serial number and key. This stand-in can't be passed: it refuses
    /// every key.
    /// </summary>
    public class RegisterInfomationService
    {
        /// <summary>
        /// Verifies a serial number and key.
        /// </summary>
        /// <returns>Always false.</returns>
        public bool VerifyRegisterInformation(RegisterInformation information)
        {
            return false;
        }
    }
}
