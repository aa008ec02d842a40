/*
 * Describes one address-book service entry so it can be read from or written to XML and also
 * passed as a WCF data contract. Each property carries two separate mappings: XmlElement and
 * XmlArray names are used only by XmlSerializer, while DataMember, with no Name given, gives
 * DataContractSerializer the C# property name. The same value therefore has different element
 * names in the two formats. A service nests an address, identifier entries, interactions and
 * practitioners, and each interaction nests certificates. Interactions can appear both directly on
 * the service and inside each identifier. Every member is optional, so an absent element leaves
 * its property null.
 */
namespace RenleRio.WebService
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Root of one service entry; ArgusServices in DataContracts.cs holds an array of these under a
    /// "services" root for XmlSerializer.
    /// </summary>
    [DataContract(Name = "service")]
    public class ArgusService
    {
        /// <summary>
        /// All values, keys included, are kept as strings, so nothing is parsed or validated during
        /// deserialization. An empty element yields an empty string, while a missing one yields
        /// null.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlElement("service_pk_argus_service_address_book")]
        public string AddressBookPrimaryKey { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_servicename")]
        public string ServiceName { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_sitename")]
        public string SiteName { get; set; }

        /// <summary>
        /// Site-level numbers are held apart from the service-level FaxNumber and TelephoneNumber
        /// below; only the "site_" versus "service_" element prefix tells them apart in the XML.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlElement("site_facsimiletelephonenumber")]
        public string SiteFaxNumber { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("site_telephonenumber")]
        public string SiteTelephoneNumber { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_facsimiletelephonenumber")]
        public string FaxNumber { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_telephonenumber")]
        public string TelephoneNumber { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_website")]
        public string Website { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_foreign_key")]
        public string ServiceForeignKey { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("site_foreign_key")]
        public string SiteForeignKey { get; set; }

        /// <summary>
        /// Unlike the collections, the address is a single nested element whose own children carry
        /// the "service_" prefix. If that element is missing, Address is null, so readers must
        /// check it before touching its fields.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlElement("address")]
        public ArgusAddress Address { get; set; }

        /// <summary>
        /// XmlArray plus XmlArrayItem expects a wrapper element holding repeated items, e.g.
        /// &lt;serviceidentifiers&gt;&lt;serviceidentifier&gt;…&lt;/serviceidentifier&gt;&lt;/serviceidentifiers&gt;.
        /// If the wrapper is absent, XmlSerializer leaves the array null rather than empty.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlArray("serviceidentifiers")]
        [XmlArrayItem("serviceidentifier")]
        public ArgusServiceIdentifier[] Ids { get; set; }

        /// <summary>
        /// These interactions belong to the service itself; the same ArgusInteraction type also
        /// appears under each ArgusServiceIdentifier, so code gathering every interaction has to
        /// walk both levels.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlArray("interactions")]
        [XmlArrayItem("interaction")]
        public ArgusInteraction[] Interactions { get; set; }

        [DataMember(IsRequired = false)]
        [XmlArray("practitioners")]
        [XmlArrayItem("practitioner")]
        public ArgusPractitioner[] Practitioners { get; set; }
    }

    [DataContract(Name = "address")]
    public class ArgusAddress
    {
        [DataMember(IsRequired = false)]
        [XmlElement("service_postcode")]
        public string Postcode { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_street")]
        public string Street { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_suburb")]
        public string Suburb { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("service_state")]
        public string State { get; set; }
    }

    [DataContract(Name = "serviceidentifier")]
    public class ArgusServiceIdentifier
    {
        /// <summary>
        /// Type and value form a pair; nothing here restricts which type strings are accepted.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlElement("svc_identifier_type")]
        public string IdentifierType { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("svc_identifier_value")]
        public string IdentifierValue { get; set; }

        /// <summary>
        /// Interactions scoped to this identifier, using the same wrapper and item element names as
        /// the service-level list.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlArray("interactions")]
        [XmlArrayItem("interaction")]
        public ArgusInteraction[] Interactions { get; set; }
    }

    /// <summary>
    /// One interaction entry whose category, interface, provider, endpoint and Els fields are free
    /// strings with no format checks in this type.
    /// </summary>
    [DataContract(Name = "interaction")]
    public class ArgusInteraction
    {
        [DataMember(IsRequired = false)]
        [XmlElement("interaction_service_category")]
        public string ServiceCategory { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("interaction_service_interface")]
        public string ServiceInterface { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("interaction_service_provider")]
        public string ServiceProvider { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("interaction_service_endpoint")]
        public string ServiceEndpoint { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("interaction_els_url")]
        public string ElsUrl { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("interaction_els_type")]
        public string ElsType { get; set; }

        /// <summary>
        /// Certificates sit inside each interaction, so a service's certificates are reached as
        /// service → interaction, or service → identifier → interaction, then certificate.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlArray("certificates")]
        [XmlArrayItem("certificate")]
        public ArgusCertificate[] Certificates { get; set; }
    }

    [DataContract(Name = "certificate")]
    public class ArgusCertificate
    {
        /// <summary>
        /// The certificate travels as text; this type neither decodes nor checks it, leaving that
        /// to whatever reads EncryptionCertificate.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlElement("cert_encryptioncertificate")]
        public string EncryptionCertificate { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("cert_encryption_serial_number")]
        public string EncryptionSerialNumber { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("cert_pk_argus_qualified_cert_ref")]
        public string PkArgusQualifiedCertRef { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("cert_fk_interaction_address_book")]
        public string FkInteractionAddressBook { get; set; }
    }

    /// <summary>
    /// Practitioner entry with its speciality and identifier fields flattened onto the same object
    /// rather than nested, so each element holds one value per speciality and identifier field.
    /// </summary>
    [DataContract(Name = "practitioner")]
    public class ArgusPractitioner
    {
        [DataMember(IsRequired = false)]
        [XmlElement("prac_pk_argus_practitioner_address_book")]
        public string PkArgusPractitionerAddressBook { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_foreign_key")]
        public string ForeignKey { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_title")]
        public string Title { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_givenname")]
        public string GivenName { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_sn")]
        public string Sn { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_mobile")]
        public string MobileNumber { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_pager")]
        public string PagerNumber { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_speciality_pk_argus_practitioner_identifier")]
        public string SpecialityPkArgusPractitionerIdentifier { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_speciality_fk_practitioner_address_book")]
        public string SpecialityFkPractitionerAddressBook { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_speciality_speciality")]
        public string Speciality { get; set; }

        /// <summary>
        /// The identifier group repeats the key-and-reference pattern of the speciality group and
        /// adds IdentifierFkServiceAddressBook, which the speciality group lacks.
        /// </summary>
        [DataMember(IsRequired = false)]
        [XmlElement("prac_identifier_pk_argus_practitioner_identifier")]
        public string IdentifierPkArgusPractitionerIdentifier { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_identifier_fk_practitioner_address_book")]
        public string IdentifierFkPractitionerAddressBook { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_identifier_fk_service_address_book")]
        public string IdentifierFkServiceAddressBook { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_identifier_type")]
        public string IdentifierType { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement("prac_identifier_value")]
        public string IdentifierValue { get; set; }
    }
}
