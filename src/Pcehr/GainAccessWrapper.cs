/*
 * Asks the PCEHR service for access to a patient's record and returns the service's response
 * status. GainPcehrAccess populates pcehrVO for the port and builds the certificate, header and
 * client from it. It then fills in the authorisation details according to the requested access
 * type before sending. A server certificate check is registered process-wide only for the duration
 * of the call. SOAP faults become a PcehrException carrying the fault's code and message; other
 * failures are logged along with the SOAP exchange and rethrown wrapped in a plain Exception.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml.XPath;
using System.Xml.Xsl;
using Renmera.Common;
using RenleRio.Pcehr.Common;
using Nehta.VendorLibrary.PCEHR;
using SNA = Nehta.VendorLibrary.Common;
using CDA = Nehta.VendorLibrary.CDAPackage;

namespace RenleRio.Pcehr
{
    internal class GainAccessWrapper
    {
        public PCEHRProfile.responseStatusType GainPcehrAccess(int port, PcehrVO pcehrVO)
        {
            ZedLog.Log(string.Format("GainPcehrAccess Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5}", port, pcehrVO.IhiNumber, pcehrVO.HpiiNumber, pcehrVO.UserId, pcehrVO.OrganisationId, pcehrVO.OrganisationName));
            PcehrCommon.PopulatePcehrVO(port, pcehrVO);
            X509Certificate2 pcehrCertificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            CommonPcehrHeader pcehrHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);
            // The same certificate instance is passed for both certificate arguments of the
            // client.
            Nehta.VendorLibrary.PCEHR.GainPCEHRAccessClient proxy = new GainPCEHRAccessClient(new Uri(PcehrVO.GainPCEHRAccessURL()), pcehrCertificate, pcehrCertificate);

            // Gain Access Request
            PCEHRProfile.gainPCEHRAccessPCEHRRecord recordType = new PCEHRProfile.gainPCEHRAccessPCEHRRecord();
            recordType.authorisationDetails = new PCEHRProfile.gainPCEHRAccessPCEHRRecordAuthorisationDetails();
            // When HiddenAccess is true, the authorisation details are sent without an access type
            // or code being set here.
            if (!pcehrVO.HiddenAccess)
            {
                // Only two access types are copied across. accessCodeProvided also carries
                // pcehrVO.AccessCode, emergencyAccessNoAccessCode carries no code, and any other
                // AccessType leaves the details as constructed.
                if (pcehrVO.AccessType.Equals(PCEHRProfile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType.accessCodeProvided))
                {
                    recordType.authorisationDetails.accessType = PCEHRProfile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType.accessCodeProvided;
                    recordType.authorisationDetails.accessCode = pcehrVO.AccessCode;
                }
                if (pcehrVO.AccessType.Equals(PCEHRProfile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType.emergencyAccessNoAccessCode))
                {
                    recordType.authorisationDetails.accessType = PCEHRProfile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType.emergencyAccessNoAccessCode;
                }
            }
            PCEHRProfile.gainPCEHRAccessResponseIndividual response = new PCEHRProfile.gainPCEHRAccessResponseIndividual();
            RemoteCertificateValidationCallback clientPCEHRCallback = new RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            System.Net.ServicePointManager.ServerCertificateValidationCallback += clientPCEHRCallback;
            try
            {
                // The individual's details arrive in the out parameter, and the method returns
                // only the status.
                PCEHRProfile.responseStatusType result = proxy.GainPCEHRAccess(pcehrHeader, recordType, out response);
                PcehrCommon.logSoap(proxy.SoapMessages, "GainPcehrAccess", true);
                ZedLog.Log("GainPcehrAccess  - Result:\r\n----------\r\n" + result.SerializeToXml().OuterXml + "\r\n----------");
                return result;
            }
            catch (FaultException<PCEHRProfile.StandardErrorType> ex)
            {
                ZedLog.Log("GainPcehrAccess End Error - FaultException");
                PcehrCommon.logSoap(proxy.SoapMessages, "GainPcehrAccess", true);
                ZedLog.LogError(ex, "GainPcehrAccess " + ex.Detail.errorCode + " " + ex.Detail.message);
                throw new PcehrException(ex.Detail.errorCode.ToString(), ex.Detail.message);
            }
            catch (Exception ex)
            {
                ZedLog.Log("GainPcehrAccess End Error - Exception");
                PcehrCommon.logSoap(proxy.SoapMessages, "GainPcehrAccess", true);
                ZedLog.LogError(ex, "GainPcehrAccess " + ex.Message + (ex.Data == null ? "" : ex.Data.ToString()));
                throw new Exception(ex.Message, ex); ;
            }
            finally
            {
                // This runs on success and failure alike, so the validation handler does not stay
                // attached to the shared ServicePointManager after the call.
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= clientPCEHRCallback;
            }
        }
    }
}
