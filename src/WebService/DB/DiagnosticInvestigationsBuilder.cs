/*
 * Builds the diagnostic-investigations section of a CDA document for the eReferral or Event
 * Summary model from caller-supplied report parameters. CreateDiagnosticInvestigations is the
 * entry point. It sorts the parameters by their numeric DiagnosticType into pathology, imaging and
 * other reports, turns each group into library result objects, and adds requested services loaded
 * through the database layer. Pathology and other report text is decoded from HTML into CDA
 * narrative content, and PDF attachments are written to temporary files whose paths go into the
 * CDA external data. Every saved file is tracked in TempDirectories so that Dispose can clear its
 * Keep flag, and CreateDiagnosticInvestigations calls Dispose itself before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Nehta.VendorLibrary.CDA.Common;
using Renmera;
using Renmera.Common;
using System.Text.RegularExpressions;
using Nehta.HL7.CDA;
using Nehta.HL7.CDA.CDA.Organizer;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using Nehta.VendorLibrary.CDA.SCSModel.Common.Entities;
using Nehta.VendorLibrary.CDA.SCSModel.Common.ValidationErrors;
using RenleRio.Messaging.HL7;
using ClinicalDocument = Nehta.VendorLibrary.CDA.SCSModel.ClinicalDocument;
using HealthcareFacility = Nehta.VendorLibrary.CDA.SCSModel.HealthcareFacility;
using OrganisationIdentity = Nehta.VendorLibrary.CDA.SCSModel.Common.Identities.OrganisationIdentity;
using System.IO;
using Nehta.VendorLibrary.CDA.Common.Entities;
using Nehta.Xsp;

namespace RenleRio.WebService.DB
{
    class DiagnosticInvestigationsBuilder
    {
        /// <summary>
        /// Holds every TemporaryFile created by SaveBlobToFile during this builder's life. Entries
        /// are never removed, so each Dispose call walks all of them again.
        /// </summary>
        List<TemporaryFile> TempDirectories { get; set; }
        public DiagnosticInvestigationsBuilder()
        {
            TempDirectories = new List<TemporaryFile>();
        }
        /// <summary>
        /// Runs the same Keep reset as Dispose when the builder is collected, so files are also
        /// released for a builder whose Dispose was never called.
        /// </summary>
        ~DiagnosticInvestigationsBuilder()
        {
            Dispose();
        }
        /// <summary>
        /// Clears Keep on each tracked file. A failure on one file is swallowed so the remaining
        /// files are still processed. The list is not emptied.
        /// </summary>
        public void Dispose()
        {
            foreach (TemporaryFile file in TempDirectories)
            {
                try
                {
                    file.Keep = false; //Will be automatically deleted once all file handles are closed
                }
                catch
                {
                    //Not a lot we can do if this fails
                }
            }
        }
        /// <summary>
        /// Writes blob to a new TemporaryFile built from fileName and returns its path, which
        /// becomes ExternalData.Path. Keep is set before the write so the file persists until
        /// Dispose resets it. The file is added to TempDirectories before writing, so Dispose still
        /// reaches it if the write throws.
        /// </summary>
        private string SaveBlobToFile(byte[] blob, string fileName)
        {
            var file = new TemporaryFile(fileName);
            file.Keep = true;
            var path = file.Path;
            TempDirectories.Add(file);

            // File.Create replaces any existing file at the path, and 32767 is the buffer size in
            // bytes.
            System.IO.FileStream _FileStream =
               System.IO.File.Create(path, 32767, System.IO.FileOptions.None);
            // Writes a block of bytes to this stream using data from
            // a byte array.
            _FileStream.Write(blob, 0, blob.Length);

            // close file stream
            _FileStream.Close();
            return path;
        }
        /// <summary>
        /// Parses the id string into ints with IntArrayFromString and lets the database layer build
        /// the requested services for the given model.
        /// </summary>
        static List<RequestedService> CreateRequestedService(ClinicalWebServiceDatebaseAccess db, string RequestedServiceIds, ModelType Model)
        {

            return db.CreateDiagnosticInvestigationsRequests(Renmera.Common.Utils.IntArrayFromString(RequestedServiceIds), Model);

        }
        /// <summary>
        /// Builds all three result groups first, then creates the section only when at least one
        /// group is non-empty or requested service ids are present; otherwise it returns null.
        /// Example: two pathology params and no ids give a section with two pathology results, null
        /// imaging and other lists, and whatever requested services the database returns for an
        /// empty id string.
        /// </summary>
        public IDiagnosticInvestigations CreateDiagnosticInvestigations(ClinicalWebServiceDatebaseAccess db, IDiagnosticInvestigationsPrams DiagnosticParams, ModelType Model)
        {
            IDiagnosticInvestigations _DiangosticInvestigations = null;
            var PatholigyResults = CreatePathologyResult( DiagnosticParams, Model);
            var ImagingExaminationResults = CreateImagingExaminationResult(DiagnosticParams, Model);
            var OtherExaminationResults = CreateOtherResult(DiagnosticParams, Model);

            // GetRequestedServiceIds may return null, and the ?? turns that into a zero-length
            // string so the last test is simply false.
            if ((PatholigyResults != null && PatholigyResults.Count() != 0) ||
                (ImagingExaminationResults != null && ImagingExaminationResults.Count() != 0) ||
                (ImagingExaminationResults != null && ImagingExaminationResults.Count() != 0) ||
                (OtherExaminationResults != null && OtherExaminationResults.Count() != 0) ||
                (DiagnosticParams.GetRequestedServiceIds() ?? "").Length>0)
            {
                // Both supported models use the same factory, and any other ModelType throws here.
                switch (Model)
                {
                    case ModelType.EReferral:
                        _DiangosticInvestigations = BaseCDAModel.CreateDiagnosticInvestigations();
                        break;
                    case ModelType.EventSummary:
                        _DiangosticInvestigations = BaseCDAModel.CreateDiagnosticInvestigations();
                        break;
                    default:
                        throw new Exception("Unkown model type for Diagnostic Investigations");
                }
            

            
                // A group with no matching params arrives here as null rather than as an empty
                // list.
                _DiangosticInvestigations.PathologyTestResult = PatholigyResults;
                _DiangosticInvestigations.ImagingExaminationResult = ImagingExaminationResults;
                _DiangosticInvestigations.OtherTestResult = OtherExaminationResults;
                _DiangosticInvestigations.RequestedService = CreateRequestedService(db,DiagnosticParams.GetRequestedServiceIds(),Model);
            }

            // Runs whether or not a section was built, so Keep is cleared on every file saved by
            // this build before the caller receives the result.
            Dispose();
            return _DiangosticInvestigations;

        }



        /// <summary>
        /// Converts each param's numeric DiagnosticType with NumToEnum and compares it to the
        /// requested type. Always returns a list, possibly empty, in input order.
        /// </summary>
        private List<DiagnosticInvestigationParams> GetDiagnosticsByType(List<DiagnosticInvestigationParams> diagnosticParams, DiagnosticType diagnosticType)
        {
            var typeDirectory = new List<DiagnosticInvestigationParams>();
         
                for (int i = 0;diagnosticParams != null && i<diagnosticParams.Count();i++) // a caller may omit the list
                {
                    if (Renmera.Common.Utils.NumToEnum<DiagnosticType>(diagnosticParams[i].DiagnosticType).Equals(diagnosticType)) // If the enum of the DiagnosticType is THE SAME as the requested type
                    {
                        typeDirectory.Add(diagnosticParams[i]); // Add the ENTIRE HL7 object


                    }
                }

            return typeDirectory;
        }
        /// <summary>
        /// Returns null, not an empty list, when no Imaging params exist. Unlike the pathology and
        /// other builders, the report text is stored as given in ExaminationResultRepresentation
        /// with no HTML decoding, and no attachment is saved.
        /// </summary>
        private List<IImagingExaminationResult> CreateImagingExaminationResult(IDiagnosticInvestigationsPrams DiagnosticParams, ModelType Model)
        {
            var DiagParams = GetDiagnosticsByType(DiagnosticParams.GetDiagnosticParams(), DiagnosticType.Imaging);
            if (DiagParams.Equals(null) || DiagParams.Count.Equals(0))
            {
                return null;
            }
            List<IImagingExaminationResult> _ExaminationResultList = null;
            if (DiagParams.Count() > 0)
            {
                _ExaminationResultList = new List<IImagingExaminationResult>();
            }
            for (int r = 0; r < DiagParams.Count(); r++)
            {
                var _ExaminationResult = BaseCDAModel.CreateImagingExaminationResult();
                var rx = DiagParams[r];
                DiagnosticAttachmentType attachmentType = Renmera.Common.Utils.NumToEnum<DiagnosticAttachmentType>( rx.AttachmentType);
                _ExaminationResult.ExaminationResultRepresentation = rx.NarativeCDA; 
                DateTime? reportdatetime = null;
                if (!rx.ReportDate.Equals(""))
                {
                    // Only a non-empty date string is converted. The precision chosen below
                    // depends on the raw string length, not on the parsed value.
                    reportdatetime = HL7Segment.ConvertHL7DateTimeToDateTime(rx.ReportDate);
                }
                // The length of the HL7 date string sets the precision. Eight characters or fewer
                // (for example 20240131) gives day precision, and anything longer (for example
                // 20240131143000) gives seconds. An empty or unreadable ReportDate leaves the result
                // without a date.
                if (reportdatetime.HasValue && rx.ReportDate.Length <= 8)
                {
                    _ExaminationResult.ResultDateTime = new ISO8601DateTime((DateTime)reportdatetime, ISO8601DateTime.Precision.Day, TimeZoneInfo.Local.GetUtcOffset((DateTime)reportdatetime) );
                }
                else if (reportdatetime.HasValue)
                {
                    //If the report contains a time, use seconds precision.
                    _ExaminationResult.ResultDateTime = new ISO8601DateTime((DateTime)reportdatetime, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset((DateTime)reportdatetime)   );
                }



                // The numeric status goes through GetHL7Result, so unmapped codes become Unknown.
                _ExaminationResult.ExaminationResultStatus = BaseCDAModel.CreateCodableText<ResultStatus>(GetHL7Result(rx.ReportStatus));
                _ExaminationResult.ExaminationResultName = BaseCDAModel.CreateCodableText(rx.ReportName);
                

               _ExaminationResultList.Add(_ExaminationResult);
            }
            return _ExaminationResultList;
        }
        /// <summary>
        /// Returns null for blank input, and CreatePathologyResult relies on that null to choose
        /// the PDF attachment. Otherwise it decodes a fixed set of entities, splits the text at BR
        /// tags and makes one content element per piece, each ending with a br. Example: "Hb
        /// low&lt;BR&gt;&lt;b&gt;&lt;font color=#FF0000&gt;K high&lt;/font&gt;&lt;/b&gt;" yields a
        /// plain "Hb low" element and a "K high" element styled Bold xFgColourFF0000.
        /// </summary>
        private StrucDocText HTML2Narrative(string HTML)
        {
            if (HTML.Trim().Equals(""))
            {
                return null;
            }
            //Need to decode HTML characters
            Regex ex = new Regex("&nbsp;", RegexOptions.IgnoreCase);
            // &amp; is decoded last, so text such as &amp;nbsp; or &amp;lt; becomes the literal
            // "&nbsp;" or "&lt;" and is not decoded twice.
            HTML = ex.Replace(HTML, " ");
            ex = new Regex("&gt;", RegexOptions.IgnoreCase);
            HTML = ex.Replace(HTML, ">");
            ex = new Regex("&lt;", RegexOptions.IgnoreCase);
            HTML = ex.Replace(HTML, "<");
            //Add to this list as required; but this is good enough for current requirement.
            HTML = HTML.Replace("&#34;", "\"");
            HTML = HTML.Replace("&#39;", "'");
            HTML = HTML.Replace("&#96;", "`");
            HTML = HTML.Replace("&#33;", "!");
            HTML = HTML.Replace("&#64;", "@");
            HTML = HTML.Replace("&#36;", "$");
            HTML = HTML.Replace("&#37;", "%");
            HTML = HTML.Replace("&#40;", "(");
            HTML = HTML.Replace("&#41;", ")");
            HTML = HTML.Replace("&#61;", "=");
            HTML = HTML.Replace("&#43;", "+");
            HTML = HTML.Replace("&#123;", "{");
            HTML = HTML.Replace("&#125;", "}");
            HTML = HTML.Replace("&#91;", "[");
            HTML = HTML.Replace("&#93;", "]");
            ex = new Regex("&amp;", RegexOptions.IgnoreCase);
            HTML = ex.Replace(HTML, "&");

            // Matches <BR>, <br/> and <BR /> in any letter case. The tags themselves are dropped,
            // and each piece between them becomes one element.
            var split = Regex.Split(HTML, @"<BR(\s+)?\/?>",RegexOptions.IgnoreCase);
            
            List<StrucDocContent> strucDocContentlist = new List<StrucDocContent>();
            for (int i = 0; i < split.Length; i++)
            {
                var Part = split[i];
                // Detection needs the closing tags after position zero, so a piece that starts
                // with them falls through to plain text. Only the exact opening tag shown is
                // stripped; other attributes or spacing stay in the text.
                if (Part.IndexOf("</font></b>", StringComparison.CurrentCultureIgnoreCase) > 0)
                {//Look out for badly formed Bold and red text
                    Part = Regex.Replace(Part, "</font></b>", "", RegexOptions.IgnoreCase);
                    Part = Regex.Replace(Part, "<b><font color=#FF0000>", "", RegexOptions.IgnoreCase);
                    strucDocContentlist.Add(
                        new StrucDocContent()
                        {
                            Text =new String[] {Part} ,
                                br = new []{"" },
                                styleCode = "Bold xFgColourFF0000"
                            });
                }else if (Part.IndexOf("</FONT>", StringComparison.CurrentCultureIgnoreCase) > 0)
                {//Look out for Red text
                    Part = Regex.Replace(Part, "</FONT>", "", RegexOptions.IgnoreCase);
                    // Regex.Escape makes the asterisk literal, so only the opening tag followed by
                    // a * character is removed.
                    Part = Regex.Replace(Part, Regex.Escape("<FONT COLOR=\"#FF0000\">*"), "", RegexOptions.IgnoreCase);
                    strucDocContentlist.Add(
                        new StrucDocContent()
                        {
                            Text = new String[] { Part },
                            br = new[] { "" },
                            styleCode =  "xFgColourFF0000"
                        });
                }
                else
                {
                    // Plain pieces are used unchanged from the split, with nothing stripped.
                    strucDocContentlist.Add(
                        new StrucDocContent()
                        {
                            Text = new String[] { split[i] },
                            br = new[] { "" }

                        });
                }

            }
            // content holds the pieces in input order.
            StrucDocText _Text = new StrucDocText();
            _Text.content = strucDocContentlist.ToArray();
            return _Text;

        }
        /// <summary>
        /// Joins the first Text entry of each content element and puts CRLF before each one, so any
        /// non-empty result starts with a line break: elements "A" and "B" give "\r\nA\r\nB".
        /// Styling is dropped, and a null narrative throws ClinicalException.
        /// </summary>
        private string Narrative2PlainText(StrucDocText narrativeStruct)
        {
            string sDoc = "";
            if (narrativeStruct == null)
            {
                throw new ClinicalException("Diagnostic Investigation Result contains empty result");
            }
            for (int i = 0; i < narrativeStruct.content.Length; i++)
            {
                sDoc += "\r\n" + narrativeStruct.content[i].Text[0];
            }
            ZedLog.Log("Narrative2PlainText done:" + sDoc);
            return sDoc;
        }
        /// <summary>
        /// Returns null when no Pathology params exist. Otherwise it builds one result per param,
        /// each with exactly one specimen detail. An unknown model throws for the first item,
        /// before any attachment is saved.
        /// </summary>
        private List<PathologyTestResult> CreatePathologyResult(IDiagnosticInvestigationsPrams DiagnosticParams, ModelType Model)
        {
            var DiagParams = GetDiagnosticsByType(DiagnosticParams.GetDiagnosticParams(), DiagnosticType.Pathology);

            if (DiagParams.Equals(null) || DiagParams.Count.Equals(0))
            {
                return null;
            }

             List<PathologyTestResult> _PathologyTestResultList = null;
            if (DiagParams.Count() > 0)
            {
                _PathologyTestResultList = new List<PathologyTestResult>();
            }

            for (int r = 0; r < DiagParams.Count(); r++)
            {
                PathologyTestResult _PathologyTestResult=null;
                switch (Model)
                {
                    case ModelType.EReferral:
                        _PathologyTestResult = BaseCDAModel.CreatePathologyTestResult();
                        break;
                    case ModelType.EventSummary:
                        _PathologyTestResult = BaseCDAModel.CreatePathologyTestResult();
                        break;
                    default:
                        throw new Exception("Unkown model type for Diagnostic Investigations");
                }             
                var rx = DiagParams[r]; //Only one report within
                DiagnosticAttachmentType attachmentType = Renmera.Common.Utils.NumToEnum<DiagnosticAttachmentType>( rx.AttachmentType);
                // This is null for blank report text, and that null is what lets the PDF branch
                // below run.
                _PathologyTestResult.CustomNarrativePathologyTestResult = HTML2Narrative(rx.NarativeCDA);
                DateTime? reportdatetime = null;
                if (!rx.ReportDate.Equals(""))
                {
                    reportdatetime = HL7Segment.ConvertHL7DateTimeToDateTime(rx.ReportDate);
                }
                if (reportdatetime.HasValue && rx.ReportDate.Length <= 8)
                {
                    _PathologyTestResult.ObservationDateTime = new ISO8601DateTime((DateTime)reportdatetime, ISO8601DateTime.Precision.Day, TimeZoneInfo.Local.GetUtcOffset((DateTime)reportdatetime));
                }
                else if (reportdatetime.HasValue)
                {
                    //If the report contains a time, use seconds precision.
                    _PathologyTestResult.ObservationDateTime = new ISO8601DateTime((DateTime)reportdatetime, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset((DateTime)reportdatetime));
                }
                _PathologyTestResult.OverallTestResultStatus = BaseCDAModel.CreateCodableText<ResultStatus>(GetHL7Result(rx.ReportStatus));
                _PathologyTestResult.TestResultName = BaseCDAModel.CreateCodableText(rx.ReportName);
                // The PDF is used only when there is no narrative, the attachment type is Pdf and
                // a file name is given. A report with both text and a PDF keeps only the text.
                if (_PathologyTestResult.CustomNarrativePathologyTestResult == null && attachmentType.Equals(DiagnosticAttachmentType.Pdf) && !rx.ReportFileName.Trim().Equals(""))
                {
                    ExternalData _ExternalData =null;

                    switch (Model)
                    {
                        case ModelType.EReferral:
                            _ExternalData = BaseCDAModel.CreateExternalData();
                            break;
                        case ModelType.EventSummary:
                            _ExternalData = BaseCDAModel.CreateExternalData();
                            break;
                        default:
                            throw new Exception("Unkown model type for Diagnostic Investigations");
                    }             
                    

                    _ExternalData.ExternalDataMediaType = Nehta.VendorLibrary.CDA.Generator.Enums.MediaType.Pdf;
                    // Attachment must be valid base64. Otherwise Convert throws a FormatException
                    // and the whole build stops, with the files saved so far still tracked in
                    // TempDirectories.
                    var binaryData = Convert.FromBase64String(rx.Attachment);
                    _ExternalData.Path = SaveBlobToFile(binaryData, rx.ReportFileName);
                    _ExternalData.Caption = rx.ReportName;
                    _PathologyTestResult.TestResultRepresentation = BaseCDAModel.CreateEncapsulatedData();
                    _PathologyTestResult.TestResultRepresentation.ExternalData = _ExternalData;
                }


                SpecimenDetail _SpecimenDetail = null;
                switch (Model)
                {
                    case ModelType.EReferral:
                        _SpecimenDetail = BaseCDAModel.CreateSpecimenDetail();
                        break;
                    case ModelType.EventSummary:
                        _SpecimenDetail = BaseCDAModel.CreateSpecimenDetail();
                        break;
                    default:
                        throw new Exception("Unkown model type for Diagnostic Investigations");
                }
                // The collection time copies the observation time, so it stays null when
                // ReportDate was empty or unreadable.
                _SpecimenDetail.CollectionDateTime = _PathologyTestResult.ObservationDateTime;

                _PathologyTestResult.TestSpecimenDetail = new List<SpecimenDetail>()
                {
                    _SpecimenDetail
                };
                _PathologyTestResultList.Add(_PathologyTestResult);
            }
            return _PathologyTestResultList;
        }
        /// <summary>
        /// Maps the numeric report status to ResultStatus. Values 0 to 3 and 5 map to named
        /// members, and 4 is cast straight through as enum value 4. Any other number, negative or
        /// large, yields Unknown.
        /// </summary>
        private ResultStatus GetHL7Result(int reportstatus)
        {
            ResultStatus returnValue = ResultStatus.Unknown;
            switch (reportstatus)
            {
                case 4: //Superceded
                    returnValue = (ResultStatus)reportstatus;
                    break;
                case 5:  //cancelled
                    returnValue = ResultStatus.Cancelled;
                    break;
                case 3:  //Corrected
                    returnValue = ResultStatus.Amended;
                    break;
                case 2:  //Final
                    returnValue = ResultStatus.Final;
                    break;
                case 1:  //Preliminary
                    returnValue = ResultStatus.Preliminary;
                    break;
                case 0:  //unknow
                    returnValue = ResultStatus.Unknown;
                    break;
            }
           

            return returnValue;
        }
        /// <summary>
        /// Handles params whose type maps to DiagnosticType.Unknown, and returns null when there
        /// are none. Params of types other than Pathology, Imaging and Unknown end up in no group.
        /// </summary>
        private List<OtherTestResult> CreateOtherResult(IDiagnosticInvestigationsPrams DiagnosticParams, ModelType Model)
        {
            var DiagParams = GetDiagnosticsByType(DiagnosticParams.GetDiagnosticParams(), DiagnosticType.Unknown);
            if (DiagParams.Equals(null) || DiagParams.Count.Equals(0))
            {
                return null;
            }

            
            List<OtherTestResult> _OtherTestResultList = null;
            if (DiagParams.Count() > 0)
            {
                _OtherTestResultList = new List<OtherTestResult>();
            }

            for (int r = 0; r < DiagParams.Count(); r++)
            {
                OtherTestResult _OtherTestResult = null;
                switch (Model)
                {
                    case ModelType.EReferral:
                        _OtherTestResult = BaseCDAModel.CreateOtherTestResult();
                        break;
                    case ModelType.EventSummary:
                        _OtherTestResult = BaseCDAModel.CreateOtherTestResult();
                        break;
                    default:
                        throw new Exception("Unkown model type for Diagnostic Investigations");
                }


                var rx = DiagParams[r]; //Only one report within
                DiagnosticAttachmentType attachmentType = Renmera.Common.Utils.NumToEnum<DiagnosticAttachmentType>(rx.AttachmentType);
                // The status line is appended before conversion, so CustomNarrative is never null
                // here, even for an empty report; the PDF check below looks at the report text itself.
                _OtherTestResult.CustomNarrative = HTML2Narrative(rx.NarativeCDA+"<BR>Report status: "+ GetHL7Result( rx.ReportStatus).ToString());
                DateTime? reportdatetime = null;
                if (!rx.ReportDate.Equals(""))
                {
                    reportdatetime = HL7Segment.ConvertHL7DateTimeToDateTime(rx.ReportDate);
                }
                // Six characters or fewer (for example 202401) gives month precision. Eight gives
                // day precision, and anything longer gives seconds. Without a readable date the
                // report date stays unset.
                if (reportdatetime.HasValue && rx.ReportDate.Length <= 6)
                {//Year Month
                    _OtherTestResult.ReportDate = new ISO8601DateTime((DateTime)reportdatetime, ISO8601DateTime.Precision.Month, TimeZoneInfo.Local.GetUtcOffset((DateTime)reportdatetime) );
                }
                else if (reportdatetime.HasValue && rx.ReportDate.Length <= 8)
                {
                    _OtherTestResult.ReportDate = new ISO8601DateTime((DateTime)reportdatetime, ISO8601DateTime.Precision.Day, TimeZoneInfo.Local.GetUtcOffset((DateTime)reportdatetime)); 
                }
                else if (reportdatetime.HasValue)
                {
                    //If the report contains a time, use seconds precision.
                    _OtherTestResult.ReportDate = new ISO8601DateTime((DateTime)reportdatetime, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset((DateTime)reportdatetime));
                }
                


                // The status element is left out when the status maps to Unknown, but the
                // narrative still shows "Report status: Unknown".
                if (GetHL7Result(rx.ReportStatus) != ResultStatus.Unknown)
                {
                    _OtherTestResult.ReportStatus = BaseCDAModel.CreateCodableText<ResultStatus>(GetHL7Result(rx.ReportStatus));
                }
               
                _OtherTestResult.ReportName = BaseCDAModel.CreateCodableText(rx.ReportName);
                // ReportContent is always created. It receives either the PDF reference or the
                // plain-text narrative, never both.
                _OtherTestResult.ReportContent = BaseCDAModel.CreateEncapsulatedData();
                // ExternalData is built for every item but attached only in the PDF branch.
                ExternalData _ExternalData = null;
                switch (Model)
                {
                    case ModelType.EReferral:
                        _ExternalData = BaseCDAModel.CreateExternalData();
                        break;
                    case ModelType.EventSummary:
                        _ExternalData = BaseCDAModel.CreateExternalData();
                        break;
                    default:
                        throw new Exception("Unkown model type for Diagnostic Investigations");
                }
                // Whitespace-only text counts as missing. If any of the three conditions fails,
                // for example when no file name is given, the content falls back to plain text.
                if (string.IsNullOrWhiteSpace(rx.NarativeCDA) && attachmentType.Equals(DiagnosticAttachmentType.Pdf) && !rx.ReportFileName.Trim().Equals(""))
                {
                    _ExternalData.ExternalDataMediaType = Nehta.VendorLibrary.CDA.Generator.Enums.MediaType.Pdf;
                    var binaryData = Convert.FromBase64String(rx.Attachment);
                    _ExternalData.Path = SaveBlobToFile(binaryData, rx.ReportFileName);
                    _ExternalData.Caption = rx.ReportName;

                    _OtherTestResult.ReportContent.ExternalData = _ExternalData;

                }
                else
                {
                    // The plain text includes the appended status line, with one CRLF-prefixed
                    // line per narrative element.
                    _OtherTestResult.ReportContent.Text = Narrative2PlainText(_OtherTestResult.CustomNarrative);
                }
                _OtherTestResultList.Add(_OtherTestResult);

            }
            return _OtherTestResultList;
        }
    }
}
