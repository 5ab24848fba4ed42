using System;
using System.IO;
using System.Linq;
using BelraRio.Framework;

namespace BelraRio.Devices.Example
{
    /// <summary>
    /// The application's part for the licence: it initializes every certification provider
    /// add-in and prints its certificates when it is ready and whenever it raises Updated.
    /// </summary>
    public class CertificationService : ICertificationService, IDisposable
    {
        private readonly TextWriter output;

        /// <summary>
        /// Creates and initializes the certification provider add-ins.
        /// </summary>
        /// <param name="appService">The application, which serves the work services.</param>
        /// <param name="output">Where the certificates are printed.</param>
        public CertificationService(IAppService appService, TextWriter output)
        {
            this.output = TextWriter.Synchronized(output);
            this.AppService = appService;
            this.Providers = Env.GetAddIns<ICertificationProvider>();
            foreach (var p in this.Providers)
            {
                p.Updated += this.Provider_Updated;
                p.Initialize(this);
                if (p.IsReady)
                {
                    this.Print(p, "ready");
                }
            }
        }

        public IAppService AppService { get; private set; }

        /// <summary>
        /// Gets the certification providers.
        /// </summary>
        public ICertificationProvider[] Providers { get; private set; }

        /// <summary>
        /// Disposes the certification providers.
        /// </summary>
        public void Dispose()
        {
            foreach (var p in this.Providers)
            {
                p.Updated -= this.Provider_Updated;
                p.Dispose();
            }
        }

        private void Provider_Updated(object sender, EventArgs e)
        {
            this.Print((ICertificationProvider)sender, "updated");
        }

        private void Print(ICertificationProvider provider, string state)
        {
            var certificates = provider.GetCertificates().ToArray();
            this.output.WriteLine("{0} {1}: {2} certificate(s)", provider.GetType().Name, state, certificates.Length);
            foreach (var c in certificates)
            {
                this.output.WriteLine("  {0}, {1}, {2:yyyy-MM-dd HH:mm:ss} - {3:yyyy-MM-dd HH:mm:ss}", c.Company, c.SerialNumber, c.Time.From, c.Time.To);
            }
        }
    }
}
