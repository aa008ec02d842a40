// Stand-in for the NEHTA vendor library (Nehta.VendorLibrary.CDAPackage): CDA packages as the service makes and reads them.
// A package is a zip: IHE_XDM/SUBSET01/CDA_ROOT.XML (the CDA document), the attachments beside it, and CDA_SIGN.XML: a manifest
// (signing time, approver, SHA-256 digest of each file) with an enveloped XML signature by the signing certificate when there is one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Nehta.Xsp;

namespace Nehta.VendorLibrary.CDAPackage
{
    /// <summary>Checks the signer's certificate; throws when it is not acceptable.</summary>
    public delegate void VerifyCertificateDelegate(X509Certificate2 certificate);

    /// <summary>The person who approved (signs for) the package.</summary>
    public class Approver
    {
        public Uri PersonId { get; set; }
        public string PersonFamilyName { get; set; }
        public List<string> PersonGivenNames { get; set; }
        public List<string> PersonNameSuffixes { get; set; }
        public List<string> PersonTitles { get; set; }
    }

    public class CDAPackage
    {
        internal Approver Approver;
        internal byte[] RootDocument;
        internal readonly List<KeyValuePair<string, byte[]>> Attachments = new List<KeyValuePair<string, byte[]>>();
        internal XmlDocument SignatureDocument;

        public CDAPackage(Approver approver) { Approver = approver; }

        public DateTime? SigningTime { get; internal set; }

        public void CreateRootDocument(byte[] cdaXml) { RootDocument = cdaXml; }

        public void AddDocumentAttachment(string fileName, byte[] content)
        {
            Attachments.Add(new KeyValuePair<string, byte[]>(Path.GetFileName(fileName), content));
        }
    }

    public static class CDAPackageUtility
    {
        private const string Folder = "IHE_XDM/SUBSET01/";
        private const string RootName = "CDA_ROOT.XML";
        private const string SignName = "CDA_SIGN.XML";

        /// <summary>The package zip; signed when a certificate (with its private key) is given.</summary>
        public static byte[] Create(CDAPackage package, X509Certificate2 signingCert)
        {
            if (package.RootDocument == null) throw new InvalidOperationException("The package has no root document");
            var files = Files(package);
            var doc = new XmlDocument { PreserveWhitespace = true };
            var manifest = doc.AppendChild(doc.CreateElement("CdaPackageSignature")).AppendChild(doc.CreateElement("Manifest"));
            var time = DateTime.UtcNow;
            SetAttr(manifest, "signingTime", time.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            var approver = manifest.AppendChild(doc.CreateElement("Approver"));
            if (package.Approver != null)
            {
                SetAttr(approver, "personId", package.Approver.PersonId == null ? "" : package.Approver.PersonId.ToString());
                SetAttr(approver, "familyName", package.Approver.PersonFamilyName ?? "");
                SetAttr(approver, "givenNames", string.Join(" ", package.Approver.PersonGivenNames ?? new List<string>()));
                SetAttr(approver, "titles", string.Join(" ", package.Approver.PersonTitles ?? new List<string>()));
                SetAttr(approver, "suffixes", string.Join(" ", package.Approver.PersonNameSuffixes ?? new List<string>()));
            }
            foreach (var file in files)
            {
                var element = manifest.AppendChild(doc.CreateElement("File"));
                SetAttr(element, "name", file.Key);
                SetAttr(element, "digest", Digest(file.Value));
            }
            if (signingCert != null)
            {
                var key = signingCert.GetRSAPrivateKey();
                if (key == null) throw new CryptographicException("The signing certificate " + signingCert.Subject + " has no RSA private key");
                var signed = new SignedXml(doc) { SigningKey = key };
                signed.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
                var reference = new Reference("") { DigestMethod = SignedXml.XmlDsigSHA256Url };
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.KeyInfo = new KeyInfo();
                signed.KeyInfo.AddClause(new KeyInfoX509Data(signingCert));
                signed.ComputeSignature();
                doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            }
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var file in files) Write(zip, Folder + file.Key, file.Value);
                    using (var sign = new MemoryStream()) { doc.Save(sign); Write(zip, Folder + SignName, sign.ToArray()); }
                }
                return stream.ToArray();
            }
        }

        /// <summary>Reads a package; the signer's certificate, if any, goes to the delegate.</summary>
        public static CDAPackage Extract(byte[] package, VerifyCertificateDelegate verify)
        {
            var result = new CDAPackage(null);
            using (var zip = new ZipArchive(new MemoryStream(package), ZipArchiveMode.Read))
            {
                foreach (var entry in zip.Entries.Where(e => e.Name.Length > 0))
                {
                    byte[] data;
                    using (var input = entry.Open()) using (var copy = new MemoryStream()) { input.CopyTo(copy); data = copy.ToArray(); }
                    string name = entry.Name.ToUpperInvariant();
                    if (name.EndsWith(RootName)) result.RootDocument = data;
                    else if (name.EndsWith(SignName))
                    {
                        result.SignatureDocument = new XmlDocument { PreserveWhitespace = true };
                        using (var input = new MemoryStream(data)) result.SignatureDocument.Load(input);
                    }
                    else result.AddDocumentAttachment(entry.Name, data);
                }
            }
            if (result.RootDocument == null) throw new InvalidDataException("The package has no " + RootName);
            var manifest = Manifest(result);
            DateTime time;
            if (manifest != null && DateTime.TryParse(manifest.GetAttribute("signingTime"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time))
                result.SigningTime = DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime();
            var signer = Signer(result);
            if (signer != null && verify != null) verify(signer);
            return result;
        }

        /// <summary>Checks that the package holds exactly the files of its manifest, unchanged.</summary>
        public static void VerifyAttachments(CDAPackage package)
        {
            var manifest = Manifest(package);
            if (manifest == null) throw new SignatureVerificationException("The package has no " + SignName + " manifest");
            var listed = manifest.GetElementsByTagName("File").Cast<XmlElement>().ToDictionary(e => e.GetAttribute("name"), e => e.GetAttribute("digest"), StringComparer.OrdinalIgnoreCase);
            var files = Files(package);
            foreach (var file in files)
            {
                string digest;
                if (!listed.TryGetValue(file.Key, out digest)) throw new SignatureVerificationException("The file " + file.Key + " is not in the package manifest");
                if (digest != Digest(file.Value)) throw new SignatureVerificationException("The file " + file.Key + " does not match its digest");
            }
            var missing = listed.Keys.FirstOrDefault(name => !files.Any(f => string.Equals(f.Key, name, StringComparison.OrdinalIgnoreCase)));
            if (missing != null) throw new SignatureVerificationException("The file " + missing + " of the manifest is missing from the package");
        }

        /// <summary>Checks the signature over the manifest, then gives the signer's certificate to the delegate.</summary>
        public static void VerifySignature(CDAPackage package, VerifyCertificateDelegate verify)
        {
            var signature = package.SignatureDocument == null ? null
                : package.SignatureDocument.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().FirstOrDefault();
            var signer = Signer(package);
            if (signature == null || signer == null) throw new SignatureVerificationException("The package is not signed");
            var signed = new SignedXml(package.SignatureDocument);
            signed.LoadXml(signature);
            if (!signed.CheckSignature(signer, true)) throw new SignatureVerificationException("The package signature is not valid");
            if (verify != null) verify(signer);
        }

        private static List<KeyValuePair<string, byte[]>> Files(CDAPackage package)
        {
            var files = new List<KeyValuePair<string, byte[]>> { new KeyValuePair<string, byte[]>(RootName, package.RootDocument) };
            files.AddRange(package.Attachments);
            return files;
        }

        private static XmlElement Manifest(CDAPackage package)
        {
            return package.SignatureDocument == null ? null : package.SignatureDocument.GetElementsByTagName("Manifest").Cast<XmlElement>().FirstOrDefault();
        }

        private static X509Certificate2 Signer(CDAPackage package)
        {
            var data = package.SignatureDocument == null ? null
                : package.SignatureDocument.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().FirstOrDefault();
            return data == null ? null : new X509Certificate2(Convert.FromBase64String(data.InnerText.Trim()));
        }

        private static string Digest(byte[] data)
        {
            using (var sha = SHA256.Create()) return Convert.ToBase64String(sha.ComputeHash(data));
        }

        private static void SetAttr(XmlNode node, string name, string value) { ((XmlElement)node).SetAttribute(name, value); }

        private static void Write(ZipArchive zip, string name, byte[] data)
        {
            using (var output = zip.CreateEntry(name).Open()) output.Write(data, 0, data.Length);
        }
    }
}
