/*
 * Builds and runs SQL for OUTBOX_CONTENT, OUTBOX_CONTENT_RECIPIENT and OUTBOX_TRACKING, and queues
 * a SendDocument job whose data names a content id. Values are put into the SQL text with
 * string.Format: strings pass through QuoteValue and missing nullable ids become NULL. AddOutbox,
 * AddOutboxRecipient and AddOutboxTracking each insert one row under the caller's content id.
 * UpdateOutboxTrackingSent marks the tracking row of one recipient as sent.
 * getLatestOutboxContentId finds the newest content id through its job row, and the three copy
 * methods duplicate that content, its recipients and its tracking rows under a new id, filtered by
 * recipient category.
 */
using System;
using System.Data.Common;
using System.Xml.Linq;
using FirebirdSql.Data.FirebirdClient;
using Renmera.Common;
using RenleRio.Common;
using System.Text;
using System.Data;

namespace RenleRio.DB
{
    public static class OutboxRepository
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal: O'Brien
        /// becomes O''Brien. A null passes through, and string.Format writes a null argument as
        /// empty text, so '{0}' becomes '' rather than NULL.
        /// </summary>
        private static string QuoteValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// A null id is written as the bare keyword NULL, while a value is written unquoted; a
        /// blank PCEHR_UserName is written as NULL too. PCEHR_UserName must not be null because
        /// Trim would throw.
        /// </summary>
        public static void AddOutbox(string contentId, int patientId, int? documentId, int? referralId,
            int? addressBookId, int? addressBookLocationId, int? repositoryId, string fromDoctorCode,
            string fromStaffCode, string fromBranchCode, string PCEHR_UserName = "")
        {
            // Example: documentId 12 and referralId null give "..., 12, NULL, ...". The three code
            // columns are always wrapped in quotes, so a null code is stored as ''. A non-blank
            // user name is stored with any surrounding spaces, because Trim is used only for the
            // blank test.
            string sqlInsertOutboxContent =
               string.Format(
                   "INSERT INTO OUTBOX_CONTENT (OUTBOX_CONTENT_ID, PATIENT_ID, DOCUMENT_ID, REFERRAL_ID, PRIMARY_RECIPIENT, PR_LOCATION, PCEHR_REPOSITORY_ID, FROM_DOCTOR_CODE, FROM_STAFF_CODE, FROM_CLINIC_CODE, PCEHR_UserName)" +
                   "VALUES ('{0}', {1}, {2}, {3}, {4}, {5}, {6}, '{7}', '{8}', '{9}', {10})",
                   QuoteValue(contentId), patientId,
                   documentId.HasValue ? documentId.Value.ToString() : "NULL",
                   referralId.HasValue ? referralId.Value.ToString() : "NULL",
                   addressBookId.HasValue ? addressBookId.Value.ToString() : "NULL",
                   addressBookLocationId.HasValue ? addressBookLocationId.Value.ToString() : "NULL",
                   repositoryId.HasValue ? repositoryId.Value.ToString() : "NULL",
                   QuoteValue(fromDoctorCode), QuoteValue(fromStaffCode), QuoteValue(fromBranchCode),
                   !PCEHR_UserName.Trim().Equals("") ?  "'" + QuoteValue(PCEHR_UserName) + "'" : "NULL"
                   );

            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // The affected-row count returned by ClinicalExecSql is not checked here, unlike
                // in AddOutboxTracking.
                da.ClinicalExecSql(sqlInsertOutboxContent);
            }
        }


        /// <summary>
        /// Inserts one recipient row with the same NULL handling as AddOutbox. The name and address
        /// columns that copyOutboxRecipients carries over are not filled here.
        /// </summary>
        public static void AddOutboxRecipient(string contentId, int? addressBookId, int? addressBookLocationId, int? repositoryId)
        {
            string sqlInsertOutbox = string.Format(
                "INSERT INTO OUTBOX_CONTENT_RECIPIENT (OUTBOX_CONTENT_ID, ADDRESSBOOK_ID, ADDRESSBOOK_LOCATION_ID, PCEHR_REPOSITORY_ID)VALUES ('{0}', {1}, {2}, {3})",
                QuoteValue(contentId),
                addressBookId.HasValue ? addressBookId.Value.ToString() : "NULL",
                addressBookLocationId.HasValue ? addressBookLocationId.Value.ToString() : "NULL",
                repositoryId.HasValue ? repositoryId.Value.ToString() : "NULL");

            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                da.ClinicalExecSql(sqlInsertOutbox);
            }
        }


        public static void AddOutboxTracking(string contentId, int? addressBookId, int? addressBookLocationId, int? repositoryId)
        {
            string outboxTrackingId;
            // A fresh GUID with its dashes removed and upper-cased, giving 32 hex characters;
            // copyOutboxTracking makes its ids the same way.
            outboxTrackingId = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {

                // The new row starts with TRACKED 'N', REQUESTED set to now and SEND_METHOD 1, the
                // value UpdateOutboxTrackingSent filters on. The ids here are quoted, so
                // addressBookId 7 is written as '7', whereas AddOutbox writes them unquoted.
                String sqlInsert = string.Format(
                    "INSERT INTO OUTBOX_TRACKING (OUTBOX_CONTENT_ID, OUTBOX_TRACKING_ID, TRACKED, REQUESTED, ADDRESSBOOK_ID, ADDRESSBOOK_LOCATION_ID, PCEHR_REPOSITORY_ID, SEND_METHOD)" +
                    "VALUES ('{0}','{1}','N','{2}', {3}, {4}, {5}, 1)",
                    QuoteValue(contentId),
                    outboxTrackingId,
                    da.SqlDateTime(DateTime.Now),
                    addressBookId.HasValue ? "'" + addressBookId.ToString() + "'" : "NULL",
                    addressBookLocationId.HasValue ? "'" + addressBookLocationId.ToString() + "'" : "NULL",
                    repositoryId.HasValue ? "'" + repositoryId.ToString() + "'" : "NULL");

                try
                {
                    // Any affected-row count other than one is an error. That exception is caught
                    // just below and thrown again wrapped, so both a failed insert and a wrong
                    // count reach the caller with the same message.
                    if (1 != da.ClinicalExecSql(sqlInsert))
                    {
                        throw new Exception(string.Format("Error inserting tracking details into database (ContentId {0})", contentId));
                    }
                }
                catch (Exception e)
                {
                    throw new Exception(string.Format("Error inserting tracking details into database (ContentId {0})", contentId), e);
                }
            }
        }

        public static void AddOutboxJob(string contentId)
        {
            // <ID name="OUTBOX_CONTENT_ID" value="5F332A4E542B4D37826A7E6816A07A16">
            XDocument xmlDoc = new XDocument();
            // The job data is a single element such as <ID name="OUTBOX_CONTENT_ID" value="ABC"
            // />. getLatestOutboxContentId compares JOB_BLOB.data with exactly this text, so
            // changing the format here breaks that lookup.
            xmlDoc.Add(
                new XElement("ID",
                    new XAttribute("name", "OUTBOX_CONTENT_ID"),
                    new XAttribute("value", contentId)
                )
            );

            AddJob(xmlDoc.ToString(), JobType.SendDocument, contentId);
        }

        private static void AddJob(string outboxContent, JobType jobType, string contentId)
        {
            // JobType is passed as its integer value.
            JobRepository.AddJob((int)jobType, outboxContent, contentId);
        }

        /// <summary>
        /// Update outbox message id and update the outbox tables
        /// </summary>
        public static string GetAndUpdateOutgoingMessageId(string outboxContentId, MessageRecipient recipient)
        {
            // Builds the message id as the database id, a hyphen and the next
            // GEN_OUTBOX_MESSAGE_ID value; for example, database id D1 and generator value 42 give
            // "D1-42".
            String messageId = "";
            using (var da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string databaseId = da.GetStringFromPatient("DatabaseId", "select DatabaseId from Lic_Database");
                messageId = databaseId + "-" + Identity.GetNextGeneratorID("GEN_OUTBOX_MESSAGE_ID", da.ClinicalConnection);
            }
            // If no tracking row matches, the exception from the update propagates and the
            // generated id is not returned.
            UpdateOutboxTrackingSent(outboxContentId, recipient, messageId);
            return messageId;
        }


        public static void UpdateOutboxTrackingSent(string outboxContentId, MessageRecipient recipient, string messageId)
        {
            // Passes null for both Argus ids, which the full overload skips, so only SENT and
            // OUTBOX_MESSAGE_ID change.
            UpdateOutboxTrackingSent(outboxContentId, recipient, messageId, null, null);
        }

        /// <summary>
        /// SENT is always set to now, and each other column only when its argument is non-empty.
        /// Example: messageId "D1-42", a null argusMessageId and argusTrackingId "T9" set SENT,
        /// OUTBOX_MESSAGE_ID and ARGUS_TRACKING_ID. The rows are narrowed to SEND_METHOD 1, the
        /// content id and the recipient criteria. Zero updated rows throws; more than one is
        /// accepted.
        /// </summary>
        public static void UpdateOutboxTrackingSent(string outboxContentId, MessageRecipient recipient, string messageId, string argusMessageId, string argusTrackingId)
        {
            using (var da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                StringBuilder BSql = new StringBuilder();
                // AppendLine separates the pieces with line breaks, which SQL reads as whitespace,
                // so each added piece starts with its own comma.
                BSql.AppendLine(string.Format("UPDATE OUTBOX_TRACKING SET SENT='{0}' ", da.SqlDateTime(DateTime.Now)));
                
                if (!string.IsNullOrEmpty(messageId))
                {
                    BSql.AppendLine(string.Format(", OUTBOX_MESSAGE_ID='{0}'", QuoteValue(messageId))); 
                }
                if (!string.IsNullOrEmpty(argusMessageId))
                {
                    BSql.AppendLine(string.Format(", ARGUS_MESSAGE_ID='{0}'", QuoteValue(argusMessageId)));
                }
                if (!string.IsNullOrEmpty(argusTrackingId))
                {
                    BSql.AppendLine(string.Format(", ARGUS_TRACKING_ID='{0}'", QuoteValue(argusTrackingId)));
                }

                BSql.AppendLine(string.Format("Where (SEND_METHOD = 1) AND (OUTBOX_CONTENT_ID='{0}') and {1}", QuoteValue(outboxContentId), GetRecipientSQLCriteria(recipient)));
                int i = da.ClinicalExecSql(BSql.ToString());

                if (i == 0)
                {
                    throw new System.Exception(string.Format("Could not find Outbox_Tracking entry for message {0}-{1}", outboxContentId, GetRecipientSQLCriteria(recipient)));
                }
            }
        }

        /// <summary>
        /// Matches on the address book pair when both are set, otherwise on the repository id, and
        /// otherwise on an address book id without a location. If none is set it returns an empty
        /// string, which leaves a trailing "and" in the WHERE clause.
        /// </summary>
        private static string GetRecipientSQLCriteria(MessageRecipient recipient)
        {
            string sqlPart = "";
            if ((recipient.AddressBookId != null) && (recipient.AddressBookLocationId != null))
            {
                // Example: AddressBookId 5 and location 2 give "(ADDRESSBOOK_ID=5) and
                // (ADDRESSBOOK_LOCATION_ID=2)". This branch is taken even when RepositoryId is
                // also set.
                sqlPart = string.Format(
                    "(ADDRESSBOOK_ID={0}) and (ADDRESSBOOK_LOCATION_ID={1})",
                    recipient.AddressBookId.Value,
                    recipient.AddressBookLocationId.Value);
            }
            else if (recipient.RepositoryId != null)
            {
                sqlPart = string.Format("(PCEHR_REPOSITORY_ID={0})", recipient.RepositoryId.Value);
            }
            else if (recipient.AddressBookId != null)
            {
                // The IS NULL test keeps an address-book-only recipient from matching tracking
                // rows that carry a location.
                sqlPart = string.Format("(ADDRESSBOOK_ID={0}) and (ADDRESSBOOK_LOCATION_ID IS NULL)", recipient.AddressBookId.Value);
            }
            return sqlPart;
        }


        /// <summary>
        /// Returns the newest OUTBOX_CONTENT_ID for the patient, or "" when nothing matches. For
        /// deDocument it matches DOCUMENT_ID and ignores the category. For any other entity it
        /// treats documentId as the REFERRAL_ID, joins the recipient table and filters by category.
        /// Content is linked to its job by comparing JOB_BLOB.data with the AddOutboxJob XML, built
        /// in SQL with ||, and rows are sorted by JOB.CREATED_DATE descending.
        /// </summary>
        internal static String getLatestOutboxContentId(int patientId, int documentId, DocumentEntity documentEntyty, RecipientCategory recipientCategory)
        {
            String outboxContentId = "";
            String sql = "";

            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                if (documentEntyty.Equals(DocumentEntity.deDocument))
                {
                    sql = @"SELECT oc.OUTBOX_CONTENT_ID, j.CREATED_DATE FROM OUTBOX_CONTENT oc, JOB j, JOB_BLOB jb WHERE PATIENT_ID={0} and DOCUMENT_ID = {1} AND jb.data = '<ID name=""OUTBOX_CONTENT_ID"" value=""'||oc.OUTBOX_CONTENT_ID||'"" />' AND j.job_id=jb.job_id ORDER BY j.CREATED_DATE DESC";
                }
                else
                {
                    sql = @"SELECT oc.OUTBOX_CONTENT_ID, j.CREATED_DATE FROM OUTBOX_CONTENT oc, JOB j, JOB_BLOB jb, OUTBOX_CONTENT_RECIPIENT ocr WHERE PATIENT_ID={0} and REFERRAL_ID = {1} AND jb.data = '<ID name=""OUTBOX_CONTENT_ID"" value=""'||oc.OUTBOX_CONTENT_ID||'"" />' AND j.job_id=jb.job_id  AND oc.OUTBOX_CONTENT_ID=ocr.OUTBOX_CONTENT_ID";

                    // With the recipient join, one content id can come back once per matching
                    // recipient; only the first row is read, so these repeats do not change the
                    // result.
                    if (recipientCategory.Equals(RecipientCategory.dePCEHR))
                    {
                        sql = sql + " AND ocr.PCEHR_REPOSITORY_ID IS NOT NULL AND ocr.ADDRESSBOOK_ID IS NULL ";
                    }
                    if (recipientCategory.Equals(RecipientCategory.deAddressBook))
                    {
                        sql = sql + " AND ocr.PCEHR_REPOSITORY_ID IS NULL AND ocr.ADDRESSBOOK_ID IS NOT NULL ";
                    }

                    sql = sql + " ORDER BY j.CREATED_DATE DESC";
                }

                // Both SQL texts use {0} for the patient and {1} for the document or referral id.
                // The doubled quotes in the verbatim strings are single " characters in the SQL.
                sql = string.Format(sql, patientId, documentId);

                using (DbCommand cmdOutbox = da.getClinicalCommand(sql))
                {
                    using (DbDataReader dr = cmdOutbox.ExecuteReader())
                    {
                        // Only the first, newest row is read; the rest of the result is ignored.
                        if (dr.Read())
                        {
                            outboxContentId = dr.GetString(dr.GetOrdinal("OUTBOX_CONTENT_ID"));
                        }
                    }
                }

                return outboxContentId;
            }
        }

        /// <summary>
        /// Copies the OUTBOX_CONTENT row under the new id with INSERT ... SELECT. Columns outside
        /// the list, such as FROM_STAFF_CODE and PCEHR_UserName, are not copied. A missing source
        /// id inserts nothing and raises no error.
        /// </summary>
        internal static void copyOutboxData(string latestOutboxContentId, string newOutboxContentId)
        {
            #region [INSERT INTO OUTBOX_CONTENT]
            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                da.ClinicalExecSql(string.Format(
                                          @"INSERT INTO OUTBOX_CONTENT (OUTBOX_CONTENT_ID,PATIENT_ID,DOCUMENT_ID,REFERRAL_ID,BATCH_ID,BATCH_USER_NAME,PRIMARY_RECIPIENT,PR_LOCATION,FROM_DOCTOR_CODE,FROM_CLINIC_CODE,PCEHR_REPOSITORY_ID) SELECT '{0}' ,PATIENT_ID,DOCUMENT_ID,REFERRAL_ID,BATCH_ID,BATCH_USER_NAME,PRIMARY_RECIPIENT,PR_LOCATION,FROM_DOCTOR_CODE,FROM_CLINIC_CODE,PCEHR_REPOSITORY_ID FROM OUTBOX_CONTENT WHERE OUTBOX_CONTENT_ID='{1}'",
                                          QuoteValue(newOutboxContentId), QuoteValue(latestOutboxContentId)));
            }
            #endregion
        }

        /// <summary>
        /// Copies recipient rows under the new id. dePCEHR keeps only repository recipients,
        /// deAddressBook keeps only address-book recipients, and any other category copies every
        /// row.
        /// </summary>
        internal static void copyOutboxRecipients(string latestOutboxContentId, string newOutboxContentId, RecipientCategory recipientCategory)
        {
            #region [INSERT INTO OUTBOX_CONTENT_RECIPIENT]
            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string sql = @"INSERT INTO OUTBOX_CONTENT_RECIPIENT (OUTBOX_CONTENT_ID,ADDRESSBOOK_ID,ADDRESSBOOK_LOCATION_ID,ADDRESSBOOK_NAME,ADDRESSLINE1,ADDRESSLINE2,SUBURB,POSTCODE,PCEHR_REPOSITORY_ID) SELECT '{0}',ADDRESSBOOK_ID,ADDRESSBOOK_LOCATION_ID,ADDRESSBOOK_NAME,ADDRESSLINE1,ADDRESSLINE2,SUBURB,POSTCODE,PCEHR_REPOSITORY_ID FROM OUTBOX_CONTENT_RECIPIENT WHERE OUTBOX_CONTENT_ID='{1}'";

                if (recipientCategory.Equals(RecipientCategory.dePCEHR))
                {
                    sql = sql + " AND PCEHR_REPOSITORY_ID IS NOT NULL AND ADDRESSBOOK_ID IS NULL";
                }
                if (recipientCategory.Equals(RecipientCategory.deAddressBook))
                {
                    sql = sql + " AND PCEHR_REPOSITORY_ID IS NULL AND ADDRESSBOOK_ID IS NOT NULL";
                }

                da.ClinicalExecSql(string.Format(sql, QuoteValue(newOutboxContentId), QuoteValue(latestOutboxContentId)));
            }
            #endregion
        }

        /// <summary>
        /// Reads the old content's tracking ids and inserts one copy for each under a fresh id,
        /// running the inserts on the same DatabaseAccess while the reader is still open. The
        /// category filter sits inside the INSERT ... SELECT, so a row outside the category is read
        /// but produces no copy. Status, SENT, acknowledgement and Argus id columns are copied
        /// unchanged.
        /// </summary>
        internal static void copyOutboxTracking(string latestOutboxContentId, string newOutboxContentId, RecipientCategory recipientCategory)
        {
            #region [INSERT INTO OUTBOX_TRACKING]
            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                using (DbCommand cmdOutboxTracking = da.getClinicalCommand(string.Format(
                    @"SELECT OUTBOX_TRACKING_ID FROM OUTBOX_TRACKING WHERE OUTBOX_CONTENT_ID='{0}'",
                    QuoteValue(latestOutboxContentId))
                    ))
                {
                    using (DbDataReader drOutboxTracking = cmdOutboxTracking.ExecuteReader())
                    {
                        while (drOutboxTracking.Read())
                        {
                            String outboxTrackingId = drOutboxTracking.GetString(drOutboxTracking.GetOrdinal("OUTBOX_TRACKING_ID"));
                            String newOutboxTrackingId;

                            newOutboxTrackingId = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

                            String sql = "INSERT INTO OUTBOX_TRACKING (OUTBOX_CONTENT_ID,ADDRESSBOOK_ID,ADDRESSBOOK_LOCATION_ID,REQUESTED,SENT,ACKNOWLEDGED,SEND_METHOD,ACK_MESSAGE,TRACKED,OUTBOX_TRACKING_ID,ADDRESS,SUCCESSFUL,EDI_ID,CANCELLED,CANCELLED_BY_USER,OUTBOX_MESSAGE_ID,ARGUS_MESSAGE_ID,ARGUS_TRACKING_ID,PCEHR_REPOSITORY_ID,TRANSPORT_STATUS,TRANSPORT_UPDATE_DATE) SELECT '{0}',ADDRESSBOOK_ID,ADDRESSBOOK_LOCATION_ID,REQUESTED,SENT,ACKNOWLEDGED,SEND_METHOD,ACK_MESSAGE,TRACKED,'{1}',ADDRESS,SUCCESSFUL,EDI_ID,CANCELLED,CANCELLED_BY_USER,OUTBOX_MESSAGE_ID,ARGUS_MESSAGE_ID,ARGUS_TRACKING_ID,PCEHR_REPOSITORY_ID,TRANSPORT_STATUS,TRANSPORT_UPDATE_DATE FROM OUTBOX_TRACKING WHERE OUTBOX_CONTENT_ID='{2}' and OUTBOX_TRACKING_ID='{3}'";

                            if (recipientCategory.Equals(RecipientCategory.dePCEHR))
                            {
                                sql = sql + " AND PCEHR_REPOSITORY_ID IS NOT NULL AND ADDRESSBOOK_ID IS NULL";
                            }
                            if (recipientCategory.Equals(RecipientCategory.deAddressBook))
                            {
                                sql = sql + " AND PCEHR_REPOSITORY_ID IS NULL AND ADDRESSBOOK_ID IS NOT NULL";
                            }

                            da.ClinicalExecSql(string.Format(sql, QuoteValue(newOutboxContentId), newOutboxTrackingId, QuoteValue(latestOutboxContentId), QuoteValue(outboxTrackingId)));
                        }
                    }
                }
            }
            #endregion
        }
    }
}
