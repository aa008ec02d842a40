/*
 * Wraps the results of PCEHR library calls in data contracts that place errorMessage and errorCode
 * beside a response, so error details travel with the result. Where the response uses the
 * library's own types, those types must also be serializable for the wrapper to travel.
 * ArgusServices, at the end, is an XmlSerializer root for a list of ArgusService entries.
 */
namespace RenleRio.WebService
{
    using System.ServiceModel;
    using System.Web;
    using System.Runtime.Serialization;
    using Nehta.VendorLibrary.PCEHR;


    [DataContract]
    public class GetPCEHRDocumentResponse
    {
        [DataMember]
        public string errorMessage { get; set; }
        [DataMember]
        public string documentHtml { get; set; }

        /// <summary>
        /// A byte array member, which DataContractSerializer writes as base64 text.
        /// </summary>
        [DataMember]
        public byte[] documentData { get; set; }
        
        [DataMember]
        public string documentSetId { get; set; }
        [DataMember]
        public string versionNumber { get; set; }
        

    }

    [DataContract]
    public class DoesPCEHRExistResponseExt
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        [DataMember]
        public PCEHRProfile.doesPCEHRExistResponse response { get; set; }
    }

    [DataContract]
    public class GetPcehrViewExt
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        [DataMember]
        public string response { get; set; }
    }

    [DataContract]
    public class GetDocumentListResponseExt
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }
        
        [DataMember]
        public string response { get; set; }

    }

    [DataContract]
    public class GetPCEHRDocumentResponseExt
    {

        /// <summary>
        /// The constructor makes response non-null for objects built in code.
        /// DataContractSerializer does not run constructors when deserializing, so a received
        /// message without a response element still yields null.
        /// </summary>
        public GetPCEHRDocumentResponseExt()
        {
            response = new GetPCEHRDocumentResponse();
        }

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        [DataMember]
        public GetPCEHRDocumentResponse response { get; set; }

    }

    [DataContract]
    public class GainPcehrAccessResponseExt
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        [DataMember]
        public PCEHRProfile.responseStatusType response { get; set; }
    }

    [DataContract]
    public class GetDocumentHistoryResponseExt
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        [DataMember]
        public string response { get; set; }
    }

    [DataContract]
    public class ELSDoesInteractionExists
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        /// <summary>
        /// A bool has no empty state, so response reads false whenever it was never set; only
        /// errorMessage and errorCode can show that an error occurred.
        /// </summary>
        [DataMember]
        public bool response { get; set; }
    }

    [DataContract]
    public class RemoveDocumentResponseExt
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        [DataMember]
        public RemoveDocument.responseStatusType response { get; set; }
    }

    [DataContract]
    public class RegisterPCEHRResponseExt
    {

        [DataMember]
        public string errorMessage { get; set; }

        [DataMember]
        public string errorCode { get; set; }

        [DataMember]
        public RegisterPCEHR.registerPCEHRResponse response { get; set; }
    }

    /// <summary>
    /// Has no DataContract attribute. XmlRoot names the document element "services", and because
    /// Services uses XmlElement rather than XmlArray, each service element sits directly under that
    /// root with no wrapper.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("services")]
    public class ArgusServices
    {
        [DataMember(IsRequired = false)]
        [System.Xml.Serialization.XmlElement("service")]
        public ArgusService[] Services { get; set; }
    }
}
