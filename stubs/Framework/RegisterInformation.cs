// Stand-in for the application framework that loads the plug-in: not the framework itself.
namespace BelraRio
{
    /// <summary>
    /// A serial number and its registration key.
    /// </summary>
    public class RegisterInformation
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="key">The registration key.</param>
        public RegisterInformation(string serialNumber, string key)
        {
            this.SerialNumber = serialNumber;
            this.Key = key;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Gets the registration key.
        /// </summary>
        public string Key { get; private set; }
    }
}
