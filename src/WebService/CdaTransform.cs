using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using Renmera.Common;

namespace RenleRio.WebService
{
    /// <summary>
    /// Turns a CDA document into HTML with the stylesheet CDA.xsl from the clinical server folder. An empty document
    /// (a builder that failed validation returns "") gives empty HTML.
    /// </summary>
    public class CdaTransform
    {
        private const string CdaXslFileName = "CDA.xsl";

        private readonly string cdaXml;

        public CdaTransform(string cdaXml)
        {
            this.cdaXml = cdaXml;
        }

        public string ToHtml()
        {
            if (string.IsNullOrWhiteSpace(cdaXml))
            {
                return "";
            }
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(Path.Combine(Utils.GetClinicalServerLocation(), CdaXslFileName));
            using (XmlReader reader = XmlReader.Create(new StringReader(cdaXml)))
            using (TextWriter writer = new Utf8StringWriter())
            {
                xslt.Transform(reader, null, writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Makes the HTML declare UTF-8, as the other view transform does.
        /// </summary>
        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
