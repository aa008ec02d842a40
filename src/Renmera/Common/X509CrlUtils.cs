/*
 * Keeps certificate revocation lists as .crl files in a folder per store beside the executable,
 * and reads their dates back by parsing the DER bytes directly. importCrl turns PEM into DER,
 * checks that ReadCrl can parse it, and saves it under its SHA-1 hash. getCrlsByIssuer parses
 * every file, keeps those of one issuer, and returns Win32-shaped contexts whose CRL_INFO sits in
 * unmanaged memory. That memory is freed at the start of the next getCrlsByIssuer call, so callers
 * must finish reading pCrlInfo before then. removeExpriredCrls deletes files whose next update has
 * passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace Renmera.Common
{
    /// <summary>
    /// Certificate revocation lists of a certificate store, kept without crypt32 (so it also works
    /// under Mono): the lists of a store are files in the folder CRL/&lt;location&gt;.&lt;store name&gt;
    /// beside the exe. The structures have the Win32 layout, and CRL_CONTEXT.pCrlInfo points to a
    /// CRL_INFO holding ThisUpdate and NextUpdate (the memory lives until the next getCrlsByIssuer).
    /// </summary>
    public static class X509CrlUtils
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct CRL_CONTEXT
        {
            public uint dwCertEncodingType;
            public IntPtr pbCrlEncoded;
            public uint cbCrlEncoded;
            /// <summary>
            /// The only pointer getCrlsByIssuer fills; pbCrlEncoded and hCertStore stay zero.
            /// </summary>
            public IntPtr pCrlInfo;
            public IntPtr hCertStore;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRL_INFO
        {
            public uint dwVersion;
            public IntPtr SignatureAlgorithmObjId;
            public uint SignatureAlgorithmParametersSize;
            public IntPtr SignatureAlgorithmParameters;
            public uint IssuerSize;
            public IntPtr Issuer;
            /// <summary>
            /// Only dwVersion, ThisUpdate and NextUpdate are set by getCrlsByIssuer; the other
            /// fields stay zero.
            /// </summary>
            public FILETIME ThisUpdate;
            public FILETIME NextUpdate;
            public uint cCRLEntry;
            public IntPtr rgCRLEntry;
            public uint cExtension;
            public IntPtr rgExtension;
        }

        private static readonly object lockvar = new object();
        /// <summary>
        /// Unmanaged CRL_INFO blocks handed out by the last getCrlsByIssuer call, freed at the
        /// start of the next one.
        /// </summary>
        private static readonly List<IntPtr> allocated = new List<IntPtr>();

        /// <summary>
        /// The lists in the store whose issuer name equals issuerName (without regard to case).
        /// </summary>
        public static CRL_CONTEXT[] getCrlsByIssuer(X509Store store, string issuerName)
        {
            // The lock serialises freeing and refilling allocated, so two calls cannot free each
            // other's blocks twice.
            lock (lockvar)
            {
                foreach (IntPtr p in allocated)
                    Marshal.FreeHGlobal(p);
                allocated.Clear();

                List<CRL_CONTEXT> result = new List<CRL_CONTEXT>();
                foreach (string file in CrlFiles(store))
                {
                    string issuer;
                    DateTime thisUpdate, nextUpdate;
                    // Files that fail to parse or have another issuer are skipped without a log
                    // line.
                    if (!ReadCrl(File.ReadAllBytes(file), out issuer, out thisUpdate, out nextUpdate) ||
                        !string.Equals(issuer, issuerName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    CRL_INFO info = new CRL_INFO { dwVersion = 1, ThisUpdate = ToFILETIME(thisUpdate), NextUpdate = ToFILETIME(nextUpdate) };
                    IntPtr pInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CRL_INFO)));
                    // Recorded before StructureToPtr, so the block is freed on the next call even
                    // if copying throws.
                    allocated.Add(pInfo);
                    Marshal.StructureToPtr(info, pInfo, false);
                    result.Add(new CRL_CONTEXT { dwCertEncodingType = 1, pCrlInfo = pInfo });
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Deletes the lists of the store whose next update is past.
        /// </summary>
        public static void removeExpriredCrls(X509Store store)
        {
            foreach (string file in CrlFiles(store))
            {
                string issuer;
                DateTime thisUpdate, nextUpdate;
                // Unreadable files are kept; a list without nextUpdate gets a date near MaxValue
                // and is never deleted.
                if (ReadCrl(File.ReadAllBytes(file), out issuer, out thisUpdate, out nextUpdate) && nextUpdate < DateTime.Now)
                    File.Delete(file);
            }
        }

        public static DateTime getDateTimeFromFILETIME(FILETIME fileTime)
        {
            // The low half is cast to uint so a negative int does not sign-extend over the high
            // half; a low of -1 contributes 0xFFFFFFFF, not all 64 bits.
            return DateTime.FromFileTime(((long)fileTime.dwHighDateTime << 32) | (uint)fileTime.dwLowDateTime);
        }

        /// <summary>
        /// Adds the list in the file (DER or PEM) to the store; false when it is not a readable CRL.
        /// </summary>
        public static bool importCrl(X509Store store, string path)
        {
            byte[] data = File.ReadAllBytes(path);
            string text = System.Text.Encoding.ASCII.GetString(data);
            if (text.Contains("-----BEGIN X509 CRL-----"))
            {
                // 24 is the length of the BEGIN marker; FromBase64String ignores the line breaks
                // in between.
                int start = text.IndexOf("-----BEGIN X509 CRL-----") + 24;
                data = Convert.FromBase64String(text.Substring(start, text.IndexOf("-----END X509 CRL-----") - start));
            }
            string issuer;
            DateTime thisUpdate, nextUpdate;
            if (!ReadCrl(data, out issuer, out thisUpdate, out nextUpdate))
                return false;
            string folder = StoreFolder(store);
            Directory.CreateDirectory(folder);
            // The hex SHA-1 of the DER bytes names the file, so importing the same list twice
            // overwrites one file.
            using (SHA1 sha = SHA1.Create())
                File.WriteAllBytes(Path.Combine(folder, BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "") + ".crl"), data);
            return true;
        }

        private static string StoreFolder(X509Store store)
        {
            // For example LocalMachine and Root give CRL/LocalMachine.Root.
            return Path.Combine(Path.Combine(Utils.GetExeFolder(), "CRL"), store.Location + "." + store.Name);
        }

        private static string[] CrlFiles(X509Store store)
        {
            string folder = StoreFolder(store);
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.crl") : new string[0];
        }

        private static FILETIME ToFILETIME(DateTime time)
        {
            long ft = time.ToFileTime();
            // The int casts keep the bit patterns of the two 32-bit halves, which
            // getDateTimeFromFILETIME reverses.
            return new FILETIME { dwLowDateTime = (int)(ft & 0xFFFFFFFF), dwHighDateTime = (int)(ft >> 32) };
        }

        /// <summary>
        /// Reads issuer, thisUpdate and nextUpdate (a list without nextUpdate never expires) from a
        /// DER CertificateList. False when the bytes are not one.
        /// </summary>
        private static bool ReadCrl(byte[] der, out string issuer, out DateTime thisUpdate, out DateTime nextUpdate)
        {
            issuer = null;
            thisUpdate = nextUpdate = DateTime.MinValue;
            try
            {
                int pos = 0, tag, len;
                // The outer header's length is not needed; pos now points at the TBSCertList
                // header.
                ReadHeader(der, ref pos, out tag);                  // CertificateList
                len = ReadHeader(der, ref pos, out tag);            // TBSCertList
                // end bounds the optional nextUpdate check so it never reads past TBSCertList.
                int end = pos + len;
                len = ReadHeader(der, ref pos, out tag);
                // The version INTEGER is optional; when it is present, it is skipped and the
                // header after it is the signature algorithm.
                if (tag == 0x02)                                     // version
                {
                    pos += len;
                    len = ReadHeader(der, ref pos, out tag);
                }
                pos += len;                                          // signature algorithm
                int issuerStart = pos;
                len = ReadHeader(der, ref pos, out tag);             // issuer Name
                pos += len;
                // The copy includes the issuer's own tag and length, so X500DistinguishedName gets
                // a complete DER Name.
                byte[] name = new byte[pos - issuerStart];
                Array.Copy(der, issuerStart, name, 0, name.Length);
                issuer = new X500DistinguishedName(name).Name;
                thisUpdate = ReadTime(der, ref pos);
                nextUpdate = DateTime.MaxValue.AddYears(-1);
                // After thisUpdate comes either a UTCTime (0x17) or GeneralizedTime (0x18)
                // nextUpdate, or the revoked entries.
                if (pos < end && (der[pos] == 0x17 || der[pos] == 0x18))
                    nextUpdate = ReadTime(der, ref pos);
                return true;
            }
            catch (Exception)
            {
                // Any index, format or parse failure on malformed bytes ends here as false.
                return false;
            }
        }

        private static int ReadHeader(byte[] der, ref int pos, out int tag)
        {
            tag = der[pos++];
            int len = der[pos++];
            // The long form's low 7 bits count the big-endian length bytes that follow; 0x82 0x01
            // 0x2C gives 300.
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7F;
                len = 0;
                while (n-- > 0)
                    len = (len << 8) | der[pos++];
            }
            return len;
        }

        /// <summary>
        /// UTCTime (YYMMDDHHMMSSZ, years 50-99 are 19xx) or GeneralizedTime (YYYYMMDDHHMMSSZ), as local time.
        /// </summary>
        private static DateTime ReadTime(byte[] der, ref int pos)
        {
            int tag;
            int len = ReadHeader(der, ref pos, out tag);
            string s = System.Text.Encoding.ASCII.GetString(der, pos, len);
            pos += len;
            if (tag == 0x17)
                s = (int.Parse(s.Substring(0, 2)) >= 50 ? "19" : "20") + s;
            // The fixed offsets read only whole seconds; the trailing zone letter is not read, and
            // the value is taken as UTC.
            return new DateTime(int.Parse(s.Substring(0, 4)), int.Parse(s.Substring(4, 2)), int.Parse(s.Substring(6, 2)),
                int.Parse(s.Substring(8, 2)), int.Parse(s.Substring(10, 2)), int.Parse(s.Substring(12, 2)), DateTimeKind.Utc).ToLocalTime();
        }
    }
}
