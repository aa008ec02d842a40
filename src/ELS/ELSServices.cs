/*
 * Calls the ELS service through ELSClient, using a TLS client certificate from the local machine
 * store. The certificate serial number comes from SITE_CERTIFICATE_ID in the options table, read
 * through the given port. The certificate is loaded on the first call of either public method and
 * cached in the instance. ListInteractions wraps its call in a temporary server-certificate
 * validation callback and turns any failure into ELSException. ValidateInteraction calls
 * ListInteractions only after a failed validation and then throws.
 */
namespace RenleRio.ELS
{
    using System;
    using System.Text;
    using RenleRio.Pcehr.Common;
    using Nehta.VendorLibrary.SM.ELS;
    using Nehta.VendorLibrary.Common;
    using Nehta.ELSv2010;
    using System.Security.Cryptography.X509Certificates;
    using Renmera.Common;
    using RenleRio.DB;

    internal class ELSServices
    {

        /// <summary>
        /// Stays null until a public method loads it. When the loaded certificate fails its date
        /// check, the field remains null and loading is tried again on the next call.
        /// </summary>
        X509Certificate2 tlsCert = null;

        public InteractionType[] ListInteractions(int port, string endpointUrl, string[] serviceCategories, string[] serviceInterfaces, string hpio)
        {
            ZedLog.Log(string.Format("ELS ListInteractions Begin - Data - port={0} endpointUrl={1} serviceCategories={2} serviceInterfaces={3} hpio={4}",
                port, endpointUrl, string.Join(",", serviceCategories), string.Join(",", serviceInterfaces), hpio));

            if (tlsCert == null)
            {
                tlsCert = CreatePcehrSertificate(port);
            }

            System.Net.Security.RemoteCertificateValidationCallback certificateValidationHandler = new System.Net.Security.RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            // The callback is added to the process-wide ServicePointManager and removed in
            // finally, so it applies only while this call is in progress.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += certificateValidationHandler;
            try
            {
                ELSClient elsClient = new ELSClient(new Uri(endpointUrl), tlsCert);

                InteractionRequestType listInteraction = new InteractionRequestType();
                listInteraction.serviceCategory = serviceCategories;
                listInteraction.serviceInterface = serviceInterfaces;
                // The target is the HPIO qualifier prefix followed by the hpio value.
                listInteraction.target = HIQualifiers.HPIOQualifier + hpio;

                var retVal = elsClient.ListInteractions(listInteraction);

                ZedLog.Log(string.Format("ELS ListInteractions End"));

                return retVal;

            }
            catch (Exception ex)
            {
                ZedLog.Log("ELS ListInteractions End Error - Exception");
                ZedLog.LogError(ex, "ListInteractions " + ex.Message + (ex.Data != null ? ex.Data.ToString() : ""));
                // Only the message is carried over; the original exception type and stack trace
                // are not kept in the thrown ELSException.
                throw new ELSException(ex.Message);
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= certificateValidationHandler;
            }
        }

        /// <summary>
        /// On a failed validation, ListInteractions is called for the same category and interface,
        /// its result is discarded, and an ELSException reports the failure.
        /// </summary>
        public void ValidateInteraction(int port, string endpointUrl, InteractionType validateInteraction)
        {
            ZedLog.Log(string.Format("ELS ValidateInteraction Begin - Data - port={0} endpointUrl={1} serviceCategory={2} serviceInterface={3} target={4}",
                port, endpointUrl, validateInteraction.serviceCategory, validateInteraction.serviceInterface, validateInteraction.target));

            if (tlsCert == null)
            {
                tlsCert = CreatePcehrSertificate(port);
            }

            // Unlike ListInteractions, no validation callback is added here, and client exceptions
            // pass through unwrapped.
            ELSClient elsClient = new ELSClient(new Uri(endpointUrl), tlsCert);
            if (!elsClient.ValidateInteraction(validateInteraction))
            {
                string[] serviceCategories = { validateInteraction.serviceCategory };
                string[] serviceInterfaces = { validateInteraction.serviceInterface };
                // ListInteractions adds the HPIO qualifier, so the target goes without it.
                ListInteractions(port, endpointUrl, serviceCategories, serviceInterfaces, validateInteraction.target.Replace(HIQualifiers.HPIOQualifier, ""));
                throw new ELSException("ELS interaction " + validateInteraction.serviceCategory + " " + validateInteraction.serviceInterface + " of " + validateInteraction.target + " is not valid");
            }

            ZedLog.Log(string.Format("ELS ValidateInteraction End"));

        }


        /// <summary>
        /// Reads SITE_CERTIFICATE_ID from the first options row and throws ArgumentException when
        /// there is none. It then finds the certificate by that serial number in the local
        /// machine's personal store. It returns null when isCertificateCorrect rejects the
        /// certificate at the current time.
        /// </summary>
        private static X509Certificate2 CreatePcehrSertificate(int port)
        {
            string CertId = "";

            using (DatabaseAccess dbA = new DatabaseAccess(port))
            {
                string strHealthSQL = String.Format("SELECT SITE_CERTIFICATE_ID FROM CRS_SITE_OPTIONS");

                using (System.Data.Common.DbCommand dbc = dbA.getClinicalCommand(strHealthSQL))
                {
                    using (System.Data.Common.DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (!dbr.Read())
                        {
                            throw new ArgumentException("Populate Pcehr Details could not find a PCEHR SERTIFICATE ");
                        }

                        CertId = dbr.GetString(dbr.GetOrdinal("SITE_CERTIFICATE_ID"));
                    }
                }
            }

            X509Certificate2 cert = X509CertificateUtil.GetCertificate(CertId, X509FindType.FindBySerialNumber, System.Security.Cryptography.X509Certificates.StoreName.My, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine, true);

            if (X509CertificateUtils.isCertificateCorrect(cert, DateTime.Now))
                return cert;    
            else
                return null;
        }


    }

}
