/*
 * Delivers one outbound job to its primary recipient and then to each distinct copy-to recipient,
 * choosing for each recipient how the document travels. Referral and letter jobs become HL7
 * messages written as files into a folder chosen by the recipient's messaging provider. CDA jobs
 * fetch the stored document zip, repack and sign it as a CDA package, and then either upload it to
 * the My Health Record or wrap it in an HL7 MDM message sent through the first configured
 * secure-messaging channel or a legacy folder. Packaging records the document's OID in the
 * pcehrDocumentId field, and later MDM building and repository status updates read it, so
 * packaging must come first. Transient failures are wrapped in RetryableException; on the final
 * retry a failed upload is marked as failed and staff are sent an internal mail.
 */
using Renmera.Common;
using RenleRio.DB;
using RenleRio.Messaging;
using RenleRio.Messaging.Common;
using RenleRio.Pcehr;
using Nehta.VendorLibrary.SM.ELS;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using RenleRio.Messaging.Argus;
using RenleRio.Messaging.Helpers.SecureMessaging;
using RenleRio.Messaging.HL7;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.SM.ELS.Responses;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.CDAPackage;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Text;
using System.Globalization;
using Nehta.VendorLibrary.PCEHR.DocumentRepository;
using Nehta.VendorLibrary.PCEHR.DocumentRegistry;
using System.Linq;
using System.Net;

namespace RenleRio
{
    /// <summary>
    /// The field pcehrDocumentId carries state from one step of a job to the next and is shared
    /// across calls on the same instance; SendHL7Message clears it at the start of each job.
    /// </summary>
    public class Hl7MessageSender
    {
        /// <summary>
        /// Appended to the header message id to name every exported file, so a message id of "abc"
        /// is written as "abc.hl7" in the chosen folder.
        /// </summary>
        private const string Hl7FileExt = ".hl7";
        private const string msgSubjTemplate = "Document failed to upload to the My Health Record";
        /// <summary>
        /// Placeholders are {0} document date and description, {1} first name, {2} last name, {3}
        /// date of birth as dd/MM/yyyy, and {4} the error text flattened to one line; filled only
        /// in SendIntramailFailureNotification.
        /// </summary>
        private const string msgTextTemplate = "Warning! Document \"{0}\" for {1} {2}, DOB: {3} failed to successfully upload to the My Health Record. Error details: {4}";
        /// <summary>
        /// Holds upper-case extensions without the leading dot; it is filled once by the static
        /// constructor and only read afterwards, by IsSupportedAttachment.
        /// </summary>
        private static List<string> supportedAttachmentLst;
        private readonly Renmera.Common.DatabaseSession _session;
        private readonly JobDatabaseAccess _db;
        private readonly ESendPaths _paths;

        /// <summary>
        /// Is an extension found in the SupportedAttachmentLst?
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        private bool IsSupportedAttachment(string extension)
        {
            // no extension, not supported
            if (extension.Trim().Equals(""))
                return false;

            // Input is trimmed and upper-cased to match the upper-case entries, so "pdf " becomes
            // "PDF" and is accepted, while "tiff" becomes "TIFF" and is rejected because only the
            // three-letter form is listed.
            return supportedAttachmentLst.Contains(extension.Trim().ToUpper());
        }

        /// <summary>
        /// Runs once before the class is first used, so the attachment list is filled before any
        /// instance packages a document; seven file types may be added to a CDA package as
        /// attachments.
        /// </summary>
        static Hl7MessageSender()
        {
            supportedAttachmentLst = new List<string>();
            supportedAttachmentLst.Add("BMP");
            supportedAttachmentLst.Add("JPG");
            supportedAttachmentLst.Add("GIF");
            supportedAttachmentLst.Add("PDF");
            supportedAttachmentLst.Add("PNG");
            supportedAttachmentLst.Add("TIF");
            supportedAttachmentLst.Add("TXT");
        }

        /// <summary>
        /// OID of the package's root document, set as a side effect of the regex replacement in
        /// PackageCDAFromDocumentZip; it is written to the repository record after an upload and
        /// used as the MDM unique document number, and while empty BuildMDMMessage refuses to
        /// build.
        /// </summary>
        private string pcehrDocumentId = "";

        /// <summary>
        /// The session supplies the server port for document-blob and repository calls, the
        /// database access object the job, patient, provider and practice lookups, and the paths
        /// object the per-provider output folders and sender values.
        /// </summary>
        public Hl7MessageSender(Renmera.Common.DatabaseSession session, JobDatabaseAccess db, ESendPaths paths)
        {
            _session = session;
            _db = db;
            _paths = paths;
        }

        /// <summary>
        /// Processes one job end to end; any exception from a recipient's send propagates out of
        /// this method, leaving later recipients unsent for this attempt.
        /// </summary>
        public void SendHL7Message(JobDetails job)
        {

            // The outbox content id logged here is the value the job arrived with, before it is
            // reloaded from the job id below.
            ZedLog.Log("SendHL7Message " + job.OutboxContentId);

            // Cleared so an OID from a previous job on this instance cannot leak into this job's
            // MDM message or repository record.
            pcehrDocumentId = "";

            // Order matters: the outbox content id is looked up from the job id, then used to load
            // the content into the job, and finally the previous document ids are loaded, which
            // SendUsingPCEHR uses to replace an earlier upload.
            job.OutboxContentId = _db.GetOutboxContentId(job.JobId);
            _db.GetOutboxContent(job.OutboxContentId, ref job);
            _db.GetPreviousDocumentIds(ref job);

            // Sends PCEHR SMD Message to primary recipient
            if (SendViaGateway(job.PrimaryRecipient, job))
            {
                // Sent before any copy-to recipient, so a failure here stops the whole job and no
                // copies go out on that attempt.
                SendMessage(job, job.PrimaryRecipient);
            }

            // Send secure message to other secure messaging recipients (excluding primary recipient)
            foreach (MessageRecipient copyToRecipient in job.CopyToRecipients)
            {
                // Only the primary is compared against, so a copy entry repeating the primary is
                // skipped, but two matching copy entries are each sent.
                if (!copyToRecipient.IsSameRecipient(job.PrimaryRecipient))
                {
                    if (SendViaGateway(copyToRecipient, job))
                        SendMessage(job, copyToRecipient);
                }
            }

            ZedLog.Log("SendHL7Message done");
        }

        /// <summary>
        /// A recipient qualifies only when marked for electronic sending; the three CDA message
        /// types then always qualify, while referral and letter jobs also need a transport value
        /// above zero.
        /// </summary>
        private bool SendViaGateway(MessageRecipient recipient, JobDetails job)
        {
            bool result = false;
            if (recipient.SendViaElectronic)
            {
                if (job.MessageType == MessageType.CDASharedHealthSummary ||
                    job.MessageType == MessageType.CDAEventSummary || job.MessageType == MessageType.CDAeReferral)
                {
                    result = true;
                }
                else
                {
                    // For example, a referral to an electronic recipient whose transport enum
                    // value is 0 is not sent, while one with value 1 is.
                    result = (int)recipient.EsendTransport > 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Dispatches by message type: referral and letter build an HL7 referral-style message
        /// written as a file, while the three CDA types go through the packaging flow.
        /// </summary>
        private void SendMessage(JobDetails job, MessageRecipient recipient)
        {
            switch (job.MessageType)
            {
                case MessageType.Referral:
                    // An empty path tells WriteHL7File to choose the folder from the recipient's
                    // messaging provider via PickAPath.
                    WriteHL7File(recipient, BuildReferralMessage(job, recipient), "");
                    break;
                case MessageType.Letter:
                    WriteHL7File(recipient, BuildLetterMessage(job, recipient), "");
                    break;
                case MessageType.CDASharedHealthSummary:
                case MessageType.CDAeReferral:
                case MessageType.CDAEventSummary:
                    SendCDAMessageViaSMDHL7(job, recipient);
                    break;
                default:
                    // Any other message type aborts the job with an ApplicationException rather
                    // than a RetryableException.
                    throw new ApplicationException("Unknown HL7MessageType " + job.MessageType.ToString());
            }
        }


        /// <summary>
        /// Optionally dumps the built package to a configured folder under a fixed name, so each
        /// call overwrites the previous dump; any write failure is only logged so sending
        /// continues.
        /// </summary>
        private void WriteCdaPackageTestPurpose(byte[] cdaPackage)
        {
            try
            {

                if (!string.IsNullOrEmpty(Config.CDAPackageDumpPath))
                {
                    // The configured path is joined by plain concatenation, so it needs its own
                    // trailing separator, e.g. a value ending in a backslash gives
                    // "...\CDAPackage.zip".
                    File.WriteAllBytes(Config.CDAPackageDumpPath + "CDAPackage.zip", cdaPackage);
                }
            }
            catch (Exception ex)
            {
                ZedLog.Log("WriteCdaPackageTestData fail " + ex.Message);
            }

        }

        /// <summary>
        /// Builds the signed CDA package once and then delivers it to the single recipient by one
        /// of three routes: repository upload, secure-messaging MDM, or legacy MDM file.
        /// </summary>
        private void SendCDAMessageViaSMDHL7(JobDetails job, MessageRecipient recipient)
        {
            byte[] documentCDAZip = null;
            byte[] cdaPackage = null;
            try
            {
                // When a referral id exists the blob is fetched as a referral by that id;
                // otherwise the document id is used, and reading DocumentId.Value with no value
                // throws, which the catch below turns into a retry.
                documentCDAZip = CrsAppServiceWrapper.GetDocumentBlob(_session.ServerPort,
                                                                    job.PatientId,
                                                                    job.ReferralId.HasValue,

                                                                    job.ReferralId.HasValue ? job.ReferralId.Value : job.DocumentId.Value);

                // Packaging also sets pcehrDocumentId, so it must run before any MDM message is
                // built or any repository status is written below.
                cdaPackage = PackageCDAFromDocumentZip(documentCDAZip, job);
                ZedLog.LogAsFile(cdaPackage);
                WriteCdaPackageTestPurpose(cdaPackage);
                // Releases the reference to the raw zip once the package exists, since only the
                // package is used from here on.
                documentCDAZip = null;
            }
            catch (Exception ex)
            {
                // Any failure while fetching, unzipping, signing or packaging, including a
                // rejected certificate, is surfaced as retryable.
                throw new RetryableException(ex);
            }


            // Repository recipients take precedence over transport type; secure-messaging
            // recipients go through a channel fallback chain; everything else is written as a
            // legacy MDM file.
            if (recipient.IsRepository)
            {
                try
                {
                    // Referral jobs use the referral id and other jobs the document id, with 0
                    // when the chosen id is missing, e.g. a document job with DocumentId 42
                    // updates document 42.
                    int documentId = job.IsReferral ? job.ReferralId.HasValue ? job.ReferralId.Value : 0
                                                             : job.DocumentId.HasValue ? job.DocumentId.Value : 0;
                    // On success the status is set to uploaded before the PCEHR OID taken from
                    // packaging is stored against the same document.
                    if (SendUsingPCEHR(job, cdaPackage))
                    {
                        PatientDocumentRepository.SetDocumentStatus(documentId, job.PatientId, PcehrUploadStatus.pesUploaded, job.GetDocumentEntity());
                        PatientDocumentRepository.SetDocumentPcehrId(documentId, job.PatientId, pcehrDocumentId, job.GetDocumentEntity());
                    }
                    else
                    {
                        // Only the last attempt (no retries left) marks the document failed, so
                        // earlier failures leave its status unchanged for the next try.
                        if (job.RetriesLeft < 1)
                        {
                            PatientDocumentRepository.SetDocumentStatus(documentId, job.PatientId, PcehrUploadStatus.pesUploadFailed, job.GetDocumentEntity());
                        }
                        throw new RetryableException(new Exception("Operation send to My Health Record for jobId " + job.JobId + " has failed."));
                    }
                }
                catch (Exception ex)
                {
                    // Wraps every failure in this block, including the RetryableException thrown
                    // just above and any failure from the status updates, as another
                    // RetryableException.
                    throw new RetryableException(ex);
                }
            }
            else if (recipient.TransportType == TransportType.SecureMessaging)
            {
                // Secure messaging needs the recipient organisation's HPI-O, which is used both
                // for the address-book lookup and as the receiving facility.
                if (!string.IsNullOrEmpty(recipient.HpiO))
                {
                    // Each channel returns false when it is not configured or finds no address, so
                    // the next one is tried: SendViaArgusSMD, then SendHealthlinkSMD, then
                    // SendSMDProvider.
                    if (!SendViaArgusSMD(job, recipient, cdaPackage))
                    {
                        if (!SendHealthlinkSMD(job, recipient, cdaPackage))
                        {
                            if (!SendSMDProvider(job, recipient, cdaPackage))
                            {
                                // Reached only when none of the three channels accepted the
                                // message, and raised as a RenmeraException rather than wrapped
                                // for retry.
                                throw new RenmeraException("SMD Provider configuration problem for jobId: " + job.JobId);
                            }
                        }
                    }
                }
                else
                    throw new RenmeraException("Secure messaging selected, but not hpio entered for jobId:" + job.JobId);
            }
            else
            {
                // The legacy MDM file goes to the folder PickAPath chooses from the recipient's
                // messaging provider.
                if (!SendLegacyMessage(job, recipient, cdaPackage))
                    throw new RenmeraException("Legacy Messaging selected, but fail sending Legacy Message for jobId:" + job.JobId);

            }
        }


        /// <summary>
        /// Alerts staff about a failed upload, but only when no retries are left; it loads patient
        /// and document details, formats the warning and posts an internal mail to the job's
        /// author.
        /// </summary>
        private void SendIntramailFailureNotification(JobDetails job, string error)
        {

            if (job.RetriesLeft < 1)
            {

                string firstName, lastName, documentDescription;
                DateTime? dob;


                PatientRepository.GetPatientDetailsByPatientId(job.PatientId, out firstName, out lastName, out dob);

                DateTime? documentDate;

                // Document jobs are looked up by document id; when the job has none, 0 is passed
                // instead.
                PatientDocumentRepository.GetDocumentDescription(
                    job.PatientId,
                    job.DocumentId ?? 0,
                    out documentDate,
                    out documentDescription
                );

                // The first placeholder gets the document date as dd/MM/yyyy, a space and the
                // description; with no date it starts with a lone space, and a missing birth date
                // leaves {3} empty.
                string msgText = string.Format(msgTextTemplate, (documentDate.HasValue ? documentDate.Value.ToString("dd/MM/yyyy") : "") + " " + documentDescription, 
                                                                firstName,
                                                                lastName,
                                                                dob.HasValue ? dob.Value.ToString("dd/MM/yyyy") : "",
                                                                error.Replace("\r", " ").Replace("\n", " ")
                                                                );

                // Single quotes in the text are replaced by double quotes before storing; the
                // sending account is fixed and the patient id links the mail to the patient.
                int msgId = Intramail.CreateIntramailMessage("ZEDSUP", msgSubjTemplate, msgText.Replace('\'', '"'), job.PatientId /*optional*/);
                // A positive id means the message was created; otherwise the text is kept only in
                // the error log.
                if (msgId > 0)
                {
                    // The recipient user name is resolved from the job's doctor and staff codes.
                    Intramail.sendMailTo(msgId, StaffRepository.getUsername(job.DoctorCode, job.StaffCode), true, false, false);
                    
                }
                else
                {
                    ZedLog.LogError("Cannot send intramail to " + job.DoctorCode + ". Message text: " + msgText);
                }

            }

        }



        /// <summary>
        /// Uploads the package to the My Health Record and returns true on success; on failure it
        /// logs each registry error, sends the final-attempt notification, and returns false for
        /// the caller to raise.
        /// </summary>
        private bool SendUsingPCEHR(JobDetails job, byte[] cdaPackage)

        {
            ZedLog.Log("SendUsingPCEHR jobID :" + job.JobId);


            // The upload wrapper sends the package, and the document-list wrapper is used only to
            // look up a previously uploaded document's registry entry.
            var uploadDocument = new UploadDocumentWrapper();
            var documentList = new DocumentListWrapper();


            RenleRio.Pcehr.Common.PcehrVO pcehrVO = CreatePcehrVOForJob(job);


            // The defaults only fix the enum types for the lookup; GetEnumWithAttributeOf replaces
            // them with the member whose CodedValueAttribute ConceptCode equals the practice code,
            // or returns false when none matches.
            Enum orgType = default(HealthcareFacilityTypeCodes);
            if (!Renmera.Common.Utils.GetEnumWithAttributeOf<CodedValueAttribute>("ConceptCode", pcehrVO.OrgTypeCode, ref orgType))
            {
                throw new RenmeraException("Could not find organisation type for code: " + pcehrVO.OrgTypeCode);
            }


            Enum orgService = default(PracticeSettingTypes);
            if (!Renmera.Common.Utils.GetEnumWithAttributeOf<CodedValueAttribute>("ConceptCode", pcehrVO.OrgServiceCode, ref orgService))
            {

                throw new RenmeraException("Could not find organisation service for code: " + pcehrVO.OrgServiceCode);
            }




            // An empty entry id uploads a new document; when a previous PCEHR document id exists,
            // its registry entry id is passed so the upload replaces it.
            string existingEntryUuid = "";

            if (!string.IsNullOrEmpty(job.PrevPcehrDocumentId))
            {
                Nehta.VendorLibrary.PCEHR.DocumentRegistry.ExtrinsicObjectType documentMetadata = documentList.getDocumentMetadata(_session.ServerPort, pcehrVO, job.PrevPcehrDocumentId, job.PrevPcehrRepositoryId);
                // When the previous document's metadata cannot be found, the id stays empty and
                // the package is uploaded as a new document.
                if (documentMetadata != null)
                {
                    existingEntryUuid = documentMetadata.id;
                }
            }

            Nehta.VendorLibrary.PCEHR.DocumentRepository.RegistryResponseType response = uploadDocument.UploadDocument(_session.ServerPort,
                                                                          pcehrVO,
                                                                          cdaPackage,
                                                                          job.DocumentFormat.DocumentTypeCode,
                                                                          job.DocumentFormat.DocumentTypeName,
                                                                          (HealthcareFacilityTypeCodes)orgType,
                                                                          (PracticeSettingTypes)orgService,
                                                                          existingEntryUuid);

            // A suffix match accepts both the full URN status and the bare "Success", ignoring
            // case; anything else is treated as failure.
            if (response.status.EndsWith("Success", StringComparison.CurrentCultureIgnoreCase)) // Status always returns as "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success", but should be "Success" according to spec.
            {
                ZedLog.Log("SendUsingPCEHR success jobID :" + job.JobId);
                return true;

            }
            else
            {
                string pcehrMessageString = "";
                // Each registry error goes to the error log and is also added as one
                // CRLF-terminated line to the text used for the staff notification.
                foreach (Nehta.VendorLibrary.PCEHR.DocumentRepository.RegistryError error in response.RegistryErrorList.RegistryError)
                {
                    ZedLog.LogError("SendUsingPCEHR failure jobID :" + job.JobId + " ErrorCode: " + error.errorCode + " CodeContext: " + error.codeContext);
                    pcehrMessageString += "ErrorCode: " + error.errorCode + " CodeContext: " + error.codeContext + "\r\n";
                }

                if (job.RetriesLeft < 1)
                {
                    SendIntramailFailureNotification(job, pcehrMessageString);
                }


                return false;
            }
        }

        /// <summary>
        /// Builds the request context for PCEHR calls: provider HPI-I from the doctor code,
        /// organisation from clinic or practice, patient IHI, and the practice's type and service
        /// codes.
        /// </summary>
        private RenleRio.Pcehr.Common.PcehrVO CreatePcehrVOForJob(JobDetails job)
        {
            RenleRio.Pcehr.Common.PcehrVO result = new RenleRio.Pcehr.Common.PcehrVO();

            result.HpiiNumber = _db.getHpiiForDoctorCode(job.DoctorCode);
            // Every upload made by this job runner uses this fixed user id.
            result.UserId = "JobUser";

            string orgId = "";
            string orgName = "";
            string clinicLocalCode = "";
            string clinicLocalName = "";
            string practiceTypeCode = "";
            string practiceServiceCode = "";


            _db.getClinicDetails(job.ClinicCode, ref orgId, ref orgName);
            // A clinic without its own organisation id falls back to the practice's id and name;
            // with a clinic id, the practice call fills throwaway locals and supplies only the
            // type and service codes.
            if (string.IsNullOrEmpty(orgId)) // Use practice information instead
            {
                _db.getPracticeDetails(ref orgId, ref orgName, ref practiceTypeCode, ref practiceServiceCode);
            }
            else
            {
                _db.getPracticeDetails(ref clinicLocalCode, ref clinicLocalName, ref practiceTypeCode, ref practiceServiceCode);
            }

            result.OrganisationId = orgId;
            result.OrganisationName = orgName;
            result.IhiNumber = _db.getIhiForPatientId(job.PatientId);
            // Type and service codes always come from the practice, even when the organisation
            // identity comes from the clinic.
            result.OrgTypeCode = practiceTypeCode;
            result.OrgServiceCode = practiceServiceCode;
            result.ClinicCode = job.ClinicCode;

            return result;
        }


        /// <summary>
        /// MatchEvaluator that converts the matched UUID text to an OID and, as a side effect,
        /// stores it in pcehrDocumentId, so the last conversion is the one kept.
        /// </summary>
        public string getOIDForUUID(Match m)
        {
            // Replace UUID with OID
            pcehrDocumentId = XdsMetadataHelper.UuidToOid(m.Value);

            return pcehrDocumentId;
        }

        /// <summary>
        /// Evaluator for a whole id element: only the first UUID-shaped run inside the matched tag
        /// is converted, so the rest of the tag is kept, e.g. &lt;id root="UUID" /&gt; becomes
        /// &lt;id root="OID" /&gt;.
        /// </summary>
        public string getOIDForUUIDTag(Match m)
        {

            MatchEvaluator meval = new MatchEvaluator(getOIDForUUID);
            // \w accepts letters, digits and underscore, so any 8-4-4-4-12 run of word characters
            // matches, not just hexadecimal digits.
            string strRegEx = @"\w{8}-\w{4}-\w{4}-\w{4}-\w{12}";

            Regex rx = new Regex(strRegEx);
            return rx.Replace(m.Value, meval, 1);
        }





        /// <summary>
        /// Turns the stored document zip into a signed CDA package: picks the signing certificate,
        /// builds the approver from the author's details, rewrites the root document id to an OID,
        /// and adds supported attachments.
        /// </summary>
        private byte[] PackageCDAFromDocumentZip(byte[] documentCdaZip, JobDetails job)
        {
            // A clinic-level certificate serial is preferred; the site-wide serial is used when
            // the clinic has none.
            string signingCert = SiteOptionsRepository.GetClinicCertificateID(job.ClinicCode);

            if (string.IsNullOrEmpty(signingCert))
                signingCert = SiteOptionsRepository.GetSiteCertificateID();

            // The certificate is searched by serial number in the local machine's personal store.
            X509Certificate2 cert = Nehta.VendorLibrary.Common.X509CertificateUtil.GetCertificate(signingCert,
                                                                    X509FindType.FindBySerialNumber,
                                                                    StoreName.My,
                                                                    StoreLocation.LocalMachine,
                                                                    true);

            // A certificate that fails the check against the current time is discarded, as if none
            // had been found.
            if (!X509CertificateUtils.isCertificateCorrect(cert, DateTime.Now))
                cert = null;

            // A configured serial without a usable certificate stops packaging; with no serial
            // configured at all, packaging continues with a null certificate.
            if (!string.IsNullOrEmpty(signingCert) && cert == null)
                throw new PcehrException("Certificate with serial number " + signingCert + " is invalid and cannot be used to sign the package");





            // Entries are unzipped in memory; each one is later classified by its name as root
            // document, excluded file or attachment.
            List<CompressionFileDetail> cdaFiles = Compression.UnzipFile(documentCdaZip);
            string hpii = "";
            string familyName = "";
            string givenName = "";
            string personTitle = "";

            // The "???" doctor code together with a PCEHR user name makes the approver that user;
            // otherwise the job's doctor is used, and either lookup returns the HPI-I and fills
            // the name parts.
            if (job.DoctorCode.Trim().Equals("???") && !job.PCEHR_UserName.Trim().Equals(""))
            {
                hpii = _db.getUserDetails(job.PCEHR_UserName, ref familyName, ref givenName, ref personTitle);
            }
            else
            {
                hpii = _db.getDoctorDetails(job.DoctorCode, ref familyName, ref givenName, ref personTitle);
            }

            // Titles stay null rather than an empty list when the author has no title.
            List<string> personTitles = null;
            if (!string.IsNullOrEmpty(personTitle))
            {
                personTitles = new List<string>() { personTitle };
            }


            // The approver id is the HPI-I appended to a fixed identifier URI; the given name is
            // wrapped in a single-item list.
            CDAPackage package = new CDAPackage(new Approver()
            {
                PersonId = new System.Uri("http://ns.electronichealth.net.au/id/hi/hpii/1.0/" + hpii),
                PersonFamilyName = familyName,
                PersonGivenNames = new List<string>() { givenName },
                PersonNameSuffixes = new List<string>(),
                PersonTitles = personTitles
            });

            foreach (CompressionFileDetail compressionFileDetail in cdaFiles)
            {
                // The root and html checks compare the bare file name, while the parameter-file
                // checks below test the full entry name, folder included.
                string fileName = Path.GetFileName(compressionFileDetail.Filename);
                if (string.Compare(fileName, "cda.xml", true) == 0)
                {
                    // PCEHR demands that all top-level payloads have UUIDs
                    string originalValue = Encoding.UTF8.GetString(compressionFileDetail.FileData);

                    // need to create OID for each iteration, so cannot reposition this statement outside of for loop
                    MatchEvaluator meval = new MatchEvaluator(getOIDForUUIDTag);
                    // Only the first id element whose root is UUID-shaped is converted (count 1),
                    // so pcehrDocumentId ends up as that element's OID; with no match the text is
                    // unchanged and the field stays empty.
                    string strRegEx = @"<id\s+root=""(\w{8}-\w{4}-\w{4}-\w{4}-\w{12})""\s+/>";
                    Regex rx = new Regex(strRegEx);
                    string replacedValue = rx.Replace(originalValue, meval, 1);


                    package.CreateRootDocument(Encoding.UTF8.GetBytes(replacedValue));
                }
                else if (string.Compare(fileName, "cda.html", true) != 0
                    && !compressionFileDetail.Filename.StartsWith("cdaparam", StringComparison.CurrentCultureIgnoreCase)
                    && !compressionFileDetail.Filename.EndsWith("_parameters.xml", StringComparison.CurrentCultureIgnoreCase)
                   )
                {
                    // Path.GetExtension keeps the dot, so ".pdf" has length 4 and "pdf" is
                    // checked; a two-letter extension such as ".gz" fails the length test and is
                    // skipped silently.
                    string attachmentExtension = Path.GetExtension(fileName);
                    if ((attachmentExtension.Length > 3) && (IsSupportedAttachment(attachmentExtension.Substring(1))))
                    {
                        package.AddDocumentAttachment(fileName, compressionFileDetail.FileData);
                    }
                }
            }

            // The package is built and signed with the chosen certificate into the byte array that
            // every delivery route uses.
            return CDAPackageUtility.Create(package, cert);



        }



        /// <summary>
        /// Gives the service category used to look up and queue a recipient on the gateway: the
        /// PCEHR category for repository recipients, otherwise only eReferral is supported.
        /// </summary>
        private string GetServiceCategory(MessageType messageType, MessageRecipient recipient)
        {
            string result = "";
            if (recipient.IsRepository)
            {
                result = MessagingServiceCategory.AnyDocumentToSMDPCEHR;
            }
            else
            {
                switch (messageType)
                {
                    case MessageType.CDAeReferral:
                        result = MessagingServiceCategory.Hl7MdmCdaEreferral;
                        break;
                    default:
                        // In SendViaArgusSMD this exception is caught and logged, so other message
                        // types fall through to the next secure-messaging channel.
                        throw new ClinicalException(string.Format("GetMessageCategory MessageType.{0} not supported", messageType));
                }
            }

            return result;

        }
        /// <summary>
        /// Queues the MDM message through a gateway address book; it returns true only when
        /// connection details exist, the HPI-O resolves to an address for the service category, and
        /// queueing succeeds.
        /// </summary>
        private bool SendViaArgusSMD(JobDetails job, MessageRecipient recipient, byte[] cdaPackage)
        {
            bool isSent = false;
            try
            {
                if (!string.IsNullOrEmpty(recipient.HpiO))
                {
                    // Missing connection details mean this channel is not configured, so the
                    // method returns false without error.
                    ArgusConnectionDetail argusConnectionDetail = _db.GetArgusConnectionDetail();
                    if (argusConnectionDetail != null)
                    {
                        using (ArgusWrapper aw = new ArgusWrapper(argusConnectionDetail))
                        {
                            string serviceCategory = GetServiceCategory(job.MessageType, recipient);

                            string argusAddressBookIdForSMD = string.Empty;

                            // Any lookup failure, not only a missing address, is treated as not
                            // found and leaves the id empty.
                            try
                            {
                                argusAddressBookIdForSMD = aw.GetArgusAddressBookIdByHpiOAndServiceCategory(recipient.HpiO, serviceCategory);
                            }
                            catch (ArgusAddressNotFoundException)
                            {

                                argusAddressBookIdForSMD = string.Empty;
                            }
                            catch
                            {
                                argusAddressBookIdForSMD = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(argusAddressBookIdForSMD))
                            {

                                string firstName, lastName;
                                DateTime? dob;

                                PatientRepository.GetPatientDetailsByPatientId(job.PatientId, out firstName, out lastName, out dob);
                                if (!dob.HasValue) dob = DateTime.Today;
                                // False makes the header take its message id from the outbox
                                // sequence rather than a new GUID.
                                HL7Message msg = BuildMDMMessage(job, recipient, cdaPackage, false);
                                string hl7 = msg.GetMessage();

                                ArgusMessageIdentifier messageInfo = aw.QueueHL7DocumentByAddressBookId(argusAddressBookIdForSMD,
                                                                              "",
                                                                              serviceCategory,
                                                                              hl7);
                                // The gateway's message and tracking ids are recorded against this
                                // outbox entry and recipient.
                                OutboxRepository.UpdateOutboxTrackingSent(job.OutboxContentId, recipient, null, messageInfo.MessageId, messageInfo.TrackingId);
                                isSent = true;

                            }
                        }
                    }
                }

            }
            catch (ArgusConnectionFailureException ex)
            {
                ZedLog.LogError(ex.Message);
                throw new RetryableException(ex);
            }
            catch (Exception ex)
            {
                ZedLog.LogError(ex, "SendViaArgusSMD");
            }

            return isSent;
        }

        /// <summary>
        /// When the site option is on, writes the MDM message with a GUID message id into a fixed
        /// subfolder of the configured send path; otherwise returns false.
        /// </summary>
        private bool SendHealthlinkSMD(JobDetails job, MessageRecipient recipient, byte[] cdaPackage)
        {
            bool isSent = false;
            if (SiteOptionsRepository.HealthlinkSMDSupport())
            {
                HL7Message msg = BuildMDMMessage(job, recipient, cdaPackage, true);
                // This subfolder differs from the one PickAPath uses for the same provider's
                // non-secure sends.
                string path = Path.Combine(_paths.HealthlinkSendPath, @"hl7_out\LAB2");

                WriteHL7File(recipient, msg, path);
                isSent = true;
            }
            return isSent;
        }

        /// <summary>
        /// The site option reports whether this channel is on and its output folder; the message is
        /// written there with an outbox-sequence message id.
        /// </summary>
        private bool SendSMDProvider(JobDetails job, MessageRecipient recipient, byte[] cdaPackage)
        {
            bool isSent = false;
            string path = "";
            if (SiteOptionsRepository.SMDSupport(out path))
            {
                HL7Message msg = BuildMDMMessage(job, recipient, cdaPackage, false);

                WriteHL7File(recipient, msg, path);
                isSent = true;
            }
            return isSent;
        }

        /// <summary>
        /// Builds the MDM message and writes it to the folder chosen by PickAPath; it returns true
        /// whenever the write completes.
        /// </summary>
        private bool SendLegacyMessage(JobDetails job, MessageRecipient recipient, byte[] cdaPackage)
        {
            bool isSent = false;
            HL7Message msg = BuildMDMMessage(job, recipient, cdaPackage, false);

            WriteHL7File(recipient, msg, "");
            isSent = true;
            return isSent;

        }

        /// <summary>
        /// Starts an MDM header for secure messaging: the message id is either a new GUID, recorded
        /// at once as sent for this outbox entry, or the next outbox-sequence id.
        /// </summary>
        private void BuildSMDHeader(JobDetails job, MessageRecipient messageRecipient, HL7Message msg, bool messageIdFromGuid)
        {

            // Get treating provider (zed user), used to determine who the result was from
            Provider from = _db.GetTreatingProvider(job.DoctorCode, job.ClinicCode);

            // Get the message ID to use from the Renmera database
            string messageId = "";

            if (messageIdFromGuid)
            {
                messageId = Guid.NewGuid().ToString();
                OutboxRepository.UpdateOutboxTrackingSent(job.OutboxContentId, messageRecipient, messageId);
            }
            else
            {
                messageId = OutboxRepository.GetAndUpdateOutgoingMessageId(job.OutboxContentId, messageRecipient);
            }
            ZedLog.Log("Build MDM Message MessageID=" + messageId);


            // Message
            MessageHeaderSegment hdr = msg.New();
            // The version string from the database is appended to a fixed prefix, e.g. version 5.1
            // gives "Renmera v5.1".
            hdr.SendingApplication = "Renmera v" + _db.GetRenmeraVersion();
            string practiceHpio = "";
            string practiceName = "";
            string orgTypeCode = "";
            string orgServiceCode = "";

            // Only the practice HPI-O is used here; the name and codes filled by this call are not
            // read.
            _db.getPracticeDetails(ref practiceHpio, ref practiceName, ref orgTypeCode, ref orgServiceCode);
            hdr.SendingHpiOFacility = practiceHpio;
            hdr.ReceivingHpiOFacility = messageRecipient.HpiO;
            hdr.ReceivingApplication = messageRecipient.OrganisationName;

            hdr.MessageId = messageId;

        }

        /// <summary>
        /// Legacy headers reuse NewMessage without the HL7 2.4 initialisation used for referral and
        /// letter messages.
        /// </summary>
        private void BuildLegacyHeader(JobDetails job, MessageRecipient messageRecipient, HL7Message msg)
        {
            NewMessage(job, messageRecipient, msg, false);
        }


        /// <summary>
        /// Builds an MDM T02 message carrying the whole CDA package as an observation;
        /// pcehrDocumentId must already hold the root document's OID.
        /// </summary>
        private HL7Message BuildMDMMessage(JobDetails job, MessageRecipient messageRecipient, byte[] cdaPackage, bool messageIdFromGuid)
        {
            ZedLog.Log("BuildReferralMessage");
            HL7ManagementDocumentMessage msg = new HL7ManagementDocumentMessage();


            // Secure-messaging recipients get an HPI-O based header; all others get the
            // provider-path header from NewMessage.
            if (messageRecipient.TransportType == TransportType.SecureMessaging)
            {
                BuildSMDHeader(job, messageRecipient, msg, messageIdFromGuid);
            }
            else
            {
                BuildLegacyHeader(job, messageRecipient, msg);
            }



            ZedLog.Log("Start Build MDM Message, PatientSegment");
            EventSegment evt = msg.AddEventSegment();
            // T02 is the HL7 MDM event for an original document notification with its content.
            evt.EventTypeCode = "T02";



            // Patient
            PatientSegment patient = msg.AddPatientSegment();
            _db.PopulatePatientSegment(job.PatientId, patient);

            ZedLog.Log("End Build MDM Message, PatientSegment");



            ZedLog.Log("Start Build MDM Message, PatientVisitSegment");

            // Get doctor (zed user) details, used to determine who the result was from
            Provider from = _db.GetReferralDoctorDetails(job.PrimaryRecipient);

            // Get doctor recipients details
            Provider referredTo = _db.GetReferralDoctorDetails(messageRecipient);

            PatientVisitSegment pt = msg.AddPatientVisitSegment();
            pt.SetAssigneeProvider(from);
            pt.AddReferringProvider(referredTo);

            ZedLog.Log("Start Build MDM Message, PatientVisitSegment");


            ZedLog.Log("Start Build MDM Message, Transcription Segment");
            TranscriptionDocumentSegment transcriptionDocSegment = msg.AddTranscriptionDocumentSegment();
            transcriptionDocSegment.DocumentType = "NEHTA";
            transcriptionDocSegment.DocumentContentPresentation = DocumentContentPresentation.OtherApplicationData;

            // Empty when cda.xml had no UUID-shaped id to convert; the message cannot carry a
            // document number then, so building stops.
            if (pcehrDocumentId.Trim().Equals(""))
            {
                throw new ApplicationException("Unknown Documen tNumber " + job.MessageType.ToString());
            }

            transcriptionDocSegment.UniqueDocumentNumber = pcehrDocumentId;
            // The attachment always gets this fixed file name.
            transcriptionDocSegment.UniqueDocumentFileName = "PACKAGE.ZIP";
            transcriptionDocSegment.DocumentCompletionStatus = DocumentCompletionStatus.LegallyAuthenticated;
            ZedLog.Log("End Build MDM Message, Transcription Segment");

            //get as obx segment
            ZedLog.Log("Start Build MDM Message, Observation Segment");
            ObservationResultSegment obx = msg.AddObservationResultSegment();

            string observationConceptCode, observationConceptName;
            // Maps the job's message type to the observation concept code and name that label the
            // attached package.
            GetObservationIdentifier(job.MessageType, out observationConceptCode, out observationConceptName);

            obx.AddCdaZipDocument(observationConceptCode, observationConceptName, cdaPackage);
            ZedLog.Log("End Build MDM Message, Observation Segment");


            return msg;
        }

        /// <summary>
        /// Letter, shared health summary, event summary and eReferral each get a fixed concept code
        /// and display name; any other type, including Referral, throws.
        /// </summary>
        private void GetObservationIdentifier(MessageType messageType, out string conceptCode, out string conceptName)
        {
            conceptCode = "";
            conceptName = "";
            switch (messageType)
            {
                case MessageType.Letter:
                    conceptCode = "51852-2";
                    conceptName = "Letter";
                    break;
                case MessageType.CDASharedHealthSummary:
                    conceptCode = "60591-5";
                    conceptName = "Patient Summary";
                    break;
                case MessageType.CDAEventSummary:
                    conceptCode = "34133-9";
                    conceptName = "Summarization of Episode Note";
                    break;
                case MessageType.CDAeReferral:
                    conceptCode = "57133-1";
                    conceptName = "Referral Note";
                    break;
                default:
                    throw new ApplicationException("Unknown HL7MessageType " + messageType.ToString());
            }
        }




        /// <summary>
        /// Exports the message to "&lt;messageId&gt;.hl7"; a blank path is replaced by the
        /// recipient provider's folder, and an existing file with the same id is overwritten.
        /// </summary>
        private void WriteHL7File(MessageRecipient recipient, HL7Message msg, string path)
        {

            string from = "";

            // A whitespace-only path counts as empty, so it also falls back to PickAPath.
            if (path.Trim().Equals(""))
                PickAPath(recipient, out path, out from);

            ZedLog.Log("WriteHl7File message id: " + msg.MessageHeaderSegment.MessageId);

            string filename = Path.Combine(path, msg.MessageHeaderSegment.MessageId + Hl7FileExt);

            // Creates the folder and any missing parents; an existing folder is left as is.
            Directory.CreateDirectory(path);
            msg.Export(filename);

            ZedLog.Log("WriteHl7File filename: " + filename);

        }



        /// <summary>
        /// Starts a provider-path header: sending facility from the provider's configured sender
        /// value, receiving facility from the recipient's address, and an outbox-sequence message
        /// id.
        /// </summary>
        private HL7Message NewMessage(JobDetails job, MessageRecipient messageRecipient, HL7Message msg, bool isHL724)
        {
            string path;
            string from;

            PickAPath(messageRecipient, out path, out from);

            // Get the message ID to use from the Renmera database
            string messageId = OutboxRepository.GetAndUpdateOutgoingMessageId(job.OutboxContentId, messageRecipient);
            ZedLog.Log("BuildReferralMessage");
            // Message
            MessageHeaderSegment hdr = msg.New();
            hdr.SendingApplication = "Renmera v" + _db.GetRenmeraVersion();
            hdr.SendingFacility = from;
            hdr.ReceivingFacility = messageRecipient.RecipientAddress;
            hdr.MessageId = messageId;

            // Only referral and letter messages pass true; legacy MDM headers skip this
            // initialisation.
            if (isHL724)
                hdr.InitializeAsHL724();

            ZedLog.Log("BuildReferralMessage MessageID=" + messageId);

            ZedLog.Log("BuildReferralMessage refr");

            return msg;
        }

        /// <summary>
        /// Builds an HL7 referral message with referral, provider, patient, order, observation and
        /// visit segments, plus the referral document as PDF or RTF.
        /// </summary>
        private HL7Message BuildReferralMessage(JobDetails job, MessageRecipient messageRecipient)
        {
            // Get doctor (zed user) details
            Provider from = _db.GetReferralDoctorDetails(job.PrimaryRecipient);

            // Get doctor recipients details
            Provider referredTo = _db.GetReferralDoctorDetails(messageRecipient);

            HL7Message msg = new HL7ReferralMessage();

            NewMessage(job, messageRecipient, msg, true);

            // Without a referral id, only the header from NewMessage is returned, and that message
            // is still written.
            if (job.ReferralId != null)        // Addition to get around RSD
            {
                string referralId = job.ReferralId.Value.ToString(CultureInfo.InvariantCulture);
                ReferralSegment refer = msg.AddReferralSegment();

                refer.ReferralStatus = ReferralStatus.Accepted;  //order status (Renmera doesnt process referrals in a sense like other apps, so it accepts as soon as it gets it)
                refer.ReferralType = ReferralType.GeneralReferral;       //type of referral (as opposed to Hospital or visit)
                refer.ReferralDisposition = ReferralDisposition.AssumeManagement;    //provider will assume management of patient after referral OR Not specified.  RSD doesnt support NotSpecified (they use to) 
                refer.ReferralReason = ReferralReason.ProviderOrdered;     //I think this is a drop down that can be specified
                refer.ReferralPriority = ReferralPriority.Routine;          //status of urgency for the referral
                refer.EffectiveDateTime = DateTime.Now;                     //when referral is to be activated or become in effect
                refer.OriginatingReferralIdentifier = referralId;           //Renmera ReferralDocID used as reference back to Renmera in messageResponse def. at bottom
                ZedLog.Log("BuildReferralMessage from");

                // The treating provider, from the job's doctor and clinic, is the referrer and
                // ordering provider; the primary recipient is both referred-to and intended
                // recipient.
                Provider treating = _db.GetTreatingProvider(job.DoctorCode, job.ClinicCode);


                ProviderSegment fromRef = msg.AddProviderSegment(Role.Referring, treating);

                ZedLog.Log("BuildReferralMessage to");
                msg.AddProviderSegment(Role.ReferredTo, from);

                msg.AddProviderSegment(Role.IntendedRecipient, from);

                ZedLog.Log("BuildReferralMessage patient");
                PatientSegment patient = msg.AddPatientSegment();
                _db.PopulatePatientSegment(job.PatientId, patient);

                ZedLog.Log("BuildReferralMessage req");
                ObservationRequestSegment obc = msg.AddObservationRequestSegment();

                string subject = _db.GetReferralSubject(job.ReferralId.Value);
                // A subject such as "Follow up" gives "Letter - Follow up"; an empty subject gives
                // just "Letter".
                obc.TestName = "Letter" + (subject.Length > 0 ? " - " + subject : "");
                obc.RequestedDateTime = DateTime.Now;
                obc.CollectedDateTime = DateTime.Now;
                obc.ClinicalInfo = "See attached letter.";

                ZedLog.Log("BuildReferralMessage from name: " + fromRef.ProviderName);
                obc.SetOrderingProviderName(treating);
                obc.OrderNumber = referralId;
                obc.OrderApplicationID = "Renmera-Referral-Id";
                obc.OrderPhone = _db.GetBranchPhone(job.ClinicCode);

                // Only the first five copy-to entries are considered, including any that repeat
                // the primary; entries with no provider details are skipped.
                for (int i = 0; i < job.CopyToRecipients.Count; i++)
                {
                    if (i < 5)
                    {
                        Provider copyTo = _db.GetReferralDoctorDetails(job.CopyToRecipients[i]);
                        if (copyTo != null)
                        {
                            obc.AddCopyToProviderName(copyTo);
                        }
                    }
                }



                ZedLog.Log("BuildReferralMessage crsapp " + job);

                string tx = null;
                byte[] pdf = null;
                try
                {
                    // The recipient's preferred format decides between fetching the referral as
                    // PDF bytes or as RTF text; the same test picks the segment type below.
                    if (messageRecipient.HL7ObservationResultsFormat().Equals(ReferralInfoFormat.hriPDF))
                    {
                        pdf = CrsAppServiceWrapper.GetPDFBlob(_session.ServerPort, job.PatientId, true, job.ReferralId.Value);
                    }
                    else
                    {
                        tx = CrsAppServiceWrapper.GetBlobAsString(_session.ServerPort, job.PatientId, true, job.ReferralId.Value);
                    }
                }
                catch (Exception ex)
                {
                    // Failures fetching the document content are surfaced as retryable.
                    throw new RetryableException(ex);
                }
                ZedLog.Log("BuildReferralMessage rx");


                ObservationResultSegment ox = msg.AddObservationResultSegment();

                if (messageRecipient.HL7ObservationResultsFormat().Equals(ReferralInfoFormat.hriPDF))
                {
                    ox.AddBinaryDocument("PDF", pdf);
                }
                else
                {
                    ox.AddFormattedTextDocument("RTF", tx);
                }

                ZedLog.Log("BuildReferralMessage patientvisit");
                PatientVisitSegment pt = msg.AddPatientVisitSegment();
                pt.SetAssigneeProvider(from);
                pt.AddReferringProvider(referredTo);
                pt.SetAssigneeProvider(referredTo);

                // The common order segment repeats the referral id and order application id from
                // the request segment, so both point back to the same referral.
                CommonOrderSegment cm = msg.AddObservationCommonOrderSegment();
                cm.PlacerOrderNumber = referralId;
                cm.PlacerOrderApplicationId = obc.OrderApplicationID;
                cm.TransactionDateTime = DateTime.Now;
                cm.SetOrderingProviderName(treating);

                msg.AddPharmacyTreatmentOrderSegment();
                msg.AddPharmacyTreatmentRouteSegment();

            } //end if referral_id

            return msg;
        }

        /// <summary>
        /// Same layout as the referral message but keyed by document id: a notification to update
        /// the health record, with the document fetched as a document rather than a referral.
        /// </summary>
        private HL7Message BuildLetterMessage(JobDetails job, MessageRecipient messageRecipient)
        {
            // Get doctor (zed user) details
            Provider from = _db.GetReferralDoctorDetails(job.PrimaryRecipient);

            // Get doctor recipients details
            Provider referredTo = _db.GetReferralDoctorDetails(messageRecipient);

            HL7Message msg = new HL7ReferralMessage();

            NewMessage(job, messageRecipient, msg, true);

            // Without a document id no letter segments can be built, so the message has only a
            // header and is still written, as a referral without a referral id is.
            if (job.DocumentId == null) return msg;

            string documentId = job.DocumentId.Value.ToString(CultureInfo.InvariantCulture);
            ReferralSegment refer = msg.AddReferralSegment();

            refer.ReferralStatus = ReferralStatus.Accepted;  //order status (Renmera doesnt process referrals in a sense like other apps, so it accepts as soon as it gets it)
            refer.ReferralType = ReferralType.Notification;  //type of referral (as opposed to Hospital or visit)
            refer.ReferralDisposition = ReferralDisposition.UpdateHealthRecord;    //provider will assume management of patient after referral OR Not specified.  RSD doesnt support NotSpecified (they use to) 
            refer.ReferralReason = ReferralReason.ProviderOrdered;     //I think this is a drop down that can be specified
            refer.ReferralPriority = ReferralPriority.Routine;          //status of urgency for the referral
            refer.EffectiveDateTime = DateTime.Now;                     //when referral is to be activated or become in effect
            refer.OriginatingReferralIdentifier = documentId;           //Renmera ReferralDocID used as reference back to Renmera in messageResponse def. at bottom

            ZedLog.Log("BuildLetterMessage from");

            Provider treating = _db.GetTreatingProvider(job.DoctorCode, job.ClinicCode);

            ProviderSegment fromRef = msg.AddProviderSegment(Role.Referring, treating);

            ZedLog.Log("BuildLetterMessage to");
            msg.AddProviderSegment(Role.ReferredTo, from);

            msg.AddProviderSegment(Role.IntendedRecipient, from);

            ZedLog.Log("BuildLetterMessage patient");
            PatientSegment patient = msg.AddPatientSegment();
            _db.PopulatePatientSegment(job.PatientId, patient);

            ZedLog.Log("BuildLetterMessage req");
            // The nullable document id is cast to int; it has a value here because of the earlier
            // return.
            string subject = _db.GetDocumentSubject(job.PatientId, (int)job.DocumentId);

            ObservationRequestSegment obc = msg.AddObservationRequestSegment();
            obc.TestName = "Letter" + (subject.Length > 0 ? " - " + subject : "");

            obc.RequestedDateTime = DateTime.Now;
            obc.CollectedDateTime = DateTime.Now;
            obc.ClinicalInfo = "See attached letter.";

            ZedLog.Log("BuildLetterMessage from name: " + fromRef.ProviderName);
            obc.SetOrderingProviderName(treating);
            obc.OrderNumber = documentId;
            obc.OrderApplicationID = "Renmera-Document-Id";
            obc.OrderPhone = _db.GetBranchPhone(job.ClinicCode);

            // As with referrals, only the first five copy-to entries are looked up and entries
            // without details are skipped.
            for (int i = 0; i < job.CopyToRecipients.Count; i++)
            {
                if (i < 5)
                {
                    Provider copyTo = _db.GetReferralDoctorDetails(job.CopyToRecipients[i]);
                    if (copyTo != null)
                    {
                        obc.AddCopyToProviderName(copyTo);
                    }
                }
            }

            ZedLog.Log("BuildLetterMessage crsapp " + job);

            string tx = null;
            byte[] pdf = null;
            try
            {
                if (messageRecipient.HL7ObservationResultsFormat().Equals(ReferralInfoFormat.hriPDF))
                {
                    // False here fetches the stored document rather than a referral, using the
                    // document id.
                    pdf = CrsAppServiceWrapper.GetPDFBlob(_session.ServerPort, job.PatientId, false, job.DocumentId.Value);
                }
                else
                {

                    tx = CrsAppServiceWrapper.GetBlobAsString(_session.ServerPort, job.PatientId, false, job.DocumentId.Value);
                }
            }
            catch (Exception ex)
            {
                throw new RetryableException(ex);
            }
            ZedLog.Log("BuildLetterMessage rx");

            ObservationResultSegment ox = msg.AddObservationResultSegment();

            if (messageRecipient.HL7ObservationResultsFormat().Equals(ReferralInfoFormat.hriPDF))
            {
                ox.AddBinaryDocument("PDF", pdf);
            }
            else
            {
                ox.AddFormattedTextDocument("RTF", tx);
            }

            ZedLog.Log("BuildReferralMessage patientvisit");
            // Roles are set the other way from referral messages: the recipient is the assignee
            // and the primary recipient the referring provider.
            PatientVisitSegment pt = msg.AddPatientVisitSegment();
            pt.SetAssigneeProvider(referredTo);
            pt.AddReferringProvider(from);

            CommonOrderSegment cm = msg.AddObservationCommonOrderSegment();
            cm.PlacerOrderNumber = documentId;
            cm.PlacerOrderApplicationId = obc.OrderApplicationID;
            cm.TransactionDateTime = DateTime.Now;
            cm.SetOrderingProviderName(treating);

            msg.AddPharmacyTreatmentOrderSegment();
            msg.AddPharmacyTreatmentRouteSegment();

            return msg;
        }



        /// <summary>
        /// Maps the recipient's messaging provider to its output folder and sender value; any other
        /// provider throws, so every legacy and provider-path send needs one of these six values.
        /// </summary>
        private void PickAPath(MessageRecipient recipient, out string path, out string from)
        {

            ZedLog.Log("PickAPath. Type= " + recipient.EsendType);
            switch (recipient.EsendType)
            {

                case RenleRio.Messaging.Common.MessagingProvider.Argus:
                    path = _paths.ArgusSendPath;
                    from = _paths.ArgusEsendFrom;
                    break;

                case RenleRio.Messaging.Common.MessagingProvider.Promedicus:
                    path = _paths.EsendPath;
                    from = _paths.EsendFrom;
                    break;

                case RenleRio.Messaging.Common.MessagingProvider.Healthlink:
                    // Combined with the configured send path, e.g. "C:\send" gives
                    // "C:\send\hl7_out\RSDAU".
                    path = Path.Combine(_paths.HealthlinkSendPath, @"hl7_out\RSDAU");
                    from = _paths.HealthlinkEsendFrom;
                    break;

                case RenleRio.Messaging.Common.MessagingProvider.OtherProvider1:
                    path = _paths.OtherEProv3EsendPath;
                    from = _paths.OtherEProv3From;
                    break;

                case RenleRio.Messaging.Common.MessagingProvider.OtherProvider2:
                    path = _paths.OtherEProv4EsendPath;
                    from = _paths.OtherEProv4From;
                    break;

                case RenleRio.Messaging.Common.MessagingProvider.OtherProvider3:
                    path = _paths.OtherEProv5EsendPath;
                    from = _paths.OtherEProv5From;
                    break;
                default:
                    throw new ApplicationException("Unknown MessagingProvider " + recipient.EsendType.ToString());

            }

            ZedLog.Log("PickAPath :" + path + ": from:" + from + ":");

        }

    }
}
