// Stand-in for the NEHTA vendor library: the PCEHR B2B service clients. Each one works on the local record store that its
// endpoint URI names (LocalStore.cs) instead of calling the national service; faults come as FaultException<StandardErrorType>.
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR.DocumentRegistry;
using Nehta.VendorLibrary.PCEHR.DocumentRepository;
using Nehta.VendorLibrary.PCEHR.LocalStore;

namespace Nehta.VendorLibrary.PCEHR
{
    /// <summary>Runs one store operation: records the request and response (or fault) in SoapMessages, turns store errors into faults.</summary>
    internal static class ClientCall
    {
        public static TResult Run<TFault, TResult>(SoapMessages messages, CommonPcehrHeader header, object request, Func<TResult> operation) where TFault : new()
        {
            // The recorded request and response are plain XML of the header, request and result,
            // with no WS-Security signature, and the response signature status is a fixed text.
            // The vendor library records the SOAP messages actually sent and received, and the
            // outcome of checking the response signature.
            messages.SoapRequestMessageId = "urn:uuid:" + Guid.NewGuid();
            messages.SoapResponseSignatureStatus = "Local record store (unsigned)";
            messages.SoapRequest = "<Envelope><Header>" + Xml(header) + "</Header><Body>" + Xml(request) + "</Body></Envelope>";
            messages.SoapResponse = "";
            try
            {
                TResult result = operation();
                messages.SoapResponse = "<Envelope><Body>" + Xml(result) + "</Body></Envelope>";
                return result;
            }
            catch (PcehrStoreException ex)
            {
                var detail = new TFault();
                typeof(TFault).GetProperty("errorCode").SetValue(detail, ex.Code);
                typeof(TFault).GetProperty("message").SetValue(detail, ex.Message);
                messages.SoapResponse = "<Envelope><Body><Fault>" + Xml(detail) + "</Fault></Body></Envelope>";
                throw new FaultException<TFault>(detail, new FaultReason(ex.Message), new FaultCode(ex.Code));
            }
        }

        private static string Xml(object o) { return o == null ? "" : o.SerializeToXml().DocumentElement.OuterXml; }
    }

    /// <summary>
    /// What every client shares: the local record store its endpoint names, and the messages of its last call. As the
    /// national service is, the store is reached only with the organisation's certificate: a call without one fails.
    /// </summary>
    public abstract class LocalStoreClient
    {
        private readonly PcehrStore _store;
        private readonly X509Certificate2 _certificate;
        public SoapMessages SoapMessages { get; } = new SoapMessages();
        protected LocalStoreClient(Uri endpoint, X509Certificate2 signingCertificate) { _store = new PcehrStore(endpoint, signingCertificate); _certificate = signingCertificate; }
        internal PcehrStore store => _certificate != null ? _store : throw new InvalidOperationException("The client certificate is not provided: the PCEHR is called with the organisation's certificate");
    }

    public class DoesPCEHRExistClient : LocalStoreClient
    {
        /// <summary>
        /// Each client constructor here ignores the TLS certificate and uses the signing
        /// certificate only to decide whether the store can be reached. The vendor library's
        /// clients use the TLS certificate for the mutually authenticated HTTPS connection to the
        /// national service, and the signing certificate to sign each SOAP request.
        /// </summary>
        public DoesPCEHRExistClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public PCEHRProfile.doesPCEHRExistResponse DoesPCEHRExist(CommonPcehrHeader header)
        {
            return ClientCall.Run<PCEHRProfile.StandardErrorType, PCEHRProfile.doesPCEHRExistResponse>(SoapMessages, header, null, () => store.DoesPCEHRExist(header));
        }
    }

    public class GainPCEHRAccessClient : LocalStoreClient
    {
        public GainPCEHRAccessClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public PCEHRProfile.responseStatusType GainPCEHRAccess(CommonPcehrHeader header, PCEHRProfile.gainPCEHRAccessPCEHRRecord record, out PCEHRProfile.gainPCEHRAccessResponseIndividual individual)
        {
            // The individual is always returned empty in this stub, whereas the national service
            // fills it with the details of the person whose record was accessed.
            individual = new PCEHRProfile.gainPCEHRAccessResponseIndividual();
            return ClientCall.Run<PCEHRProfile.StandardErrorType, PCEHRProfile.responseStatusType>(SoapMessages, header, record, () => store.GainAccess(header, record));
        }
    }

    public class GetDocumentListClient : LocalStoreClient
    {
        public GetDocumentListClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public AdhocQueryResponse GetDocumentList(CommonPcehrHeader header, AdhocQueryRequest request)
        {
            return ClientCall.Run<PCEHRProfile.StandardErrorType, AdhocQueryResponse>(SoapMessages, header, request, () => store.GetDocumentList(header, request));
        }
    }

    public class GetDocumentClient : LocalStoreClient
    {
        public GetDocumentClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public RetrieveDocumentSetResponseType GetDocument(CommonPcehrHeader header, RetrieveDocumentSetRequestTypeDocumentRequest[] requests)
        {
            return ClientCall.Run<PCEHRProfile.StandardErrorType, RetrieveDocumentSetResponseType>(SoapMessages, header, requests, () => store.GetDocument(header, requests));
        }
    }

    public class UploadDocumentClient : LocalStoreClient
    {
        public UploadDocumentClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public ProvideAndRegisterDocumentSetRequestType CreateRequestForNewDocument(byte[] package, string formatCode, string formatCodeName, HealthcareFacilityTypeCodes healthcareFacilityType, PracticeSettingTypes practiceSetting)
        {
            return CreateRequestForReplacement(package, formatCode, formatCodeName, healthcareFacilityType, practiceSetting, null);
        }

        public ProvideAndRegisterDocumentSetRequestType CreateRequestForReplacement(byte[] package, string formatCode, string formatCodeName, HealthcareFacilityTypeCodes healthcareFacilityType, PracticeSettingTypes practiceSetting, string uuidOfDocumentToReplace)
        {
            return new ProvideAndRegisterDocumentSetRequestType
            {
                Package = package, FormatCode = formatCode, FormatCodeName = formatCodeName,
                HealthcareFacilityType = healthcareFacilityType, PracticeSetting = practiceSetting, ReplacedEntryUuid = uuidOfDocumentToReplace
            };
        }

        public RegistryResponseType UploadDocument(CommonPcehrHeader header, ProvideAndRegisterDocumentSetRequestType request)
        {
            return ClientCall.Run<PCEHRProfile.StandardErrorType, RegistryResponseType>(SoapMessages, header, request, () => store.UploadDocument(header, request));
        }
    }

    public class RemoveDocumentClient : LocalStoreClient
    {
        public RemoveDocumentClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public RemoveDocument.removeDocumentResponse RemoveDocument(CommonPcehrHeader header, RemoveDocument.removeDocument request)
        {
            return ClientCall.Run<RemoveDocument.StandardErrorType, RemoveDocument.removeDocumentResponse>(SoapMessages, header, request, () => store.RemoveDocument(header, request));
        }
    }

    public class GetChangeHistoryViewClient : LocalStoreClient
    {
        public GetChangeHistoryViewClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public GetChangeHistoryView.getChangeHistoryViewResponse GetChangeHistoryView(CommonPcehrHeader header, GetChangeHistoryView.getChangeHistoryView request)
        {
            return ClientCall.Run<GetChangeHistoryView.StandardErrorType, GetChangeHistoryView.getChangeHistoryViewResponse>(SoapMessages, header, request, () => store.GetChangeHistoryView(header, request));
        }
    }

    public class GetViewClient : LocalStoreClient
    {
        public GetViewClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public GetView.getViewResponse GetView(CommonPcehrHeader header, GetView.getView request)
        {
            return ClientCall.Run<GetView.StandardErrorType, GetView.getViewResponse>(SoapMessages, header, request, () => store.GetView(header, request));
        }
    }

    public class RegisterPCEHRClient : LocalStoreClient
    {
        public RegisterPCEHRClient(Uri endpoint, X509Certificate2 signingCertificate, X509Certificate2 tlsCertificate) : base(endpoint, signingCertificate) { }

        public RegisterPCEHR.registerPCEHRResponse RegisterPCEHR(CommonPcehrHeader header, RegisterPCEHR.registerPCEHR request)
        {
            return ClientCall.Run<RegisterPCEHR.StandardErrorType, RegisterPCEHR.registerPCEHRResponse>(SoapMessages, header, request, () => store.Register(header, request));
        }
    }
}
