// Stand-in for the NEHTA vendor library (Nehta.VendorLibrary.Common, Nehta.Xsp, SchemaUtils): only what the service calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;

namespace Nehta.VendorLibrary.Common
{
    public static class X509CertificateUtil
    {
        /// <summary>
        /// The first matching certificate of the store, or null when none matches. validOnly keeps only certificates within their
        /// validity period (Mono cannot build a trusted chain for test certificates; the callers check the certificate again).
        /// </summary>
        public static X509Certificate2 GetCertificate(string findValue, X509FindType findType, StoreName storeName, StoreLocation storeLocation, bool validOnly)
        {
            if (string.IsNullOrEmpty(findValue)) return null;
            var store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                var now = DateTime.Now;
                return store.Certificates.Find(findType, findValue, false).Cast<X509Certificate2>()
                    .FirstOrDefault(c => !validOnly || (c.NotBefore <= now && now <= c.NotAfter));
            }
            finally { store.Close(); }
        }
    }

    /// <summary>The messages of a client's last call, for logging.</summary>
    public class SoapMessages
    {
        public string SoapRequestMessageId { get; set; } = "";
        public string SoapResponseSignatureStatus { get; set; } = "";
        public string SoapRequest { get; set; } = "";
        public string SoapResponse { get; set; } = "";
        public byte[] MtomRequest { get; set; }
        public byte[] MtomResponse { get; set; }
    }

    public static class Extensions
    {
        /// <summary>XmlSerializer form of the object; DataContractSerializer form, or its text, when XmlSerializer cannot handle the type.</summary>
        public static XmlDocument SerializeToXml<T>(this T obj)
        {
            var doc = new XmlDocument();
            if (obj == null) { doc.AppendChild(doc.CreateElement("null")); return doc; }
            var type = obj.GetType();
            try
            {
                using (var sw = new StringWriter())
                {
                    new XmlSerializer(type).Serialize(sw, obj);
                    doc.LoadXml(sw.ToString());
                    return doc;
                }
            }
            catch (Exception) { }
            try
            {
                using (var ms = new MemoryStream())
                {
                    new DataContractSerializer(type).WriteObject(ms, obj);
                    ms.Position = 0;
                    doc.Load(ms);
                    return doc;
                }
            }
            catch (Exception) { }
            var el = doc.CreateElement(XmlConvert.EncodeLocalName(type.Name));
            el.InnerText = obj.ToString();
            doc.AppendChild(el);
            return doc;
        }
    }

    public static class HIQualifiers
    {
        public const string HPIOQualifier = "http://ns.electronichealth.net.au/id/hi/hpio/1.0/";
    }

    public class ValidationMessage
    {
        public string Message { get; set; }
    }

    public class ValidationException : Exception
    {
        public List<ValidationMessage> Messages { get; private set; }

        public ValidationException(List<ValidationMessage> messages) : base("Validation failed")
        {
            Messages = messages ?? new List<ValidationMessage>();
        }

        public string GetMessagesString()
        {
            return string.Join(Environment.NewLine, Messages.Select(m => m.Message));
        }
    }
}

namespace Nehta.Xsp
{
    public class SignatureVerificationException : Exception
    {
        public SignatureVerificationException(string message) : base(message) { }
    }

    public class CertificateVerificationException : Exception
    {
        public CertificateVerificationException(string message) : base(message) { }
    }
}

namespace SchemaUtils
{
    /// <summary>Placeholder: the service imports this namespace but uses nothing from it.</summary>
    public static class SchemaUtilsPlaceholder { }
}
