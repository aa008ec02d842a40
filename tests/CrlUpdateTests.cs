using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Renmera.Common;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// The CRL update worker that OnStart starts: its first pass, 15 s after the start, downloads the NEHTA
    /// test CA's revocation list from the ini's [CRL Update] DownloadUrl into the machine Root store.
    /// ServiceFixture points the setting at the list that UseTestList makes before it starts the service.
    /// </summary>
    [Collection("Service")]
    public class CrlUpdateTests
    {
        private static DateTime _nextUpdate;

        /// <summary>Empties the store's lists, makes a list of the test CA and points DownloadUrl at it; returns the ini as it was.</summary>
        internal static string UseTestList()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(CRLUpdateThread).Assembly.Location), "CRL", "LocalMachine.Root");
            if (Directory.Exists(folder)) foreach (var old in Directory.GetFiles(folder, "*.crl")) File.Delete(old);
            DateTime now = DateTime.UtcNow;
            _nextUpdate = now.AddHours(5).AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, MakeCrl(X509CertificateUtils.certTestRootIssuerName, now.AddHours(-1), _nextUpdate));

            string ini = Utils.GetOfficeAppServerIni(), saved = File.ReadAllText(ini);
            WriteIni(ini, Regex.Replace(saved, "(?m)^DownloadUrl=.*$", "DownloadUrl=" + new Uri(file).AbsoluteUri));
            return saved;
        }

        [Fact]
        public void CrlWorkerImportsTheListFromTheSettingInItsFirstPass()
        {
            var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            X509CrlUtils.CRL_CONTEXT[] crls;
            for (int i = 0; (crls = X509CrlUtils.getCrlsByIssuer(store, X509CertificateUtils.certTestRootIssuerName)).Length == 0 && i < 150; i++) Thread.Sleep(200);
            var info = (X509CrlUtils.CRL_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(Assert.Single(crls).pCrlInfo, typeof(X509CrlUtils.CRL_INFO));
            Assert.Equal(_nextUpdate, X509CrlUtils.getDateTimeFromFILETIME(info.NextUpdate).ToUniversalTime());
        }

        /// <summary>Replaces the ini in one rename, so other readers never see half a file.</summary>
        internal static void WriteIni(string ini, string text)
        {
            File.WriteAllText(ini + ".new", text);
            File.Replace(ini + ".new", ini, null);
        }

        /// <summary>A DER CertificateList (v2, no entries, empty signature) with the given issuer and dates.</summary>
        private static byte[] MakeCrl(string issuer, DateTime thisUpdate, DateTime nextUpdate)
        {
            byte[] algorithm = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B, 0x05, 0x00 };
            byte[] tbs = Der(0x30, new byte[] { 0x02, 0x01, 0x01 }, algorithm, new X500DistinguishedName(issuer).RawData, Time(thisUpdate), Time(nextUpdate));
            return Der(0x30, tbs, algorithm, new byte[] { 0x03, 0x01, 0x00 });
        }

        private static byte[] Time(DateTime utc)
        {
            return Der(0x17, Encoding.ASCII.GetBytes(utc.ToString("yyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) + "Z"));
        }

        private static byte[] Der(byte tag, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            byte[] length = body.Length < 0x80 ? new[] { (byte)body.Length } : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
            return new[] { tag }.Concat(length).Concat(body).ToArray();
        }
    }
}
