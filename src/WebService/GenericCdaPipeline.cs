/*
 * Defines three small result contracts, each carrying an ErrorMessage alongside its values: a CDA
 * as XML and HTML text with attached files, an Argus send result with message and tracking ids,
 * and an address book id.
 */
namespace RenleRio.WebService
{
    using System;
    using System.Web;
    using System.Runtime.Serialization;

    [DataContract]
    public class GenericCdaResponse
    {
        [DataMember]
        public String CdaAsXml { get; set; }
        [DataMember]
        public String CdaAsHtml { get; set; }
        [DataMember]
        public String ErrorMessage { get; set; }
        [DataMember]
        public String AttachedFilesAsXml { get; set; }
    };

    [DataContract]
    public class ArgusSendResponse
    {
        [DataMember]
        public String MessageId { get; set; }
        [DataMember]
        public String TrackingId { get; set; }
        [DataMember]
        public String ErrorMessage { get; set; }
    };

    [DataContract]
    public class ArgusAddressResponse
    {
        [DataMember]
        public String AddressBookId { get; set; }
        [DataMember]
        public String ErrorMessage { get; set; }
    };
}
