/*
 * Parses the Argus reply that identifies a sent message: a <message> root yields its messageid and
 * trackingid, and any other root yields null. ArgusSMDMessageStatus holds a message's delivery
 * status and sets MessageStatus from status text through Utils.ConvertStringToEnum.
 */
using System;
using System.Xml.Linq;
using JetBrains.Annotations;
using Renmera.Common;

namespace RenleRio.Messaging.Argus
{
    public class ArgusMessageIdentifier
    {
        public string MessageId { get; set; }
        public string TrackingId { get; set; }

        [CanBeNull]
        public static ArgusMessageIdentifier TryParseArgusMessageIdentifier(string messageXml)
        {
            ArgusMessageIdentifier messageIdentifiers = null;
            // Parse throws on malformed XML. The root name is matched case-sensitively with no
            // namespace, so <Message> or a namespaced root returns null.
            var smdMessageStatusDoc = XDocument.Parse(messageXml);

            // The two children are read independently, so a reply missing one of them still
            // produces an identifier with only the other value set.
            var root = smdMessageStatusDoc.Element("message");
            if (root != null)
            {
                var messageId = Utils.GetElementValueOrNull(root.Element("messageid"));
                var trackingId = Utils.GetElementValueOrNull(root.Element("trackingid"));

                messageIdentifiers = new ArgusMessageIdentifier
                {
                    MessageId = messageId,
                    TrackingId = trackingId,
                };
            }

            return messageIdentifiers;
        }
    }

    public class ArgusSMDMessageStatus
    {
        public string MessageId { get; set; }
        public ArgusStatus MessageStatus { get; set; }
        public bool IsPcehrMode { get; set; }

        public string MessageStatusReason { get; set; }

        /// <summary>
        /// Sets MessageStatus, not MessageId, by converting the description
        /// into an ArgusStatus value.
        /// </summary>
        public void setMessageStatusByDescription(String statusDesc)
        {
            // statusDesc is passed on exactly as given; nothing here trims or normalises it before
            // conversion.
            ArgusStatus status = Utils.ConvertStringToEnum<ArgusStatus>(statusDesc);
            this.MessageStatus = status;
        }
    }
}
