/*
 * Reads licence bundles from subfolders of Certifications\Paper under the startup directory. A
 * subfolder is used only when it holds all three files: key, certificate and signature. Those
 * folders are passed to CertifcateHelper.Load with the fixed public-key hash, and every
 * certificate that verifies is collected. A folder that fails in any way is skipped, and the
 * remaining folders are still read. Initialize stores the service and raises Updated right away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BelraRio.Devices;
using BelraRio.Framework;

namespace BelraRio.Devices
{
    [AddIn("")]
    internal class FileCertificationProvider : ICertificationProvider
    {
        /// <summary>
        /// This has the 36-character layout MD5Verify expects: a 32-character digest followed by
        /// two check pairs. The key file's MD5 must match it.
        /// </summary>
        private const string filePublicKeyHash = "E4CBBCBC40A7A7A75B4CEC11C9782E114B1E";

        private const string FileCertificationPath = @"Certifications\Paper";
        private const string KeyFileName = "pebk.lic";
        private const string CertFileName = "pebc.lic";
        private const string SignFileName = "pebs.lic";

        private bool disposed;

        public string KeyFile { get { return KeyFileName; } }
        public string CertFile { get { return CertFileName; } }
        public string SignFile { get { return SignFileName; } }

        public ICertificationService CertificationService { get; private set; }

        public FileCertificationProvider() { }

        public IEnumerable<Certification> GetCertificates()
        {
            var f = Path.Combine(Env.StartupDirectory, FileCertificationPath);
            if (Directory.Exists(f))
            {
                var l = new List<Certification>();

                string keyPath, certPath, signPath;
                byte[] signBuffer;
                string key, cert;

                // Only direct subfolders are searched; files placed directly in the Paper folder
                // are ignored.
                foreach (var d in Directory.GetDirectories(f))
                {
                    // Any exception while reading or verifying drops only this folder.
                    try
                    {
                        keyPath = Path.Combine(d, KeyFileName);
                        certPath = Path.Combine(d, CertFileName);
                        signPath = Path.Combine(d, SignFileName);
                        if (File.Exists(keyPath) && File.Exists(certPath) && File.Exists(signPath))
                        {
                            // The key and certificate files are decoded as UTF-16
                            // (Encoding.Unicode), but CertifcateHelper re-encodes the text as
                            // UTF-8 for hashing and signature checks. The signature must therefore
                            // cover the UTF-8 bytes of that text.
                            key = ReadFile(keyPath);
                            cert = ReadFile(certPath);
                            // A short read gives null here, and the signature check is then done
                            // with a null signature.
                            signBuffer = ReadBinary(signPath);
                            l.AddRange(CertifcateHelper.Load(key, filePublicKeyHash, cert, signBuffer));
                        }
                    }
                    catch (Exception) { }
                }

                return l;
            }
            else
            {
                return Enumerable.Empty<Certification>();
            }
        }

        public bool IsReady
        {
            // 始终返回true 防止在没有本地文件注册时认证组件中不能更新
            get { return true; }
        }

        public event EventHandler Updated;

        public void Initialize(ICertificationService certificationService)
        {
            this.CertificationService = certificationService;
            // Updated is raised during Initialize, so only handlers attached before this call
            // receive it.
            OnUpdated(this, EventArgs.Empty);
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
                    CertificationService = null;
                }
                disposed = true;
            }
        }

        private static string ReadFile(string path)
        {
            return ReadFile(path, Encoding.Unicode);
        }

        private static string ReadFile(string path, Encoding encoding)
        {
            using (var fs = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                using (var sr = new StreamReader(fs, encoding))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        private static byte[] ReadBinary(string path)
        {
            using (var fs = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                byte[] b = new byte[fs.Length];
                // A single Read may return fewer bytes than the file length; in that case null is
                // returned rather than a partial buffer.
                if (fs.Length == fs.Read(b, 0, b.Length))
                {
                    return b;
                }
                return null;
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
