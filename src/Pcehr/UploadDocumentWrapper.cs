/*
 * Uploads a document package to the PCEHR repository, either as a new document or as a replacement
 * for an earlier one. The value object is first populated for the port, and the certificate and
 * header are then built from it. A process-wide certificate validation callback is attached for
 * the call and detached in the finally block. The client builds the request from the package bytes
 * and the format, facility and practice metadata, then sends it with the header. Only
 * FaultException is converted; any other exception passes through after the finally block runs.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml.Serialization;
using Renmera.Common;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.PCEHR.DocumentRepository;
using SchemaUtils;
using RenleRio.Pcehr.Common;

namespace RenleRio.Pcehr
{
    internal class UploadDocumentWrapper
    {
        public RegistryResponseType UploadDocument(int port, PcehrVO pcehrVO, byte[] packageBytes, string documentFormatCode, string documentFormatName, HealthcareFacilityTypeCodes healthcareFacilityType, PracticeSettingTypes practiceSettingType, string previousDocumentUuid)
        {
            ZedLog.Log(string.Format("UploadDocument Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5} format={6} / {7}", port, pcehrVO.IhiNumber, pcehrVO.HpiiNumber, pcehrVO.UserId, pcehrVO.OrganisationId, pcehrVO.OrganisationName, documentFormatName, documentFormatCode));
            PcehrCommon.PopulatePcehrVO(port,pcehrVO);
            var pcehrCertificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            var pcehrHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);

            var pcehrService = new UploadDocumentClient(new Uri(PcehrVO.GetUploadDocumentUrl()), pcehrCertificate, pcehrCertificate);

            RemoteCertificateValidationCallback ValidateServiceCertificate = new RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            // This handler is static and process-wide, so it must be removed in the finally block
            // below.
            ServicePointManager.ServerCertificateValidationCallback += ValidateServiceCertificate;

            // The package is logged before the try, so it is recorded even if building or sending
            // the request fails.
            ZedLog.LogAsFile(packageBytes);
            try
            {
                ProvideAndRegisterDocumentSetRequestType provAndRegReq;

                // A null or empty previousDocumentUuid means a new document. Any other value is
                // sent as the id of the document being replaced.
                if (string.IsNullOrEmpty(previousDocumentUuid))
                {
                    provAndRegReq = pcehrService.CreateRequestForNewDocument(packageBytes, documentFormatCode, documentFormatName, healthcareFacilityType, practiceSettingType);
                }
                else
                {
                    provAndRegReq = pcehrService.CreateRequestForReplacement(packageBytes, documentFormatCode, documentFormatName, healthcareFacilityType, practiceSettingType, previousDocumentUuid);
                }

                // Submit the request to service.
                var registryResp = pcehrService.UploadDocument(pcehrHeader, provAndRegReq);
                PcehrCommon.logSoap(pcehrService.SoapMessages, "UploadDocument", true);
                // The registry response is serialised to XML only for this log entry; the object
                // itself is returned unchanged.
                ZedLog.Log("UploadDocument  - Result:\r\n----------\r\n" + registryResp.SerializeToXml().OuterXml + "\r\n----------");
                ZedLog.Log("UploadDocument End");

                return registryResp;
            }
            catch (FaultException ex)
            {
                // Any FaultException, typed or not, becomes a PcehrException that carries only its
                // message, while the fault's XML goes to the error log.
                ZedLog.Log("UploadDocument End Error - FaultException");
                PcehrCommon.logSoap(pcehrService.SoapMessages, "UploadDocument", true);
                ZedLog.LogError(ex, "UploadDocument " + ex.SerializeToXml().OuterXml);
                throw new PcehrException(ex.Message);
            }
            finally
            {
                // Runs on both paths, so the SOAP messages are logged and the callback is removed
                // even when an exception escapes.
                PcehrCommon.logSoap(pcehrService.SoapMessages, "UploadDocument", true);
                ServicePointManager.ServerCertificateValidationCallback -= ValidateServiceCertificate;
            }
        }
    }
}
