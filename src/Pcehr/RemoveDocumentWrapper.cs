/*
 * Removes one document from a personal health record through the remove-document web service and
 * logs the SOAP exchange. RemoveDocument first lets PcehrCommon fill in the caller's PcehrVO, then
 * builds the certificate, header and client from it. It turns the numeric reason id into the
 * service's reason enum, sends the request and returns the response. Faults are rethrown as
 * PcehrException carrying the service's error code, and any other exception is wrapped in a plain
 * Exception. A process-wide certificate validation callback is added around the call and removed
 * in finally. Unlike registration, this call writes no status back to the database.
 */
using System;
using Nehta.VendorLibrary.PCEHR.RemoveDocument;
using System.ServiceModel;
using Renmera.Common;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.Common;
using RenleRio.Pcehr.Common;
using System.Security.Cryptography.X509Certificates;

namespace RenleRio.Pcehr
{
    class RemoveDocumentWrapper
    {
        /// <summary>
        /// pcehrVO is passed in and then updated by PcehrCommon.PopulatePcehrVO, so the caller's
        /// object holds the filled-in values afterwards.
        /// </summary>
        public removeDocumentResponse RemoveDocument(int port, PcehrVO pcehrVO, string documentId, int removeDocumentReasonId)
        {
            ZedLog.Log(String.Format("RemoveDocument Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5} documentId={6}",
                port, pcehrVO.IhiNumber, pcehrVO.HpiiNumber, pcehrVO.UserId, pcehrVO.OrganisationId, pcehrVO.OrganisationName, documentId));

            PcehrCommon.PopulatePcehrVO(port, pcehrVO);

            X509Certificate2 serviceCert = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            CommonPcehrHeader commonHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);

            RemoveDocumentClient removeDocumentClient = new RemoveDocumentClient(new Uri(PcehrVO.GetRemoveDocumentURL()), serviceCert, serviceCert);

            System.Net.Security.RemoteCertificateValidationCallback vc = new System.Net.Security.RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            System.Net.ServicePointManager.ServerCertificateValidationCallback += vc;

            // The reason id is mapped to removeDocumentReasonForRemoval by Utils.NumToEnum before
            // the request is built.
            removeDocumentReasonForRemoval removeDocumentReasonForRemoval = Utils.NumToEnum<removeDocumentReasonForRemoval>(removeDocumentReasonId);

            try
            {
                removeDocument requestData = new removeDocument()
                {
                    documentID = documentId,
                    reasonForRemoval = removeDocumentReasonForRemoval,
                };

                removeDocumentResponse response = removeDocumentClient.RemoveDocument(commonHeader, requestData);
                PcehrCommon.logSoap(removeDocumentClient.SoapMessages, "RemoveDocument", true);
                ZedLog.Log("RemoveDocument  - Result:\r\n----------\r\n" + response.SerializeToXml().OuterXml + "\r\n----------");
                return response;
            }
            catch (FaultException<StandardErrorType> fex)
            {
                ZedLog.Log("RemoveDocument End Error - FaultException");
                PcehrCommon.logSoap(removeDocumentClient.SoapMessages, "RemoveDocument", true);
                ZedLog.LogError(fex, "RemoveDocument " + fex.Detail.errorCode + " " + fex.Detail.message);
                throw new PcehrException(fex.Detail.errorCode.ToString(), fex.Detail.message);
            }
            catch (Exception ex)
            {
                ZedLog.Log("RemoveDocument End Error - Exception");
                PcehrCommon.logSoap(removeDocumentClient.SoapMessages, "RemoveDocument", true);
                ZedLog.LogError(ex, "RemoveDocument " + ex.Message + (ex.Data != null ? ex.Data.ToString() : ""));
                // The new exception keeps the original message and carries the original exception
                // as its inner exception.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= vc;
            }
        }
    }
}
