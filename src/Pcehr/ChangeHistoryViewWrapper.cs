/*
 * Fetches the change history of one PCEHR document and returns the registry object list as an XML
 * string. GetChangeHistoryView fills in pcehrVO for the port and builds a client certificate and
 * common header from it. It registers a process-wide server certificate check for the length of
 * the call and sends a request that names only the document ID. A registry error in the reply, or
 * a SOAP fault, surfaces as a PcehrException; any other failure is logged and rethrown wrapped in
 * a plain Exception.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Renmera.Common;
using RenleRio.Pcehr.Common;
using Nehta.VendorLibrary.PCEHR;
using SNA = Nehta.VendorLibrary.Common;
using CDA = Nehta.VendorLibrary.CDAPackage;

namespace RenleRio.Pcehr
{
    internal class ChangeHistoryViewWrapper
    {
        public String GetChangeHistoryView(int port, PcehrVO pcehrVO, String documentId)
        {
            // Logged before PopulatePcehrVO runs, so the values shown are the ones the caller
            // supplied.
            ZedLog.Log(string.Format("GetChangeHistoryView Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5} documentid={6}", port, pcehrVO.IhiNumber, pcehrVO.HpiiNumber, pcehrVO.UserId, pcehrVO.OrganisationId, pcehrVO.OrganisationName, documentId));
            // The certificate and header below are built from pcehrVO, so it is filled in for the
            // port first.
            PcehrCommon.PopulatePcehrVO(port, pcehrVO);
            X509Certificate2 pcehrCertificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            CommonPcehrHeader pcehrHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);

            GetChangeHistoryViewClient proxy = new GetChangeHistoryViewClient(new Uri(PcehrVO.GetDocumentChangeHistory()), pcehrCertificate, pcehrCertificate);
            RemoteCertificateValidationCallback clientPCEHRCallback = new RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            // ServicePointManager's callback is shared by the whole process, so the handler added
            // here is removed in the finally block and does not outlive this call.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += clientPCEHRCallback;
            try
            {
                GetChangeHistoryView.getChangeHistoryView request = new GetChangeHistoryView.getChangeHistoryView();
                request.documentID = documentId;
                GetChangeHistoryView.getChangeHistoryViewResponse result = proxy.GetChangeHistoryView(pcehrHeader, request);
                // Only the first registry error is reported: a list of three errors throws with
                // the code and context of element 0. An absent or empty list counts as success.
                if (result.AdhocQueryResponse.RegistryErrorList != null && result.AdhocQueryResponse.RegistryErrorList.RegistryError != null && result.AdhocQueryResponse.RegistryErrorList.RegistryError.Length > 0)
                {
                    GetChangeHistoryView.RegistryError error = result.AdhocQueryResponse.RegistryErrorList.RegistryError[0];
                    throw new PcehrException(error.errorCode, error.codeContext);
                }
                else
                {
                    string xml = result.AdhocQueryResponse.RegistryObjectList.SerializeToXml().OuterXml;
                    PcehrCommon.logSoap(proxy.SoapMessages, "GetChangeHistoryView", true);
                    ZedLog.Log("GetChangeHistoryView  - Result - " + xml);
                    ZedLog.Log("GetChangeHistoryView End");

                    return xml;
                }
            }
            catch (FaultException<GetChangeHistoryView.StandardErrorType> ex)
            {
                ZedLog.Log("GetChangeHistoryView End Error - FaultException");
                PcehrCommon.logSoap(proxy.SoapMessages, "GetChangeHistoryView", true);
                ZedLog.LogError(ex, "GetChangeHistoryView " + ex.Detail.errorCode + " " + ex.Detail.message);
                throw new PcehrException(ex.Detail.errorCode.ToString(), ex.Detail.message);
            }
            catch (PcehrException ex)
            {
                // This catch sits before the general one, so a registry error thrown above keeps
                // its code and message as a PcehrException instead of being wrapped in a plain
                // Exception.
                throw new PcehrException(ex.Code, ex.Message);
            }
            catch (Exception ex)
            {
                ZedLog.Log("GetChangeHistoryView End Error - Exception");
                PcehrCommon.logSoap(proxy.SoapMessages, "GetChangeHistoryView", true);
                ZedLog.LogError(ex, "GetChangeHistoryView " + ex.Message + (ex.Data == null ? "" : ex.Data.ToString()));
                throw new Exception(ex.Message, ex); ;
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= clientPCEHRCallback;
            }
        }
    }
}
