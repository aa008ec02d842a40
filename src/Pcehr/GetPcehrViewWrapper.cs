/*
 * Retrieves a PCEHR view for a patient and returns it inside a GetPcehrViewExt. GetPcehrView picks
 * the view request from the criteria's view type. For the prescription and dispense view, it
 * extracts the returned signed CDA package, checks its certificates, attachments and signature,
 * and unzips it. It then passes the CDA root XML to TransformXMLtoHTML, which applies an XSL file
 * with grouping and collapse parameters. Other view types come back as the raw data decoded as
 * text. PCEHR errors and SOAP faults are thrown as PcehrException, while any other exception is
 * logged and reported through the returned object's errorMessage.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;
using RenleRio.Pcehr.Common;
using RenleRio.WebService;
using Renmera.Common;
using SNA = Nehta.VendorLibrary.Common;
using CDA = Nehta.VendorLibrary.CDAPackage;
using Nehta.VendorLibrary.PCEHR;

namespace RenleRio.Pcehr
{
    internal class GetPcehrViewWrapper
    {
        /// <summary>
        /// The XSL file is looked up in the folder returned by Utils.GetClinicalServerLocation each
        /// time a view is transformed.
        /// </summary>
        private const String PcehrViewXslFileName = "PrescriptionDispenseView.xsl";

        // Enum to represent the HTML view grouping option, as defined in the XSL transform parameter documentation 
        public enum PcehrViewGrouping
        {
            /// <summary>
            /// Members take the values 0 to 3 in this order, and the member's name, not its number,
            /// is what reaches the stylesheet as groupBy.
            /// </summary>
            prescription,
            genericName,
            pbsItemCode,
            brandName
        };

        /// <summary>
        /// Parses the view XML, then transforms it with the XSL file into an HTML string. Each
        /// stage logs its own failure and rethrows the original exception unchanged.
        /// </summary>
        public String TransformXMLtoHTML(byte[] viewXML, PcehrViewCriteria pcehrViewCriteria)
        {
            XPathDocument xpathDoc;                    // XPath document to hold the XML for transforming to HTML

            // Retrieve the view data (i.e. XML)
            try
            {
                // Import the view XML 
                MemoryStream stream = new MemoryStream(viewXML);
                xpathDoc = new XPathDocument(stream);
            }
            catch (Exception ex1)
            {
                ZedLog.LogError(ex1, "TransformXMLtoHTML importing XML");
                // The raw bytes are logged decoded as UTF-8, so the XML that failed to parse can
                // be inspected.
                ZedLog.Log(LogCategory.Error, System.Text.Encoding.UTF8.GetString(viewXML));
                throw;
            }

            try
            {
                // Load the XSL transform
                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(Path.Combine(Utils.GetClinicalServerLocation(), PcehrViewXslFileName));

                // Set transformation parameters
                String grouping = Utils.NumToEnum<PcehrViewGrouping>(pcehrViewCriteria.Grouping).ToString();
                XsltArgumentList parameters = new XsltArgumentList();
                parameters.AddParam("groupBy", "", grouping);
                // Only a ViewMode above zero adds collapsedGroups. For zero or below, the
                // parameter is absent and the stylesheet's own default applies.
                if (pcehrViewCriteria.ViewMode > 0)
                {
                    parameters.AddParam("collapsedGroups", "", true);
                }

                // Transform the XML into HTML
                // Need to use Utf8StringWriter (not StringWriter) to ensure output is UTF-8 and multi-byte characters are correctly recorded.
                using (TextWriter writer = new Utf8StringWriter())
                {
                    xslt.Transform(xpathDoc, parameters, writer);
                    return writer.ToString();
                }
            }
            catch (Exception ex1)
            {
                ZedLog.LogError(ex1, "TransformXMLtoHTML generating HTML");
                throw;
            }
        }


        public GetPcehrViewExt GetPcehrView(int port, PcehrVO pcehrVO, PcehrViewCriteria pcehrViewCriteria)
        {
            ZedLog.Log(string.Format("GetPcehrView Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5}", port, pcehrVO.IhiNumber, pcehrVO.HpiiNumber, pcehrVO.UserId, pcehrVO.OrganisationId, pcehrVO.OrganisationName));

            // Created before the call so that the general catch below can record an error message
            // on it and still return it.
            GetPcehrViewExt extResponse = new GetPcehrViewExt();
            
            PcehrCommon.PopulatePcehrVO(port, pcehrVO);
            X509Certificate2 pcehrCertificate = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            CommonPcehrHeader pcehrHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);
            GetViewClient proxy = new GetViewClient(new Uri(PcehrVO.GetPCEHRView()), pcehrCertificate, pcehrCertificate);

            RemoteCertificateValidationCallback clientPCEHRCallback = new RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            System.Net.ServicePointManager.ServerCertificateValidationCallback += clientPCEHRCallback;

            // Stays empty if the package holds no file whose name ends in CDA_ROOT.XML.
            string returnHTML = "";

            try
            {
                
                // Retrieve the requested PCEHR view
                GetView.getView request = new GetView.getView();
                       
                            // View type 0 is prescription and dispense, 1 is pathology reports and
                            // 2 is diagnostic imaging reports, each limited to the criteria's date
                            // range. Any other value raises an ApplicationException, which the
                            // general catch turns into an error message rather than a throw.
                            switch (pcehrViewCriteria.ViewType)
                      {
                          case 0:
                              request.view = new PrescriptionAndDispenseView.prescriptionAndDispenseView
                              {
                                  fromDate = pcehrViewCriteria.FromDate,
                                  toDate = pcehrViewCriteria.ToDate,
                                  versionNumber = "1.0"
                                  
                              };
                              break;

                          case 1:
                              request.view = new PathologyReportView.pathologyReportView
                              {
                                  fromDate = pcehrViewCriteria.FromDate,
                                  toDate = pcehrViewCriteria.ToDate,
                                  versionNumber = "1.0"
                              };
                              break;

                          case 2:
                              request.view = new DiagnosticImagingReportView.diagnosticImagingReportView
                              {
                                  fromDate = pcehrViewCriteria.FromDate,
                                  toDate = pcehrViewCriteria.ToDate,
                                  versionNumber = "1.0"
                              };                          
                              break;
                          
                          default:
                              throw new ApplicationException("Unknown PCEHR view type (" + pcehrViewCriteria.ViewType + ")");
                      }
                      GetView.getViewResponse result = proxy.GetView(pcehrHeader, request);

                      if (pcehrViewCriteria.ViewType == 0)// prescription and dispense (convert to HTML)
                      {
                          var filecontents = result.view.data;
                          ZedLog.Log("Extract package with signature verification");
                          // The signing date handed to X509CertificateUtils is DateTime.MinValue
                          // while the package is extracted and its certificate checked. Before the
                          // signature is verified, it becomes the package's signing time, or the
                          // current time if none is recorded.
                          X509CertificateUtils.setSigningDate(DateTime.MinValue);
                          CDA.CDAPackage package = CDA.CDAPackageUtility.Extract(filecontents, new CDA.VerifyCertificateDelegate(X509CertificateUtils.VerifyCertificate));
                          ZedLog.Log("Extract successfull. Verify attachments with signing time: " + package.SigningTime.ToString());

                          CDA.CDAPackageUtility.VerifyAttachments(package);
                          X509CertificateUtils.setSigningDate(package.SigningTime == null? DateTime.Now: package.SigningTime.Value);
                          CDA.CDAPackageUtility.VerifySignature(package, new CDA.VerifyCertificateDelegate(X509CertificateUtils.VerifyCertificate));

                          ZedLog.Log("Has verification successfull. Search for cda_root.");

                          // The same bytes are unzipped again to reach the CDA document. The match
                          // is case-insensitive through ToUpper, so folder/cda_root.xml qualifies,
                          // and only the first match is transformed.
                          var fileDetails = Compression.UnzipFile(filecontents);
                          foreach (var fileDetail in fileDetails)
                          {
                              if (fileDetail.Filename.ToUpper().EndsWith("CDA_ROOT.XML"))
                              {
                                  returnHTML = TransformXMLtoHTML(fileDetail.FileData, pcehrViewCriteria);
                                  break;
                              }
                          }

                          PcehrCommon.logSoap(proxy.SoapMessages, "GetPcehrView", true);
                          ZedLog.Log("GetPcehrView  - Result:\r\n----------\r\n" + result.SerializeToXml().OuterXml + "\r\n----------");

                          extResponse.response = returnHTML;
                      }
                      else // download
                      {
                          // Other views skip the signature checks and the transformation, and
                          // their bytes are decoded with Encoding.Default.
                          extResponse.response = System.Text.Encoding.Default.GetString(result.view.data);
                      }
                  }
            

            catch (PcehrException ex)
            {
                // The code and message are copied onto a fresh PcehrException and rethrown, so
                // extResponse is not returned on this path.
                extResponse.errorCode = ex.Code;
                extResponse.errorMessage = ex.Message;
                throw new PcehrException(extResponse.errorCode.ToString(), extResponse.errorMessage);
            }
            catch (FaultException<GetView.StandardErrorType> ex1)
            {
                ZedLog.Log("GetPcehrView End Error - FaultException");
                PcehrCommon.logSoap(proxy.SoapMessages, "GetPcehrView", true);
                ZedLog.LogError(ex1, "GetPcehrView " + ex1.Code + " " + ex1.Message);
                // The caller receives the fault detail's code and message, not the fault's own
                // Code and Message logged above.
                extResponse.errorCode = ex1.Detail.errorCode.ToString();
                extResponse.errorMessage = ex1.Detail.message;
                throw new PcehrException(ex1.Detail.errorCode.ToString(), ex1.Detail.message);
            }
            catch (Exception ex1)
            {
                // Any other failure is not rethrown. Its message goes into
                // extResponse.errorMessage, and the method returns normally with response left
                // unset, since response is assigned only as the last step of each branch.
                ZedLog.Log("Exception in GetPcehrView: " + ex1.Message + ", " + ex1);
                extResponse.errorMessage = ex1.Message;
            }
            finally
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= clientPCEHRCallback;
            }
            return extResponse;
        }

        private class Utf8StringWriter : StringWriter
        {
            /// <summary>
            /// A StringWriter reports UTF-16 by default. Overriding Encoding changes what the
            /// writer reports, which the transform reads to choose the encoding it declares in the
            /// output.
            /// </summary>
            public override Encoding Encoding
            {
                get
                {
                    return Encoding.UTF8;
                }
            }
        }
    }
}
