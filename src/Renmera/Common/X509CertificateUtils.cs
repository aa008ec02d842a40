using System;
using System.Security.Cryptography.X509Certificates;

namespace Renmera.Common
{
    /// <summary>
    /// Certificate checks by validity period. The signing date that VerifyCertificate checks
    /// against is kept per thread.
    /// </summary>
    public static class X509CertificateUtils
    {
        /// <summary>
        /// Issuer name of the NEHTA test root CA, whose revocation lists CRLUpdateThread keeps.
        /// </summary>
        public static string certTestRootIssuerName = "CN=NEHTA Test Root CA";

        [ThreadStatic]
        private static DateTime _signingDate;

        /// <summary>
        /// False for null; otherwise whether at lies within the certificate's validity period.
        /// </summary>
        public static bool isCertificateCorrect(X509Certificate2 certificate, DateTime at)
        {
            if (certificate == null)
                return false;
            DateTime local = at.Kind == DateTimeKind.Utc ? at.ToLocalTime() : at;
            return local >= certificate.NotBefore && local <= certificate.NotAfter;
        }

        /// <summary>
        /// The date VerifyCertificate checks against on this thread; MinValue skips the date check.
        /// </summary>
        public static void setSigningDate(DateTime signingDate)
        {
            _signingDate = signingDate;
        }

        /// <summary>
        /// Throws when there is no certificate or it is not valid at the signing date.
        /// </summary>
        public static void VerifyCertificate(X509Certificate2 certificate)
        {
            if (certificate == null)
                throw new RenmeraException("No signing certificate");
            if (_signingDate != DateTime.MinValue && !isCertificateCorrect(certificate, _signingDate))
                throw new RenmeraException("Certificate " + certificate.Subject + " is not valid at " + _signingDate.ToString("u") +
                                           " (valid " + certificate.NotBefore.ToString("u") + " to " + certificate.NotAfter.ToString("u") + ")");
        }
    }
}
