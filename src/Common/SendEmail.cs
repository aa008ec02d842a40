/*
 * Sends one plain email built from a MailDetails record through the SMTP server and port it names,
 * reporting the outcome as a bool and logging failures instead of throwing.
 */
using System.Net.Mail;
using Renmera.Common;

namespace RenleRio.Common
{
    class SendEmail
    {
        public static bool SendEmailDetails(Messaging.Argus.MailDetails mailDetails)
        {
            bool success = false;
            bool atLeastOneEmail = false;

            // Construct a message
            string smtpServer = mailDetails.smtpServer;
            string smtpServerPort = mailDetails.smtpServerPort;

            // Both server and port must be non-blank after trimming; otherwise nothing is sent and
            // false is returned.
            if ((!smtpServer.Trim().Equals("")) && (!smtpServerPort.Trim().Equals("")))
            {
                try
                {
                    // Recipients are separated by ';', each is trimmed, and blank entries are
                    // skipped, so "a@x; ;b@y" yields two recipients.
                    string[] toAddresses = mailDetails.toAddresses.Split(';');
                    using (MailMessage msg = new MailMessage())
                    {
                        msg.From = new MailAddress(mailDetails.senderAddress);
                        msg.Subject = mailDetails.subject;
                        msg.Body = mailDetails.body;

                        foreach (string destemail in toAddresses)
                        {
                            if (destemail.Trim().Length > 0)
                            {
                                msg.To.Add(new MailAddress(destemail.Trim()));
                                atLeastOneEmail = true;
                            }
                        }

                        // Send the message

                        if (atLeastOneEmail)
                        {
                            // A port that is not a whole number makes int.Parse throw, and the
                            // catch turns that into a logged false.
                            using (SmtpClient client = new SmtpClient(smtpServer, int.Parse(smtpServerPort)))
                                client.Send(msg);
                        }
                    }

                    // Success is set only when building and sending the message did not fail.
                    success = true;
                }
                catch
                {
                    ZedLog.ForceLog("Error: Sending Batch Notification Email.  Is the SMTP Server & Port configured correctly?");
                }
            }
            else
            {
                ZedLog.ForceLog("Error: SMTP Server & Port not configured correctly");
            }
            // True means no exception was raised, which also covers a list with no usable address
            // where nothing was sent.
            return success;
        }
    }
}
