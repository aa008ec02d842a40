/*
 * Declares the WCF service contract through which clients reach the clinical messaging features:
 * building CDA documents, queueing them for delivery, electronic script messages, address-book
 * lookups and national health record (PCEHR) queries. Each method marked OperationContract becomes
 * one operation under the contract's namespace, and its name and action default to the method
 * name. Renaming a method or changing its parameter list therefore changes the wire contract that
 * existing clients rely on. Many operations take a port or server port as their first argument.
 * The two small interfaces at the end are not service contracts; they only declare getters for
 * search filters and diagnostic parameters.
 */
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using Nehta.VendorLibrary.PCEHR;
using RenleRio.DB;
using RenleRio.Pcehr.Common;

namespace RenleRio.WebService
{
    /// <summary>
    /// Webservice interface
    /// </summary>
    [ServiceContract(Namespace = "http://www.renmera.com.au/RenmeraClinical")]
    public interface IClinicalWebService
    {
        /// <summary>
        /// Takes no input, so a client can call it to check that the service answers before it
        /// sends real work.
        /// </summary>
        [OperationContract]
        string AreYouThere();

        [OperationContract]
        string Echo(string something);

        [OperationContract]
        string TransformCdaToHtml(string xmlCda);

        /// <summary>
        /// The three Build operations share CommonCdaParams and differ only in the
        /// document-specific parameter object, and all three return GenericCdaResponse.
        /// </summary>
        [OperationContract]
        GenericCdaResponse BuildCdaSharedHealthSummary(CommonCdaParams commonParam, SharedHealthSummaryParams shsParam);

        [OperationContract]
        GenericCdaResponse BuildCdaReferral(CommonCdaParams commonParam, ReferralParams referralParam);

        [OperationContract]
        GenericCdaResponse BuildCdaEventSummary(CommonCdaParams commonParam, EventSummaryParams esParam);

        /// <summary>
        /// Identifies the sender by doctor, staff and clinic codes; the next operation is the same
        /// except that it takes a user name where this one takes the doctor code.
        /// </summary>
        [OperationContract]
        GenericCdaResponse QueueCDADocument(CommonCdaParams commonParam, string fromDoctorCode, string fromStaffCode, string fromClinicCode);

        [OperationContract]
        GenericCdaResponse QueueCDADocumentForUser(CommonCdaParams commonParam, string PCEHR_UserName, string fromStaffCode, string fromClinicCode);

        /// <summary>
        /// Keyed by the local patient id together with both the record's document id and its
        /// repository id.
        /// </summary>
        [OperationContract]
        bool doesDocumentExist(int port, int patientId, string pcehrDocumentId, string pcehrRepositoryId, DocumentEntity documentEntyty);

        [OperationContract]
        bool HpiOSupportsServiceCategory(int serverPort, string hpiO, string serviceCategory);

        [OperationContract]
        string DuplicateJobForDocument(int port, int patientId, int documentId, DocumentEntity documentEntyty,
            RecipientCategory recipientType);

        [OperationContract]
        ELSDoesInteractionExists DoesInteractionExists(int port, string endpointUrl, string serviceCategory,
            string serviceInterface, string hpio);

        [OperationContract]
        string ImportShsDumpFile(string filename);

        /// <summary>
        /// The script operations pass dates, ports and consent flags as strings, so any format or
        /// parsing rules belong to the implementation, not to this contract.
        /// </summary>
        [OperationContract]
        string DoctorSendScriptToErx(int dbPort, string entityId, string contentItems, string createdDate, string server,
            string port, string medViewConsent, string notificationConsent);

        [OperationContract]
        string DoctorCancelScriptDrugToErx(string entityId, string createdDate, string scid, int sequence, string server, string port, string medViewConsent,
            string notificationConsent);

        [OperationContract]
        string DoctorCancelScriptDrugToNPDR(string entityId, string createdDate, string scid, int sequence, string server, string port, string medViewConsent,
            string notificationConsent, string contentItems);

        [OperationContract]
        string DoctorRequestNotificationListFromErx(string entityId, string server, string port);

        [OperationContract]
        string DoctorSendNotificationAcknowledgementToErx(string entityId, string server, string port, string notificationBatchToken, string status);

        /// <summary>
        /// The ParameterTest operations each take one parameter shape: single arrays, two arrays
        /// with a string, string arrays, an ArrayList, a generic list, and objects with properties,
        /// arrays or nesting.
        /// </summary>
        [OperationContract]
        string ParameterTestArray(int[] ints);

        [OperationContract]
        string ParameterTestArrays(int[] ints1, int[] ints2, string aString);

        [OperationContract]
        string ParameterTestStringArray(string[] strings);

        /// <summary>
        /// ArrayList elements are untyped, so any element type other than a primitive must be a
        /// known type before WCF can serialise it.
        /// </summary>
        [OperationContract]
        string ParameterTestArrayList(ArrayList arrayList);

        [OperationContract]
        string ParameterTestGenericList(List<int> intList);

        [OperationContract]
        string ParameterTestObjectProperties(HasProperties anObject);

        [OperationContract]
        string ParameterTestObjectWithArray(ArrayParameter arrayParam);

        [OperationContract]
        string ParameterTestNestedObject(NestedObjectParameter nestedObjectParam);

        [OperationContract]
        string ExecSql(int serverPort, string field, string sql, bool useClinical);

        [OperationContract]
        ArgusAddressResponse GetArgusAddressBookIdByHpiO(int serverPort, string hpiO);

        /// <summary>
        /// Narrows the previous lookup by matching the service category as well as the HPI-O.
        /// </summary>
        [OperationContract]
        ArgusAddressResponse GetArgusAddressBookIdByHpiOAndServiceCategory(int serverPort, string hpiO,
                                                                           string serviceCategory);

        [OperationContract]
        ArgusSendResponse QueueHL7DocumentByHpiO(int serverPort, string recipientHpiO,
                                                 string senderHpiO, string recipientServiceCategory,
                                                 string attachment);

        /// <summary>
        /// Reference Argus send/receive web service by invoking a service on it.
        /// 
        /// This function is included to make it easier to test NEHTA<->Argus
        /// connectivity.
        /// </summary>
        /// <param name="username">Argus username</param>
        /// <param name="password">Argus password</param>
        /// <param name="argusUri">Uri of Argus Gateway</param>
        [OperationContract]
        string InvokeSendReceive(string username, string password, string argusUri);

        /// <summary>
        /// Every record operation from here on takes the port and a PcehrVO first, except
        /// RegisterPCEHR, which takes a registration id and an attachment string instead.
        /// </summary>
        [OperationContract]
        DoesPCEHRExistResponseExt DoesPcehrExist(int port, PcehrVO pcehrVO);

        [OperationContract]
        GetDocumentListResponseExt GetDocumentList(int port, PcehrVO pcehrVO);

        /// <summary>
        /// Returns the same response type as GetDocumentList, but the results are filtered by the
        /// search criteria object.
        /// </summary>
        [OperationContract]
        GetDocumentListResponseExt GetDocumentListSearch(int port, PcehrVO pcehrVO, PcehrSearchCriteria SearchCriteria);

        [OperationContract]
        GetPCEHRDocumentResponseExt GetDocument(int port, PcehrVO pcehrVO, string documentId, string repositoryId);

        [OperationContract]
        GainPcehrAccessResponseExt GainPcehrAccess(int port, PcehrVO pcehrVO);

        [OperationContract]
        GetDocumentHistoryResponseExt GetDocumentHistory(int port, PcehrVO pcehrVO, string documentId);

        /// <summary>
        /// Also takes a numeric removal reason id and the local document entity.
        /// </summary>
        [OperationContract]
        RemoveDocumentResponseExt RemoveDocument(int port, PcehrVO pcehrVO, string documentId, int removeDocumentReasonId,
            DocumentEntity documentEntyty);

        [OperationContract]
        RegisterPCEHRResponseExt RegisterPCEHR(int port, int registrationId, string attachment);

        [OperationContract]
        GetPcehrViewExt GetPcehrView(int port, PcehrVO pcehrVO, PcehrViewCriteria pcehrViewCriteria);

    }

    /// <summary>
    /// Declares one getter for each filter of a document-list search; both the class-code and the
    /// type-code getters return ClassCodes lists.
    /// </summary>
    public interface IPcehrSearchCriteria
    {
        IList<ClassCodes> GetClassCodes();

        IList<ClassCodes> GetTypeCode();

        IList<PracticeSettingTypes> GetPracticeSettingCode();

        IList<HealthcareFacilityTypeCodes> GetHealthcareFacilityTypeCode();

        IList<Author> GetAuthorPerson();

        IList<Nehta.VendorLibrary.PCEHR.AdhocQueryBuilder.PcehrFormatCode> GetFormatCode();

    }

    /// <summary>
    /// Exposes the diagnostic investigation parameters as a list and the requested service ids as a
    /// single string.
    /// </summary>
    public interface IDiagnosticInvestigationsPrams
    {
        List<DiagnosticInvestigationParams> GetDiagnosticParams();

        string GetRequestedServiceIds();
    }
}
