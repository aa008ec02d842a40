/*
 * Reads and updates PCEHR-related fields of two clinical tables. Rows of CRS_PATIENT_DOCUMENT are
 * keyed by patient and document id, and rows of CRS_REFERRAL by referral id alone. Each method
 * opens its own DatabaseAccess, builds one SQL string with string.Format, runs it, and picks the
 * table from the DocumentEntity argument. Text values go through SqlLiteral.Escape before being
 * placed inside quotes, while integers and the status value are formatted directly. No state is
 * kept between calls.
 */
namespace RenleRio.DB
{
    using System;
    using System.Text;
    using System.Data.Common;
    using System.Data;
    using RenleRio.Common;

    public static class PatientDocumentRepository
    {
        /// <summary>
        /// The most characters allowed after the last dot for that part to count as a version
        /// suffix in getDocumentId. With 3, the dot must lie within the final four characters.
        /// </summary>
        public const int MAX_VERSION_LENGTH = 3;
           


        /// <summary>
        /// Outputs the saved date with its time part dropped, plus the description of the matching
        /// document. With no matching row, the date stays null and the description stays empty. A
        /// null SAVED_DATETIME also leaves the date null. Only the first row read is used.
        /// </summary>
        public static void GetDocumentDescription(int patientId, int documentId, out DateTime? savedDateTime, out string documentDescription)
        {
            savedDateTime = null;
            documentDescription = "";
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                using (DbCommand dbc = dbA.getClinicalCommand(string.Format("SELECT SAVED_DATETIME, DOCUMENT_DESCRIPTION FROM CRS_PATIENT_DOCUMENT WHERE PATIENT_ID={0} and DOCUMENT_ID = {1} ", patientId, documentId)))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            if (!dbr.IsDBNull(dbr.GetOrdinal("SAVED_DATETIME")))
                            {
                                savedDateTime = dbr.GetDateTime(dbr.GetOrdinal("SAVED_DATETIME")).Date;
                            }

                            documentDescription = dbr.GetString(dbr.GetOrdinal("DOCUMENT_DESCRIPTION"));
                        }
                    }
                }
            }    
        }

        /// <summary>
        /// Stores the status as its integer value. Any entity other than deDocument updates
        /// CRS_REFERRAL using documentId as the referral id, and patientId is then not used. An id
        /// with no matching row changes nothing.
        /// </summary>
        public static void SetDocumentStatus(int documentId, int patientId, PcehrUploadStatus status, DocumentEntity documentEntyty)
        {
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string cmdValue = "";

                if (documentEntyty.Equals(DocumentEntity.deDocument))
                {
                    cmdValue = string.Format("UPDATE CRS_PATIENT_DOCUMENT set PCEHR_UPLOAD_STATUS = {0} WHERE PATIENT_ID={1} and DOCUMENT_ID={2}", (int)status, patientId, documentId);
                }
                else
                {
                    cmdValue = string.Format("UPDATE CRS_REFERRAL set PCEHR_UPLOAD_STATUS = {0} WHERE REFERRAL_ID={1}", (int)status, documentId);
                }

                dbA.ClinicalExecSql(cmdValue);

            }
        }

        /// <summary>
        /// Sets the status on every row of the chosen table whose PCEHR_DOCUMENT_ID equals the
        /// given id exactly, with no patient filter. As in SetDocumentStatus, anything other than
        /// deDocument selects CRS_REFERRAL.
        /// </summary>
        internal static void SetDocumentStatusByPcehrId(string pcehrDocumentId, PcehrUploadStatus status, DocumentEntity documentEntyty)
        {
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string cmdValue = "";

                if (documentEntyty.Equals(DocumentEntity.deDocument))
                {
                    cmdValue = string.Format("UPDATE CRS_PATIENT_DOCUMENT set PCEHR_UPLOAD_STATUS = {0} WHERE PCEHR_DOCUMENT_ID='{1}'", (int)status, SqlLiteral.Escape(pcehrDocumentId));
                }
                else
                {
                    cmdValue = string.Format("UPDATE CRS_REFERRAL set PCEHR_UPLOAD_STATUS = {0} WHERE PCEHR_DOCUMENT_ID='{1}'", (int)status, SqlLiteral.Escape(pcehrDocumentId));
                }

                dbA.ClinicalExecSql(cmdValue);
            }
        }

        /// <summary>
        /// Finds the local id for a PCEHR document id and repository id. It returns 0 when either
        /// is null or empty, when no live row matches, or when the entity is neither deDocument nor
        /// deReferral. Unlike the other methods, it connects through the given port rather than the
        /// session.
        /// </summary>
        public static int getDocumentId(int port, int patientId, string pcehrDocumentId, string pcehrRepositoryId, DocumentEntity documentEntyty)
        {
            int ret = 0;

            if (string.IsNullOrEmpty(pcehrDocumentId) || string.IsNullOrEmpty(pcehrRepositoryId))
            {
                return ret;
            }

            string strHealthSQL = "";

            using (DatabaseAccess dbA = new DatabaseAccess(port))
            {
                var docId = pcehrDocumentId;

                // Drops a version suffix, meaning a dot with at most three characters after it.
                // For "ABC.1", the last dot is at 3 and the limit is 5 - 3 - 1 = 1, so docId
                // becomes "ABC". For "ABC.1234", the dot at 3 is below 8 - 3 - 1 = 4, so the id
                // stays whole.
                if (pcehrDocumentId.LastIndexOf('.') >= (pcehrDocumentId.Length - MAX_VERSION_LENGTH - 1))
                {
                    docId = pcehrDocumentId.Substring(0, pcehrDocumentId.LastIndexOf('.'));
                }

                if (documentEntyty.Equals(DocumentEntity.deDocument))
                {
                    // Deleted rows are skipped. The stored id must equal the id as given or without
                    // its version; with several matches only the first row read is returned.
                    strHealthSQL = "SELECT DOCUMENT_ID FROM CRS_PATIENT_DOCUMENT WHERE PATIENT_ID={0} and PCEHR_DOCUMENT_ID in ('{1}', '{3}') and PCEHR_REPOSITORY_ID='{2}' AND DEL_DATETIME IS NULL";

                    using (DbCommand dbc = dbA.getClinicalCommand(string.Format(strHealthSQL, patientId.ToString(), SqlLiteral.Escape(docId), SqlLiteral.Escape(pcehrRepositoryId), SqlLiteral.Escape(pcehrDocumentId))))
                    {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            ret = dbr.GetInt32(dbr.GetOrdinal("DOCUMENT_ID"));
                            }
                        }
                    }
                }

                if (documentEntyty.Equals(DocumentEntity.deReferral))
                {
                    // Matches the same way as for documents, but the placeholder numbers shift
                    // because there is no patient filter: {0} is the id without its version and
                    // {2} is the id as given.
                    strHealthSQL = "SELECT REFERRAL_ID FROM CRS_REFERRAL WHERE PCEHR_DOCUMENT_ID in ('{0}', '{2}') and PCEHR_REPOSITORY_ID='{1}' AND DEL_DATETIME IS NULL";

                    using (DbCommand dbc = dbA.getClinicalCommand(string.Format(strHealthSQL, SqlLiteral.Escape(docId), SqlLiteral.Escape(pcehrRepositoryId), SqlLiteral.Escape(pcehrDocumentId))))
                    {
                        using (DbDataReader dbr = dbc.ExecuteReader())
                        {
                            if (dbr.Read())
                            {
                                ret = dbr.GetInt32(dbr.GetOrdinal("REFERRAL_ID"));
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the escaped PCEHR id into the row. For referrals, only documentId is used as the
        /// key and patientId is ignored.
        /// </summary>
        internal static void SetDocumentPcehrId(int documentId, int patientId, string pcehrDocumentId, DocumentEntity documentEntyty)
        {
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string cmdValue = "";

                if (documentEntyty.Equals(DocumentEntity.deDocument))
                {
                    cmdValue = string.Format("UPDATE CRS_PATIENT_DOCUMENT set PCEHR_DOCUMENT_ID = '{0}' WHERE PATIENT_ID={1} and DOCUMENT_ID={2}", SqlLiteral.Escape(pcehrDocumentId), patientId, documentId);
                }
                else
                {
                    cmdValue = string.Format("UPDATE CRS_REFERRAL set PCEHR_DOCUMENT_ID = '{0}' WHERE REFERRAL_ID={1}", SqlLiteral.Escape(pcehrDocumentId), documentId);
                }

                dbA.ClinicalExecSql(cmdValue);

            }
        }

        /// <summary>
        /// Returns the trimmed PCEHR_DOCUMENT_ID of the document or referral, or throws
        /// ApplicationException when no row matches. An entity that is neither deDocument nor
        /// deReferral runs no query and gets an empty string.
        /// </summary>
        internal static string GetDocumentPcehrId(int documentId, int patientId, DocumentEntity documentEntyty)
        {
            string pcehrDocumentId = "";

            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string strHealthSQL = "";

                if (documentEntyty.Equals(DocumentEntity.deDocument))
                {
                    strHealthSQL = "SELECT PCEHR_DOCUMENT_ID FROM CRS_PATIENT_DOCUMENT WHERE PATIENT_ID={0} and DOCUMENT_ID={1}";
                    using (DbCommand dbc = dbA.getClinicalCommand(string.Format(strHealthSQL, patientId.ToString(), documentId.ToString())))
                    {
                        using (DbDataReader dbr = dbc.ExecuteReader())
                        {
                            if (dbr.Read())
                            {
                                pcehrDocumentId = dbr.GetString(dbr.GetOrdinal("PCEHR_DOCUMENT_ID")).Trim();
                            }
                            else
                            {
                                throw new ApplicationException(string.Format("Document for PatientID {0} DocumentId {1} not found", patientId, documentId));
                            }
                        }
                    }
                }

                if (documentEntyty.Equals(DocumentEntity.deReferral))
                {
                    strHealthSQL = "SELECT PCEHR_DOCUMENT_ID FROM CRS_REFERRAL WHERE REFERRAL_ID={0}";
                    using (DbCommand dbc = dbA.getClinicalCommand(string.Format(strHealthSQL, documentId.ToString())))
                    {
                        using (DbDataReader dbr = dbc.ExecuteReader())
                        {
                            if (dbr.Read())
                            {
                                pcehrDocumentId = dbr.GetString(dbr.GetOrdinal("PCEHR_DOCUMENT_ID")).Trim();
                            }
                            else
                            {
                                // The message names the patient id, although the referral lookup
                                // above keys on documentId only.
                                throw new ApplicationException(string.Format("Referral for PatientID {0} DocumentId {1} not found", patientId, documentId));
                            }
                        }
                    }
                }
            }
            return pcehrDocumentId;
        }


    }

}
