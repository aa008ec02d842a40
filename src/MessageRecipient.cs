/*
 * Describes one recipient of an outgoing message: either an address-book entry, identified by a
 * book id plus a location id, or a repository, along with provider, transport and
 * electronic-sending settings. IsSameRecipient matches two recipients by repository id first and
 * then by the address-book id pair. HL7ObservationResultsFormat reads one flag out of the
 * NameValuePairs text.
 */
using System;
using Renmera.Common;
using RenleRio.Messaging.Common;

namespace RenleRio
{
    public class MessageRecipient
    {
        /// <summary>
        /// Starts with no ids set, so IsRepository is false and IsSameRecipient matches nothing
        /// until ids are assigned.
        /// </summary>
        public MessageRecipient()
        {
            AddressBookId = null;
            AddressBookLocationId = null;
            RepositoryId = null;
          CopyRecipient = false;
        }

        public int? AddressBookId { get; set; }
        public int? AddressBookLocationId { get; set; }
        public int? RepositoryId { get; set; }
        public string HpiO { get; set; }
        public MessagingProvider EsendType { get; set; }
        public string RecipientAddress { get; set; }
        public int EsendTransport { get; set; }
        public bool SendViaElectronic { get; set; }
        public string OrganisationName { get; set; }
        public TransportType TransportType { get; set; }
        /// <summary>
        /// NameValuePairs are 
        /// BOBVERSION=XX
        /// ARGUS_APP_ID=Your Argus Application Id
        /// ACCOUNT_ALIAS=Your Account Alias
        /// ACCOUNT_NO=Your Account Number For Receiving
        /// PASSWORD=Your Password Here
        /// PRODUCT_NAME=Renmera
        /// PRODUCT_VERSION=2011.2.12741
        /// URL_SUFFIX=NET
        /// HL7_OBSERVATION_RESULT_FORMAT=0|1
        /// </summary>
        public string NameValuePairs { get; set; }
        public bool CopyRecipient { get; set; }


        public bool IsRepository
        {
            get { return RepositoryId !=null; }
        }

        /// <summary>
        /// Both sides need equal, non-null repository ids, or else equal, non-null book ids and
        /// location ids. Two recipients with every id null are never the same. For example, {book
        /// 5, location 2} against {book 5, location null} gives false.
        /// </summary>
        public bool IsSameRecipient(MessageRecipient messageRecipient)
        {
            bool isSame = false;
            if (messageRecipient.RepositoryId != null && RepositoryId != null && messageRecipient.RepositoryId == RepositoryId)
            {
                isSame = true;
            }
            else if (messageRecipient.AddressBookId != null && AddressBookId != null &&
              messageRecipient.AddressBookLocationId != null && AddressBookLocationId != null && messageRecipient.AddressBookId == AddressBookId &&
              messageRecipient.AddressBookLocationId == AddressBookLocationId)
            {
                isSame = true;
            }
            return isSame;
        }


        /// <summary>
        /// Plain substring search over NameValuePairs, with "=0" tested before "=1". A missing key
        /// gives 0. For example, text containing HL7_OBSERVATION_RESULT_FORMAT=1 gives 1. A null
        /// NameValuePairs throws NullReferenceException.
        /// </summary>
        public int HL7ObservationResultsFormat()
        {
            int hl7ObservationResultsFormatInt;

            if (NameValuePairs.Contains("HL7_OBSERVATION_RESULT_FORMAT=0"))
            {
                hl7ObservationResultsFormatInt = 0;
            }
            else if (NameValuePairs.Contains("HL7_OBSERVATION_RESULT_FORMAT=1"))
            {
                hl7ObservationResultsFormatInt = 1;
            }
            else
            {
                hl7ObservationResultsFormatInt = 0;
            }

            return hl7ObservationResultsFormatInt;
        }
    }
}
