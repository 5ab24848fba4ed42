/*
 * Verifies a licence bundle and, only when both checks pass, parses its certificate XML into
 * Certification objects. The public Load first calls Verify. The hash string must match the key
 * text by MD5, and then the certificate text must carry a valid RSA signature under that same key,
 * read as an XML public key. The verified text is UTF-8 encoded into a memory stream and read as
 * /certs/cert elements. A check that returns false gives an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using BelraRio.Framework;

namespace BelraRio.Devices
{
    internal static class CertifcateHelper
    {
        private readonly static Encoding defaultEncoding = Encoding.UTF8;

        internal static IEnumerable<Certification> Load(string key, string hash, string cert, byte[] sign)
        {
            var r = Enumerable.Empty<Certification>();

            // The memory stream is built only after verification, so unverified certificate text
            // is never parsed.
            if (Verify(key, hash, cert, sign))
            {
                using (var st = new MemoryStream())
                {
                    var bytes = defaultEncoding.GetBytes(cert);
                    st.Write(bytes, 0, bytes.Length);
                    // The stream must be rewound to the start, or XmlDocument.Load would read from
                    // the end and find no content.
                    st.Seek(0, SeekOrigin.Begin);
                    r = Load(st);
                }
            }
            return r;
        }

        private static bool Verify(string key, string hash, string cert, byte[] sign)
        {
            // The MD5 check runs first and the RSA check is skipped when it fails, so the key is
            // used as an RSA public key only after its digest has matched the hash.
            return MD5Verify(key, hash) && RSAVerify(cert, key, sign);
        }

        private static bool MD5Verify(string content, string hash)
        {
            if (!string.IsNullOrEmpty(content) &&
                !string.IsNullOrEmpty(hash))
            {
                // The hash layout is a 32-character hex digest at positions 0–31, then two check
                // pairs at 32–33 and 34–35, so the string needs at least 36 characters.
                var n1 = hash.Substring(32, 2);
                var n2 = hash.Substring(34, 2);
                var hashcode = hash.Substring(0, 32);
                // After the dashes are removed, the digest of the first 32 characters is 32 hex
                // digits. Its pair at index 2 must equal n1 and its pair at index 24 must equal
                // n2, ignoring case; for example, a digest beginning "3F9A…" requires n1 to be
                // "9A".
                var md5hash = MD5Encrypt(hashcode).Replace("-", string.Empty);
                if (string.Compare(md5hash.Substring(2, 2), n1, true) == 0 &&
                    string.Compare(md5hash.Substring(24, 2), n2, true) == 0)
                {
                    // Only after the hash passes its own check is the content's digest compared
                    // with the embedded digest, again ignoring case.
                    return string.Compare(MD5Encrypt(content).Replace("-", string.Empty), hashcode, true) == 0;
                }
            }
            return false;
        }

        private static bool RSAVerify(string originalData, string key, byte[] signedData)
        {
            return VerifySignedHash(defaultEncoding.GetBytes(originalData), signedData, key);
        }

        /// <summary>
        /// 验证RSA
        /// </summary>
        /// <param name="dataToVerify">验证信息</param>
        /// <param name="signedData">二进制数据</param>
        /// <param name="publicXMLKey">RSA公钥</param>
        /// <returns>验证成功返回true</returns>
        private static bool VerifySignedHash(byte[] dataToVerify, byte[] signedData, string publicXMLKey)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            // The key string is the same text that MD5Verify checked, so the fixed hash pins which
            // public key is accepted here.
            RSA.FromXmlString(publicXMLKey);
            // VerifyData hashes the data with SHA-1 and checks the signature against that digest,
            // returning false on a mismatch.
            return RSA.VerifyData(dataToVerify, new SHA1CryptoServiceProvider(), signedData);
        }

        private static string MD5Encrypt(string content)
        {
            Helper.ThrowIf(string.IsNullOrEmpty(content), "");

            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                var buffer = defaultEncoding.GetBytes(content);
                // BitConverter.ToString gives uppercase hex pairs joined by dashes, such as
                // "3F-9A-…", which is why callers strip "-" before comparing.
                var s = BitConverter.ToString(md5.ComputeHash(buffer));
                md5.Clear();
                return s;
            }
        }

        private static Certification[] Load(Stream st)
        {
            var r = new List<Certification>();
            var doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Load(st);

            // Only cert elements directly under a root certs element are read; a document without
            // them gives an empty array.
            foreach (XmlElement element in doc.SelectNodes("/certs/cert"))
            {
                var cert = PraseFromXml(element);
                r.Add(cert);
            }

            return r.ToArray();
        }

        private static Certification PraseFromXml(XmlElement element)
        {
            var r = new Certification();
            r.Company = GetText(element, "company");
            r.ProductCode = GetText(element, "product");
            r.Time = new DateTimeRange();
            // A missing or unparseable from or to element becomes DateTime.MinValue through
            // GetTime.
            r.Time.From = GetTime(element, "from");
            r.Time.To = GetTime(element, "to");
            r.UserName = GetText(element, "user");
            r.Description = GetText(element, "desc");
            r.SerialNumber = GetText(element, "number");
            // ".//feature" matches feature elements at any depth under this cert, in document
            // order.
            foreach (XmlNode node in element.SelectNodes(".//feature"))
            {
                r.Features.Add(node.InnerText);
            }

            return r;
        }

        private static DateTime GetTime(XmlElement e, string node)
        {
            var s = GetText(e, node);
            DateTime time;
            // TryParse uses the current culture, so the same date text can parse differently on
            // machines with different settings.
            if (!string.IsNullOrEmpty(s) && DateTime.TryParse(s, out time))
            {
                return time;
            }
            return DateTime.MinValue;
        }

        private static string GetText(XmlElement e, string node)
        {
            // The name is an XPath relative to the element, and only the first match is used; with
            // no match the result is an empty string.
            var n = e.SelectSingleNode(node);
            if (n != null)
            {
                return n.InnerText;
            }
            return string.Empty;
        }
    }
}
