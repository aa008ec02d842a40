/*
 * Asks the My Health Record service whether a record exists for a patient. It fills the value
 * object from the database for the given port, builds the certificate and common header from it,
 * calls the doesPCEHRExist endpoint, logs the SOAP exchange and returns the response. While the
 * call runs, PcehrCommon.ValidateServiceCertificate is added to the process-wide
 * ServicePointManager callback and is removed in finally, so during that window it also applies to
 * other HTTPS requests in the process. Service faults are rethrown as PcehrException with the
 * service's error code and message.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.PCEHR.PCEHRProfile;
using Renmera.Common;
using RenleRio.Pcehr.Common;

namespace RenleRio.DoesPCEHRExist
{
  class DoesPcehrExistWrapper
  {
    public doesPCEHRExistResponse DoesPcehrExist(int port, PcehrVO pcehrVO)
    {
      ZedLog.Log(string.Format("DoesPcehrExist Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5}",
      port, pcehrVO.IhiNumber,pcehrVO.HpiiNumber,pcehrVO.UserId,pcehrVO.OrganisationId,pcehrVO.OrganisationName));
      // Must run first. It sets the static PcehrVO.PcehrServiceURL that GetPcehrExistUrl reads
      // below, and the SertificateId that the certificate lookup uses.
      PcehrCommon.PopulatePcehrVO(port, pcehrVO);
      // CreatePcehrSertificate returns null when the certificate check fails. The same certificate
      // object is passed for both certificate parameters of the client.
      X509Certificate2 certificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
      CommonPcehrHeader commonHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);
      var doesPCEHRExistClient = new DoesPCEHRExistClient(new Uri(PcehrVO.GetPcehrExistUrl()),certificate, certificate);

      RemoteCertificateValidationCallback remoteCertificateValidationCallback = PcehrCommon.ValidateServiceCertificate;
      // ServerCertificateValidationCallback is static, so this += affects the whole process until
      // the matching -= in finally.
      ServicePointManager.ServerCertificateValidationCallback += remoteCertificateValidationCallback;
      try
      {
        doesPCEHRExistResponse doesPCEHRExistResponse = doesPCEHRExistClient.DoesPCEHRExist(commonHeader);
        PcehrCommon.logSoap(doesPCEHRExistClient.SoapMessages, "DoesPcehrExist");
        ZedLog.Log("DoesPcehrExist  - Result:\r\n----------\r\n" + doesPCEHRExistResponse.SerializeToXml().OuterXml + "\r\n----------");
        return doesPCEHRExistResponse;
      }
      catch (FaultException<StandardErrorType> fe)
      {
        ZedLog.Log("DoesPcehrExist End Error - FaultException");
        PcehrCommon.logSoap(doesPCEHRExistClient.SoapMessages, "DoesPcehrExist");
        ZedLog.LogError(fe, "DoesPcehrExist " + fe.Detail.errorCode + " " + fe.Detail.message);
        throw new PcehrException(fe.Detail.errorCode.ToString(), fe.Detail.message);
      }
      catch (Exception e)
      {
        ZedLog.Log("DoesPcehrExist End Error - Exception");
        PcehrCommon.logSoap(doesPCEHRExistClient.SoapMessages, "DoesPcehrExist");
        ZedLog.LogError(e, "DoesPcehrExist " + e.Message + (e.Data != null ? e.Data.ToString() : ""));
        throw new Exception(e.Message, e);
      }
      finally
      {
        PcehrCommon.logSoap(doesPCEHRExistClient.SoapMessages, "DoesPcehrExist");
        // Undoes the += above whether the call returned or threw.
        ServicePointManager.ServerCertificateValidationCallback -= remoteCertificateValidationCallback;
      }
    }

    private bool ValidateServiceCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
      // If the certificate is a valid, signed certificate, return true.
      if (sslPolicyErrors == SslPolicyErrors.None)
      {
        return true;
      }

      if (sslPolicyErrors.Equals(SslPolicyErrors.RemoteCertificateNameMismatch))
      {
        var req = (HttpWebRequest)sender;
        if (req.Address.Host.Equals("localhost", StringComparison.CurrentCultureIgnoreCase))
        {
          return true;
        }
      }

      return false;
    }

  }
}
