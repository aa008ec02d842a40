/*
 * Reads and writes message transport statuses in CRS_MESSAGE_ACK and OUTBOX_TRACKING, matching
 * rows by ARGUS_MESSAGE_ID. The two Get...ForTracking methods select recent rows whose status is
 * outside a fixed set and turn each into an ArgusSMDMessageStatus. The two Update...WithNewStatus
 * methods take such a list and write each item's status, reason and today's date to its matching
 * row. For outbox rows, the kind of status and the IsPcehrMode flag (read from the repository id)
 * decide whether the acknowledged date and success flag are written too. GetMailSiteOptions
 * separately reads the site options row into SMTP settings and five email statements, and every
 * method opens its own DatabaseAccess on SessionContext.DatabaseSession.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using Renmera.Common;
using RenleRio.Common;
using RenleRio.Messaging.Argus;

namespace RenleRio.DB
{
    public class MessageStatusRepository
    {
        /// <summary>
        /// Builds a provider-neutral parameter and appends it to the command, storing DBNull.Value
        /// for a null value so that it reaches the database as SQL NULL; the callers here mostly
        /// pass ?? "" first, so missing strings are stored as empty text instead.
        /// </summary>
        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Runs one UPDATE on CRS_MESSAGE_ACK per list item, all over a single DatabaseAccess, with
        /// a fresh command each time. A null MessageId becomes "" and so matches only rows with an
        /// empty id, which GetAcknowledgementsForTracking never returns. An empty list runs no
        /// statement. A DbException on any item stops the loop after the earlier items have already
        /// been executed.
        /// </summary>
        public static void UpdateSMDAckWithNewStatus(List<ArgusSMDMessageStatus> newMessageStatusLst)
        {
            string updateSqlStatement = "UPDATE CRS_MESSAGE_ACK SET TRANSPORT_UPDATE_DATE=@TransportUpdateDate, TRANSPORT_STATUS=@TransportStatus, TRANSPORT_STATUS_REASON=@TransportStatusReason WHERE ARGUS_MESSAGE_ID=@ArgusMessageId";

            using (var databaseAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                for (int msgCount = 0; msgCount < newMessageStatusLst.Count; msgCount++)
                {
                    ArgusSMDMessageStatus newMessageStatus = newMessageStatusLst[msgCount];
                    
                    using (var cmdUpdateDB = databaseAccess.getClinicalCommand(updateSqlStatement))
                    {
                        // DateTime.Today is the current date at midnight, so the stored update
                        // date carries no time of day.
                        AddParameter(cmdUpdateDB, "@TransportUpdateDate", DateTime.Today);
                        // Stores the enum's numeric value; the Get...ForTracking methods read this
                        // integer back and convert it to ArgusStatus, so the two directions must
                        // keep the same numbering.
                        AddParameter(cmdUpdateDB, "@TransportStatus", Convert.ToInt32(newMessageStatus.MessageStatus));
                        AddParameter(cmdUpdateDB, "@TransportStatusReason", newMessageStatus.MessageStatusReason ?? "");
                        AddParameter(cmdUpdateDB, "@ArgusMessageId", newMessageStatus.MessageId ?? "");
                        try
                        {
                            cmdUpdateDB.ExecuteNonQuery();
                        }
                        catch (DbException ex)
                        {
                            // Wraps the provider error in ClinicalException, keeping it as the
                            // inner exception and adding the failing SQL text to the message.
                            throw new ClinicalException(String.Format("Error " + ex.Message + " executing sql [" + updateSqlStatement + "]"), ex);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true for four statuses only: ACKNOWLEDGED_ERROR, EXPIRED, PROCESSING_FAILED and
        /// ERROR. Every other value, including ACKNOWLEDGED, gives false.
        /// UpdateSMDDocumentWithNewStatus uses it to mark a tracking row as unsuccessful.
        /// </summary>
        private static bool IsNegativeAck(ArgusStatus argusStatus)
        {
            bool blnNack = false;
            switch (argusStatus)
            {
                case ArgusStatus.ACKNOWLEDGED_ERROR:
                    blnNack = true;
                    break;

                case ArgusStatus.EXPIRED:
                    blnNack = true;
                    break;

                case ArgusStatus.PROCESSING_FAILED:
                    blnNack = true;
                    break;

                case ArgusStatus.ERROR:
                    blnNack = true;
                    break;
            }

            return blnNack;
        }

        /// <summary>
        /// Returns true only for ACKNOWLEDGED. No status is both positive and negative, so the
        /// order of the two checks in the caller does not change the outcome.
        /// </summary>
        private static bool IsPositiveAck(ArgusStatus argusStatus)
        {
            bool blnPositiveAck = false;
            switch (argusStatus)
            {
                case ArgusStatus.ACKNOWLEDGED	:
                    blnPositiveAck = true;
                    break;
            }

            return blnPositiveAck;
        }

        /// <summary>
        /// Chooses one of two statements per item. Example: EXPIRED gives the ack statement with
        /// SUCCESSFUL 'N' and ACKNOWLEDGED set to today. ACKNOWLEDGED with IsPcehrMode true gives
        /// 'Y'. ACKNOWLEDGED with IsPcehrMode false, or any other status, gives the plain
        /// statement, which leaves ACKNOWLEDGED and SUCCESSFUL unchanged. IsPcehrMode is filled by
        /// GetDocumentsForTracking.
        /// </summary>
        public static void UpdateSMDDocumentWithNewStatus(List<ArgusSMDMessageStatus> newMessageStatusLst)
        {
            string updateSqlStatement = "UPDATE OUTBOX_TRACKING SET TRANSPORT_UPDATE_DATE =@TransportUpdateDate, TRANSPORT_STATUS=@TransportStatus, ACK_MESSAGE=@AckMessage WHERE ARGUS_MESSAGE_ID=@ArgusMessageId ";
            // Used for negative acks and for positive PCEHR acks. Only the value of @Successful
            // differs.
            string ackUpdateSqlStatement =
            "UPDATE OUTBOX_TRACKING SET TRANSPORT_UPDATE_DATE =@TransportUpdateDate, ACKNOWLEDGED = @Acknowledged, TRANSPORT_STATUS=@TransportStatus, SUCCESSFUL=@Successful, ACK_MESSAGE=@AckMessage  WHERE ARGUS_MESSAGE_ID=@ArgusMessageId ";
            
            // These are declared outside the loop but reset at the top of each pass, so one item's
            // choice never carries over to the next.
            string updateSql;
            string successful;

            using (var databaseAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                for (int msgCount = 0; msgCount < newMessageStatusLst.Count; msgCount++)
                {
                    #region Update Sql Statment
                    ArgusSMDMessageStatus newMessageStatus = newMessageStatusLst[msgCount];

                    //Only to update SuccessFlat and Acknowledged Flat, for ACK and NACK ONLY
                    updateSql = "";
                    // A null here, rather than "N" or "Y", marks the plain statement; it later
                    // decides whether the two ack-only parameters are added.
                    successful = null;

                    if (IsNegativeAck(newMessageStatus.MessageStatus) )
                    {
                        updateSql = ackUpdateSqlStatement;
                        successful = "N";

                    }
                    else if (IsPositiveAck(newMessageStatus.MessageStatus) && newMessageStatus.IsPcehrMode)
                    {
                        updateSql = ackUpdateSqlStatement;
                        successful = "Y";
                    }
                    else
                    {
                        updateSql = updateSqlStatement;
                    }
                    #endregion

                    using (var cmdUpdateDB = databaseAccess.getClinicalCommand(updateSql))
                    {
                        AddParameter(cmdUpdateDB, "@TransportUpdateDate", DateTime.Today);
                        // @Acknowledged and @Successful appear only in ackUpdateSqlStatement, so
                        // they are bound only when that statement was chosen.
                        if (successful != null)
                        {
                            AddParameter(cmdUpdateDB, "@Acknowledged", DateTime.Today);
                            AddParameter(cmdUpdateDB, "@Successful", successful);
                        }
                        AddParameter(cmdUpdateDB, "@TransportStatus", Convert.ToInt32(newMessageStatus.MessageStatus));
                        // The status reason goes to ACK_MESSAGE here, whereas the acknowledgement
                        // table stores it in TRANSPORT_STATUS_REASON.
                        AddParameter(cmdUpdateDB, "@AckMessage", newMessageStatus.MessageStatusReason ?? "");
                        AddParameter(cmdUpdateDB, "@ArgusMessageId", newMessageStatus.MessageId ?? "");

                        #region Updating State 
                        // Only FbException is caught and wrapped here, unlike the DbException
                        // catch in UpdateSMDAckWithNewStatus; any other exception type propagates
                        // as it is.
                        try
                        {
                            cmdUpdateDB.ExecuteNonQuery();
                        }
                        catch (FbException ex)
                        {
                            throw new ClinicalException(String.Format("Error " + ex.Message + " executing sql [" + updateSql + "]"), ex);
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Accepts any string that is non-blank after trimming and contains "@"; there is no
        /// further format check. Example: "a@b" passes and "abc" fails. A null argument would throw
        /// from Trim.
        /// </summary>
        private static bool ValidEmail(string Email)
        {
            bool blnValid = false;
            if (!Email.Trim().Equals(""))
            {
                if (Email.Contains("@"))
                {
                    blnValid = true;
                }
            }
            return blnValid;
        }
        /// <summary>
        /// Accepts any string that is non-blank after trimming, with no "@" required, so plain user
        /// names pass.
        /// </summary>
        private static bool ValidIntraEmail(string Email)
        {
            bool blnValid = false;
            if (!Email.Trim().Equals(""))
            {
                blnValid = true;
            }
            return blnValid;
        }


        /// <summary>
        /// Reads only the first row of crs_site_options and throws ApplicationException when the
        /// table has no rows. Five EmailStatement entries are appended on every successful call,
        /// one for each numbered column set. A slot whose address fails its check keeps that
        /// property at its default.
        /// </summary>
        public static SiteOptions GetMailSiteOptions()
        {
            string sql = "select "
                        + "   SA_PMC_SENDER_EMAIL, SMTP_SERVER_NAME, SMTP_PORT_NUMBER,  "
                        + "   IMPORT_EMAIL_1_SUCCESS, IMPORT_EMAIL_1,  "
                        + "   IMPORT_EMAIL_2_SUCCESS, IMPORT_EMAIL_2,  "
                        + "   IMPORT_EMAIL_3_SUCCESS, IMPORT_EMAIL_3,  "
                        + "   IMPORT_EMAIL_4_SUCCESS, IMPORT_EMAIL_4,  "
                        + "   IMPORT_EMAIL_5_SUCCESS, IMPORT_EMAIL_5,  "
                        + "   IMPORT_EMAIL_1_ERRORS, USERNAME_EMAIL_1,  "
                        + "   IMPORT_EMAIL_2_ERRORS, USERNAME_EMAIL_2,  "
                        + "   IMPORT_EMAIL_3_ERRORS, USERNAME_EMAIL_3,  "
                        + "   IMPORT_EMAIL_4_ERRORS, USERNAME_EMAIL_4,  "
                        + "   IMPORT_EMAIL_5_ERRORS, USERNAME_EMAIL_5 "
                        + "from  "
                        + "   crs_site_options";
            using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                using (DbCommand cmdOptions = da.getClinicalCommand(sql))
                {
                    using (DbDataReader dr = cmdOptions.ExecuteReader())
                    {
                        if (!dr.HasRows)
                        {
                            throw new System.ApplicationException("Could not read crs_site_options");
                        }
                        dr.Read();
                        SiteOptions opts = new SiteOptions();

                        opts.SenderEmail = dr.GetString(dr.GetOrdinal("SA_PMC_SENDER_EMAIL")).Trim();
                        opts.ServerName = dr.GetString(dr.GetOrdinal("SMTP_SERVER_NAME")).Trim();
                        // The port is kept as the trimmed text of the column and is not parsed
                        // into a number.
                        opts.PortNumber = dr.GetString(dr.GetOrdinal("SMTP_PORT_NUMBER")).Trim();
                        // i runs from 0 to 4 and the column names use i + 1. Example: i = 0 reads
                        // IMPORT_EMAIL_1_ERRORS, IMPORT_EMAIL_1_SUCCESS, IMPORT_EMAIL_1 and
                        // USERNAME_EMAIL_1.
                        for (int i = 0; i < 5; i++)
                        {
                            EmailStatement stmt = new EmailStatement();
                            // The Y/N text of each flag column is turned into a bool by
                            // Utils.YNToBoolean.
                            stmt.EmailIfError = Utils.YNToBoolean(dr.GetString(dr.GetOrdinal("IMPORT_EMAIL_" + (i + 1).ToString() + "_ERRORS")).Trim());
                            stmt.EmailIfSuccess = Utils.YNToBoolean(dr.GetString(dr.GetOrdinal("IMPORT_EMAIL_" + (i + 1).ToString() + "_SUCCESS")).Trim());
                            String emailAddress = dr.GetString(dr.GetOrdinal("IMPORT_EMAIL_" + (i + 1).ToString())).Trim();
                            if (ValidEmail(emailAddress))
                            {
                                stmt.EmailAddress = emailAddress;
                            }
                            String intraEmail = dr.GetString(dr.GetOrdinal("USERNAME_EMAIL_" + (i + 1).ToString())).Trim();
                            if (ValidIntraEmail(intraEmail))
                            {
                                stmt.UserNameEmail = intraEmail;
                            }
                            
                            // The statement is added even when neither address passed its check,
                            // so list index n always holds slot n + 1.
                            opts.EmailStatements.Add(stmt);
                        }
                        return opts;
                    }
                }
            }
        }


        /// <summary>
        /// Returns CRS_MESSAGE_ACK rows that have both ids non-null and non-empty, a
        /// TRANSPORT_STATUS other than 3, 4, 5 or 12, and a CREATED_DATE on or after midnight
        /// numberOfDays ago. Example: numberOfDays 7 sets the cutoff to midnight seven days before
        /// today, whatever the time of the call. Only MessageId and MessageStatus are copied into
        /// each item; the other selected columns are not read.
        /// </summary>
        public static List<ArgusSMDMessageStatus> GetAcknowledgementsForTracking(int numberOfDays)
        {
            List<ArgusSMDMessageStatus> messageStatusLst = new List<ArgusSMDMessageStatus>();

            using (var da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // The cutoff is formatted by da.SqlDateTime and placed inside quotes in the SQL
                // text rather than bound as a parameter.
                string selectSql = string.Format(
                    "SELECT " +
                    " ARGUS_MESSAGE_ID, " +
                    " ARGUS_TRACKING_ID, " +
                    " TRANSPORT_STATUS, " +
                    " TRANSPORT_STATUS_REASON, " +
                    " TARGET_ADDRESS, " +
                    " TRANSPORT_UPDATE_DATE, " +
                    " CREATED_DATE " +
                    " FROM CRS_MESSAGE_ACK " +
                    " WHERE  " +
                    " ARGUS_MESSAGE_ID IS NOT null " +
                    " AND ARGUS_TRACKING_ID IS NOT null " +
                    " AND (ARGUS_TRACKING_ID <> '') " +
                    " AND (ARGUS_MESSAGE_ID <> '') " +
                    " AND TRANSPORT_STATUS NOT IN (3,4,5,12) " +
                    " AND (CREATED_DATE >= '{0}') ",
                    da.SqlDateTime(DateTime.Today.AddDays(-numberOfDays)));

                using (DbCommand cmd = da.getClinicalCommand(selectSql))
                {
                    using (DbDataReader dr = cmd.ExecuteReader())
                    {
                        // An empty result returns the empty list; the while loop below would
                        // return the same thing.
                        if (!dr.HasRows)
                        {
                            return messageStatusLst;
                        }
                        while (dr.Read())
                        {
                            var messageStatus = new ArgusSMDMessageStatus();
                            // The id is trimmed, so padding stored in the column is dropped from
                            // the returned MessageId.
                            messageStatus.MessageId = dr.GetString(dr.GetOrdinal("ARGUS_MESSAGE_ID")).Trim();
                            int tranStatus = dr.GetInt32(dr.GetOrdinal("TRANSPORT_STATUS"));
                            // Converts the stored integer back to ArgusStatus, the reverse of the
                            // Convert.ToInt32 used in the update methods.
                            ArgusStatus argusStatus = Utils.NumToEnum<ArgusStatus>(tranStatus);
                            messageStatus.MessageStatus = argusStatus;
                            messageStatusLst.Add(messageStatus);
                        }
                        return messageStatusLst;
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same filter as GetAcknowledgementsForTracking but to OUTBOX_TRACKING, using
        /// SENT as the date. A row with a NULL SENT fails the comparison and is not returned. Each
        /// item also gets IsPcehrMode, which UpdateSMDDocumentWithNewStatus needs to handle
        /// positive acks.
        /// </summary>
        public static List<ArgusSMDMessageStatus> GetDocumentsForTracking(int numberOfDays)
        {
            List<ArgusSMDMessageStatus> messageStatusLst = new List<ArgusSMDMessageStatus>();

            using (var da = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string selectSql = string.Format(
                    " SELECT " +
                    " ARGUS_MESSAGE_ID, " +
                    " ARGUS_TRACKING_ID, " +
                    " TRANSPORT_STATUS, " +
                    " SENT, " +
                    " PCEHR_REPOSITORY_ID " +
                    " FROM OUTBOX_TRACKING " +
                    " WHERE " +
                    " ARGUS_MESSAGE_ID IS NOT null " +
                    " AND ARGUS_TRACKING_ID IS NOT null " +
                    " AND (ARGUS_TRACKING_ID <> '') " +
                    " AND (ARGUS_MESSAGE_ID <> '') " +
                    " AND TRANSPORT_STATUS NOT IN (3,4,5,12) " +
                    " AND (SENT >= '{0}') ", da.SqlDateTime(DateTime.Today.AddDays(-numberOfDays)));

                using (DbCommand cmd = da.getClinicalCommand(selectSql))
                {
                    using (DbDataReader dr = cmd.ExecuteReader())
                    {
                        if (!dr.HasRows)
                        {
                            return messageStatusLst;
                        }
                        while (dr.Read())
                        {
                            var messageStatus = new ArgusSMDMessageStatus();
                            messageStatus.MessageId = dr.GetString(dr.GetOrdinal("ARGUS_MESSAGE_ID")).Trim();
                            int repositoryOrdinal = dr.GetOrdinal("PCEHR_REPOSITORY_ID");
                            // IsPcehrMode is true only for a non-null PCEHR_REPOSITORY_ID greater
                            // than zero; NULL, 0 and negative values give false. Because &&
                            // short-circuits, GetInt32 is never called on a NULL column.
                            messageStatus.IsPcehrMode = !dr.IsDBNull(repositoryOrdinal) && dr.GetInt32(repositoryOrdinal) > 0;
                            int tranStatus = dr.GetInt32(dr.GetOrdinal("TRANSPORT_STATUS"));
                            ArgusStatus argusStatus = Utils.NumToEnum<ArgusStatus>(tranStatus);
                            messageStatus.MessageStatus = argusStatus;
                            messageStatusLst.Add(messageStatus);
                        }
                        return messageStatusLst;
                    }
                }
            }
        }
    }
}
