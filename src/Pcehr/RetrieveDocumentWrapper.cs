/*
 * Fetches one document from the PCEHR document repository by its document and repository ids. The
 * value object is first populated for the given port, and the client certificate and request
 * header are then built from it. A process-wide server certificate validation callback is attached
 * only for the length of the call and is detached in the finally block, where the SOAP exchange is
 * also logged. Service faults are turned into PcehrException, and other failures are rewrapped
 * before being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Renmera.Common;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.PCEHR.DocumentRepository;
using Nehta.VendorLibrary.PCEHR.PCEHRProfile;
using SchemaUtils;
using RenleRio.Pcehr.Common;

namespace RenleRio.Pcehr
{
    internal class RetrieveDocumentWrapper
    {

        public RetrieveDocumentSetResponseType RetrieveDocument(int port, PcehrVO pcehrVO, string documentId,string repositoryId)
        {
            ZedLog.Log(string.Format("RetrieveDocument Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5} documentId={6} repositoryId={7}", port, pcehrVO.IhiNumber, pcehrVO.HpiiNumber, pcehrVO.UserId, pcehrVO.OrganisationId, pcehrVO.OrganisationName, documentId, repositoryId));
            // Runs before the certificate and header are created, since both are built from the
            // same pcehrVO that this call fills for the port.
            PcehrCommon.PopulatePcehrVO(port,pcehrVO);
            var pcehrCertificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            var pcehrHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);

            // The same certificate object is passed for both certificate parameters of the client.
            var pcehrService = new GetDocumentClient(new Uri(PcehrVO.GetDocumentURL()), pcehrCertificate, pcehrCertificate);

            RemoteCertificateValidationCallback ValidateServiceCertificate = new RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            // ServicePointManager is static, so this handler applies to every HTTPS request in the
            // process until the finally block removes it.
            ServicePointManager.ServerCertificateValidationCallback += ValidateServiceCertificate;
            try
            {
                // The request takes an array, but only one entry is built here, so the response
                // covers a single document.
                var rds = new List<RetrieveDocumentSetRequestTypeDocumentRequest>();
                rds.Add(new RetrieveDocumentSetRequestTypeDocumentRequest()
                {
                    DocumentUniqueId = documentId,
                    RepositoryUniqueId = repositoryId,
                });
                return pcehrService.GetDocument(pcehrHeader, rds.ToArray());

            }
            catch (FaultException<StandardErrorType> ex)
            {
                // Faults carrying StandardErrorType detail become a PcehrException with the
                // fault's error code and message.
                ZedLog.Log("RetrieveDocument End Error - FaultException");
                PcehrCommon.logSoap(pcehrService.SoapMessages,"RetrieveDocument",true);
                ZedLog.LogError(ex, "RetrieveDocument " + ex.Detail.errorCode + " " + ex.Detail.message);
                throw new PcehrException(ex.Detail.errorCode.ToString(), ex.Detail.message);
            }
            catch (PcehrException ex)
            {
                PcehrCommon.logSoap(pcehrService.SoapMessages, "RetrieveDocument", true);
                // Passed on unchanged, so it is not wrapped by the general handler below.
                throw ex;
            }
            catch (Exception ex)
            {
                ZedLog.Log("RetrieveDocument End Error - Exception");
                PcehrCommon.logSoap(pcehrService.SoapMessages, "RetrieveDocument", true);
                ZedLog.LogError(ex, "RetrieveDocument " + ex.Message + (ex.Data != null ? ex.Data.ToString() : ""));
                // Any other failure is rethrown as a plain Exception with the same message,
                // keeping the original as the inner exception.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // Runs on success and on failure, so the SOAP messages are logged and the callback
                // removed whichever way the call ends.
                PcehrCommon.logSoap(pcehrService.SoapMessages, "RetrieveDocument", true);
                ServicePointManager.ServerCertificateValidationCallback -= ValidateServiceCertificate;
            }
        }
    }
}
