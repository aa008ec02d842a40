/*
 * Builds an Event Summary clinical document as an XML string from request parameters and patient
 * data read through a database session. BuildEventSummary fills the CDA and SCS contexts and then,
 * unless only mandatory sections are requested, the event details, adverse reactions, medications,
 * diagnoses, immunisations and diagnostic investigations. Event details arrive as HTML and pass
 * through a small recursive translator: each div becomes a paragraph, and bold, italic and
 * underline tags become style codes on its text. Failures come back as an empty result with a
 * message in the out parameter rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using HtmlAgilityPack;
using Nehta.HL7.CDA;
using Nehta.VendorLibrary.CDA.CDAModel;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.Generator;
using Nehta.VendorLibrary.CDA.Generator.Enums;
using Nehta.VendorLibrary.CDA.Generator.Validation;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.Common;
using Renmera.Common;
using RenleRio.Common;
using RenleRio.WebService.DB;
using Convert = System.Convert;

namespace RenleRio.WebService
{
    public class EventSummaryBuilder : BuilderBase
    {
        /// <summary>
        /// Set from the request at the start of each build and read later in the same call, so
        /// concurrent builds on one instance would share it.
        /// </summary>
        private List<ImmunisationId> _immunisationIds;

        
        /// <summary>
        /// Only text inside div elements reaches the narrative; for example "&lt;div&gt;Hi
        /// &lt;b&gt;there&lt;/b&gt;&lt;/div&gt;" gives one paragraph with plain "Hi " and "there"
        /// styled Bold, while text outside any div is dropped.
        /// </summary>
        private StrucDocText HTML2Narrative(string html)
        {
            HtmlDocument doc = new HtmlDocument();
            List<StrucDocParagraph> paragraphs = new List<StrucDocParagraph>();
            doc.LoadHtml(html);
            TranslateParagraphs(doc.DocumentNode, paragraphs);
            return new StrucDocText { paragraph = paragraphs.ToArray() };
        }

        /// <summary>
        /// Walks the tree until it meets a div, which ends the search: everything below that div,
        /// including nested divs, is flattened into that one paragraph.
        /// </summary>
        private void TranslateParagraphs(HtmlNode htmlNode, List<StrucDocParagraph> paragraphs)
        {
            if (htmlNode.NodeType == HtmlNodeType.Element && htmlNode.Name.ToLower() == "div")
            {
                List<StrucDocContent> content = new List<StrucDocContent>();
                foreach (HtmlNode child in htmlNode.ChildNodes)
                {
                    TranslateContent(child, "", content);
                }
                paragraphs.Add(new StrucDocParagraph { content = content.ToArray() });
            }
            else if (htmlNode.NodeType == HtmlNodeType.Element || htmlNode.NodeType == HtmlNodeType.Document)
            {
                foreach (HtmlNode child in htmlNode.ChildNodes)
                {
                    TranslateParagraphs(child, paragraphs);
                }
            }
        }

        /// <summary>
        /// Carries the accumulated style code down the tree, so each text node gets the styles of
        /// all its enclosing b, i and u elements.
        /// </summary>
        private void TranslateContent(HtmlNode htmlNode, string styleCode, List<StrucDocContent> content)
        {
            switch (htmlNode.NodeType)
            {
                case HtmlNodeType.Element:
                    foreach (HtmlNode child in htmlNode.ChildNodes)
                    {
                        // The style depends only on this element, so it is the same on every pass;
                        // after the first child it is already in styleCode and is not added again.
                        string newStyleCode = TranslateStyle(htmlNode);
                        // The substring test keeps nested tags from repeating a style, e.g.
                        // <b><i><b>x</b></i></b> gives x the style "Bold Italic", not "Bold Italic
                        // Bold".
                        if (!string.IsNullOrEmpty(newStyleCode) && styleCode.IndexOf(newStyleCode) == -1)
                        {
                            if (!string.IsNullOrEmpty(styleCode))
                            {
                                styleCode = styleCode + " ";
                            }

                            styleCode = styleCode + newStyleCode;
                        }

                        TranslateContent(child, styleCode, content);
                    }
                    break;
                case HtmlNodeType.Comment:
                    break;
                case HtmlNodeType.Text:
                    // Only the &nbsp; entity is replaced with a space; the rest of the text is
                    // kept as read from the HTML.
                    string[] text = { ((HtmlTextNode)htmlNode).Text.Replace("&nbsp;", " ") };

                    // A blank text node with no earlier text to join, such as leading whitespace,
                    // is still added as an item of its own.
                    if (string.IsNullOrWhiteSpace(text.First()) && content.Any() && content.Last().Text != null)
                    {
                        // The AU realm does not allow leading or trailing blank text or paragraphs
                        // Append blank text to the end of the previous text
                        content.Last().Text = content.Last().Text.Concat(text).ToArray();
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(styleCode))
                        { 
                            // Just plain text, no markup 
                            content.Add(new StrucDocContent { Text = text });
                        }
                        else
                        {
                            // Mark the text up according to the HTML
                            content.Add(new StrucDocContent { Text = text, styleCode = styleCode });
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Any other element, including div, span or p, adds no style, though its text is still
        /// translated.
        /// </summary>
        private string TranslateStyle(HtmlNode htmlNode)
        {
            // XSpec 219
            // "Each paragraph may have supporting markup in the form of the elements bold, italic, and underline."
            // These element names are the same as used in the HTML
            switch (htmlNode.Name)
            {
                case "b":
                    return "Bold";
                case "i":
                    return "Italic";
                case "u":
                    return "Underline";
                default:
                    return null;
            }
        }


        /// <summary>
        /// Returns the generated document XML on success; on any failure it returns an empty string
        /// and sets errorMessage, so callers check the string rather than catching exceptions.
        /// </summary>
        public string BuildEventSummary(CommonCdaParams commonParam, EventSummaryParams esParam, out string errorMessage)
        {
            if (commonParam == null)
            {
                errorMessage = "Received param is null - is the WSDL/generated code up to date?";
                return string.Empty;
            }

            errorMessage = string.Empty;
            try
            {
                EventSummary eventSummary = EventSummary.CreateEventSummary();
                // The four parallel lists from the request are passed together to build the
                // immunisation id list before the database session opens.
                _immunisationIds = ImmunisationId.MakeImmunisationIds(esParam.ImmunisationIdsEncounterIDs, esParam.ImmunisationIdsImmunisationCounts, esParam.ImmunisationIdsImmunisationTypeIds, esParam.ImmunisationIdsSegmentIDs);
                eventSummary.ShowAdministrativeObservationsNarrativeAndTitle = false;
                DateTime now = DateTime.Now;
                // Creation time is local time to the second with the local UTC offset, e.g.
                // 10:15:30 at +10:00.
                eventSummary.DocumentCreationTime = new ISO8601DateTime(now, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(now));
                // All database reads happen inside this block; the connection is disposed before
                // the document is generated below.
                using (ClinicalWebServiceDatebaseAccess db = new ClinicalWebServiceDatebaseAccess(commonParam.ServerPort))
                {
                    // Runs first, ahead of the custodian, legal authenticator and author built
                    // below from inherited members.
                    PopulateCdaCommon(db, esParam.ClinicCode, esParam.DoctorCode, esParam.DoctorOccupation, commonParam.mandatorySectionsOnly);
                    ICDAContextEventSummary CDAContext = EventSummary.CreateCDAContext();
                    // Each build gets a fresh document id, while the set id comes from the caller
                    // so that versions of one document share it.
                    CDAContext.DocumentId = BaseCDAModel.CreateIdentifier(BaseCDAModel.CreateGuid(), null);
                    CDAContext.SetId = BaseCDAModel.CreateIdentifier(commonParam.DocumentSetId, null);
                    // A version of zero or less becomes "1"; for example, 3 stays "3".
                    CDAContext.Version = (commonParam.VersionNumber > 0) ? commonParam.VersionNumber.ToString() : "1";
                    CDAContext.Custodian = CreateCustodian(commonParam.mandatorySectionsOnly);
                    CDAContext.LegalAuthenticator = SourceHealthProfessional.CreateLegalAuthenticator(commonParam.mandatorySectionsOnly);
                    eventSummary.CDAContext = CDAContext;
                    eventSummary.SCSContext = EventSummary.CreateSCSContext();
                    eventSummary.SCSContext.Author = SourceHealthProfessional.CreateAuthor(commonParam.mandatorySectionsOnly);
                    eventSummary.SCSContext.SubjectOfCare = BaseCDAModel.CreateSubjectOfCare();
                    eventSummary.SCSContext.SubjectOfCare.Participant = BaseCDAModel.CreateParticipantForSubjectOfCare();
                    db.PopulateSubjectOfCareDetails(commonParam.PatientId, eventSummary.SCSContext.SubjectOfCare.Participant, commonParam.mandatorySectionsOnly);
                    eventSummary.SCSContext.EncounterPeriod = db.CreateEncounterPeriod(esParam.EncounterId);
                    eventSummary.SCSContent = EventSummary.CreateSCSContent();
                    if (!commonParam.mandatorySectionsOnly)
                    {
                        // Event details are added only when the HTML has some text once tags are
                        // removed, e.g. "<div></div>" leaves nothing and the section is omitted.
                        if (!Utils.RemoveHTMLTags(esParam.EventDetails.Trim()).Equals(""))
                        {
                            eventSummary.SCSContent.EventDetails = EventSummary.CreateEventDetails();
                            // The synopsis holds the tag-free text, while the custom narrative
                            // keeps the bold, italic and underline markup.
                            eventSummary.SCSContent.EventDetails.ClinicalSynopsisDescription = Utils.RemoveHTMLTags(esParam.EventDetails).Replace("&nbsp;", " ");
                            eventSummary.SCSContent.EventDetails.CustomNarrativeEventDetails = HTML2Narrative(esParam.EventDetails);
                        }

                        // The id and flag lists in the request are strings, converted to integer
                        // arrays for each database call.
                        eventSummary.SCSContent.AdverseReactions = db.CreateAdverseReactionsWithoutExclusions(commonParam.PatientId, Utils.IntArrayFromString(commonParam.AllergyIds));
                        eventSummary.SCSContent.Medications = db.CreateEventMedications(commonParam.PatientId, Utils.IntArrayFromString(commonParam.MedicineIds), Utils.IntArrayFromString(commonParam.MedicineClinicalIndicationIntegerFlags), Utils.IntArrayFromString(commonParam.MedicineCommentIntegerFlags), esParam.medicationParams);
                        eventSummary.SCSContent.DiagnosesIntervention = db.CreateDiagnosesIntervention(commonParam.PatientId, Utils.IntArrayFromString(commonParam.HistoryProblemIds), Utils.IntArrayFromString(commonParam.HistoryProcedureIds), Utils.IntArrayFromString(commonParam.HistoryOtherIds), Utils.IntArrayFromString(commonParam.HistoryProblemCommentIntegerFlags), Utils.IntArrayFromString(commonParam.HistoryOtherIdsCommentIntegerFlags), Utils.IntArrayFromString(commonParam.HistoryProcedureCommentIntegerFlags));
                        eventSummary.SCSContent.Immunisations = db.CreateEventSummaryImmunisations(commonParam.PatientId, this._immunisationIds);



                        // Diagnostic investigations come from a separate builder that uses the
                        // same open session and request parameters.
                        DiagnosticInvestigationsBuilder diBuilder = new DiagnosticInvestigationsBuilder();
                        eventSummary.SCSContent.DiagnosticInvestigations = diBuilder.CreateDiagnosticInvestigations(db, esParam,
                            ModelType.EventSummary);
                    }
                }

                try
                {
                    // Procedures without a date are collected before generation so they are
                    // reported together; e.g. procedures 0 and 2 missing dates give two messages
                    // naming [0] and [2].
                    if ((eventSummary.SCSContent.DiagnosesIntervention != null &&
                        eventSummary.SCSContent.DiagnosesIntervention.Procedures != null))
                    {
                        List<ValidationMessage> vmList = new List<ValidationMessage>();

                        for (int i = 0; i < eventSummary.SCSContent.DiagnosesIntervention.Procedures.Count; i++)
                        {
                            if (eventSummary.SCSContent.DiagnosesIntervention.Procedures[i].ProcedureDateTime == null)
                            {
                                ValidationMessage vm = new ValidationMessage();
                                vm.Message = "eventSummary.SCSContent.MedicalHistory.Procedures[" + i + "].ProcedureDateTime - Argument is required\r\n";
                                vmList.Add(vm);
                            }
                        }

                        if (vmList.Count > 0)
                        {
                            throw new ValidationException(vmList);
                        }
                    }

                    XmlDocument xml = CDAGenerator.GenerateEventSummary(eventSummary);
                    return xml.OuterXml;
                }
                catch (ValidationException ve)
                {
                    // Validation messages are joined into errorMessage and logged, then the method
                    // falls through to return an empty string.
                    errorMessage = ve.GetMessagesString();
                    ZedLog.Log(LogCategory.Error, errorMessage);
                }
            }
            catch (ClinicalException ce)
            {
                // Clinical exceptions return the innermost exception's message to the caller but
                // log the outer message.
                errorMessage = ce.GetBaseException().Message;
                ZedLog.LogError(ce.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is returned in full, including its stack trace, and is not
                // logged here.
                errorMessage = ex.ToString();
            }

            return string.Empty;
        }
    }
}
