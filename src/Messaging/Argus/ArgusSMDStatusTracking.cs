/*
 * Polls Argus for status changes to tracked SMD acknowledgements and documents, persists each
 * change, and mails the recipients configured for the site. On each run, EventWork walks every
 * database session, makes it the current SessionContext session, and runs acknowledgement tracking
 * and then document tracking. Each tracking pass loads the stored statuses from the last
 * numberOfDays and asks ArgusWrapper for the current ones. MessagesWithNewStatus keeps only the
 * changed ones, which are written back before SendNewStatusMail reports them. If no session gets
 * through both passes, the worker closes itself.
 */
using System;
using System.Collections.Generic;
using Renmera.Common;
using RenleRio.Common;
using RenleRio.WebService.DB;
using RenleRio.DB;

namespace RenleRio.Messaging.Argus
{
    public class ArgusSMDStatusTracking : EventWorkThreadBase
    {
        /// <summary>
        /// Look-back window in days, passed to both repository queries that choose which stored
        /// messages are re-checked.
        /// </summary>
        private int numberOfDays;

        public ArgusSMDStatusTracking(int numberOfDaysInterval) : base("ArgusSMDStatusTracking", 28000, 5 * 60 * 1000)
        {
            numberOfDays = numberOfDaysInterval;
        }

        /// <summary>
        /// Only ACKNOWLEDGED goes into the success mail, and only ACKNOWLEDGED_ERROR or EXPIRED
        /// into the failure mail. Any other changed status is persisted by the caller but never
        /// mailed. Each mail is sent only when its group is non-empty.
        /// </summary>
        private void SendNewStatusMail(List<ArgusSMDMessageStatus> messages, SiteOptions siteOptions)
        {
            List<ArgusSMDMessageStatus> messageStatuesSucceed = new List<ArgusSMDMessageStatus>();
            List<ArgusSMDMessageStatus> messageStatuesFailed = new List<ArgusSMDMessageStatus>();
            string succeedMessageBody = "";
            string failedMessageBody = "";


            foreach (ArgusSMDMessageStatus message in messages)
            {
                if (message.MessageStatus.Equals(ArgusStatus.ACKNOWLEDGED))
                {
                    messageStatuesSucceed.Add(message);
                    // Each entry looks like "message id: 42 with status: ACKNOWLEDGED; ", and the
                    // entries are appended in list order into one line.
                    succeedMessageBody = succeedMessageBody + "message id: " + message.MessageId + " with status: " +
                                         Enum.GetName(typeof(ArgusStatus), message.MessageStatus) + "; ";
                }

                if (message.MessageStatus.Equals(ArgusStatus.ACKNOWLEDGED_ERROR) ||
                    message.MessageStatus.Equals(ArgusStatus.EXPIRED))
                {
                    messageStatuesFailed.Add(message);
                    failedMessageBody = failedMessageBody + @"message id: " + message.MessageId + " with status: " +
                                        Enum.GetName(typeof(ArgusStatus), message.MessageStatus) + "; ";
                }
            }

            if (messageStatuesSucceed.Count > 0)
            {
                MailDetails mailDetails = new MailDetails();

                mailDetails.toAddresses = siteOptions.SucceedEMailAdresses();
                mailDetails.senderAddress = siteOptions.SenderEmail;
                mailDetails.smtpServer = siteOptions.ServerName;
                mailDetails.smtpServerPort = siteOptions.PortNumber;
                mailDetails.subject = "Succeeded messages";
                mailDetails.body = succeedMessageBody;
                
                SendEmail.SendEmailDetails(mailDetails);
                // The same MailDetails object is reused, so the internal mail carries the same
                // subject, body and sender fields, and only the recipients change.
                mailDetails.toAddresses = siteOptions.SucceedIntraMailAdresses();
                SendIntraMail.IntraMail(mailDetails);
            }

            if (messageStatuesFailed.Count > 0)
            {
                MailDetails mailDetails = new MailDetails();

                mailDetails.toAddresses = siteOptions.FailEMailAdresses();
                mailDetails.senderAddress = siteOptions.SenderEmail;
                mailDetails.smtpServer = siteOptions.ServerName;
                mailDetails.smtpServerPort = siteOptions.PortNumber;
                mailDetails.subject = "Failed messages";
                mailDetails.body = failedMessageBody;
                
                SendEmail.SendEmailDetails(mailDetails);
                mailDetails.toAddresses = siteOptions.FailedIntraMailAdresses();
                SendIntraMail.IntraMail(mailDetails);
            }
        }

        /// <summary>
        /// processedSession becomes true only when at least one session has connection details and
        /// both tracking passes finish without throwing. Otherwise Close is called after the loop.
        /// </summary>
        protected override void EventWork()
        {
            bool processedSession = false;

            try
            {
                DateTime start = DateTime.Now;

                ZedLog.Log("TrackingArgusSMDStatus starting");

                List<DatabaseSession> messagingSessions = DatabaseSessionHandler.GetSessions();

                foreach (DatabaseSession session in messagingSessions)
                {
                    if (CanProcess)
                    {
                        // The repository calls below take no session argument, so the current
                        // session is assigned before they run.
                        SessionContext.DatabaseSession = session;

                        try
                        {
                            SiteOptions siteOptions = MessageStatusRepository.GetMailSiteOptions();

                            ArgusConnectionDetail argusConnectionDetail =
                                SiteOptionsRepository.GetArgusConnectionDetail();

                            // The connection detail is only checked for presence here. The
                            // credentials actually passed to ArgusWrapper come from
                            // ClinicalWebServiceDatebaseAccess.
                            if (argusConnectionDetail != null)
                            {
                                 TrackingAcknowledgementStatus(session, siteOptions);
                                 TrackingDocumentSMDStatus(session, siteOptions);
                                
                                // This is reached only if document tracking also succeeds. A throw
                                // in either pass leaves the flag unchanged for this session.
                                processedSession = true;
                            }
                        }
                        catch
                        {
                            // Per-session failures are logged without the exception text, and the
                            // loop moves on to the next session.
                            ZedLog.Log("Exception in session Clinical \"" + session.ClinicalDBName +
                                       "\", patients \"" + session.PatientsDBName + "\"");
                        }
                    }
                }

                DateTime end = DateTime.Now;

                TimeSpan ts = end - start;
                ZedLog.Log("TrackingArgusSMDStatus exiting after " + (long)ts.TotalMilliseconds + "ms");
            }
            catch (Exception exception)
            {
                // Log we caught the error and continue.
                ZedLog.Log("TrackingArgusSMDStatus " + exception);
            }

            // This also runs when GetSessions returns an empty list or the outer catch fires.
            if (!processedSession)
            {
                Close();
            }
        }
        /// <summary>
        /// The changed statuses are stored before mailing. If mailing then throws, the next run
        /// sees matching statuses and will not mail those changes again.
        /// </summary>
        private void TrackingAcknowledgementStatus(DatabaseSession session, SiteOptions siteOptions )
        {
            List<ArgusSMDMessageStatus> storedMessageStatus =
                MessageStatusRepository.GetAcknowledgementsForTracking(numberOfDays);

            using (ClinicalWebServiceDatebaseAccess dbAccess =
                new ClinicalWebServiceDatebaseAccess(session.ServerPort))
            {
                using (ArgusWrapper argusWrapper =
                    new ArgusWrapper(dbAccess.ArgusUsername, dbAccess.ArgusPassword, dbAccess.ArgusUri))
                {
                    List<ArgusSMDMessageStatus> newMessageStatus =
                        argusWrapper.GetMessageStatusList(storedMessageStatus);

                    List<ArgusSMDMessageStatus> updatedStatusMessages =
                        MessagesWithNewStatus(newMessageStatus, storedMessageStatus);

                    if (updatedStatusMessages.Count > 0)
                    {
                        MessageStatusRepository.UpdateSMDAckWithNewStatus(updatedStatusMessages);
                        SendNewStatusMail(updatedStatusMessages, siteOptions);
                    }
                }
            }
        }

        /// <summary>
        /// For each fresh status, this scans the stored list for the same MessageId and keeps the
        /// fresh entry if its status differs. Ids with no stored match are dropped. For example,
        /// stored A=SENT and fresh A=ACKNOWLEDGED gives [A(ACKNOWLEDGED)], while an unchanged A
        /// gives nothing.
        /// </summary>
        private List<ArgusSMDMessageStatus> MessagesWithNewStatus(List<ArgusSMDMessageStatus> newMessageStatus,
            List<ArgusSMDMessageStatus> storedMessagesStatus)
        {
            List<ArgusSMDMessageStatus> updatedStatusMessages = new List<ArgusSMDMessageStatus>();

            for (int i = 0; i < newMessageStatus.Count; i++)
            {
                string newMsgId = newMessageStatus[i].MessageId;

                for (int j = 0; j < storedMessagesStatus.Count; j++)
                {
                    if (newMsgId.Equals(storedMessagesStatus[j].MessageId))
                    {
                        // The search breaks only on a changed match. An equal-status match keeps
                        // scanning, so a later duplicate stored id with a different status still
                        // adds the entry.
                        if (newMessageStatus[i].MessageStatus != storedMessagesStatus[j].MessageStatus)
                        {
                            // IsPcehrMode is copied from the stored record onto the fresh object,
                            // which changes the caller's list item in place.
                            newMessageStatus[i].IsPcehrMode = storedMessagesStatus[j].IsPcehrMode;
                            updatedStatusMessages.Add(newMessageStatus[i]);
                            break;
                        }
                    }
                }
            }

            return updatedStatusMessages;
        }

        /// <summary>
        /// Works the same way as acknowledgement tracking, but uses the stored document records and
        /// updates them through UpdateSMDDocumentWithNewStatus.
        /// </summary>
        private void TrackingDocumentSMDStatus(DatabaseSession session, SiteOptions siteOptions)
        {
            List<ArgusSMDMessageStatus> storedMessageStatus =
                MessageStatusRepository.GetDocumentsForTracking(numberOfDays);

            using (ClinicalWebServiceDatebaseAccess dbAccess =
                new ClinicalWebServiceDatebaseAccess(session.ServerPort))
            {
                using (ArgusWrapper argusWrapper =
                    new ArgusWrapper(dbAccess.ArgusUsername, dbAccess.ArgusPassword, dbAccess.ArgusUri))
                {
                    List<ArgusSMDMessageStatus> newMessageStatus =
                        argusWrapper.GetMessageStatusList(storedMessageStatus);

                    List<ArgusSMDMessageStatus> updatedStatusMessages =
                        MessagesWithNewStatus(newMessageStatus, storedMessageStatus);

                    if (updatedStatusMessages.Count > 0)
                    {
                        MessageStatusRepository.UpdateSMDDocumentWithNewStatus(updatedStatusMessages);
                        SendNewStatusMail(updatedStatusMessages, siteOptions);
                    }
                }
            }
        }
    }
}
