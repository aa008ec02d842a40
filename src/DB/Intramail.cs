/*
 * Writes internal mail into the patient database in two steps. CreateIntramailMessage inserts the
 * message row, linked to a patient, and returns its generated id. The caller then passes that id
 * to sendMailTo once per recipient. Each call opens and disposes its own DatabaseAccess.
 */
using System.Data.Common;
using RenleRio.Common;

namespace RenleRio.DB
{
    public static class Intramail
    {
        public static int CreateIntramailMessage(string sender /* Limited to 30 chars */, string subject, string msgText, int patientId)
        {
            int intraMailId;
            using (DatabaseAccess datAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // The id is taken from the Intramail_id generator before the insert so the same
                // value can be written and returned.
                intraMailId = Identity.GetNextGeneratorID("Intramail_id", datAccess.PatientConnection);

                // Intramail INSERT:
                string SqlCmd = "INSERT INTO INTRAMAIL(MAIL_ID, SENDER_NAME, SUBJECT, MESG, MESG_CREATE_TIME, LINKED_PATIENT_ID)"+
                    " VALUES({0}, '{1}', '{2}', '{3}', '{4}', {5})";

                // Null sender, subject and text become empty strings and single quotes are
                // doubled; the timestamp is the current local time.
                SqlCmd = string.Format(SqlCmd, intraMailId, (sender ?? "").Replace("'", "''"), (subject ?? "").Replace("'", "''"), (msgText ?? "").Replace("'", "''"), datAccess.SqlDateTime(System.DateTime.Now), patientId);

                datAccess.PatientsExecSql(SqlCmd);
            }

            return intraMailId;
        }

        public static void sendMailTo(int mailId, string receiverName, bool isMain, bool hasBeenRead, bool markedAsDeleted)
        {
            using (DatabaseAccess datAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // Mail_To INSERT:
                string SqlCmd = "INSERT INTO MAIL_TO(MAIL_ID, RECEIVER_NAME, IS_MAIN_RECEIVER, HAS_BEEN_READ, MARKED_AS_DELETED)"+
                    " VALUES({0}, '{1}', '{2}', '{3}', '{4}')";

                // Each flag is stored as 'Y' or 'N'.
                SqlCmd = string.Format(SqlCmd, mailId, (receiverName ?? "").Replace("'", "''"),
                    isMain ? "Y" : "N", 
                    hasBeenRead ? "Y" : "N",
                    markedAsDeleted ? "Y" : "N");

                datAccess.PatientsExecSql(SqlCmd);
            }
        }
    }
}
