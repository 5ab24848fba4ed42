/*
 * Tests how the certification service's providers answer. The file provider is ready but gives no
 * certificates, both with no licence files under the startup directory and with them present. The
 * device provider gives a trial certificate only while a device is plugged in. Each test starts
 * the application, builds the service around it, and disposes the service before the application.
 * The device test counts the provider's Updated events and waits for each plug or pull to raise
 * one before it asserts.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BelraRio.Common;
using BelraRio.Devices.Example;
using BelraRio.Framework;
using Xunit;

namespace BelraRio.Devices.Tests
{
    public class CertificationTests
    {
        [Fact]
        public void FileLicenceAnswersNoCertificateWithoutOrWithLicenceFiles()
        {
            // Licence folders are made under this path only after the first checks, so the service
            // starts with none; the whole folder is deleted at the end.
            var paper = Path.Combine(Env.StartupDirectory, @"Certifications\Paper");
            var app = new AppService();
            app.Initialize();
            var output = new StringWriter();
            // The service writes its progress to this writer, which is how the test sees that the
            // file provider ran an update when the service was built.
            using (var certification = new CertificationService(app, output))
            {
                var provider = certification.Providers.OfType<FileCertificationProvider>().Single();
                Assert.Contains("FileCertificationProvider updated: 0 certificate(s)", output.ToString());
                Assert.True(provider.IsReady);
                Assert.Empty(provider.GetCertificates());

                var licence = Directory.CreateDirectory(Path.Combine(paper, "1")).FullName;
                // The files are written after the provider's first update, and GetCertificates is
                // still expected to be empty with all three in place.
                File.WriteAllText(Path.Combine(licence, "pebk.lic"), "<RSAKeyValue><Modulus>AQAB</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>", Encoding.Unicode);
                File.WriteAllText(Path.Combine(licence, "pebc.lic"), "<certs><cert><company>Test</company><number>1</number></cert></certs>", Encoding.Unicode);
                File.WriteAllBytes(Path.Combine(licence, "pebs.lic"), new byte[128]);
                Assert.Empty(provider.GetCertificates());
            }
            app.Dispose();
            Directory.Delete(paper, true);
        }

        [Fact]
        public void DeviceLicenceIsTheTrialWhileTheDeviceIsPresent()
        {
            using (var folder = new DeviceFolder())
            {
                var app = new AppService();
                app.Initialize();
                using (var certification = new CertificationService(app, new StringWriter()))
                {
                    var provider = certification.Providers.OfType<DeviceCertificationProvider>().Single();
                    var updates = 0;
                    // The counter uses Interlocked because the test polls it from its own thread
                    // while the event may be raised from another.
                    provider.Updated += (s, e) => Interlocked.Increment(ref updates);
                    var notify = app.GetService<IDeviceService>().GetService<IDeviceNotifyService>();

                    folder.Plug(DeviceFolder.Col01);
                    // Waiting for the first update makes sure the provider has seen the device
                    // before the registration is written to it.
                    DeviceFolder.WaitUntil(() => updates == 1);
                    // Even with this key, the provider holds one trial certificate running 30 days
                    // from the installation time.
                    Assert.True(notify.SetRegisterInformation(new RegisterInformation("RB-0001", "NOT-A-KEY")));
                    var trial = Assert.Single(provider.GetCertificates());
                    Assert.Equal(InstallationParameters.InstallationTime, trial.Time.From);
                    Assert.Equal(InstallationParameters.InstallationTime.AddDays(30), trial.Time.To);

                    // Pulling the device raises the second update and leaves no certificate, so
                    // the trial depends on the device being present.
                    folder.Pull(DeviceFolder.Col01);
                    DeviceFolder.WaitUntil(() => updates == 2);
                    Assert.Empty(provider.GetCertificates());
                }
                app.Dispose();
            }
        }
    }
}
