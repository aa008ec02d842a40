/*
 * Reads and updates the JOB queue and the clinical and patient tables used to process queued
 * outbox jobs. IsAnythingInQueue counts due jobs without claiming any. GetJobs claims up to ten
 * due jobs by stamping them with this machine, process and thread, then reads back every job still
 * held under that identity. SetJobCompleted releases a job, while SetJobStatus and
 * DecrementRetriesLeft adjust it without releasing it. For each job, GetOutboxContentId turns the
 * job's blob into an outbox id, GetOutboxContent fills a JobDetails with patient, document,
 * primary and copy recipients, and the other lookups supply providers, patient data, output paths
 * and connection settings. Every query runs through the single DatabaseAccess field, and some SQL
 * text changes with whether the clinical connection is a SqlConnection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Xml;
using Renmera.Common;
using RenleRio.DB;
using RenleRio.Messaging;
using RenleRio.Messaging.Argus;
using RenleRio.Messaging.Common;
using RenleRio.Messaging.HL7;

namespace RenleRio
{
    /// <summary>
    /// Data access for one session. Each public method opens its own commands and readers and
    /// disposes them before returning. Missing rows are handled in different ways: some methods
    /// throw ApplicationException, some return null, and some return an empty string, so a caller
    /// must check which case applies to the method it calls.
    /// </summary>
    public class JobDatabaseAccess : IDisposable
    {
        /// <summary>
        /// Created by the constructor and disposed in Dispose. It hands out commands on two
        /// databases: getClinicalCommand for the job, outbox and site tables, and
        /// getPatientsCommand for the patients, doctors, clinics and staff tables.
        /// </summary>
        private readonly DatabaseAccess _db;

        /// <summary>
        /// Shared filter that decides which jobs can be claimed. A job qualifies when it has type
        /// 1, status 0 or 5, at least one retry left, no lock owner, a scheduled date already
        /// reached, and either no expiry or an expiry not yet passed. For example, a job with
        /// RETRIES_LEFT 0 or with a LOCK_OWNER set is never counted or claimed.
        /// </summary>
        private const string SqlWhere =
            "WHERE " + 
            "(JOB_TYPE_ID=1) " +
            "AND ((JOB_STATUS_ID=0)" +
            "OR(JOB_STATUS_ID=5)) " +
            "AND (RETRIES_LEFT > 0) " + 
            "AND (LOCK_OWNER IS NULL) " +
            "AND (current_timestamp>=SCHEDULED_DATE) " +
            "AND ((EXPIRY_DATE IS NULL) OR (current_timestamp<=EXPIRY_DATE))";

        /// <summary>
        /// COUNT(*) returns one row even when nothing matches, so IsAnythingInQueue reads this
        /// count instead of testing whether a row exists.
        /// </summary>
        private const string SqlQueueCount = "SELECT COUNT(*) AS QueueCount FROM JOB " + SqlWhere;

        /// <summary>
        /// Reads back the jobs that GetLocks stamped. {0} is the quoted machine name, {1} the
        /// process id and {2} the managed thread id. Status 1 is also required, so a job this same
        /// identity locked earlier, and has not yet moved off status 1, is returned again.
        /// </summary>
        private const string SqlGetLocks =
            "SELECT JOB_ID, RETRIES_LEFT, JOB_TYPE_ID " +
            "FROM JOB " +
            "WHERE LOCK_OWNER = '{0}' AND LOCK_PROCESS_ID = {1} AND LOCK_THREAD_ID = {2} " +
            "AND JOB_STATUS_ID=1";

        /// <summary>
        /// Claim statement for connections that are not a SqlConnection, using FIRST 10 syntax. It
        /// sets the owner identity, status 1 and both timestamps on up to ten qualifying jobs.
        /// Lower PRIORITY values are claimed first, then earlier expiry, then earlier scheduled
        /// date. The placeholders are the same as in SqlGetLocks.
        /// </summary>
        private const string SqlSetLocksFb =
            "UPDATE JOB " +
            "SET LOCK_OWNER='{0}', LOCK_PROCESS_ID={1}, LOCK_THREAD_ID={2}, JOB_STATUS_ID=1" +
            ", LOCK_ACQUIRED_TIME = current_timestamp, LAST_ATTEMPT_TIME = current_timestamp " +
            "WHERE JOB_ID IN " +
            "(SELECT FIRST 10 JOB_ID FROM JOB " +
                SqlWhere +
            "ORDER BY PRIORITY ASC, EXPIRY_DATE ASC, SCHEDULED_DATE ASC)";

        /// <summary>
        /// Same claim as SqlSetLocksFb, but using TOP 10, which SQL Server needs. The two strings
        /// must be kept in step whenever either one changes.
        /// </summary>
        private const string SqlSetLocksMs =
            "UPDATE JOB " +
            "SET LOCK_OWNER='{0}', LOCK_PROCESS_ID={1}, LOCK_THREAD_ID={2}, JOB_STATUS_ID=1" +
            ", LOCK_ACQUIRED_TIME = current_timestamp, LAST_ATTEMPT_TIME = current_timestamp " +
            "WHERE JOB_ID IN " +
            "(SELECT TOP 10 JOB_ID FROM JOB " +
                SqlWhere +
            "ORDER BY PRIORITY ASC, EXPIRY_DATE ASC, SCHEDULED_DATE ASC)";

        /// <summary>
        /// {0} is the job id. GetOutboxContentId reads only the first DATA row.
        /// </summary>
        private const string SqlGetBlob =
            "SELECT DATA " +
            "FROM JOB_BLOB " +
            "WHERE JOB_ID={0}";

        /// <summary>
        /// Changes only the status. The lock columns are left as they are, so a job updated this
        /// way still belongs to its current owner.
        /// </summary>
        private const string SqlSetJobStatus =
            "UPDATE JOB " +
            "SET JOB_STATUS_ID={1} " +
            "WHERE JOB_ID={0}";

        /// <summary>
        /// Writes the final status and clears LOCK_OWNER, which lets the SqlWhere lock test match
        /// again. {1} is a JobStatus value cast to int. The process and thread columns are left
        /// unchanged.
        /// </summary>
        private const string SqlSetJobCompleted =
            "UPDATE JOB " +
            "SET JOB_STATUS_ID={1}, LOCK_OWNER=NULL, COMPLETED_DATE=current_timestamp " +
            "WHERE JOB_ID={0}";

        /// <summary>
        /// Removes one retry and stamps COMPLETED_DATE. When RETRIES_LEFT reaches 0, the
        /// "RETRIES_LEFT &gt; 0" test in SqlWhere keeps the job from being claimed again.
        /// </summary>
        private const string SqlDecrementRetriesLeft =
            "UPDATE JOB " +
            "SET RETRIES_LEFT=RETRIES_LEFT-1, COMPLETED_DATE=current_timestamp " +
            "WHERE JOB_ID={0}";

        /// <summary>
        /// {0} is the CRS_ESEND_EMAIL_ID taken from the address book row. The EMAIL_TEXT it returns
        /// becomes the recipient address.
        /// </summary>
        private const string SqlGetElectronicRecipientAddress =
            "SELECT EMAIL_TEXT " +
            "FROM CRS_ESEND_EMAIL " +
            "WHERE EMAIL_ID={0}";
        
        /// <summary>
        /// Reads the send-from and path settings for every provider from the first site options
        /// row. GetOutputPaths reads each column by name, so the order of the list here does not
        /// matter.
        /// </summary>
        private const string SqlGetOutputPath =
            "SELECT ARGUS_ESEND_FROM, ARGUS_SEND_PATH, " +
            "ESEND_FROM, ESEND_PATH, " + 
            "HEALTHLINK_ESEND_FROM, HEALTHLINK_SEND_PATH, "+
            "OTHER_E_PROV3_ESEND_PATH, OTHER_E_PROV3_FROM, " + 
            "OTHER_E_PROV4_ESEND_PATH, OTHER_E_PROV4_FROM, " +
            "OTHER_E_PROV5_ESEND_PATH, OTHER_E_PROV5_FROM " +
            "FROM CRS_SITE_OPTIONS";

        private const string SqlGetTreatingDoctorDetails =
            "SELECT FAMILY_NAME, GIVEN_NAME, TITLE, HOME_ADDRESS_LINE_1 as ADDRESS_LINE_1, " +
            "HOME_ADDRESS_LINE_2 AS ADDRESS_LINE_2, HOME_SUBURB_TOWN AS SUBURB_TOWN, " +
            "HOME_POSTCODE AS POSTCODE, STATE, PROVIDER_NUMBER, TREATING_DOCTORS.EHEALTHID " +
            "FROM TREATING_DOCTORS " +
            "LEFT JOIN TREATING_DOCTOR_LOCATIONS ON (TREATING_DOCTORS.DOCTOR_CODE = TREATING_DOCTOR_LOCATIONS.DOCTOR_CODE) " +
            "AND (TREATING_DOCTOR_LOCATIONS.CLINIC_CODE=@ClinicCode) " +
            "LEFT JOIN POSTCODES ON (TREATING_DOCTORS.HOME_POSTCODE = POSTCODES.POSTCODE) " +
            "WHERE (TREATING_DOCTORS.DOCTOR_CODE=@DoctorCode)";

        

        /// <summary>
        /// The DatabaseAccess built here is owned by this object and closed through the explicit
        /// IDisposable.Dispose.
        /// </summary>
        public JobDatabaseAccess(DatabaseSession session)
        {
            _db = new DatabaseAccess(session);
        }

        /// <summary>
        /// Implemented explicitly, so callers must dispose through an IDisposable reference or a
        /// using block.
        /// </summary>
        void IDisposable.Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Creates a provider-neutral parameter so the same code works on both connection types.
        /// </summary>
        private static void AddParameter(DbCommand cmd, string name, object value)
        {
            DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            // A null value is sent as DBNull.Value, which the database treats as SQL NULL. Because
            // "= NULL" never matches in SQL, a null key finds no rows.
            parameter.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(parameter);
        }

        /// <summary>
        /// Claims jobs for this machine, process and thread. It must run before the SqlGetLocks
        /// read in GetJobs, because that read only finds rows this statement has already stamped.
        /// </summary>
        private void GetLocks()
        {
            // The statement is chosen by connection type: TOP for a SqlConnection and FIRST for
            // any other connection. The three identity values fill the {0}, {1} and {2}
            // placeholders.
            var sqlLocks = string.Format((_db.ClinicalConnection is SqlConnection)?SqlSetLocksMs:SqlSetLocksFb,
                Environment.MachineName,
                Process.GetCurrentProcess().Id,
                Thread.CurrentThread.ManagedThreadId);

            ZedLog.Log("ProcessQueue GetLocks " + sqlLocks);

            using (DbCommand cmd = _db.getClinicalCommand(sqlLocks))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns true when at least one job passes SqlWhere. It claims nothing, so a job counted
        /// here may be claimed by another owner before GetJobs runs.
        /// </summary>
        public bool IsAnythingInQueue()
        {
            bool hasJobs;

            using (DbCommand cmd = _db.getClinicalCommand(SqlQueueCount))
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // Read() is true whenever the COUNT row comes back, so the count must still be
                    // checked; a count of 0 gives false.
                    hasJobs = reader.Read();

                    if (hasJobs)
                    {
                        hasJobs = reader.GetInt32(reader.GetOrdinal("QueueCount")) > 0;
                    }

                    reader.Close();
                }
            }

            if (hasJobs)
            {
                ZedLog.Log(LogCategory.MethodTrace, "IsAnythingInQueue returning true");
            }

            return hasJobs;

        }

        /// <summary>
        /// Finds the outbox content id for a job. The job's JOB_BLOB DATA text is parsed as an XML
        /// element fragment, and the id is taken from the "value" attribute of its first node. For
        /// example, a DATA value of &lt;item value="57"/&gt; gives "57".
        /// </summary>
        public string GetOutboxContentId(int jobId)
        {
            string outboxContentId;

            using (DbCommand cmd = _db.getClinicalCommand(string.Format(SqlGetBlob, jobId)))
            {
                ZedLog.Log("ProcessQueue blob cmd for job " + jobId.ToString(CultureInfo.InvariantCulture));

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    ZedLog.Log("ProcessQueue blob reader");
                    if (reader.Read())
                    {
                        string blob = reader.GetString(reader.GetOrdinal("DATA"));
                        ZedLog.Log("ProcessQueue blob read :" + blob);

                        // XmlNodeType.Element lets the blob be read as a fragment, without a
                        // document declaration or root wrapper.
                        var xmlReader = new XmlTextReader(blob, XmlNodeType.Element, null);

                        if (xmlReader.Read())
                        {
                            // GetAttribute returns null when the first node has no "value"
                            // attribute, and that null is returned to the caller unchanged.
                            outboxContentId = xmlReader.GetAttribute("value");
                            ZedLog.Log("ProcessQueueEntry outboxID :" + outboxContentId);
                        }
                        else
                        {
                            throw new ApplicationException("GetOutboxContentID XML read failed");
                        }
                    }
                    else
                    {
                        throw new ApplicationException("GetOutboxContentID blob read failed");
                    }
                }
            }

            return outboxContentId;
        }

        /// <summary>
        /// Fills job from the OUTBOX_CONTENT row. The copy recipient list comes from
        /// job.OutboxContentId, not from the outboxContentId parameter, so the caller must set that
        /// property first. Throws when no outbox row matches, and lets any exception from the
        /// recipient lookups pass through.
        /// </summary>
        public void GetOutboxContent(string outboxContentId, ref JobDetails job)
        {
            string cmdText = "";

            // The RF join takes the CRS_DOCUMENT_TYPE row whose type is 'R' for every outbox row;
            // it does not depend on the outbox row itself. That row supplies the referral document
            // code and name. Only the first row of the result is read.
            cmdText = "SELECT OUTBOX_CONTENT.PATIENT_ID, OUTBOX_CONTENT.DOCUMENT_ID, " +
                                    "OUTBOX_CONTENT.REFERRAL_ID, PRIMARY_RECIPIENT, PR_LOCATION, " +
                                    "OUTBOX_CONTENT.PCEHR_REPOSITORY_ID, OUTBOX_CONTENT.PCEHR_USERNAME, " +
                                    "FROM_DOCTOR_CODE, FROM_STAFF_CODE, FROM_CLINIC_CODE, CRS_PATIENT_DOCUMENT.DOCUMENT_TYPE AS PATIENT_DOCUMENT_TYPE, " +
                                    "CRS_REF_DOCUMENT.DOCUMENT_BLOB_TYPE AS REF_DOCUMENT_BLOB_TYPE, DOC.DOCUMENT_NAME as DOCUMENT_TYPE_NAME, " +
                                    "DOC.DOCUMENT_CODE as DOCUMENT_TYPE_CODE, CRS_PATIENT_DOCUMENT.DOCUMENT_SET_ID AS DOCUMENT_SET_ID, " +
                                    "CRS_REFERRAL.DOCUMENT_SET_ID AS RF_DOCUMENT_SET_ID, RF.DOCUMENT_CODE RF_DOCUMENT_CODE, " +
                                    "RF.DOCUMENT_NAME RF_DOCUMENT_TYPE_NAME " +
                                    "FROM OUTBOX_CONTENT " +
                                    "LEFT JOIN CRS_PATIENT_DOCUMENT ON " +
                                    "(OUTBOX_CONTENT.PATIENT_ID = CRS_PATIENT_DOCUMENT.PATIENT_ID) AND " +
                                    "(OUTBOX_CONTENT.DOCUMENT_ID = CRS_PATIENT_DOCUMENT.DOCUMENT_ID) " +
                                    "LEFT JOIN CRS_REFERRAL ON " +
                                    "(OUTBOX_CONTENT.REFERRAL_ID = CRS_REFERRAL.REFERRAL_ID) " +
                                    "LEFT JOIN CRS_REF_DOCUMENT ON " +
                                    "(OUTBOX_CONTENT.REFERRAL_ID = CRS_REF_DOCUMENT.REFERRAL_ID) " +
                                    "LEFT JOIN CRS_DOCUMENT_TYPE DOC ON " +
                                    "(CRS_PATIENT_DOCUMENT.DOCUMENT_TYPE = DOC.DOCUMENT_TYPE) " +
                                    "LEFT JOIN CRS_DOCUMENT_TYPE RF ON " +
                                                "('R' = RF.DOCUMENT_TYPE) " +
                                    "WHERE OUTBOX_CONTENT_ID=@OutboxContentId";

            using (DbCommand cmd = _db.getClinicalCommand(cmdText))
            {
                AddParameter(cmd, "@OutboxContentId", outboxContentId);

                ZedLog.Log("GetOutboxContent cmd = " + cmdText);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    ZedLog.Log("GetOutboxContent reader");
                    if (reader.Read())
                    {
                        job.PatientId = reader.GetInt32(reader.GetOrdinal("PATIENT_ID"));

                        // A non-null REFERRAL_ID marks the job as a referral. The referral set id
                        // and message type are set here, but the DOCUMENT_ID branch below
                        // overwrites them if a document id is also present.
                        if (reader.IsDBNull(reader.GetOrdinal("REFERRAL_ID")))
                        {
                            job.ReferralId = null;
                        }
                        else
                        {
                            job.ReferralId = reader.GetInt32(reader.GetOrdinal("REFERRAL_ID"));
                            job.IsReferral = true;

                            // A blob type of "ZCDA", compared without regard to case, gives
                            // CDAeReferral. Any other value gives ERefferal.
                            string refType = (reader.GetString(reader.GetOrdinal("REF_DOCUMENT_BLOB_TYPE"))??"").Trim();

                            job.DocumentFormat.DocumentTypeName = (reader.GetString(reader.GetOrdinal("RF_DOCUMENT_TYPE_NAME")) ?? "").Trim();
                            job.DocumentFormat.DocumentTypeCode = (reader.GetString(reader.GetOrdinal("RF_DOCUMENT_CODE")) ?? "").Trim();
                            

                            // Referral versions are grouped by the CRS_REFERRAL DOCUMENT_SET_ID.
                            // GetPreviousDocumentIds later uses that set id to find earlier
                            // uploads.
                            if (reader.IsDBNull(reader.GetOrdinal("RF_DOCUMENT_SET_ID")))
                            {
                                job.DocumentSetId = null;
                            }
                            else
                            {
                                job.DocumentSetId = reader.GetInt32(reader.GetOrdinal("RF_DOCUMENT_SET_ID"));
                            }

                            // This is a hack bacause we do not have a proper object model for the XML schemas, which would specify 
                            // what message types we need for each filetype. For now we assume Letters for eReferrals and CDAeReferrals for PCEHR.
                            job.MessageType = String.Compare(refType, "ZCDA", true) == 0
                                ? MessageType.CDAeReferral
                                : MessageType.ERefferal;
                        }

                        // When a document id is present, its set id, message type and format
                        // replace anything set by the referral branch. For example, a row with
                        // both REFERRAL_ID and DOCUMENT_ID gets its message type from
                        // PATIENT_DOCUMENT_TYPE.
                        if (reader.IsDBNull(reader.GetOrdinal("DOCUMENT_ID")))
                        {
                            job.DocumentId = null;
                        }
                        else
                        {
                            job.DocumentId = reader.GetInt32(reader.GetOrdinal("DOCUMENT_ID"));
                            if (reader.IsDBNull(reader.GetOrdinal("DOCUMENT_SET_ID")))
                            {
                                job.DocumentSetId = null;
                            }
                            else
                            {
                                job.DocumentSetId = reader.GetInt32(reader.GetOrdinal("DOCUMENT_SET_ID"));
                            }

                            string docType = (reader.GetString(reader.GetOrdinal("PATIENT_DOCUMENT_TYPE")) ?? "").Trim();

                            // The trimmed type maps "S" to CDASharedHealthSummary, "E" to
                            // CDAEventSummary and "R" to CDAeReferral. Any other code, including
                            // an empty one, falls back to Letter.
                            switch (docType)
                            {
                                case "S":
                                    job.MessageType = MessageType.CDASharedHealthSummary;
                                    break;

                                case "E":
                                    job.MessageType = MessageType.CDAEventSummary;
                                    break;

                                case "R":
                                    job.MessageType = MessageType.CDAeReferral;
                                    break;

                                default:
                                    job.MessageType = MessageType.Letter;
                                    break;
                            }

                            job.DocumentFormat.DocumentTypeName = (reader.GetString(reader.GetOrdinal("DOCUMENT_TYPE_NAME")) ?? "").Trim();
                            job.DocumentFormat.DocumentTypeCode = (reader.GetString(reader.GetOrdinal("DOCUMENT_TYPE_CODE")) ?? "").Trim();
                        }

                        // Cleared first so a job reused from an earlier call keeps no old
                        // recipient when neither branch below matches.
                        job.PrimaryRecipient = null;

                        // The address book is used only when both the recipient id and the
                        // location id are present. Otherwise a repository id is used. The
                        // repository lookup can return null for an inactive repository, which
                        // leaves PrimaryRecipient null.
                        if ((!reader.IsDBNull(reader.GetOrdinal("PRIMARY_RECIPIENT"))) && (!reader.IsDBNull(reader.GetOrdinal("PR_LOCATION"))))
                        {
                            job.PrimaryRecipient = GetRecipientDetailsForAddressBook(reader.GetInt32(reader.GetOrdinal("PRIMARY_RECIPIENT")),
                                                                                     reader.GetInt32(reader.GetOrdinal("PR_LOCATION")));
                        }
                        else if (!reader.IsDBNull(reader.GetOrdinal("PCEHR_REPOSITORY_ID")))
                        {
                            job.PrimaryRecipient = GetRecipientDetailsForRepository(reader.GetInt32(reader.GetOrdinal("PCEHR_REPOSITORY_ID")));
                        }

                        job.DoctorCode = reader.GetString(reader.GetOrdinal("FROM_DOCTOR_CODE"));
                        job.StaffCode = reader.GetString(reader.GetOrdinal("FROM_STAFF_CODE"));
                        // A missing PCEHR_USERNAME becomes an empty string, so later code can
                        // compare against "" without checking for null.
                        job.PCEHR_UserName = reader.IsDBNull(reader.GetOrdinal("PCEHR_USERNAME")) ? "" : reader.GetString(reader.GetOrdinal("PCEHR_USERNAME"));
                        job.ClinicCode = reader.GetString(reader.GetOrdinal("FROM_CLINIC_CODE"));

                        ZedLog.Log("GetOutboxContent reader done. " + job);
                    }
                    else
                    {
                        throw new ApplicationException("Could not read OutboxContent details");
                    }
                }
            }

            // Runs after the outbox reader is disposed, and adds one query per copy recipient row.
            job.CopyToRecipients = FillCopyToList(job);
        }

        /// <summary>
        /// Sets PrevPcehrDocumentId and PrevPcehrRepositoryId from the newest other version in the
        /// job's document set that has been uploaded, deleted or failed to delete. If no such
        /// version exists, both fields keep their existing values.
        /// </summary>
        public void GetPreviousDocumentIds(ref JobDetails job)
        {
            string cmdText = "";

            // A null or 0 set id means there are no versions to compare, so nothing is queried.
            if ((job.DocumentSetId == null) || (job.DocumentSetId == 0)) return;

            // Referrals search CRS_REFERRAL and documents search CRS_PATIENT_DOCUMENT. Both
            // exclude the job's own id, using 0 when it is null, and sort by VERSION_NUMBER
            // descending under TOP 1 or FIRST 1. For example, if set 8 holds versions 1, 2 and 3
            // and the job is version 3, version 2's ids are returned.
            if (job.IsReferral)
            {
                cmdText = string.Format("SELECT " +
                                        ((_db.ClinicalConnection is SqlConnection) ? "TOP" : "FIRST") + " 1 " +
                                        "PCEHR_DOCUMENT_ID, PCEHR_REPOSITORY_ID FROM CRS_REFERRAL WHERE DOCUMENT_SET_ID = {0} " +
                                        "AND PCEHR_UPLOAD_STATUS IN ({1}, {2}, {3}) " +
                                        "AND REFERRAL_ID <> {4} " +
                                        "ORDER BY VERSION_NUMBER DESC",
                                        job.DocumentSetId, (int)PcehrUploadStatus.pesUploaded,
                                        (int)PcehrUploadStatus.pesDeleted, (int)PcehrUploadStatus.pesDeleteFailed,
                                        (job.ReferralId == null) ? 0 : (int)job.ReferralId);
            }
            else
            {
                cmdText = string.Format("SELECT " +
                                        ((_db.ClinicalConnection is SqlConnection) ? "TOP" : "FIRST") + " 1 " +
                                        "PCEHR_DOCUMENT_ID, PCEHR_REPOSITORY_ID " +
                                        "FROM CRS_PATIENT_DOCUMENT WHERE DOCUMENT_SET_ID = {0} " +
                                        "AND PCEHR_UPLOAD_STATUS IN ({1}, {2}, {3}) " +
                                        "AND DOCUMENT_ID <> {4} " +
                                        "ORDER BY VERSION_NUMBER DESC",
                                        job.DocumentSetId, (int)PcehrUploadStatus.pesUploaded,
                                        (int)PcehrUploadStatus.pesDeleted, (int)PcehrUploadStatus.pesDeleteFailed,
                                        (job.DocumentId == null) ? 0 : (int)job.DocumentId);
            }

            using (DbCommand cmd = _db.getClinicalCommand(cmdText))
            {
                ZedLog.Log("GetPreviousDocumentIds cmd = " + cmdText);

                using (DbDataReader reader2 = cmd.ExecuteReader())
                {
                    ZedLog.Log("GetPreviousDocumentIds reader");
                    // Only one row can come back because of the TOP 1 or FIRST 1 limit.
                    if (reader2.Read())
                    {
                        job.PrevPcehrDocumentId = reader2.GetString(reader2.GetOrdinal("PCEHR_DOCUMENT_ID"));
                        job.PrevPcehrRepositoryId = reader2.GetString(reader2.GetOrdinal("PCEHR_REPOSITORY_ID"));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a recipient from a referral doctor and one of its locations, found in the
        /// patients database, with the address text found in the clinical database. Throws when the
        /// doctor and location pair has no row, when no send type can be found, or when the send
        /// type starts with an unknown character.
        /// </summary>
        private MessageRecipient GetRecipientDetailsForAddressBook(int recipientId, int recipientLocationId)
        {
            ZedLog.Log("GetOutboxContent get destination DoctorID");

            MessageRecipient recipient;
            // LOCATION_ID is unqualified and is tested in WHERE. That test drops the rows
            // left-joined with no location, so the pair must exist for a row to come back.
            string cmdText = string.Format("SELECT CRS_ESEND_EMAIL_ID, ESEND_TYPE, ESEND_TRANSPORT, " +
                                        "DELIVERY_METHOD, NAME_VALUE_PAIRS, " +
                                        "L.EHEALTHID AS HPIO, L.ORGANISATION_NAME, L.TRANSPORT_TYPE " +
                                        "FROM REFERRAL_DOCTORS R LEFT JOIN REFERRAL_DOCTOR_LOCATIONS L " +
                                        "ON (R.REFERRAL_DOCTOR_ID = L.REFERRAL_DOCTOR_ID) " +
                                        "WHERE (R.REFERRAL_DOCTOR_ID={0}) AND (LOCATION_ID = {1}) ", recipientId, recipientLocationId);

            // This reader stays open while the clinical address query below runs on the other
            // database.
            using (DbCommand cmd2 = _db.getPatientsCommand(cmdText))
            {
                ZedLog.Log("GetOutboxContent cmd2 = " + cmdText);

                using (DbDataReader reader2 = cmd2.ExecuteReader())
                {
                    ZedLog.Log("GetOutboxContent reader2");
                    if (reader2.Read())
                    {
                        // RecipientAddress starts as "" and stays "" unless an email row is found.
                        recipient = new MessageRecipient()
                        {
                            AddressBookId = recipientId,
                            RecipientAddress = "",
                            AddressBookLocationId = recipientLocationId
                        };

                        int emailIdOrdinal = reader2.GetOrdinal("CRS_ESEND_EMAIL_ID");
                        // The address text is fetched only when an email id is linked. A linked id
                        // with no CRS_ESEND_EMAIL row also leaves the address as "".
                        if (!reader2.IsDBNull(emailIdOrdinal))
                        {
                            cmdText = string.Format(SqlGetElectronicRecipientAddress, reader2.GetInt32(emailIdOrdinal));

                            using (DbCommand cmd = _db.getClinicalCommand(cmdText))
                            {
                                using (DbDataReader clinicalReader = cmd.ExecuteReader())
                                {
                                    ZedLog.Log("GetOutboxContent clinicalReader");
                                    if (clinicalReader.Read())
                                    {
                                        recipient.RecipientAddress = clinicalReader.GetString(clinicalReader.GetOrdinal("EMAIL_TEXT"));
                                    }
                                    ZedLog.Log("GetOutboxContent clinicalReader2");
                                }
                            }
                        }

                        string deliveryMethod = (reader2.GetString(reader2.GetOrdinal("DELIVERY_METHOD"))??"");

                        // Only the exact, case-sensitive values "E" and "B" turn on electronic
                        // sending.
                        recipient.SendViaElectronic = deliveryMethod.Equals("E") || deliveryMethod.Equals("B");
                        recipient.HpiO = (reader2.GetString(reader2.GetOrdinal("HPIO"))??"").Trim();
                        recipient.OrganisationName = (reader2.GetString(reader2.GetOrdinal("ORGANISATION_NAME"))??"").Trim();
                        
                        var type = reader2.GetOrdinal("ESEND_TRANSPORT");
                        recipient.EsendTransport = reader2.IsDBNull(type) ? 0 : reader2.GetInt32(type);
                        
                        var transportType = reader2.GetOrdinal("TRANSPORT_TYPE");
                        var transportTypeId = reader2.IsDBNull(transportType) ? 0 : reader2.GetInt32(transportType);
                        // Only the value that equals TransportType.SecureMessaging is kept. NULL,
                        // which is read as 0, and every other value become Legacy.
                        recipient.TransportType = transportTypeId == (int)TransportType.SecureMessaging ? TransportType.SecureMessaging : TransportType.Legacy;

                        // Lower-cased so the switch below matches letters in either case. For
                        // example, "H" and "h" both give Healthlink.
                        var eSendType = (reader2.GetString(reader2.GetOrdinal("ESEND_TYPE")) ?? "").ToLower();

                        // An empty send type on the address book row falls back to the site-wide
                        // default from CRS_SITE_OPTIONS.
                        if (eSendType.Length == 0)
                        {
                            eSendType = GetDefaultESendType().ToLower();
                        }

                        // If the site default is empty too, processing stops with a message that
                        // tells the user where to set it, because the switch below needs at least
                        // one character.
                        if (eSendType.Length == 0)
                        {
                            eSendType = GetDefaultESendType().ToLower();
                            if (string.IsNullOrEmpty(eSendType))
                            {
                                throw new ApplicationException("No Default MessagingProvider found in the database. Please select a Default Send Type in the Global Options, Communications, General tab.");
                            }
                        }

                        // Only the first character is used. 'a', 'p' and 'h' select the named
                        // providers, and '1', '2' and '3' select OtherProvider1 to OtherProvider3.
                        // For example, "healthlink" gives Healthlink, and "2x" gives
                        // OtherProvider2.
                        switch (eSendType[0])
                        {
                            case 'a':
                                recipient.EsendType = MessagingProvider.Argus;
                                break;
                            case 'p':
                                recipient.EsendType = MessagingProvider.Promedicus;
                                break;
                            case 'h':
                                recipient.EsendType = MessagingProvider.Healthlink;
                                break;
                            case '1':
                                recipient.EsendType = MessagingProvider.OtherProvider1;
                                break;
                            case '2':
                                recipient.EsendType = MessagingProvider.OtherProvider2;
                                break;
                            case '3':
                                recipient.EsendType = MessagingProvider.OtherProvider3;
                                break;

                            default:
                                throw new ApplicationException("Unknown MessagingProvider identifying character found in database (" + eSendType + ")");
                        }

                        recipient.NameValuePairs = reader2.GetString(reader2.GetOrdinal("NAME_VALUE_PAIRS")) ?? "";
                    }
                    else
                    {
                        // Thrown when the doctor and location pair from the outbox or copy list
                        // does not exist. This stops the whole GetOutboxContent call, not just
                        // this one recipient.
                        throw new ApplicationException("Could not read Referral details");
                    }
                }
            }

            return recipient;
        }

        /// <summary>
        /// Returns null when the repository id does not exist or is not marked IS_ACTIVE = 'Y'.
        /// Both callers check for null and then skip the recipient.
        /// </summary>
        private MessageRecipient GetRecipientDetailsForRepository(int repositoryId)
        {
            MessageRecipient recipient = null;

            ZedLog.Log("GetOutboxContent get destination DoctorID");

            string cmdText = string.Format("SELECT DESCRIPTION FROM PCEHR_REPOSITORY WHERE (PCEHR_REPOSITORY_ID = {0}) " +
                                        "AND (IS_ACTIVE = 'Y')", repositoryId);

            using (DbCommand cmd2 = _db.getClinicalCommand(cmdText))
            {
                ZedLog.Log("GetOutboxContent cmd2 = " + cmdText);

                using (DbDataReader reader2 = cmd2.ExecuteReader())
                {
                    ZedLog.Log("GetOutboxContent reader2");
                    if (reader2.Read())
                    {
                        recipient = new MessageRecipient
                        {
                            RepositoryId = repositoryId, 
                            SendViaElectronic = true
                        };

                        recipient.OrganisationName = (reader2.GetString(reader2.GetOrdinal("DESCRIPTION"))??"").Trim();
                        recipient.SendViaElectronic = true;
                        // Repository recipients always get transport 1 and electronic sending,
                        // whatever the address book settings are.
                        recipient.EsendTransport = 1;
                    }
                }
            }

            return recipient;
        }

        /// <summary>
        /// Builds the copy recipients from OUTBOX_CONTENT_RECIPIENT for job.OutboxContentId. Each
        /// row is resolved like the primary recipient. Rows with neither a full address book pair
        /// nor a repository id are dropped, as are inactive repositories.
        /// </summary>
        private List<MessageRecipient> FillCopyToList(JobDetails job)
        {
            ZedLog.Log("GetConsultingProviders");

            var copyToList = new List<MessageRecipient>();

            string cmdText = "SELECT ADDRESSBOOK_ID, ADDRESSBOOK_LOCATION_ID, PCEHR_REPOSITORY_ID " +
                                        "FROM OUTBOX_CONTENT_RECIPIENT WHERE OUTBOX_CONTENT_ID = @OutboxContentId";

            using (DbCommand cmd = _db.getClinicalCommand(cmdText))
            {
                // Uses the property on job, which GetOutboxContent itself never sets, so the
                // caller must have set it.
                AddParameter(cmd, "@OutboxContentId", job.OutboxContentId);

                ZedLog.Log("GetConsultingProviders cmd = " + cmdText);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // Each row runs one or two more queries, so the number of round trips grows
                    // with the number of copy recipients.
                    while (reader.Read())
                    {
                        int? addressbookId = null;
                        int? addressbookLocationId = null;
                        int? repositoryId = null;

                        if (!reader.IsDBNull(reader.GetOrdinal("ADDRESSBOOK_ID")))
                        {
                            addressbookId = reader.GetInt32(reader.GetOrdinal("ADDRESSBOOK_ID"));
                        }

                        if (!reader.IsDBNull(reader.GetOrdinal("ADDRESSBOOK_LOCATION_ID")))
                        {
                            addressbookLocationId = reader.GetInt32(reader.GetOrdinal("ADDRESSBOOK_LOCATION_ID"));
                        }

                        if (!reader.IsDBNull(reader.GetOrdinal("PCEHR_REPOSITORY_ID")))
                        {
                            repositoryId = reader.GetInt32(reader.GetOrdinal("PCEHR_REPOSITORY_ID"));
                        }

                        MessageRecipient recipient = null;

                        // As for the primary recipient, the address book needs both the id and the
                        // location.
                        if (addressbookId != null && addressbookLocationId != null)
                        {
                            recipient = GetRecipientDetailsForAddressBook(addressbookId.Value, addressbookLocationId.Value);
                        }
                        else if (repositoryId != null)
                        {
                            recipient = GetRecipientDetailsForRepository(repositoryId.Value);
                        }

                        // Only resolved recipients are flagged as copies. A null result adds
                        // nothing to the list.
                        if (recipient != null)
                        {
                            recipient.CopyRecipient = true;
                            copyToList.Add(recipient);
                        }
                    }
                }
            }

            return copyToList;
        }

        /// <summary>
        /// Returns ESEND_TYPE from the first site options row. Throws if the table is empty. The
        /// value may still be empty, and GetRecipientDetailsForAddressBook checks for that.
        /// </summary>
        private string GetDefaultESendType()
        {
            using (DbCommand cmd = _db.getClinicalCommand("SELECT ESEND_TYPE FROM CRS_SITE_OPTIONS"))
            {
                ZedLog.Log("GetDefaultESendType cmd = SELECT ESEND_TYPE FROM CRS_SITE_OPTIONS");
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return reader.GetString(reader.GetOrdinal("ESEND_TYPE"));
                    }
                    throw new ApplicationException("Could not read default ESEND_TYPE FROM CRS_SITE_OPTIONS");
                }
            }
        }

        /// <summary>
        /// Returns version_number from the first row of the version table, using TOP 1 or FIRST 1
        /// depending on the connection type.
        /// </summary>
        public string GetRenmeraVersion()
        {
            return _db.GetStringFromClinical("version_number", string.Format("Select " +
                                                                            ((_db.ClinicalConnection is SqlConnection) ? "TOP" : "FIRST") + " 1 " +
                                                                             "version_number from version"));
        }

        /// <summary>
        /// Formats the id with the invariant culture so the number in the SQL text has no
        /// culture-specific separators.
        /// </summary>
        public string GetReferralSubject(int referralId)
        {
            return _db.GetStringFromClinical("subject", string.Format("Select subject from crs_referral where (referral_id = {0})", referralId.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Both keys are needed because a document is identified by its patient id together with
        /// its document id.
        /// </summary>
        public string GetDocumentSubject(int patientId, int documentId)
        {
            return _db.GetStringFromClinical("document_description", string.Format("Select document_description from crs_patient_document where (patient_id = {0}) " +
                                                                                   "and (document_id = {1})",
                                                                                    patientId.ToString(CultureInfo.InvariantCulture),
                                                                                    documentId.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Returns the trimmed first phone number of the clinic, or string.Empty when the code is
        /// empty or no clinic matches.
        /// </summary>
        public string GetBranchPhone(string branchCode)
        {
            // Only string.Empty skips the query. A null code still runs it and is sent as NULL,
            // which matches no clinic.
            if (branchCode != string.Empty)
            {
                string cmdText = "Select Phone_Number_1 From Clinics Where Clinic_Code = @ClinicCode";

                using (DbCommand cmd = _db.getPatientsCommand(cmdText))
                {
                    AddParameter(cmd, "@ClinicCode", branchCode);

                    ZedLog.Log("GetBranchPhone  cmd = " + cmdText);

                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return (reader.GetString(reader.GetOrdinal("PHONE_NUMBER_1"))??"").Trim();
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Passes the recipient's address book id and location. A repository recipient has no
        /// address book id and so gets null from the overload.
        /// </summary>
        public Provider GetReferralDoctorDetails(MessageRecipient recipient)
        {
            return GetReferralDoctorDetails(recipient.AddressBookId, recipient.AddressBookLocationId);
        }

        /// <summary>
        /// Returns null when no id is given or no doctor row exists. The location filter sits in
        /// the join condition, not in WHERE, so a doctor whose location does not match is still
        /// returned, with empty location fields.
        /// </summary>
        public Provider GetReferralDoctorDetails(int? referralDoctorId, int? referralDoctorLocationId)
        {
            if (referralDoctorId == null)
            {
                return null;
            }

            Provider provider = null;
            // True only for the first row read. That row is always copied into provider. Later
            // rows are copied only when their Main_Location is "Y", and each one overwrites the
            // last.
            bool loopOneTime = true;

            string query = "Select Family_Name, Given_Name, Title, Main_Location, " +
                           "Referral_Doctors.EHealthID As HpiI, Referral_Doctor_Locations.EHealthID as HpiO, " +
                           "Referral_Doctor_Locations.Provider_Number, Referral_Doctor_Locations.Work_Address_Line_1, Referral_Doctor_Locations.Work_Address_Line_2, " +
                           "Referral_Doctor_Locations.Work_Suburb_Town, Referral_Doctor_Locations.PostCode, PostCodes.State " +
                           "From Referral_Doctors ";

            query += " Left Join Referral_Doctor_Locations On (Referral_Doctors.Referral_Doctor_Id = Referral_Doctor_Locations.Referral_Doctor_Id) And (Referral_Doctor_Locations.Is_Active = 'Y') ";
            if (referralDoctorLocationId != null)
            {
                query += " and (Location_Id=" + referralDoctorLocationId.Value + ") ";
            }
            query += " Left Join PostCodes On (Referral_Doctors.PostCode = PostCodes.PostCode) ";

            query += " Where (Referral_Doctors.Referral_Doctor_Id=" + referralDoctorId.Value.ToString(CultureInfo.InvariantCulture) + ") ";
            ZedLog.Log("ProviderSegment referral: " + query);

            using (var cmd = _db.getPatientsCommand(query))
            {
                ZedLog.Log("GetReferralDoctorDetails cmd = " + query);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // For example, for rows A (not main), B (main) and C (not main), A is copied
                    // first, B then replaces it, and C is skipped, so B's details are returned.
                    while (reader.Read())
                    {
                        if (provider == null)
                        {
                            provider = new Provider();
                        }

                        if (!loopOneTime)
                        {
                            if ((reader.GetString(reader.GetOrdinal("Main_Location"))??"") != "Y") continue;
                        }

                        provider.Name.FamilyName = (reader.GetString(reader.GetOrdinal("Family_Name")) ?? "").Trim();
                        provider.Name.GivenName = (reader.GetString(reader.GetOrdinal("Given_Name")) ?? "").Trim();
                        provider.Name.Prefix = (reader.GetString(reader.GetOrdinal("Title")) ?? "").Trim();
                        provider.ProviderNumber = (reader.GetString(reader.GetOrdinal("Provider_Number")) ?? "").Trim();
                        provider.HpiI = (reader.GetString(reader.GetOrdinal("HpiI")) ?? "").Trim();
                        provider.HpiO = (reader.GetString(reader.GetOrdinal("HpiO")) ?? "").Trim();
                        provider.WorkAddress.AddressLine1 = (reader.GetString(reader.GetOrdinal("Work_Address_Line_1")) ?? "").Trim();
                        provider.WorkAddress.AddressLine2 = (reader.GetString(reader.GetOrdinal("Work_Address_Line_2")) ?? "").Trim();
                        provider.WorkAddress.Suburb = (reader.GetString(reader.GetOrdinal("Work_Suburb_Town")) ?? "").Trim();
                        provider.WorkAddress.State = (reader.GetString(reader.GetOrdinal("State")) ?? "").Trim();
                        provider.WorkAddress.Postcode = (reader.GetString(reader.GetOrdinal("Postcode")) ?? "").Trim();

                        loopOneTime = false;
                    }
                }
            }
            
            // Null when the query returned no rows, because provider is created only inside the
            // loop.
            return provider;
        }

        /// <summary>
        /// Reads every send-from and send-path setting from the first site options row, and throws
        /// when there is none.
        /// </summary>
        public ESendPaths GetOutputPaths()
        {
            var eSendPaths = new ESendPaths();

            using (DbCommand cmd = _db.getClinicalCommand(SqlGetOutputPath))
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Each assignment is an expression inside its log call, so the value is
                        // stored and logged in one statement. Removing a log line would also
                        // remove the assignment.
                        ZedLog.Log("GetOutboxContent ARGUS_ESEND_FROM= " + (eSendPaths.ArgusEsendFrom = reader.GetString(reader.GetOrdinal("ARGUS_ESEND_FROM"))));
                        ZedLog.Log("GetOutboxContent ARGUS_SEND_PATH= " + (eSendPaths.ArgusSendPath = reader.GetString(reader.GetOrdinal("ARGUS_SEND_PATH"))));
                        ZedLog.Log("GetOutboxContent ESEND_FROM= " + (eSendPaths.EsendFrom = reader.GetString(reader.GetOrdinal("ESEND_FROM"))));
                        ZedLog.Log("GetOutboxContent ESEND_PATH= " + (eSendPaths.EsendPath = reader.GetString(reader.GetOrdinal("ESEND_PATH"))));
                        ZedLog.Log("GetOutboxContent HEALTHLINK_ESEND_FROM= " + (eSendPaths.HealthlinkEsendFrom = reader.GetString(reader.GetOrdinal("HEALTHLINK_ESEND_FROM"))));
                        ZedLog.Log("GetOutboxContent HEALTHLINK_SEND_PATH= " + (eSendPaths.HealthlinkSendPath = reader.GetString(reader.GetOrdinal("HEALTHLINK_SEND_PATH"))));
                        ZedLog.Log("GetOutboxContent OTHER_E_PROV3_ESEND_PATH= " + (eSendPaths.OtherEProv3EsendPath = reader.GetString(reader.GetOrdinal("OTHER_E_PROV3_ESEND_PATH"))));
                        ZedLog.Log("GetOutboxContent OTHER_E_PROV3_FROM= " + (eSendPaths.OtherEProv3From = reader.GetString(reader.GetOrdinal("OTHER_E_PROV3_FROM"))));
                        ZedLog.Log("GetOutboxContent OTHER_E_PROV4_ESEND_PATH= " + (eSendPaths.OtherEProv4EsendPath = reader.GetString(reader.GetOrdinal("OTHER_E_PROV4_ESEND_PATH"))));
                        ZedLog.Log("GetOutboxContent OTHER_E_PROV4_FROM= " + (eSendPaths.OtherEProv4From = reader.GetString(reader.GetOrdinal("OTHER_E_PROV4_FROM"))));
                        ZedLog.Log("GetOutboxContent OTHER_E_PROV5_ESEND_PATH= " + (eSendPaths.OtherEProv5EsendPath = reader.GetString(reader.GetOrdinal("OTHER_E_PROV5_ESEND_PATH"))));
                        ZedLog.Log("GetOutboxContent OTHER_E_PROV5_FROM= " + (eSendPaths.OtherEProv5From = reader.GetString(reader.GetOrdinal("OTHER_E_PROV5_FROM"))));
                    }
                    else
                    {
                        throw new ApplicationException("Could not read site options from database");
                    }
                }
            }

            return eSendPaths;
        }

        /// <summary>
        /// Claims jobs first, then returns all jobs held at status 1 by this machine, process and
        /// thread. Jobs left at status 1 from earlier calls on the same thread are included, so the
        /// result can hold more than ten jobs.
        /// </summary>
        public List<JobDetails> GetJobs()
        {
            // Must come before the read below, which sees only rows stamped by this identity.
            GetLocks();

            var jobs = new List<JobDetails>();
            // The identity values must match the ones GetLocks wrote, so both calls must run on
            // the same thread.
            string query = string.Format(SqlGetLocks, Environment.MachineName,
                             Process.GetCurrentProcess().Id, Thread.CurrentThread.ManagedThreadId);

            using (DbCommand cmd = _db.getClinicalCommand(query))
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // The column ordinals are looked up once, before the loop, and then reused for
                    // every row.
                    bool hasData = reader.Read();

                    int iJobId = reader.GetOrdinal("JOB_ID");
                    int iJobTypeId = reader.GetOrdinal("JOB_TYPE_ID");
                    int iRetriesLeft = reader.GetOrdinal("RETRIES_LEFT");

                    // Each row becomes a JobDetails with its id, remaining retries and JOB_TYPE_ID
                    // cast to JobType. No rows gives an empty list.
                    while (hasData)
                    {
                        int jobId = reader.GetInt32(iJobId);
                        int jobTypeId = reader.GetInt32(iJobTypeId);
                        int retriesLeft = reader.GetInt32(iRetriesLeft);

                        jobs.Add(new JobDetails(jobId, retriesLeft, (JobType)jobTypeId));

                        hasData = reader.Read();
                    }

                    reader.Close();
                }
            }

            return jobs;
        }

        /// <summary>
        /// Writes any status number and keeps the lock, so the job stays outside SqlWhere and is
        /// not claimed again. The affected row count is logged but not checked.
        /// </summary>
        public void SetJobStatus(int jobId, int status)
        {
            ZedLog.Log("SetJobStatus job=" + jobId + " status=" + status);

            string cmdText = string.Format(SqlSetJobStatus, jobId, status);

            using (DbCommand cmd = _db.getClinicalCommand(cmdText))
            {
                int result = cmd.ExecuteNonQuery();
                ZedLog.Log("SetJobStatus return from exec=" + result.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Ends a job's current attempt and clears LOCK_OWNER. toRetry takes priority over
        /// isSuccess. For example, (true, true) writes Waiting, (true, false) writes Complete, and
        /// (false, false) writes Error. Throws unless exactly one row was updated, so an unknown
        /// job id raises an error.
        /// </summary>
        public void SetJobCompleted(int jobId, bool isSuccess, bool toRetry = false)
        {
            ZedLog.Log("SetJobCompleted job=" + jobId.ToString(CultureInfo.InvariantCulture) +
                       " succeeded=" + isSuccess.ToString(CultureInfo.InvariantCulture) +
                       " retry=" + toRetry.ToString(CultureInfo.InvariantCulture));

            string cmdText;

            // A retry sets JobStatus.Waiting. Whether the job can be claimed again depends on that
            // status being one SqlWhere accepts and on retries remaining.
            if (toRetry)
            {
                cmdText = string.Format(SqlSetJobCompleted, jobId, (int)JobStatus.Waiting);
            }
            else
            {
                cmdText = isSuccess ? 
                    string.Format(SqlSetJobCompleted, jobId, (int)JobStatus.Complete) : 
                    string.Format(SqlSetJobCompleted, jobId, (int)JobStatus.Error);
            }

            ZedLog.Log("SetJobCompleted sql=" + cmdText);

            using (DbCommand cmd = _db.getClinicalCommand(cmdText))
            {
                int result = cmd.ExecuteNonQuery();
    
                ZedLog.Log("SetJobStatus return from exec=" + result);

                // An unknown job id gives 0 rows and a failure. More than one row would also fail.
                if (result != 1)
                {
                    throw new ApplicationException("Could not set completed job status. Affected row count = " +
                                                   result.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
             

        /// <summary>
        /// Uses up one retry. This does not unlock the job, so SetJobCompleted must still be called
        /// for the job to become eligible again. The row count is only logged.
        /// </summary>
        public void DecrementRetriesLeft(int jobId)
        {
            ZedLog.Log("DecrementRetriesLeft job=" + jobId.ToString(CultureInfo.InvariantCulture));

            string cmdText = string.Format(SqlDecrementRetriesLeft, jobId);

            using (DbCommand cmd = _db.getClinicalCommand(cmdText))
            {
                int result = cmd.ExecuteNonQuery();
                ZedLog.Log("DecrementRetriesLeft return from exec=" + result.ToString(CultureInfo.InvariantCulture));
            }
        }
        
        /// <summary>
        /// Builds a Provider for a treating doctor from the patients database, with address fields
        /// taken from the doctor's home address columns. Throws for a blank code, and also when no
        /// doctor row matches.
        /// </summary>
        public Provider GetTreatingProvider(string doctorCode, string clinicCode)
        {
            // Rejects codes that are empty after trimming before running any query.
            if (doctorCode.Trim() == string.Empty)
            {
                throw new Exception("Treating doctor code cannot be blank.");
            }

            Provider provider;

            string query = SqlGetTreatingDoctorDetails;
            
            ZedLog.Log("ProviderSegment treating:" + query);

            using (var cmd = _db.getPatientsCommand(query))
            {
                AddParameter(cmd, "@ClinicCode", clinicCode);
                AddParameter(cmd, "@DoctorCode", doctorCode);

                using (DbDataReader reader = cmd.ExecuteReader())
                    {
                    if (reader.Read())
                    {
                        provider = new Provider();
                        provider.Name.FamilyName = (reader.GetString(reader.GetOrdinal("Family_Name")) ?? "").Trim();
                        provider.Name.GivenName = (reader.GetString(reader.GetOrdinal("Given_Name")) ?? "").Trim();
                        // "Dr." is the fallback title used when the title comes back null.
                        provider.Name.Prefix = (reader.GetString(reader.GetOrdinal("Title")) ?? "Dr.").Trim();
                        provider.ProviderNumber = (reader.GetString(reader.GetOrdinal("Provider_Number")) ?? "").Trim();
                        provider.HpiI = (reader.GetString(reader.GetOrdinal("EHealthID")) ?? "").Trim();
                        // Left empty on purpose, because this query selects no organisation
                        // identifier.
                        provider.HpiO = "";
                        provider.WorkAddress.AddressLine1 = (reader.GetString(reader.GetOrdinal("Address_Line_1")) ?? "").Trim();
                        provider.WorkAddress.AddressLine2 = (reader.GetString(reader.GetOrdinal("Address_Line_2")) ?? "").Trim();
                        provider.WorkAddress.Suburb = (reader.GetString(reader.GetOrdinal("Suburb_Town")) ?? "").Trim();
                        provider.WorkAddress.State = (reader.GetString(reader.GetOrdinal("State")) ?? "").Trim();
                        provider.WorkAddress.Postcode = (reader.GetString(reader.GetOrdinal("Postcode")) ?? "").Trim();
                    }
                    else
                    {
                        throw new ApplicationException("ProviderSegment: Could not read details from database. " + cmd.CommandText);
                    }
                }
            }

            ZedLog.Log("ProviderSegment Provider number");

            return provider;
        }

        /// <summary>
        /// Fills patient from the PATIENTS row and its postcode state. Throws when no row matches.
        /// The IHI is copied only when no other patient shares it, and PatientId is always set from
        /// the argument at the end.
        /// </summary>
        public void PopulatePatientSegment(int patientId, PatientSegment patient)
        {
            Trace.WriteLine(DateTime.Now + " PatientSegment id = " + patientId);

            string iHi;

            using (DbCommand cmd = _db.getPatientsCommand("SELECT PATIENTS.*, POSTCODES.STATE AS HOME_STATE FROM PATIENTS LEFT JOIN POSTCODES ON PATIENTS.HOME_POSTCODE = POSTCODES.POSTCODE WHERE PATIENT_ID=" + patientId.ToString(CultureInfo.InvariantCulture)))
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // The third Person argument is passed as "", so the name has no prefix.
                        patient.PatientName = new Person(reader.GetString(reader.GetOrdinal("FAMILY_NAME")), reader.GetString(reader.GetOrdinal("GIVEN_NAME")), "");

                        int iDob = reader.GetOrdinal("DATE_OF_BIRTH");
                        if (!reader.IsDBNull(iDob))
                        {
                            patient.PatientDob = reader.GetDateTime(iDob);
                        }

                        // "M" and "F" are matched exactly. Any other code, including lowercase,
                        // becomes Sex.Unknown.
                        switch (reader.GetString(reader.GetOrdinal("GENDER")))
                        {
                            case "M":
                                patient.Sex = Sex.Male;
                                break;
                            case "F":
                                patient.Sex = Sex.Female;
                                break;
                            default:
                                patient.Sex = Sex.Unknown;
                                break;
                        }

                        // NotStated is the default. It stays when ATSI is NULL or outside 1 to 4.
                        // For example, 3 gives the combined Aboriginal and Torres Strait Islander
                        // value, and 9 gives NotStated.
                        patient.Race = Race.NotStated;
                        if (!reader.IsDBNull(reader.GetOrdinal("ATSI")))
                        {
                            switch (reader.GetInt32(reader.GetOrdinal("ATSI")))
                            {
                                case 1:
                                    patient.Race = Race.AboriginalAndNotTorresStaitIslanderOrigin;
                                    break;
                                case 2:
                                    patient.Race = Race.TorresStaitIslanderAndNotAboriginalOrigin;
                                    break;
                                case 3:
                                    patient.Race = Race.AboriginalAndTorresStraitIslanderOrigin;
                                    break;
                                case 4:
                                    patient.Race = Race.NotAboriginalNotTorresStraitIslanderOrigin;
                                    break;
                                default:
                                    patient.Race = Race.NotStated;
                                    break;
                            }
                        }

                        patient.Address = new Address(reader.GetString(reader.GetOrdinal("HOME_ADDRESS_LINE_1")) ?? "",
                                                      reader.GetString(reader.GetOrdinal("HOME_ADDRESS_LINE_2")) ?? "",
                                                      reader.GetString(reader.GetOrdinal("HOME_SUBURB_TOWN")) ?? "",
                                                      reader.GetString(reader.GetOrdinal("HOME_POSTCODE")) ?? "",
                                                      reader.GetString(reader.GetOrdinal("HOME_STATE")) ?? "");

                        // A blank number leaves MedicareNumber unchanged rather than setting it to
                        // "".
                        string medicareNumber = (reader.GetString(reader.GetOrdinal("MEDICARE_NUMBER")) ?? "").Trim();
                        if (medicareNumber != string.Empty)
                        {
                            patient.MedicareNumber = medicareNumber;
                        }

                        // Kept untrimmed, and used both as the search key and as the stored value
                        // in the uniqueness check below.
                        iHi = reader.GetString(reader.GetOrdinal("EHEALTHID")) ?? "";

                        patient.HomePhone = (reader.GetString(reader.GetOrdinal("HOME_PHONE")) ?? "").Trim();
                        patient.WorkPhone = (reader.GetString(reader.GetOrdinal("WORK_PHONE")) ?? "").Trim();
                        patient.MobilePhone = (reader.GetString(reader.GetOrdinal("MOBILE_PHONE")) ?? "").Trim();
                        patient.Email = (reader.GetString(reader.GetOrdinal("EMAIL_ADDRESS")) ?? "").Trim();
                    }
                    else
                    {
                        throw new Exception($"PatientID {patientId} not found");
                    }
                }
            }

            // The IHI is set only when exactly one patient record holds it. For example, if two
            // records share the id, the count is 2 and IHI is left unset.
            if (iHi != string.Empty)
            {
                using (DbCommand cmdIHI = _db.getPatientsCommand("Select count(*) as NumRecs from Patients Where EHealthID = @EHealthId"))
                {
                    AddParameter(cmdIHI, "@EHealthId", iHi);

                    using (DbDataReader readerIHI = cmdIHI.ExecuteReader())
                    {
                        if (readerIHI.Read())
                        {
                            int n = readerIHI.GetInt32(readerIHI.GetOrdinal("NumRecs"));
                            if (n == 1)
                            {
                                patient.IHI = iHi;
                            }
                        }
                    }
                }
            }

            // Stored as a string with invariant formatting, so 1234 becomes "1234" with no group
            // separator.
            patient.PatientId = patientId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns null unless a site options row has ARGUS_SMD_ACTIVE = 'Y'. When one does, its
        /// URI, user name and password are trimmed of spaces and NUL characters, and a fixed
        /// service path is added to the URI.
        /// </summary>
        public ArgusConnectionDetail GetArgusConnectionDetail()
        {
            ArgusConnectionDetail arg = null;

            using (DbCommand cmd = _db.getClinicalCommand("SELECT ARGUS_SMD_URI, ARGUS_SMD_USERNAME, " +
                                                          "ARGUS_SMD_PASSWORD FROM CRS_SITE_OPTIONS " +
                                                          "WHERE (ARGUS_SMD_ACTIVE = 'Y')"))
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        arg = new ArgusConnectionDetail();
                        arg.Uri = reader.GetString(reader.GetOrdinal("ARGUS_SMD_URI")).Trim().Trim('\0') + "/ArgusWebServiceAPI/ArgusWebServiceAPI";
                        arg.Username = reader.GetString(reader.GetOrdinal("ARGUS_SMD_USERNAME")).Trim().Trim('\0');
                        arg.Password = reader.GetString(reader.GetOrdinal("ARGUS_SMD_PASSWORD")).Trim().Trim('\0');
                    }
                }
            }

            return arg;
        }

        /// <summary>
        /// Returns the trimmed EHEALTHID of the first treating doctor with this code, or "" when
        /// none is found.
        /// </summary>
        public string getHpiiForDoctorCode(string doctorCode)
        {
            using (var cmd = _db.getPatientsCommand("SELECT EHEALTHID FROM TREATING_DOCTORS WHERE (DOCTOR_CODE = @DoctorCode)"))
            {
                AddParameter(cmd, "@DoctorCode", doctorCode);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// On a match, sets the three ref names and returns the trimmed EHEALTHID. When there is no
        /// match, the ref values are left unchanged and "" is returned.
        /// </summary>
        public string getDoctorDetails(string doctorCode, ref string familyName, ref string givenName, ref string personTitle)
        {
            using (var cmd = _db.getPatientsCommand("SELECT EHEALTHID, TITLE, FAMILY_NAME, GIVEN_NAME " +
                                                    "FROM TREATING_DOCTORS WHERE (DOCTOR_CODE = @DoctorCode)"))
            {
                AddParameter(cmd, "@DoctorCode", doctorCode);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        givenName = reader.GetString(reader.GetOrdinal("GIVEN_NAME")).Trim();
                        personTitle = reader.GetString(reader.GetOrdinal("TITLE")).Trim();
                        familyName = reader.GetString(reader.GetOrdinal("FAMILY_NAME")).Trim();

                        return reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Looks up a STAFF row by USER_NAME. It sets the ref names and returns the trimmed HPII,
        /// and works like getDoctorDetails when there is no match.
        /// </summary>
        public string getUserDetails(string PCEHR_UserName, ref string familyName, ref string givenName, ref string personTitle)
        {
            using (var cmd = _db.getPatientsCommand("SELECT HPII, TITLE, FAMILY_NAME, GIVEN_NAME FROM STAFF WHERE (USER_NAME = @UserName)"))
            {
                AddParameter(cmd, "@UserName", PCEHR_UserName);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        givenName = reader.GetString(reader.GetOrdinal("GIVEN_NAME")).Trim();
                        personTitle = reader.GetString(reader.GetOrdinal("TITLE")).Trim();
                        familyName = reader.GetString(reader.GetOrdinal("FAMILY_NAME")).Trim();
                        return reader.GetString(reader.GetOrdinal("HPII")).Trim();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Unlike PopulatePatientSegment, this returns the id without checking whether other
        /// patients share it. Returns "" when the patient is not found.
        /// </summary>
        public string getIhiForPatientId(int patientId)
        {
            using (var cmd = _db.getPatientsCommand(string.Format("SELECT EHEALTHID FROM PATIENTS WHERE (PATIENT_ID = {0})", patientId)))
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Reads the first PRACTICE row. A NULL organisation type or service becomes "".
        /// </summary>
        public void getPracticeDetails(ref string practiceHpio, ref string practiceName, ref string orgTypeCode, ref string orgServiceCode)
        {
            // Only the HPI-O and name are reset. When PRACTICE is empty, the two organisation
            // codes keep whatever the caller passed in.
            practiceHpio = "";
            practiceName = "";

            var qry = "SELECT EHEALTHID, PRACTICE_NAME, ORGANISATION_TYPE, ORGANISATION_SERVICE FROM PRACTICE";

            using (var cmd = _db.getPatientsCommand(qry))
            {
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        practiceHpio = reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim();
                        practiceName = reader.GetString(reader.GetOrdinal("PRACTICE_NAME")).Trim();
                        orgTypeCode = reader.IsDBNull(reader.GetOrdinal("ORGANISATION_TYPE")) ? "" : reader.GetString(reader.GetOrdinal("ORGANISATION_TYPE")).Trim();
                        orgServiceCode = reader.IsDBNull(reader.GetOrdinal("ORGANISATION_SERVICE")) ? "" : reader.GetString(reader.GetOrdinal("ORGANISATION_SERVICE")).Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Both outputs are reset first, so a code with no matching clinic gives two empty strings.
        /// </summary>
        public void getClinicDetails(string clinicCode, ref string clinicHpio, ref string clinicName)
        {
            clinicHpio = "";
            clinicName = "";

            string sqlClinicDetails = "SELECT EHEALTHID, CLINIC_NAME FROM CLINICS WHERE CLINIC_CODE=@ClinicCode";

            using (var cmd = _db.getPatientsCommand(sqlClinicDetails))
            {
                AddParameter(cmd, "@ClinicCode", clinicCode);

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        clinicHpio = reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim();
                        clinicName = reader.GetString(reader.GetOrdinal("CLINIC_NAME")).Trim();
                    }
                }
            }
        }
    }
}
