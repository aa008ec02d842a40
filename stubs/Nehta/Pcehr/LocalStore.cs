// Stand-in for the national PCEHR (My Health Record) system behind the NEHTA B2B clients: a local record store.
// The store is the folder that holds the endpoint: PCEHR_REPOSITORY.SERVICE_URI is a file: URI (file:///var/lib/pcehr) and each
// client is given SERVICE_URI + "/" + operation name. Layout:
//   <store>/<IHI>/              a record exists for that IHI (tests may simply create the folder)
//   <store>/<IHI>/record.xml    optional LocalRecord: the access code, the organisations (HPI-O) that gained access, the document entries
//   <store>/<IHI>/<entry>.zip   an uploaded CDA package
//   <store>/<IHI>/registration.xml  the registerPCEHR request that created the record
// A record with an access code is open only to organisations that gained access with it (or in an emergency).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.PCEHR.DocumentRegistry;
using Nehta.VendorLibrary.PCEHR.DocumentRepository;
using Profile = Nehta.VendorLibrary.PCEHR.PCEHRProfile;
using Remove = Nehta.VendorLibrary.PCEHR.RemoveDocument;
using Register = Nehta.VendorLibrary.PCEHR.RegisterPCEHR;
using History = Nehta.VendorLibrary.PCEHR.GetChangeHistoryView;
using View = Nehta.VendorLibrary.PCEHR.GetView;

namespace Nehta.VendorLibrary.PCEHR.LocalStore
{
    public class LocalRecord
    {
        public string AccessCode { get; set; }
        [XmlArrayItem("Organisation")] public List<string> AccessGrantedTo { get; set; } = new List<string>();
        [XmlArrayItem("Document")] public List<LocalDocumentEntry> Documents { get; set; } = new List<LocalDocumentEntry>();
    }

    public class LocalDocumentEntry
    {
        public string EntryUuid { get; set; }
        public string Lineage { get; set; }          // entry uuid of the first version
        public string DocumentId { get; set; }
        public string SetId { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }           // Approved, Deprecated, Removed
        public string RemovalReason { get; set; }
        public string ClassCode { get; set; }
        public string ClassName { get; set; }
        public string Title { get; set; }
        public string FormatCode { get; set; }
        public string FormatName { get; set; }
        public string FacilityType { get; set; }
        public string PracticeSetting { get; set; }
        public string AuthorOrganisation { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime SubmissionTime { get; set; }
        public long Size { get; set; }
        public string PackageFile { get; set; }
    }

    internal class PcehrStoreException : Exception
    {
        public string Code { get; private set; }
        public PcehrStoreException(string code, string message) : base(message) { Code = code; }
    }

    internal class PcehrStore
    {
        /// <summary>
        /// Every document is reported in this one fixed repository, whereas the national system
        /// gives the unique id of whichever repository holds each document.
        /// </summary>
        public const string RepositoryUniqueId = "2.25.1";
        private const string Success = "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success";
        private const string Failure = "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Failure";
        private const string PcehrSuccess = "PCEHR_SUCCESS";
        private static readonly string[] PrescriptionAndDispenseCodes = { "57833-6", "60593-1" };
        private static readonly object Sync = new object();

        private readonly Uri endpoint;
        private readonly X509Certificate2 signingCertificate;

        public PcehrStore(Uri endpoint, X509Certificate2 signingCertificate)
        {
            this.endpoint = endpoint;
            this.signingCertificate = signingCertificate;
        }

        private string Root
        {
            get
            {
                if (endpoint == null || !endpoint.IsFile)
                    throw new NotSupportedException("The PCEHR stand-in works on a local record store: the service URI must be a file: URI, not " + endpoint);
                return Path.GetDirectoryName(endpoint.LocalPath.TrimEnd('/', '\\'));
            }
        }

        #region records

        private string RecordFolder(string ihi)
        {
            if (string.IsNullOrWhiteSpace(ihi) || ihi.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || ihi.Contains(".."))
                throw new PcehrStoreException("PCEHR_ERROR_INVALID_IHI", "Invalid IHI number '" + ihi + "'");
            return Path.Combine(Root, ihi.Trim());
        }

        private LocalRecord Load(string folder)
        {
            string file = Path.Combine(folder, "record.xml");
            if (!File.Exists(file)) return new LocalRecord();
            using (var stream = File.OpenRead(file)) return (LocalRecord)new XmlSerializer(typeof(LocalRecord)).Deserialize(stream);
        }

        private void Save(string folder, LocalRecord record)
        {
            using (var stream = File.Create(Path.Combine(folder, "record.xml"))) new XmlSerializer(typeof(LocalRecord)).Serialize(stream, record);
        }

        /// <summary>
        /// Here a record without an access code is open to every organisation at once. In the
        /// national system an organisation first gains access to such a record, without a code,
        /// before it reads or writes documents.
        /// </summary>
        private static bool HasAccess(LocalRecord record, CommonPcehrHeader header)
        {
            return string.IsNullOrEmpty(record.AccessCode) || record.AccessGrantedTo.Contains(header.OrganisationId ?? "");
        }

        /// <summary>Runs an operation on the header's record under the store lock; the record is saved when the operation says so.</summary>
        private T WithRecord<T>(CommonPcehrHeader header, bool needsAccess, Func<string, LocalRecord, Tuple<T, bool>> operation)
        {
            lock (Sync)
            {
                string folder = RecordFolder(header.IhiNumber);
                if (!Directory.Exists(folder))
                    throw new PcehrStoreException("PCEHR_ERROR_RECORD_NOT_FOUND", "No My Health Record exists for IHI " + header.IhiNumber);
                LocalRecord record = Load(folder);
                if (needsAccess && !HasAccess(record, header))
                    throw new PcehrStoreException("PCEHR_ERROR_ACCESS_DENIED", "Organisation " + header.OrganisationId + " has no access to the record of IHI " + header.IhiNumber);
                var result = operation(folder, record);
                if (result.Item2) Save(folder, record);
                return result.Item1;
            }
        }

        private static Tuple<T, bool> Done<T>(T result, bool save) { return Tuple.Create(result, save); }

        #endregion

        public Profile.doesPCEHRExistResponse DoesPCEHRExist(CommonPcehrHeader header)
        {
            lock (Sync)
            {
                string folder = RecordFolder(header.IhiNumber);
                bool exists = Directory.Exists(folder);
                // This stub never reports WithoutCode: an unrestricted record, or one that does
                // not exist, gives AccessGranted, and a restricted one the caller has not gained
                // gives WithCode. The national service answers WithoutCode for a record the
                // organisation may open without a code but has not yet gained access to.
                return new Profile.doesPCEHRExistResponse
                {
                    PCEHRExists = exists,
                    accessCodeRequired = !exists || HasAccess(Load(folder), header)
                        ? Profile.doesPCEHRExistResponseAccessCodeRequired.AccessGranted : Profile.doesPCEHRExistResponseAccessCodeRequired.WithCode
                };
            }
        }

        public Profile.responseStatusType GainAccess(CommonPcehrHeader header, Profile.gainPCEHRAccessPCEHRRecord request)
        {
            return WithRecord(header, false, (folder, record) =>
            {
                var details = request == null ? null : request.authorisationDetails;
                // Emergency access is added to AccessGrantedTo like any other grant, so here it
                // never lapses, whereas emergency access in the national system lasts only a
                // limited time.
                bool emergency = details != null && details.accessType == Profile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType.emergencyAccessNoAccessCode;
                string code = details == null ? null : details.accessCode;
                if (!emergency && !HasAccess(record, header))
                {
                    if (string.IsNullOrEmpty(code))
                        throw new PcehrStoreException("PCEHR_ERROR_ACCESS_CODE_REQUIRED", "The record is restricted: an access code is required");
                    if (code != record.AccessCode)
                        throw new PcehrStoreException("PCEHR_ERROR_INVALID_ACCESS_CODE", "The access code is not correct");
                }
                if (!record.AccessGrantedTo.Contains(header.OrganisationId ?? "")) record.AccessGrantedTo.Add(header.OrganisationId ?? "");
                return Done(new Profile.responseStatusType { code = PcehrSuccess, description = emergency ? "Emergency access granted" : "Access granted" }, true);
            });
        }

        public AdhocQueryResponse GetDocumentList(CommonPcehrHeader header, AdhocQueryRequest request)
        {
            return WithRecord(header, true, (folder, record) =>
            {
                var slots = (request.AdhocQuery == null ? null : request.AdhocQuery.Slot) ?? new SlotType1[0];
                Func<string, string[]> values = name =>
                {
                    var slot = slots.FirstOrDefault(s => s.name == name);
                    if (slot == null || slot.ValueList == null || slot.ValueList.Value == null) return null;
                    var list = slot.ValueList.Value.SelectMany(v => v.Contains("'") ? Regex.Matches(v, "'([^']*)'").Cast<Match>().Select(m => m.Groups[1].Value)
                        : v.Trim().StartsWith("(") ? Enumerable.Empty<string>() : new[] { v.Trim() }).Select(v => v.Split('^')[0]).ToArray();
                    return list.Length == 0 ? null : list;   // an empty list filters nothing
                };
                var statuses = values("$XDSDocumentEntryStatus") ?? new[] { AdhocQueryBuilder.StatusPrefix + DocumentStatus.Approved };
                var classCodes = values("$XDSDocumentEntryClassCode");
                var typeCodes = values("$XDSDocumentEntryTypeCode");
                var settings = values("$XDSDocumentEntryPracticeSettingCode");
                var facilities = values("$XDSDocumentEntryHealthcareFacilityTypeCode");
                DateTime? from = QueryTime(values("$XDSDocumentEntryCreationTimeFrom")), to = QueryTime(values("$XDSDocumentEntryCreationTimeTo"));
                var found = record.Documents.Where(d => d.Status != "Removed" && statuses.Contains(AdhocQueryBuilder.StatusPrefix + d.Status)
                    && (classCodes == null || classCodes.Contains(d.ClassCode)) && (typeCodes == null || typeCodes.Contains(d.ClassCode))
                    && (settings == null || settings.Contains(d.PracticeSetting)) && (facilities == null || facilities.Contains(d.FacilityType))
                    && (from == null || d.CreationTime >= from) && (to == null || d.CreationTime <= to));
                return Done(new AdhocQueryResponse { status = Success, RegistryObjectList = ObjectList(header.IhiNumber, found) }, false);
            });
        }

        private static DateTime? QueryTime(string[] values)
        {
            DateTime time;
            if (values == null || values.Length == 0 || !DateTime.TryParseExact(values[0].PadRight(14, '0').Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                || time.Year <= 1) return null;   // an unset date in the search criteria means no bound
            return time;
        }

        public RetrieveDocumentSetResponseType GetDocument(CommonPcehrHeader header, RetrieveDocumentSetRequestTypeDocumentRequest[] requests)
        {
            return WithRecord(header, true, (folder, record) =>
            {
                var errors = new List<DocumentRepository.RegistryError>();
                var documents = new List<RetrieveDocumentSetResponseTypeDocumentResponse>();
                foreach (var request in requests ?? new RetrieveDocumentSetRequestTypeDocumentRequest[0])
                {
                    var entry = Find(record, request.DocumentUniqueId);
                    if (entry == null || !(string.IsNullOrEmpty(request.RepositoryUniqueId) || request.RepositoryUniqueId == RepositoryUniqueId))
                        errors.Add(new DocumentRepository.RegistryError { errorCode = "XDSDocumentUniqueIdError", codeContext = "Document " + request.DocumentUniqueId + " was not found in repository " + request.RepositoryUniqueId });
                    else
                        documents.Add(new RetrieveDocumentSetResponseTypeDocumentResponse
                        {
                            DocumentUniqueId = entry.DocumentId, RepositoryUniqueId = RepositoryUniqueId, mimeType = "application/zip",
                            Document = File.ReadAllBytes(Path.Combine(folder, entry.PackageFile))
                        });
                }
                return Done(new RetrieveDocumentSetResponseType
                {
                    RegistryResponse = new RegistryResponseType { status = errors.Count == 0 ? Success : Failure, RegistryErrorList = errors.Count == 0 ? null : new DocumentRepository.RegistryErrorList { RegistryError = errors.ToArray() } },
                    DocumentResponse = documents.ToArray()
                }, false);
            });
        }

        public RegistryResponseType UploadDocument(CommonPcehrHeader header, ProvideAndRegisterDocumentSetRequestType request)
        {
            return WithRecord(header, true, (folder, record) =>
            {
                LocalDocumentEntry entry;
                try { entry = ReadPackage(request.Package); }
                catch (Exception ex) { return Done(UploadError("XDSRepositoryMetadataError", "The package is not a CDA package: " + ex.Message), false); }
                if (Find(record, entry.DocumentId) != null)
                    return Done(UploadError("XDSDuplicateUniqueIdInRegistry", "Document " + entry.DocumentId + " is already in the record"), false);
                string uuid = "urn:uuid:" + Guid.NewGuid();
                entry.Lineage = uuid;
                if (!string.IsNullOrEmpty(request.ReplacedEntryUuid))
                {
                    string replaced = request.ReplacedEntryUuid.StartsWith("urn:uuid:") ? request.ReplacedEntryUuid : "urn:uuid:" + request.ReplacedEntryUuid;
                    var old = record.Documents.FirstOrDefault(d => d.EntryUuid == replaced && d.Status == "Approved");
                    if (old == null) return Done(UploadError("XDSRegistryMetadataError", "No current document entry " + replaced + " to replace"), false);
                    old.Status = "Deprecated";
                    entry.Lineage = old.Lineage;
                }
                entry.EntryUuid = uuid;
                entry.Status = "Approved";
                entry.FormatCode = request.FormatCode;
                entry.FormatName = request.FormatCodeName;
                entry.FacilityType = CodedValues.CodeOf(request.HealthcareFacilityType);
                entry.PracticeSetting = CodedValues.CodeOf(request.PracticeSetting);
                entry.AuthorOrganisation = header.OrganisationId;
                entry.SubmissionTime = DateTime.Now;
                entry.Size = request.Package.Length;
                entry.PackageFile = uuid.Substring("urn:uuid:".Length) + ".zip";
                File.WriteAllBytes(Path.Combine(folder, entry.PackageFile), request.Package);
                record.Documents.Add(entry);
                return Done(new RegistryResponseType { status = Success }, true);
            });
        }

        private static RegistryResponseType UploadError(string code, string context)
        {
            return new RegistryResponseType { status = Failure, RegistryErrorList = new DocumentRepository.RegistryErrorList { RegistryError = new[] { new DocumentRepository.RegistryError { errorCode = code, codeContext = context } } } };
        }

        public Remove.removeDocumentResponse RemoveDocument(CommonPcehrHeader header, Remove.removeDocument request)
        {
            return WithRecord(header, true, (folder, record) =>
            {
                var entry = Find(record, request.documentID);
                if (entry == null) throw new PcehrStoreException("PCEHR_ERROR_DOCUMENT_NOT_FOUND", "Document " + request.documentID + " was not found");
                entry.Status = "Removed";
                entry.RemovalReason = request.reasonForRemoval.ToString();
                return Done(new Remove.removeDocumentResponse { responseStatus = new Remove.responseStatusType { code = PcehrSuccess, description = "Document removed" } }, true);
            });
        }

        public History.getChangeHistoryViewResponse GetChangeHistoryView(CommonPcehrHeader header, History.getChangeHistoryView request)
        {
            return WithRecord(header, true, (folder, record) =>
            {
                var entry = record.Documents.FirstOrDefault(d => string.Equals(d.DocumentId, request.documentID, StringComparison.OrdinalIgnoreCase));
                var response = new History.AdhocQueryResponse();
                if (entry == null)
                    response.RegistryErrorList = new History.RegistryErrorList { RegistryError = new[] { new History.RegistryError { errorCode = "XDSDocumentUniqueIdError", codeContext = "Document " + request.documentID + " was not found" } } };
                else
                    response.RegistryObjectList = ObjectList(header.IhiNumber, record.Documents.Where(d => d.Lineage == entry.Lineage).OrderBy(d => d.SubmissionTime));
                return Done(new History.getChangeHistoryViewResponse { AdhocQueryResponse = response }, false);
            });
        }

        public View.getViewResponse GetView(CommonPcehrHeader header, View.getView request)
        {
            return WithRecord(header, true, (folder, record) =>
            {
                ViewQuery view = ViewQuery.Of(request.view);
                var entries = record.Documents.Where(d => d.Status == "Approved" && view.Codes.Contains(d.ClassCode)
                    && d.CreationTime.Date >= view.From.Date && d.CreationTime.Date <= view.To.Date).OrderBy(d => d.CreationTime).ToList();
                byte[] data = view.Name == "prescriptionAndDispenseView"
                    ? PrescriptionAndDispensePackage(header.IhiNumber, folder, entries, view)
                    : Encoding.UTF8.GetBytes(new XElement(view.Name, new XAttribute("ihi", header.IhiNumber), new XAttribute("fromDate", view.From.ToString("yyyy-MM-dd")), new XAttribute("toDate", view.To.ToString("yyyy-MM-dd")),
                        entries.Select(d => new XElement("document", new XAttribute("documentId", d.DocumentId), new XAttribute("repositoryId", RepositoryUniqueId),
                            new XAttribute("title", d.Title ?? ""), new XAttribute("creationTime", d.CreationTime.ToString("s"))))).ToString());
                return Done(new View.getViewResponse { view = new View.getViewResponseView { data = data } }, false);
            });
        }

        /// <summary>The view parameters, whichever view class the request holds.</summary>
        private class ViewQuery
        {
            public string Name; public DateTime From, To; public string[] Codes;

            /// <summary>
            /// Only these three view classes are recognised, and any other view fails with
            /// PCEHR_ERROR_UNKNOWN_VIEW. The national getView service also offers further views.
            /// </summary>
            public static ViewQuery Of(object view)
            {
                if (view is PrescriptionAndDispenseView.prescriptionAndDispenseView pd) return new ViewQuery { Name = "prescriptionAndDispenseView", From = pd.fromDate, To = pd.toDate, Codes = PrescriptionAndDispenseCodes };
                if (view is PathologyReportView.pathologyReportView pr) return new ViewQuery { Name = "pathologyReportView", From = pr.fromDate, To = pr.toDate, Codes = new[] { "11526-1" } };
                if (view is DiagnosticImagingReportView.diagnosticImagingReportView di) return new ViewQuery { Name = "diagnosticImagingReportView", From = di.fromDate, To = di.toDate, Codes = new[] { "18748-4" } };
                throw new PcehrStoreException("PCEHR_ERROR_UNKNOWN_VIEW", "Unknown view");
            }
        }

        /// <summary>A CDA document with one section per prescription or dispense record (its own sections inside), packaged and signed with the client's certificate when it has a private key.</summary>
        private byte[] PrescriptionAndDispensePackage(string ihi, string folder, List<LocalDocumentEntry> entries, ViewQuery view)
        {
            XNamespace v3 = "urn:hl7-org:v3";
            var body = new XElement(v3 + "structuredBody");
            foreach (var entry in entries)
            {
                var section = new XElement(v3 + "section", new XElement(v3 + "title", (entry.Title ?? entry.ClassName) + " (" + entry.CreationTime.ToString("dd/MM/yyyy") + ")"));
                var root = RootDocument(File.ReadAllBytes(Path.Combine(folder, entry.PackageFile)));
                foreach (var inner in root.Descendants().Where(e => e.Name.LocalName == "section" && !e.Ancestors().Any(a => a.Name.LocalName == "section")))
                    section.Add(new XElement(v3 + "component", Rename(inner, v3)));
                body.Add(new XElement(v3 + "component", section));
            }
            var document = new XElement(v3 + "ClinicalDocument",
                new XElement(v3 + "id", new XAttribute("root", Guid.NewGuid().ToString())),
                new XElement(v3 + "title", "Prescription and Dispense View " + view.From.ToString("dd/MM/yyyy") + " - " + view.To.ToString("dd/MM/yyyy")),
                new XElement(v3 + "effectiveTime", new XAttribute("value", DateTime.Now.ToString("yyyyMMddHHmmss"))),
                new XElement(v3 + "recordTarget", new XElement(v3 + "patientRole", new XElement(v3 + "id", new XAttribute("root", "1.2.36.1.2001.1003.0." + ihi)))),
                new XElement(v3 + "component", body));
            var package = new CDAPackage.CDAPackage(new CDAPackage.Approver { PersonFamilyName = "My Health Record system" });
            package.CreateRootDocument(Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "utf-8", null), document).ToString()));
            // The view is signed with the calling client's own signing certificate, or left
            // unsigned when that certificate has no private key. The national system signs the
            // views it returns with its own certificate, so a check that expects the system as
            // signer sees a different signer here.
            return CDAPackage.CDAPackageUtility.Create(package, signingCertificate != null && signingCertificate.HasPrivateKey ? signingCertificate : null);
        }

        private static XElement Rename(XElement e, XNamespace ns)
        {
            return new XElement(ns + e.Name.LocalName, e.Attributes().Where(a => !a.IsNamespaceDeclaration),
                e.Nodes().Select(n => n is XElement x ? Rename(x, ns) : n is XText t ? new XText(t.Value) : (XNode)null).Where(n => n != null));
        }

        #region packages and metadata

        private static XElement RootDocument(byte[] package)
        {
            using (var zip = new ZipArchive(new MemoryStream(package), ZipArchiveMode.Read))
            {
                var root = zip.Entries.FirstOrDefault(e => e.FullName.ToUpperInvariant().EndsWith("CDA_ROOT.XML"));
                if (root == null) throw new InvalidDataException("no CDA_ROOT.XML");
                using (var stream = root.Open()) return XDocument.Load(stream).Root;
            }
        }

        private static LocalDocumentEntry ReadPackage(byte[] package)
        {
            var root = RootDocument(package);
            Func<string, XElement> child = name => root.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            Func<string, string, string> attr = (name, attribute) => child(name) == null ? null : (string)child(name).Attribute(attribute);
            string id = attr("id", "root");
            if (string.IsNullOrEmpty(id)) throw new InvalidDataException("the CDA document has no id");
            if (!string.IsNullOrEmpty(attr("id", "extension"))) id += "^" + attr("id", "extension");
            DateTime created;
            string effective = new string((attr("effectiveTime", "value") ?? "").TakeWhile(char.IsDigit).ToArray());
            if (effective.Length < 8 || !DateTime.TryParseExact(effective.PadRight(14, '0').Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out created))
                created = DateTime.Now;
            return new LocalDocumentEntry
            {
                DocumentId = id, SetId = attr("setId", "root"), Version = attr("versionNumber", "value"),
                ClassCode = attr("code", "code"), ClassName = attr("code", "displayName"),
                Title = child("title") == null ? attr("code", "displayName") : child("title").Value, CreationTime = created
            };
        }

        private static LocalDocumentEntry Find(LocalRecord record, string documentId)
        {
            return record.Documents.FirstOrDefault(d => d.Status != "Removed" && string.Equals(d.DocumentId, documentId, StringComparison.OrdinalIgnoreCase));
        }

        private static RegistryObjectListType ObjectList(string ihi, IEnumerable<LocalDocumentEntry> entries)
        {
            Func<string, string, SlotType1> slot = (name, value) => new SlotType1 { name = name, ValueList = new ValueListType { Value = new[] { value ?? "" } } };
            Func<string, InternationalStringType> text = value => new InternationalStringType { LocalizedString = new[] { new LocalizedStringType { value = value ?? "" } } };
            Func<string, string, string, string, ClassificationType> classification = (entry, scheme, code, name) =>
                new ClassificationType { id = "urn:uuid:" + Guid.NewGuid(), classificationScheme = scheme, classifiedObject = entry, nodeRepresentation = code ?? "", Name = text(name) };
            return new RegistryObjectListType
            {
                ExtrinsicObject = entries.Select(d => new ExtrinsicObjectType
                {
                    id = d.EntryUuid, status = AdhocQueryBuilder.StatusPrefix + d.Status, mimeType = "application/zip", objectType = "urn:uuid:7edca82f-054d-47f2-a032-9b2a5b5186c1",
                    Name = text(d.Title),
                    Slot = new[]
                    {
                        slot("creationTime", d.CreationTime.ToString("yyyyMMddHHmmss")), slot("repositoryUniqueId", RepositoryUniqueId),
                        slot("sourcePatientId", ihi + AdhocQueryBuilder.IhiSuffix), slot("size", d.Size.ToString()), slot("version", d.Version),
                        slot("authorInstitution", d.AuthorOrganisation)
                    },
                    Classification = new[]
                    {
                        classification(d.EntryUuid, "urn:uuid:41a5887f-8865-4c09-adf7-e362475b143a", d.ClassCode, d.ClassName),
                        classification(d.EntryUuid, "urn:uuid:f0306f51-975f-434e-a61c-c59651d33983", d.ClassCode, d.ClassName),
                        classification(d.EntryUuid, "urn:uuid:a09d5840-386c-46f2-b5ad-9c3699a4309d", d.FormatCode, d.FormatName),
                        classification(d.EntryUuid, "urn:uuid:f33fb8ac-18af-42cc-ae0e-ed0b0bdb91e1", d.FacilityType, d.FacilityType),
                        classification(d.EntryUuid, "urn:uuid:cccf5598-8b07-4b77-a05e-ae952c785ead", d.PracticeSetting, d.PracticeSetting)
                    },
                    ExternalIdentifier = new[]
                    {
                        new ExternalIdentifierType { id = "urn:uuid:" + Guid.NewGuid(), registryObject = d.EntryUuid, identificationScheme = "urn:uuid:58a6f841-87b3-4a3e-92fd-a8ffeff98427", value = ihi + AdhocQueryBuilder.IhiSuffix, Name = text("XDSDocumentEntry.patientId") },
                        new ExternalIdentifierType { id = "urn:uuid:" + Guid.NewGuid(), registryObject = d.EntryUuid, identificationScheme = "urn:uuid:2e82c1f6-a085-4c72-9da3-8640a32e42ab", value = d.DocumentId, Name = text("XDSDocumentEntry.uniqueId") }
                    }
                }).ToArray()
            };
        }

        #endregion

        public Register.registerPCEHRResponse Register(CommonPcehrHeader header, Register.registerPCEHR request)
        {
            lock (Sync)
            {
                if (request.assertions == null || !request.assertions.acceptedTermsAndConditions)
                    throw new PcehrStoreException("PCEHR_ERROR_TERMS_NOT_ACCEPTED", "The terms and conditions were not accepted");
                string ihi = header.IhiNumber;
                if (string.IsNullOrWhiteSpace(ihi))
                {
                    var demographics = request.individual == null ? null : request.individual.demographics;
                    if (demographics == null || demographics.name == null)
                        throw new PcehrStoreException("PCEHR_ERROR_NO_IDENTITY", "Neither an IHI nor demographics were given");
                    // When the header has no IHI, the stub derives one from the family name, given
                    // names, date of birth and Medicare or DVA number, so the same demographics
                    // always give the same IHI. Registering them a second time therefore fails
                    // with PCEHR_ERROR_RECORD_EXISTS. The national system uses the IHI the
                    // Healthcare Identifiers Service holds for that person.
                    ihi = NewIhi(demographics.name.familyName + "|" + string.Join(" ", demographics.name.givenName ?? new string[0]) + "|" + demographics.dateOfBirth.ToString("yyyyMMdd") + "|" + demographics.medicareCardNumber + demographics.dvaFileNumber);
                }
                string folder = RecordFolder(ihi);
                if (Directory.Exists(folder))
                    throw new PcehrStoreException("PCEHR_ERROR_RECORD_EXISTS", "A My Health Record already exists for IHI " + ihi);
                Directory.CreateDirectory(folder);
                Save(folder, new LocalRecord());
                using (var stream = File.Create(Path.Combine(folder, "registration.xml"))) new XmlSerializer(typeof(Register.registerPCEHR)).Serialize(stream, request);
                return new Register.registerPCEHRResponse { ihiNumber = ihi, responseStatus = new Register.responseStatusType { code = PcehrSuccess, description = "Record registered" } };
            }
        }

        /// <summary>A 16-digit IHI (800360 + 9 digits from the demographics + Luhn check digit).</summary>
        private static string NewIhi(string demographics)
        {
            int hash = 17;
            foreach (char c in demographics.ToUpperInvariant()) hash = unchecked(hash * 31 + c);
            // The generated number keeps the 800360 prefix and Luhn check digit of a real IHI, but
            // its nine middle digits come from a hash of the text, so they match no identifier
            // issued by the Healthcare Identifiers Service.
            string body = "800360" + ((uint)hash % 1000000000).ToString("D9");
            int sum = 0;
            for (int i = 0; i < body.Length; i++)
            {
                int digit = body[body.Length - 1 - i] - '0';
                if (i % 2 == 0) { digit *= 2; if (digit > 9) digit -= 9; }
                sum += digit;
            }
            return body + ((10 - sum % 10) % 10);
        }
    }
}
