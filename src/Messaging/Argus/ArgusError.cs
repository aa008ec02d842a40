/*
 * Reads an Argus error reply. When the XML root is <error>, its errorcode and description children
 * become an ArgusError whose Description is formatted as "Argus Error {code} - {description}"; any
 * other root gives null.
 */
using System.Xml.Linq;
using JetBrains.Annotations;
using Renmera.Common;

namespace RenleRio.Messaging.Argus
{
    public class ArgusError
    {
        public string Code { get; set; }
        public string Description { get; set; }

        [CanBeNull]
        public static ArgusError TryParseArgusError(string messageXml)
        {
            ArgusError argusError = null;
            // Malformed XML makes Parse throw rather than return null. Only a different root name
            // yields null.
            var smdMessageStatusDoc = XDocument.Parse(messageXml);

            var root = smdMessageStatusDoc.Element("error");

            if (root != null)
            {
                var code = Utils.GetElementValueOrNull(root.Element("errorcode"));
                // Example: code E1 with description "timeout" gives "Argus Error E1 - timeout"; if
                // the helper returns null, string.Format writes it as empty text.
                var description = string.Format("Argus Error {0} - {1}", code,
                                     Utils.GetElementValueOrNull(root.Element("description")));

                argusError = new ArgusError
                {
                    Code = code,
                    Description = description,
                };
            }

            return argusError;
        }
    }
}
