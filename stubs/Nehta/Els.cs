// Stand-in for the NEHTA vendor library (Nehta.VendorLibrary.SM.ELS, Nehta.ELSv2010) and for the Endpoint Location Service behind it:
// the client's endpoint URL is a file: URI naming an XML file that lists the published interactions, e.g.
//   <interactions>
//     <interaction serviceCategory="..." serviceInterface="..." target="http://ns.electronichealth.net.au/id/hi/hpio/1.0/8003621234567890" />
//   </interactions>
// (elements named "interaction" anywhere in the file; the three values as attributes or child elements).
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Nehta.ELSv2010;

namespace Nehta.ELSv2010
{
    public class InteractionRequestType
    {
        public string[] serviceCategory { get; set; }
        public string[] serviceInterface { get; set; }
        public string target { get; set; }
    }

    public class InteractionType
    {
        public string serviceCategory { get; set; }
        public string serviceInterface { get; set; }
        public string target { get; set; }
    }
}

namespace Nehta.VendorLibrary.SM.ELS
{
    public class ELSClient
    {
        private readonly Uri endpoint;
        private readonly X509Certificate2 tlsCertificate;

        public ELSClient(Uri endpoint, X509Certificate2 tlsCertificate) { this.endpoint = endpoint; this.tlsCertificate = tlsCertificate; }

        /// <summary>The listed interactions of the target, in the requested categories and interfaces (all when none is requested).</summary>
        public InteractionType[] ListInteractions(InteractionRequestType request)
        {
            return Interactions().Where(i => Matches(request.serviceCategory, i.serviceCategory) && Matches(request.serviceInterface, i.serviceInterface)
                && string.Equals(request.target, i.target, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        public bool ValidateInteraction(InteractionType interaction)
        {
            return Interactions().Any(i => i.serviceCategory == interaction.serviceCategory && i.serviceInterface == interaction.serviceInterface
                && string.Equals(i.target, interaction.target, StringComparison.OrdinalIgnoreCase));
        }

        private static bool Matches(string[] wanted, string value)
        {
            return wanted == null || wanted.All(string.IsNullOrEmpty) || wanted.Contains(value);
        }

        private InteractionType[] Interactions()
        {
            if (tlsCertificate == null) // as the service is, the list is reached only over TLS with the organisation's certificate
                throw new InvalidOperationException("The client certificate is not provided: the ELS is called with the organisation's certificate");
            if (endpoint == null || !endpoint.IsFile)
                throw new NotSupportedException("The ELS stand-in reads the interactions from a file: the endpoint must be a file: URI, not " + endpoint);
            Func<XElement, string, string> value = (e, name) => (string)e.Attribute(name) ?? (string)e.Element(name);
            return XDocument.Load(endpoint.LocalPath).Descendants().Where(e => e.Name.LocalName == "interaction")
                .Select(e => new InteractionType { serviceCategory = value(e, "serviceCategory"), serviceInterface = value(e, "serviceInterface"), target = value(e, "target") })
                .ToArray();
        }
    }
}

namespace Nehta.VendorLibrary.SM.ELS.Responses
{
    /// <summary>Placeholder: the service imports this namespace but uses nothing from it.</summary>
    public static class ElsResponsesPlaceholder { }
}

namespace Nehta.VendorLibrary.SM.ErxNotification
{
    /// <summary>Placeholder: the service imports this namespace but uses nothing from it.</summary>
    public static class ErxNotificationPlaceholder { }
}
