// Stand-in for the application framework that loads the plug-in: not the framework itself.
using System;
using System.Collections.Generic;

namespace BelraRio.Framework
{
    /// <summary>
    /// A licence of the product.
    /// </summary>
    public class Certification
    {
        public string Company { get; set; }

        public string ProductCode { get; set; }

        public DateTimeRange Time { get; set; }

        public string UserName { get; set; }

        public string Description { get; set; }

        public string SerialNumber { get; set; }

        public IList<string> Features { get; set; } = new List<string>();
    }

    /// <summary>
    /// A span of time.
    /// </summary>
    public class DateTimeRange
    {
        public DateTimeRange()
        {
        }

        public DateTimeRange(DateTime from, DateTime to)
        {
            this.From = from;
            this.To = to;
        }

        public DateTime From { get; set; }

        public DateTime To { get; set; }
    }

    /// <summary>
    /// The application's licence check, which the providers report to.
    /// </summary>
    public interface ICertificationService
    {
        /// <summary>
        /// Gets the application.
        /// </summary>
        IAppService AppService { get; }
    }

    /// <summary>
    /// Gives the licences it finds.
    /// </summary>
    public interface ICertificationProvider : IDisposable
    {
        /// <summary>
        /// Raised when the licences may have changed.
        /// </summary>
        event EventHandler Updated;

        /// <summary>
        /// Gets whether the provider can answer.
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Gets the service that initialized the provider.
        /// </summary>
        ICertificationService CertificationService { get; }

        /// <summary>
        /// Starts the provider.
        /// </summary>
        void Initialize(ICertificationService certificationService);

        /// <summary>
        /// Gets the licences found.
        /// </summary>
        IEnumerable<Certification> GetCertificates();
    }
}
