/*
 * Delivers a MailDetails message inside the application by writing it to the IntraMail and Mail_To
 * tables rather than sending it over SMTP. Each non-blank recipient gets its own IntraMail row
 * with a freshly generated id, plus one Mail_To row that points to it, so three recipients produce
 * three separate messages. All inserts share one DatabaseAccess, which is opened only when at
 * least one recipient is present.
 */
using System.Net.Mail;
using System.Data.Common;
using System;
using RenleRio;
using RenleRio.DB;

namespace RenleRio.Common
{
    class SendIntraMail
    {
        public static void IntraMail(Messaging.Argus.MailDetails mailDetails)
        {
            bool atLeastOneEmail = false;

            // The first pass only checks whether any entry is non-blank, so an all-blank list
            // opens no database connection.
            string[] toAddresses = mailDetails.toAddresses.Split(';');
            foreach (string destemail in toAddresses)
            {
                if (destemail.Trim().Length > 0)
                {
                    atLeastOneEmail = true;
                }
            }

            // Send the message
            DatabaseAccess datAccess;
            int iIntraMailId;
            string SqlCmd;
            DbCommand dbCmd;

            if (atLeastOneEmail)
            {
                using (datAccess = new DatabaseAccess(SessionContext.DatabaseSession))
                {
                    foreach (string destemail in toAddresses)
                    {
                        if (destemail.Trim().Length > 0)
                        {

                            // Each recipient's id comes from the Intramail_id generator on the
                            // patient connection before its IntraMail insert, and the Mail_To
                            // insert must reuse that same id.
                            iIntraMailId = Identity.GetNextGeneratorID("Intramail_id", datAccess.PatientConnection);

                            SqlCmd = "Insert Into IntraMail (Mail_ID, Sender_Name, Subject, Mesg, Mesg_Create_Time) ";
                            // Single quotes are doubled so names, subjects and bodies containing
                            // apostrophes stay valid SQL literals.
                            // The sender is the mail's sender address, cut to the 30 characters of
                            // Sender_Name.
                            string sender = mailDetails.senderAddress ?? "";
                            SqlCmd = SqlCmd + "Values ( " + iIntraMailId + ", '" + sender.Substring(0, Math.Min(sender.Length, 30)).Replace("'", "''") + "', '" +
                                (mailDetails.subject ?? "").Replace("'", "''") + "', '" + mailDetails.body.Replace("'", "''") + "','" + datAccess.SqlDateTime(DateTime.Now) + "')";
                            dbCmd = datAccess.getPatientsCommand(SqlCmd);
                            using (dbCmd)
                                dbCmd.ExecuteNonQuery();

                            // The receiver is recorded as not the main receiver and not yet read
                            // ('N','N').
                            SqlCmd = "Insert Into Mail_To (Mail_ID, Receiver_Name, Is_Main_Receiver, Has_Been_Read) ";
                            // The receiver name is trimmed.
                            SqlCmd = SqlCmd + "Values (" + iIntraMailId.ToString() + ",'" + destemail.Replace("'","''").Trim() + "','N','N')";
                            dbCmd = datAccess.getPatientsCommand(SqlCmd);
                            using (dbCmd)
                                dbCmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
    } // class
} // namespace
