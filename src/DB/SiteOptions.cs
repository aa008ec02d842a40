/*
 * Holds mail settings and a list of recipients, and builds semicolon-joined recipient strings from
 * that list. Each of the four public methods passes one MailMode to GetEmailAddress.
 * GetEmailAddress walks EmailStatements in list order and keeps the entries whose success or error
 * flag fits the mode. For each kept entry it takes either EmailAddress or UserNameEmail, depending
 * on the mode.
 */
using System;
using System.Collections.Generic;

namespace RenleRio.DB
{
    /// <summary>
    /// Notification recipient with a success flag and an error flag.
    /// </summary>
    [Serializable]
    public class EmailStatement
    {
        public string EmailAddress = "";
        public string UserNameEmail = "";
        /// <summary>
        /// An entry with both flags set appears in both the success lists and the failure lists.
        /// </summary>
        public bool EmailIfSuccess = false;
        public bool EmailIfError = false; 
    }

    [Serializable]
    public class SiteOptions
    {
        public string SenderEmail = "";
        public string ServerName = "";
        public string PortNumber = "";

        /// <summary>
        /// The list starts empty rather than null, so the address methods work on a new instance.
        /// </summary>
        public List<EmailStatement> EmailStatements = new List<EmailStatement>();

        /// <summary>
        /// Joins the addresses of matching entries with ';'; an empty string means no recipients.
        /// </summary>
        private string GetEmailAddress(MailMode mode)
        {
            string address = "";
            for (int i = 0; i < EmailStatements.Count; i++)
            {
                EmailStatement es = EmailStatements[i];
                // A mode matches at most one of the four branches, so each entry adds at most one
                // address per call. With A (success only) and B (both flags), SucceedEmail gives
                // "A;B" and FailedEmail gives "B".
                if (mode.Equals(MailMode.SucceedEmail) && (es.EmailIfSuccess))
                {
                    // Entries with an empty address still add a separator, so "a;;b" is possible.
                    address = (address.Equals("")) ? es.EmailAddress : address + ";" + es.EmailAddress;
                }
                // Intra-mail modes use UserNameEmail rather than EmailAddress.
                if (mode.Equals(MailMode.SucceedIntraMail) && (es.EmailIfSuccess))
                {
                    address = (address.Equals("")) ? es.UserNameEmail : address + ";" + es.UserNameEmail;
                }
                if (mode.Equals(MailMode.FailedEmail) && (es.EmailIfError))
                {
                    address = (address.Equals("")) ? es.EmailAddress : address + ";" + es.EmailAddress;
                }
                if (mode.Equals(MailMode.FailedIntaMail) && (es.EmailIfError))
                {
                    address = (address.Equals("")) ? es.UserNameEmail : address + ";" + es.UserNameEmail;
                }
            }
            // An empty list, or no entry with the needed flag, returns "".
            return address;
        }

        public string SucceedIntraMailAdresses()
        {
            return GetEmailAddress(MailMode.SucceedIntraMail);
        }

        public string FailedIntraMailAdresses()
        {
            return GetEmailAddress(MailMode.FailedIntaMail);
        }
        public string SucceedEMailAdresses()
        {
            return GetEmailAddress(MailMode.SucceedEmail);
        }

        public string FailEMailAdresses()
        {
            return GetEmailAddress(MailMode.FailedEmail);
        }
    }
}
