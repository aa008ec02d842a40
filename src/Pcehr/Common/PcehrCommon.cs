/*
 * Shared helpers for My Health Record calls. PopulatePcehrVO reads the active repository URL and a
 * certificate id from the practice databases for a port. CreatePcehrSertificate loads that
 * certificate from the local machine store, and CreatePcehrHeader copies the value object's
 * identity and product fields into the header a request carries. logSoap writes a call's SOAP and
 * MTOM traffic to the log, and ValidateServiceCertificate is the TLS callback that
 * DoesPcehrExistWrapper registers around its call. Populate has to run before the certificate is
 * created, because it sets SertificateId.
 */
using System;
using System.Data.Common;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR;
using RenleRio.DB;
using Renmera.Common;

namespace RenleRio.Pcehr.Common
{
  class PcehrCommon
  {
    /// <summary>
    /// A null SoapMessages is logged as a single line instead of throwing. Passing false for
    /// includeSoapResponse leaves out only the SOAP response; the MTOM request and response are
    /// still logged.
    /// </summary>
    public static void logSoap(SoapMessages soapMessages, string procName, bool includeSoapResponse = true)
    {
      if (soapMessages != null)
      {
        ZedLog.Log(procName + " - SoapRequestMessageId: " + soapMessages.SoapRequestMessageId);
        ZedLog.Log(procName + " - SoapResponseSignatureStatus:" + soapMessages.SoapResponseSignatureStatus);
        ZedLog.Log(procName + " - SoapRequest:\r\n----------\r\n" + soapMessages.SoapRequest + "\r\n----------");
        if (includeSoapResponse)
          ZedLog.Log(procName + " - SoapResponse\r\n----------\r\n" + soapMessages.SoapResponse+ "\r\n----------"); 
	      // MTOMRequest/MTOMResponse is for sending/receiving a binary document (i.e. a PDF)
	      ZedLog.Log(procName+ " - MTOMRequest:\r\n----------\r\n" + (soapMessages.MtomRequest==null? "": System.Text.Encoding.UTF8.GetString(soapMessages.MtomRequest))+ "\r\n----------");
	      // MTOM bytes are decoded as UTF-8 text for the log, and a null array is logged as an
	      // empty block.
	      ZedLog.Log(procName + " - MTOMResponse\r\n----------\r\n" + (soapMessages.MtomResponse==null? "": System.Text.Encoding.UTF8.GetString(soapMessages.MtomResponse)) + "\r\n----------");
      }
      else
      {
        ZedLog.Log(procName + " - Cannot log null value of soapMessages");
      }
    }

    /// <summary>
    /// No policy errors means the certificate is accepted. A name mismatch on its own is accepted
    /// only when the request host is localhost. Equals compares the whole flag value, so a mismatch
    /// combined with chain errors is rejected. The sender is cast to HttpWebRequest, which throws
    /// for any other sender type.
    /// </summary>
    public static bool ValidateServiceCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
      // If the certificate is a valid, signed certificate, return true.
      if (sslPolicyErrors == SslPolicyErrors.None)
      {
        return true;
      }

      if (sslPolicyErrors.Equals(SslPolicyErrors.RemoteCertificateNameMismatch))
      {
        var req = (System.Net.HttpWebRequest)sender;
        if (req.Address.Host.Equals("localhost", StringComparison.CurrentCultureIgnoreCase))
        {
          return true;
        }
      }

      return false;
    }


    public static void PopulatePcehrVO(int port, PcehrVO pcehrVO)
    { 
      // Needs at least one of UserId or HpiiNumber to be non-blank. Both are trimmed first, so a
      // null value throws before the check.
      if (pcehrVO.UserId.Trim().Equals("") && pcehrVO.HpiiNumber.Trim().Equals(""))
      {
        throw new ArgumentException("Populate My Health Record Details HPII and User Id undefined");
      }
      using (DatabaseAccess database = new DatabaseAccess(port))
      {
        string serviceUri;
        // Uses the first active repository row and throws when there is none or when its URI is
        // blank.
        using (var sqlAccess = database.getClinicalCommand("SELECT SERVICE_URI FROM PCEHR_REPOSITORY WHERE IS_ACTIVE='Y'"))
        using (var dbReader = sqlAccess.ExecuteReader())
        {
          if (!dbReader.Read())
          {
            throw new ArgumentException("Populate My Health Record Details could not find a My Health Record Repository");
          }
          serviceUri = dbReader.GetString(dbReader.GetOrdinal("SERVICE_URI")) ?? "";
          if (serviceUri.Trim().Equals(""))
          {
            throw new ArgumentException("Populate My Health Record Details could not find a My Health Record URL");
          }
          // Writes the static URL shared by every PcehrVO instance and thread. Its setter appends
          // a trailing slash when one is missing.
          PcehrVO.PcehrServiceURL = serviceUri;
        }
        // With no clinic code, the site certificate id comes from the clinical database. With a
        // clinic code, the clinic's own certificate id is read from the patients database, and the
        // site id is the fallback.
        if (string.IsNullOrEmpty(pcehrVO.ClinicCode))
        {
          using (var sqlAccess = database.getClinicalCommand("SELECT SITE_CERTIFICATE_ID FROM CRS_SITE_OPTIONS"))
          using (var dbReader = sqlAccess.ExecuteReader())
          {
            if (!dbReader.Read())
            {
              throw new ArgumentException("Populate My Health Record Details could not find a My Health Record SERTIFICATE ");
            }
            pcehrVO.SertificateId = dbReader.GetString(dbReader.GetOrdinal("SITE_CERTIFICATE_ID"));
          }
        }
        else
        {
          // The clinic code is bound as a parameter, not spliced into the SQL text.
          string sql = "SELECT CLINIC_CERTIFICATE_ID FROM CLINICS WHERE CLINIC_CODE=@clinicCode";
          using (var sqlAccess = database.getPatientsCommand(sql))
          {
            DbParameter clinicCodeParameter = sqlAccess.CreateParameter();
            clinicCodeParameter.ParameterName = "@clinicCode";
            clinicCodeParameter.Value = pcehrVO.ClinicCode;
            sqlAccess.Parameters.Add(clinicCodeParameter);
            using (var dbReader = sqlAccess.ExecuteReader())
            {
              // A clinic with no row, or with a NULL or empty certificate id, falls back to the site
              // certificate.
              if (dbReader.Read() && !dbReader.IsDBNull(dbReader.GetOrdinal("CLINIC_CERTIFICATE_ID")) && !string.IsNullOrEmpty(dbReader.GetString(dbReader.GetOrdinal("CLINIC_CERTIFICATE_ID"))))
              {
                pcehrVO.SertificateId = dbReader.GetString(dbReader.GetOrdinal("CLINIC_CERTIFICATE_ID"));
              }
              else
              {
                // Fallback path. It reads the same site row as the no-clinic-code branch and
                // throws when that table is empty.
                using (var clinicalSqlAccess =
                  database.getClinicalCommand("SELECT SITE_CERTIFICATE_ID FROM CRS_SITE_OPTIONS"))
                using (var clinicalDbReader = clinicalSqlAccess.ExecuteReader())
                {
                  if (!clinicalDbReader.Read())
                  {
                    throw new ArgumentException(
                      "Populate My Health Record Details could not find a My Health Record SERTIFICATE ");
                  }
                  pcehrVO.SertificateId = clinicalDbReader.GetString(clinicalDbReader.GetOrdinal("SITE_CERTIFICATE_ID"));
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Looks the certificate up by serial number in LocalMachine\My. It returns null when
    /// isCertificateCorrect rejects it at the current time, so callers can receive null.
    /// </summary>
    public static X509Certificate2 CreatePcehrSertificate(PcehrVO pcehrVO)
    {
      X509Certificate2 x509Certificate2 = X509CertificateUtil.GetCertificate(pcehrVO.SertificateId,
          X509FindType.FindBySerialNumber, StoreName.My, StoreLocation.LocalMachine, true);

      if (X509CertificateUtils.isCertificateCorrect(x509Certificate2, DateTime.Now))
      {
        return x509Certificate2;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// When HpiiNumber is null or empty, the user is identified by UserId as a local system
    /// identifier; otherwise the HPII is used. For example, Hpii "" with UserId "u123" gives type
    /// LocalSystemIdentifier and UserId "u123". UserName is always filled from UserId, not from the
    /// UserName property.
    /// </summary>
    public static CommonPcehrHeader CreatePcehrHeader(PcehrVO pcehrVO)
    {
      CommonPcehrHeader commonPcehrHeader = new CommonPcehrHeader();
      commonPcehrHeader.IhiNumber = pcehrVO.IhiNumber;
      if (string.IsNullOrEmpty(pcehrVO.HpiiNumber))
      {
        commonPcehrHeader.UserIdType = CommonPcehrHeaderUserIDType.LocalSystemIdentifier;
        commonPcehrHeader.UserId = pcehrVO.UserId;
      }
      else
      {
        commonPcehrHeader.UserIdType = CommonPcehrHeaderUserIDType.HPII;
        commonPcehrHeader.UserId = pcehrVO.HpiiNumber;
      }
      commonPcehrHeader.UserName = pcehrVO.UserId;
      commonPcehrHeader.OrganisationName = pcehrVO.OrganisationName;
      commonPcehrHeader.OrganisationId = pcehrVO.OrganisationId;
      commonPcehrHeader.ClientSystemType = CommonPcehrHeaderClientSystemType.CIS;
      commonPcehrHeader.ProductPlatform = pcehrVO.Platform;
      commonPcehrHeader.ProductName = pcehrVO.ProductName;
      commonPcehrHeader.ProductVersion = pcehrVO.ProductVersion;
      commonPcehrHeader.ProductVendor = pcehrVO.Vendor;
      // Every header field is logged, including the IHI.
      ZedLog.Log(string.Format("CreatePcehrHeader - {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}",
        commonPcehrHeader.IhiNumber,commonPcehrHeader.UserIdType,commonPcehrHeader.UserId,
        commonPcehrHeader.UserName,commonPcehrHeader.OrganisationName,commonPcehrHeader.OrganisationId,
        commonPcehrHeader.ClientSystemType,commonPcehrHeader.ProductPlatform,commonPcehrHeader.ProductName,
        commonPcehrHeader.ProductVersion,commonPcehrHeader.ProductVendor));
      return commonPcehrHeader;
    }

  

  }

}
