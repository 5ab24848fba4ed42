/*
 * Turns the presence of a USB key device into a single certificate. Initialize subscribes to
 * arrival and removal notifications for registerID. When a path containing deviceID arrives, the
 * handler opens the device, reads its serial number and key, stores RegisterInfomationService's
 * verdict in isVerifyied and raises Updated. GetCertificates calls Refresh again on every call, so
 * its answer comes from the notify service's current registration information rather than only
 * from the last event. The tri-state flag sets the certificate's time range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraRio.Devices;
using BelraRio.Common;
using BelraRio.Framework;

namespace BelraRio.Devices
{
    [AddIn("")]
    internal class DeviceCertificationProvider : ICertificationProvider, IDisposable
    {
        /// <summary>
        /// registerID is the filter registered with the notify service; deviceID must appear as a
        /// substring of a notified path for this class to react.
        /// </summary>
        private static readonly string registerID = "vid_6615";
        private static readonly string deviceID = "#vid_6615&pid_0c20&col01";
        
        private IDeviceNotifyService notifyService;
        private RegisterInfomationService registerInfomationService;
        /// <summary>
        /// null means no registration information is available, true means it verified, and false
        /// means it was found but did not verify.
        /// </summary>
        private bool? isVerifyied = null;
        private bool disposed;

        public event EventHandler Updated;

        public ICertificationService CertificationService { get; private set; }

        public IEnumerable<Certification> GetCertificates()
        {
            // Refresh overwrites any value set by an arrival event before the flag is read.
            Refresh();
            if (isVerifyied.HasValue)
            {
                var features = new List<string>();
                features.Add("TOOLBOX");
                features.Add("COMPOSE");
                features.Add("DESKTOP");
                features.Add("EMBEDDED");
                var r = new Certification()
                {
                    Company = Env.CompanyName,
                    Description = Env.ProductName + " Trail",
                    UserName = Env.ProductName + " Users",
                    Features = features,
                    ProductCode = Env.ProductName,
                    SerialNumber = "RALRENIX-0B-1-B123009-V"
                };
                if (isVerifyied.Value)
                {
                    // The start is set one hour in the past so the range already covers the
                    // current moment; it then runs ten years ahead.
                    r.Time = new DateTimeRange(DateTime.Now.AddHours(-1), DateTime.Now.AddYears(10));
                }
                else
                {
                    // For an unverified device, the range is fixed to installation: installed at
                    // time T, it covers T to T + 30 days whatever the current time.
                    r.Time = new DateTimeRange(InstallationParameters.InstallationTime, InstallationParameters.InstallationTime.AddDays(30));
                }
                return new[] { r };
            }
            return Enumerable.Empty<Certification>();
        }
        
        public bool IsReady
        {
            get { return isVerifyied.HasValue; }
        }

        public void Initialize(ICertificationService certificationService)
        {
            this.CertificationService = certificationService;
            this.registerInfomationService = Env.GetService<RegisterInfomationService>();
            
            // Initialize must run before GetCertificates or Dispose, because both use
            // notifyService, which is only set here.
            var deviceService = CertificationService.AppService.GetService<IDeviceService>();
            this.notifyService = deviceService.GetService<IDeviceNotifyService>();
            this.notifyService.Arrival += this.NotifyService_Arrival;
            this.notifyService.Removal += this.NotifyService_Removal;
            // Handlers are attached before Register, so an arrival raised during registration is
            // not missed.
            this.notifyService.Register(registerID);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    this.notifyService.Arrival -= this.NotifyService_Arrival;
                    this.notifyService.Removal -= this.NotifyService_Removal;
                    this.notifyService.Unregister(registerID);

                    this.registerInfomationService = null;
                    this.notifyService = null;
                    this.CertificationService = null;
                }
                disposed = true;
            }
        }

        private void NotifyService_Arrival(object sender, DeviceNotifyEventArgs e)
        {
            if (e.Path.Contains(deviceID))
            {
                // The opened handle is disposed as soon as the serial number and key have been
                // read.
                using (var hid = DeviceHelper.OpenDevice(e.Path, true))
                {
                    var info = new RegisterInformation(DeviceHelper.GetSNFromDevice(hid), DeviceHelper.GetKeyFromDevice(hid));
                    this.isVerifyied = registerInfomationService.VerifyRegisterInformation(info);
                }
                this.OnUpdated(this, EventArgs.Empty);
            }
        }

        private void NotifyService_Removal(object sender, DeviceNotifyEventArgs e)
        {
            if (e.Path.Contains(deviceID))
            {
                // Removal does not clear the flag directly; Refresh asks the notify service again
                // and sets null only when it returns no registration information.
                this.Refresh();
                this.OnUpdated(this, EventArgs.Empty);
            }
        }

        private void Refresh()
        {
            var r = this.notifyService.GetRegisterInformation();
            if (r != null)
            {
                this.isVerifyied = this.registerInfomationService.VerifyRegisterInformation(r);
            }
            else
            {
                this.isVerifyied = null;
            }
        }
        
        private void OnUpdated(object sender, EventArgs e)
        {
            if (this.Updated != null)
            {
                this.Updated(sender, e);
            }
        }
    }
}
