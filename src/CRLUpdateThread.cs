/*
 * Keeps the local machine's trusted root store supplied with a current certificate revocation list
 * as a recurring background job. Each pass opens the store and reads the CRLs of the test root
 * issuer. If none is current, it downloads and imports a fresh list through a temporary file and
 * then removes expired lists. Otherwise it sets the wait to just past the earliest NextUpdate.
 * Errors in a pass are logged and do not end the job.
 */
using System;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Renmera.Common;

namespace RenleRio
{
    public class CRLUpdateThread : EventWorkThreadBase
    {
        public CRLUpdateThread()
            : base("CrlJob", 15000, 2 * 60 * 1000)
        {
        }

        protected override void EventWork()
        {
            try
            {
                // Nothing is touched unless CanProcess holds, and the pass wait then stays as it
                // was last set.
                if (this.CanProcess)
                {
                    X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    // ReadWrite is needed because both the import and the removal of expired lists
                    // change the store; the finally block closes it on every path.
                    store.Open(OpenFlags.ReadWrite);
                    try
                    {
                        X509CrlUtils.CRL_CONTEXT[] rootCaCrls = X509CrlUtils.getCrlsByIssuer(store, X509CertificateUtils.certTestRootIssuerName);
                        DateTime crlExpires = crlNeedsUpdate(rootCaCrls);
                        // DateTime.MinValue is the signal from crlNeedsUpdate that no list exists
                        // or that one has passed its NextUpdate.
                        if (crlExpires.Equals(DateTime.MinValue))
                        {
                            if (updateCRL(store))
                            {
                                ZedLog.Log("CRL Updated");
                                X509CrlUtils.removeExpriredCrls(store);
                            }
                            this.PassWaitTimeMilliseconds = (2 * 60 * 1000);
                        }
                        else
                        {
                            TimeSpan timeUntilExpire = crlExpires - DateTime.Now;
                            // One second is added so the wait ends after NextUpdate, and the
                            // result is capped at int.MaxValue, about 24.8 days. Example: a list
                            // due in one hour gives 3,600,000 + 1,000 = 3,601,000 ms.
                            this.PassWaitTimeMilliseconds = Convert.ToInt32(Math.Min(timeUntilExpire.TotalMilliseconds + 1000, int.MaxValue));
                        }
                    }
                    finally
                    {
                        store.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ZedLog.Log(ex.ToString());
            }
        }

        /// <summary>
        /// Returns MinValue when the array is empty or any CRL's NextUpdate is already past;
        /// otherwise returns the earliest NextUpdate among them, so lists due in 3 and 7 days give
        /// the 3-day date.
        /// </summary>
        private DateTime crlNeedsUpdate(X509CrlUtils.CRL_CONTEXT[] crls)
        {
            if (crls.Length == 0)
                return DateTime.MinValue;

            DateTime next = DateTime.MaxValue;
            foreach (X509CrlUtils.CRL_CONTEXT crl in crls)
            {
                // Each CRL_CONTEXT holds only a pointer to its native CRL_INFO, so the structure
                // is copied into managed memory to read NextUpdate.
                X509CrlUtils.CRL_INFO ci = (X509CrlUtils.CRL_INFO)System.Runtime.InteropServices.Marshal.PtrToStructure(crl.pCrlInfo, typeof(X509CrlUtils.CRL_INFO));
                if (X509CrlUtils.getDateTimeFromFILETIME(ci.NextUpdate) < DateTime.Now)
                    return DateTime.MinValue;
                if (next > X509CrlUtils.getDateTimeFromFILETIME(ci.NextUpdate))
                    next = X509CrlUtils.getDateTimeFromFILETIME(ci.NextUpdate);
            }
            return next;
        }

        /// <summary>
        /// Returns false only when the temporary file is not there after writing; a failed download
        /// or import throws to the caller instead.
        /// </summary>
        private bool updateCRL(X509Store store)
        {
            WebClient client = new WebClient();
            client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            
            // officeapp_srv.ini [CRL Update] DownloadUrl (a file: URI or path works too); the NEHTA demo CA's list by default.
            Stream data = client.OpenRead(IniFileUtils.GetIniSetting(Utils.GetOfficeAppServerIni(), "CRL Update", "DownloadUrl",
                "http://nehtademo.managed.entrust.com/CRLs/NEHTADEMOSub.crl"));
            try
            {
                TemporaryFile tf = new TemporaryFile();
                using (Stream f = File.Create(tf.Path, 32767, FileOptions.None))
                {
                    data.CopyTo(f, 1024);
                    f.Flush();
                    f.Close();
                }

                if (File.Exists(tf.Path))
                {
                    X509CrlUtils.importCrl(store, tf.Path);
                    return true;
                }
                else
                    return false;
            }
            finally
            {
                // The response stream and the web client are closed even if copying or importing throws.
                data.Close();
                client.Dispose();
            }
        }
    }

}
