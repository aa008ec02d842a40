// Stand-in for the NEHTA CDA vendor library (which no registry serves): the CDA generator, written from how the
// service calls it. It checks that the parts every document needs are there (throwing ValidationException) and
// writes an HL7 CDA R2 document: the header (document id, title, patient, author, custodian, recipients, legal
// authenticator, encounter) and one section with a narrative <text> per content part of the model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Nehta.HL7.CDA;
using Nehta.VendorLibrary.CDA.CDAModel;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.Model;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using Nehta.VendorLibrary.Common;

namespace Nehta.VendorLibrary.CDA.Generator
{
    /// <summary>
    /// The NEHTA library's generators write coded clinical entries and template ids along with each
    /// section's narrative. This stub writes only a header and one narrative list per content part,
    /// so any consumer that reads structured entries from these documents finds none.
    /// </summary>
    public static class CDAGenerator
    {
        public static XmlDocument GenerateSharedHealthSummary(SharedHealthSummary document)
        {
            var w = Start(document, "sharedHealthSummary", "60591-5", "Shared Health Summary");
            var c = document.SCSContent;
            if (c != null)
            {
                w.Section("Adverse Reactions", Reactions(c.AdverseReactions?.AdverseSubstanceReaction, c.AdverseReactions?.ExclusionStatement));
                w.Section("Medications", Medications(c.Medications?.Medications, c.Medications?.ExclusionStatement));
                w.Section("Medical History", History(c.MedicalHistory));
                w.Section("Immunisations", Immunisations(c.Immunisations?.AdministeredImmunisation, c.Immunisations?.ExclusionStatement));
            }
            return w.Doc;
        }

        public static XmlDocument GenerateEventSummary(EventSummary document)
        {
            var w = Start(document, "eventSummary", "34133-9", "Event Summary");
            var c = document.SCSContent;
            if (c != null)
            {
                if (c.EventDetails != null)
                    w.Section("Event Details", new List<Item> { new Item { Narrative = c.EventDetails.CustomNarrativeEventDetails, Text = c.EventDetails.CustomNarrativeEventDetails == null ? c.EventDetails.ClinicalSynopsisDescription : null } });
                w.Section("Adverse Reactions", Reactions(c.AdverseReactions?.AdverseSubstanceReaction, null));
                w.Section("Medications", Medications(c.Medications, null));
                var di = c.DiagnosesIntervention;
                if (di != null)
                    w.Section("Diagnoses/Interventions", Problems(di.ProblemDiagnosis, null).Concat(Procedures(di.Procedures, null)).Concat(HistoryItems(di.UncategorisedMedicalHistoryItem)).ToList());
                w.Section("Immunisations", Immunisations(c.Immunisations, null));
                w.Section("Diagnostic Investigations", Investigations(c.DiagnosticInvestigations));
            }
            return w.Doc;
        }

        public static XmlDocument GenerateEReferral(EReferral document)
        {
            var w = Start(document, "eReferral", "57133-1", "e-Referral");
            var c = document.SCSContent;
            if (c != null)
            {
                var detail = new List<Item> { new Item { Text = "Referral reason: " + c.ReferralReason } };
                if (c.ReferralDateTime != null) detail.Add(new Item { Text = "Referral date: " + Show(c.ReferralDateTime) });
                if (c.ValidityDuration != null) detail.Add(new Item { Text = "Validity duration: " + Show(c.ValidityDuration) });
                if (c.Referee?.Participant?.Person != null) detail.Add(new Item { Text = "Referee: " + Show(c.Referee.Participant.Person) });
                if (c.UsualGP?.Participant?.Person != null) detail.Add(new Item { Text = "Usual GP: " + Show(c.UsualGP.Participant.Person) });
                w.Section("Referral Detail", detail);
                w.Section("Adverse Reactions", Reactions(c.AdverseReactions?.AdverseSubstanceReaction, c.AdverseReactions?.ExclusionStatement));
                w.Section("Medications", Medications(c.Medications?.MedicationsList, c.Medications?.ExclusionStatement));
                w.Section("Medical History", History(c.MedicalHistory));
                w.Section("Diagnostic Investigations", Investigations(c.DiagnosticInvestigations));
            }
            return w.Doc;
        }

        #region header

        private static CdaWriter Start(CdaDocument document, string name, string loinc, string title)
        {
            if (document == null) throw new ArgumentNullException(name);
            Validate(document, name);
            var ctx = document.Context;
            var w = new CdaWriter();
            var root = w.Doc.AppendChild(w.Doc.CreateElement("ClinicalDocument", CdaWriter.Ns));
            w.El(root, "realmCode", "code", "AU");
            w.El(root, "typeId", "root", "2.16.840.1.113883.1.3", "extension", "POCD_HD000040");
            w.Id(root, ctx.DocumentId);
            w.El(root, "code", "code", loinc, "codeSystem", "2.16.840.1.113883.6.1", "codeSystemName", "LOINC", "displayName", title);
            w.Text(root, "title", title);
            w.El(root, "effectiveTime", "value", (document.DocumentCreationTime ?? new ISO8601DateTime(DateTime.Now, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now))).ToString());
            w.El(root, "confidentialityCode", "nullFlavor", "NA");
            w.El(root, "languageCode", "code", "en-AU");
            if (ctx.SetId != null) w.El(root, "setId", "root", ctx.SetId.Root, "extension", ctx.SetId.Extension);
            if (ctx.Version != null) w.El(root, "versionNumber", "value", ctx.Version);

            // patient
            var subject = document.SCSContext.SubjectOfCare.Participant;
            var patientRole = w.El(w.El(root, "recordTarget"), "patientRole");
            if (subject.Person?.Identifiers == null || subject.Person.Identifiers.Count == 0) w.El(patientRole, "id", "nullFlavor", "NI");
            foreach (var id in subject.Person?.Identifiers ?? new List<Identifier>()) w.Id(patientRole, id);
            w.Addresses(patientRole, subject.Addresses);
            w.Telecoms(patientRole, subject.ElectronicCommunicationDetails);
            var patient = w.El(patientRole, "patient");
            if (subject.Person != null)
            {
                w.Names(patient, subject.Person.PersonNames);
                if (subject.Person.Gender.HasValue)
                    w.El(patient, "administrativeGenderCode", "code", subject.Person.Gender == Gender.Male ? "M" : subject.Person.Gender == Gender.Female ? "F" : "UN", "codeSystem", "2.16.840.1.113883.5.1", "displayName", subject.Person.Gender.ToString());
                if (subject.Person.DateOfBirth != null) w.El(patient, "birthTime", "value", subject.Person.DateOfBirth.ToString());
            }

            // author
            var author = document.SCSContext.Author;
            var authorEl = w.El(root, "author");
            w.El(authorEl, "time", "value", author.AuthorParticipationPeriodOrDateTimeAuthored?.ToString(), "nullFlavor", author.AuthorParticipationPeriodOrDateTimeAuthored == null ? "NI" : null);
            w.Entity(authorEl, "assignedAuthor", "assignedPerson", author.Participant?.Person, author.Role, author.Participant?.Addresses, author.Participant?.ElectronicCommunicationDetails);

            // custodian
            var custodian = ctx.Custodian?.Participant;
            if (custodian != null)
            {
                var org = w.El(w.El(w.El(root, "custodian"), "assignedCustodian"), "representedCustodianOrganization");
                w.Organisation(org, custodian.Organisation, false);
                if (custodian.ElectronicCommunicationDetail != null) w.Telecoms(org, new List<ElectronicCommunicationDetail> { custodian.ElectronicCommunicationDetail });
            }

            // information recipients (eReferral)
            foreach (var recipient in (ctx as ICDAContextEReferral)?.InformationRecipients ?? new List<IParticipationInformationRecipient>())
            {
                var p = recipient?.Participant;
                if (p == null) continue;
                var intended = w.El(w.El(root, "informationRecipient", "typeCode", p.RecipientType == RecipientType.Secondary ? "TRC" : "PRCP"), "intendedRecipient");
                foreach (var id in p.Person?.Identifiers ?? new List<Identifier>()) w.Id(intended, id);
                w.Addresses(intended, p.Addresses);
                w.Telecoms(intended, p.ElectronicCommunicationDetails);
                if (p.Person?.PersonNames != null) w.Names(w.El(intended, "informationRecipient"), p.Person.PersonNames);
                if (p.Organisation != null) w.Organisation(w.El(intended, "receivedOrganization"), p.Organisation, false);
            }

            // legal authenticator
            var legal = ctx.LegalAuthenticator?.Participant;
            if (legal != null)
            {
                var la = w.El(root, "legalAuthenticator");
                w.El(la, "time", "value", legal.DateTimeAuthenticated?.ToString(), "nullFlavor", legal.DateTimeAuthenticated == null ? "NI" : null);
                w.El(la, "signatureCode", "code", "S");
                var entity = w.Entity(la, "assignedEntity", "assignedPerson", legal.Person, null, legal.Addresses, legal.ElectronicCommunicationDetails);
                if (legal.Organisation != null) w.Organisation(w.El(entity, "representedOrganization"), legal.Organisation, false);
            }

            // referee and usual GP (eReferral)
            var er = (document as EReferral)?.SCSContent;
            if (er?.Referee?.Participant != null)
                w.Entity(w.El(root, "participant", "typeCode", "REFT"), "associatedEntity", "associatedPerson", er.Referee.Participant.Person, er.Referee.Role, er.Referee.Participant.Addresses, er.Referee.Participant.ElectronicCommunicationDetails).SetAttribute("classCode", "PROV");
            if (er?.UsualGP?.Participant != null)
                w.Entity(w.El(root, "participant", "typeCode", "PART"), "associatedEntity", "associatedPerson", er.UsualGP.Participant.Person, er.UsualGP.Role, er.UsualGP.Participant.Addresses, er.UsualGP.Participant.ElectronicCommunicationDetails).SetAttribute("classCode", "PROV");

            // encounter (Event Summary)
            var period = document.SCSContext.EncounterPeriod;
            if (period != null) w.Interval(w.El(w.El(root, "componentOf"), "encompassingEncounter"), "effectiveTime", period);

            w.Body = w.El(w.El(root, "component"), "structuredBody");
            if (document.ShowAdministrativeObservationsNarrativeAndTitle) w.Section("Administrative Observations", Administrative(subject));
            return w;
        }

        /// <summary>The checks every document needs; all failures are reported together.</summary>
        private static void Validate(CdaDocument document, string name)
        {
            // The NEHTA library validates every field that its clinical document specifications
            // mark as required. This stub checks only the document id, the author and the subject
            // of care, so a model that passes here may still be rejected by the real library.
            var missing = new List<string>();
            if (document.Context == null) missing.Add(name + ".CDAContext");
            else if (document.Context.DocumentId == null || string.IsNullOrEmpty(document.Context.DocumentId.Root)) missing.Add(name + ".CDAContext.DocumentId");
            if (document.SCSContext == null) missing.Add(name + ".SCSContext");
            else
            {
                if (document.SCSContext.Author == null) missing.Add(name + ".SCSContext.Author");
                if (document.SCSContext.SubjectOfCare?.Participant == null) missing.Add(name + ".SCSContext.SubjectOfCare.Participant");
                else if (document.SCSContext.SubjectOfCare.Participant.Person == null) missing.Add(name + ".SCSContext.SubjectOfCare.Participant.Person");
            }
            if (missing.Count > 0)
                throw new ValidationException(missing.Select(m => new ValidationMessage { Message = m + " - Argument is required\r\n" }).ToList());
        }

        #endregion

        #region section content

        /// <summary>One list item of a section narrative: text, optional structured narrative, optional attachment link.</summary>
        private class Item
        {
            public string Text;
            public StrucDocText Narrative;
            public string Link;
        }

        private static List<Item> Statement(Statement statement)
        {
            return statement?.Value == null ? new List<Item>() : new List<Item> { new Item { Text = Words(statement.Value.ToString()) } };
        }

        private static List<Item> Reactions(List<Reaction> reactions, Statement exclusion)
        {
            var items = Statement(exclusion);
            foreach (var r in reactions ?? new List<Reaction>())
            {
                var text = Show(r.SubstanceOrAgent);
                var manifestations = r.ReactionEvent?.Manifestations?.Select(Show).Where(s => s != "").ToList();
                if (manifestations != null && manifestations.Count > 0) text += "; manifestations: " + string.Join(", ", manifestations);
                if (r.ReactionEvent?.ReactionType != null) text += "; reaction type: " + Show(r.ReactionEvent.ReactionType);
                items.Add(new Item { Text = text });
            }
            return items;
        }

        private static List<Item> Medications<T>(List<T> medications, Statement exclusion) where T : IMedicationInstruction
        {
            var items = Statement(exclusion);
            foreach (var m in medications ?? new List<T>())
            {
                var parts = new List<string> { Show(m.Medicine) };
                if (m.Directions != null) parts.Add("directions: " + (m.Directions.Text ?? Words(m.Directions.NullFlavour.ToString())));
                var med = m as IMedication;
                if (!string.IsNullOrEmpty(med?.ClinicalIndication)) parts.Add("clinical indication: " + med.ClinicalIndication);
                if (!string.IsNullOrEmpty(med?.Comment)) parts.Add("comment: " + med.Comment);
                var item = m as IMedicationItem;
                if (item?.ChangeType != null) parts.Add("change type: " + Show(item.ChangeType));
                if (item?.ChangeStatus != null) parts.Add("change status: " + Show(item.ChangeStatus));
                if (!string.IsNullOrEmpty(item?.ChangeDescription)) parts.Add("change description: " + item.ChangeDescription);
                if (item?.ChangeReason != null) parts.Add("change reason: " + (item.ChangeReason.Text ?? Words(item.ChangeReason.NullFlavour.ToString())));
                items.Add(new Item { Text = string.Join("; ", parts) });
            }
            return items;
        }

        private static List<Item> History(IMedicalHistory history)
        {
            if (history == null) return new List<Item>();
            return Problems(history.ProblemDiagnosis, history.ProblemDiagnosisExclusionStatement)
                .Concat(Procedures(history.Procedures, history.ProceduresExclusionStatement))
                .Concat(HistoryItems(history.MedicalHistoryItems)).ToList();
        }

        private static List<Item> Problems<T>(List<T> problems, Statement exclusion) where T : IProblemDiagnosisEventSummary
        {
            var items = Statement(exclusion);
            foreach (var p in problems ?? new List<T>())
            {
                var text = "Problem/diagnosis: " + Show(p.ProblemDiagnosisIdentification);
                if (p.DateOfOnset != null) text += "; onset: " + Show(p.DateOfOnset);
                var resolved = (p as IProblemDiagnosis)?.DateOfResolutionRemission;
                if (resolved != null) text += "; resolved: " + Show(resolved);
                if (!string.IsNullOrEmpty(p.Comment)) text += "; comment: " + p.Comment;
                items.Add(new Item { Text = text });
            }
            return items;
        }

        private static List<Item> Procedures(List<Procedure> procedures, Statement exclusion)
        {
            var items = Statement(exclusion);
            foreach (var p in procedures ?? new List<Procedure>())
            {
                var text = "Procedure: " + Show(p.ProcedureName);
                if (p.ProcedureDateTime != null) text += "; date: " + Show(p.ProcedureDateTime);
                if (!string.IsNullOrEmpty(p.Comment)) text += "; comment: " + p.Comment;
                items.Add(new Item { Text = text });
            }
            return items;
        }

        private static List<Item> HistoryItems(List<IMedicalHistoryItem> historyItems)
        {
            var items = new List<Item>();
            foreach (var h in historyItems ?? new List<IMedicalHistoryItem>())
            {
                var text = h.ItemDescription;
                if (h.DateTimeInterval != null) text += "; " + Show(h.DateTimeInterval);
                if (!string.IsNullOrEmpty(h.ItemComment)) text += "; comment: " + h.ItemComment;
                items.Add(new Item { Text = text });
            }
            return items;
        }

        private static List<Item> Immunisations(List<IImmunisation> immunisations, Statement exclusion)
        {
            var items = Statement(exclusion);
            foreach (var i in immunisations ?? new List<IImmunisation>())
            {
                var text = Show(i.Medicine);
                if (i.DateTime != null) text += "; date: " + Show(i.DateTime);
                if (i.SequenceNumber > 0) text += "; sequence number: " + i.SequenceNumber.ToString(CultureInfo.InvariantCulture);
                items.Add(new Item { Text = text });
            }
            return items;
        }

        private static List<Item> Investigations(IDiagnosticInvestigations investigations)
        {
            var items = new List<Item>();
            if (investigations == null) return items;
            foreach (var p in investigations.PathologyTestResult ?? new List<PathologyTestResult>())
            {
                var text = "Pathology: " + Show(p.TestResultName);
                if (p.ObservationDateTime != null) text += "; observed: " + Show(p.ObservationDateTime);
                if (p.OverallTestResultStatus != null) text += "; status: " + Show(p.OverallTestResultStatus);
                items.Add(new Item { Text = text, Narrative = p.CustomNarrativePathologyTestResult, Link = p.TestResultRepresentation?.ExternalData?.Path });
            }
            foreach (var r in investigations.ImagingExaminationResult ?? new List<IImagingExaminationResult>())
            {
                var text = "Imaging: " + Show(r.ExaminationResultName);
                if (r.ResultDateTime != null) text += "; date: " + Show(r.ResultDateTime);
                if (r.ExaminationResultStatus != null) text += "; status: " + Show(r.ExaminationResultStatus);
                if (!string.IsNullOrEmpty(r.ExaminationResultRepresentation)) text += "; " + r.ExaminationResultRepresentation;
                items.Add(new Item { Text = text });
            }
            foreach (var o in investigations.OtherTestResult ?? new List<OtherTestResult>())
            {
                var text = "Result: " + Show(o.ReportName);
                if (o.ReportDate != null) text += "; date: " + Show(o.ReportDate);
                if (o.ReportStatus != null) text += "; status: " + Show(o.ReportStatus);
                items.Add(new Item { Text = text, Narrative = o.CustomNarrative, Link = o.ReportContent?.ExternalData?.Path });
            }
            foreach (var s in investigations.RequestedService ?? new List<RequestedService>())
            {
                var text = "Requested service: " + Show(s.RequestedServiceDescription) + "; status: " + s.ServiceBookingStatus;
                if (s.RequestedServiceDateTime != null) text += "; requested: " + Show(s.RequestedServiceDateTime);
                if (s.ServiceScheduled != null) text += "; scheduled: " + Show(s.ServiceScheduled);
                items.Add(new Item { Text = text });
            }
            return items;
        }

        private static List<Item> Administrative(ISubjectOfCare subject)
        {
            var items = new List<Item>();
            var person = subject.Person;
            if (person?.DateOfBirth != null) items.Add(new Item { Text = "Date of birth: " + Show(person.DateOfBirth) + (person.DateOfBirthCalculatedFromAge ? " (calculated from age)" : "") });
            if (person?.Gender != null) items.Add(new Item { Text = "Sex: " + person.Gender });
            if (person?.IndigenousStatus != null) items.Add(new Item { Text = "Indigenous status: " + Words(person.IndigenousStatus.ToString()) });
            foreach (var e in subject.Entitlements ?? new List<Entitlement>())
                items.Add(new Item { Text = "Entitlement: " + e.Type + " " + e.Id?.AssigningAuthorityName + " " + e.Id?.Extension + (e.ValidityDuration != null ? "; " + Show(e.ValidityDuration) : "") });
            return items;
        }

        #endregion

        #region display text

        private static string Show(ICodableText c)
        {
            if (c == null) return "";
            return new[] { c.DisplayName, c.OriginalText, c.Code }.FirstOrDefault(s => !string.IsNullOrEmpty(s)) ?? (c.NullFlavour.HasValue ? Words(c.NullFlavour.ToString()) : "");
        }

        private static string Show(ISO8601DateTime t)
        {
            string[] formats = { "yyyy", "MM/yyyy", "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss" };
            return t.DateTime.ToString(formats[(int)t.PrecisionIndicator], CultureInfo.InvariantCulture);
        }

        private static string Show(CdaInterval i)
        {
            return (i.Low != null ? "from " + Show(i.Low) : "") + (i.Low != null && i.High != null ? " " : "") + (i.High != null ? "to " + Show(i.High) : "");
        }

        private static string Show(IPersonWithOrganisation p)
        {
            var name = p.PersonNames?.FirstOrDefault(n => n != null);
            var text = name == null ? "" : string.Join(" ", (name.Titles ?? new List<string>()).Concat(name.GivenNames ?? new List<string>()).Concat(new[] { name.FamilyName }).Where(s => !string.IsNullOrEmpty(s)));
            return p.Organisation?.Name != null ? text + " (" + p.Organisation.Name + ")" : text;
        }

        /// <summary>"NoneKnown" gives "None known".</summary>
        private static string Words(string name)
        {
            var words = Regex.Replace(name ?? "", "(?<=[a-z])(?=[A-Z])", " ").ToLowerInvariant();
            return words.Length == 0 ? words : char.ToUpperInvariant(words[0]) + words.Substring(1);
        }

        #endregion

        /// <summary>Writes the elements of one CDA document.</summary>
        private class CdaWriter
        {
            public const string Ns = "urn:hl7-org:v3";
            public readonly XmlDocument Doc = new XmlDocument();
            public XmlElement Body;

            /// <summary>A child element with attributes given as name/value pairs; null values are left out.</summary>
            public XmlElement El(XmlNode parent, string name, params string[] attributes)
            {
                var e = Doc.CreateElement(name, Ns);
                for (int i = 0; i + 1 < attributes.Length; i += 2)
                    if (attributes[i + 1] != null) e.SetAttribute(attributes[i], Clean(attributes[i + 1]));
                parent.AppendChild(e);
                return e;
            }

            public XmlElement Text(XmlNode parent, string name, string text)
            {
                var e = El(parent, name);
                e.InnerText = Clean(text ?? "");
                return e;
            }

            /// <summary>Drops the control characters XML cannot hold (database text may carry them).</summary>
            private static string Clean(string text)
            {
                return Regex.Replace(text, "[\\x00-\\x08\\x0B\\x0C\\x0E-\\x1F]", "");
            }

            public void Id(XmlNode parent, Identifier id)
            {
                if (id != null) El(parent, "id", "root", id.Root, "extension", id.Extension, "assigningAuthorityName", id.AssigningAuthorityName);
            }

            public void Interval(XmlNode parent, string name, CdaInterval interval)
            {
                var e = El(parent, name);
                if (interval.Low != null) El(e, "low", "value", interval.Low.ToString());
                if (interval.High != null) El(e, "high", "value", interval.High.ToString());
            }

            public void Code(XmlNode parent, string name, ICodableText c)
            {
                if (c == null) return;
                var e = El(parent, name, "code", c.Code, "codeSystem", c.CodeSystem, "codeSystemName", c.CodeSystemName, "codeSystemVersion", c.CodeSystemVersion, "displayName", c.DisplayName,
                    "nullFlavor", c.Code == null ? (c.NullFlavour == NullFlavour.NotApplicable ? "NA" : c.NullFlavour == NullFlavour.Unknown ? "UNK" : "NI") : null);
                if (c.OriginalText != null) Text(e, "originalText", c.OriginalText);
                foreach (var t in c.Translations ?? new List<ICodableTranslation>())
                    El(e, "translation", "code", t.Code, "codeSystem", t.CodeSystem, "codeSystemName", t.CodeSystemName, "codeSystemVersion", t.CodeSystemVersion, "displayName", t.DisplayName);
            }

            public void Names(XmlNode parent, List<IPersonName> names)
            {
                foreach (var n in names ?? new List<IPersonName>())
                {
                    if (n == null) continue;
                    var e = El(parent, "name", "use", n.NameUsages != null && n.NameUsages.Contains(NameUsage.NameOfPractising) ? "P" : "L");
                    foreach (var t in n.Titles ?? new List<string>()) Text(e, "prefix", t);
                    foreach (var g in n.GivenNames ?? new List<string>()) Text(e, "given", g);
                    if (n.FamilyName != null) Text(e, "family", n.FamilyName);
                }
            }

            public void Addresses(XmlNode parent, List<IAddress> addresses)
            {
                foreach (var a in addresses ?? new List<IAddress>())
                {
                    if (a == null) continue;
                    var au = a.AustralianAddress;
                    bool empty = au == null || ((au.UnstructuredAddressLines == null || au.UnstructuredAddressLines.Count == 0) && au.SuburbTownLocality == null && au.PostCode == null && au.State == null);
                    var e = El(parent, "addr", "use", a.AddressPurpose == AddressPurpose.H ? "H" : a.AddressPurpose == AddressPurpose.B ? "WP" : null,
                        "nullFlavor", empty && a.AddressAbsentIndicator.HasValue ? a.AddressAbsentIndicator.ToString() : null);
                    if (empty) continue;
                    foreach (var line in au.UnstructuredAddressLines ?? new List<string>()) Text(e, "streetAddressLine", line);
                    if (au.SuburbTownLocality != null) Text(e, "city", au.SuburbTownLocality);
                    if (au.State != null) Text(e, "state", au.State.ToString());
                    if (au.PostCode != null) Text(e, "postalCode", au.PostCode);
                    Text(e, "country", "Australia");
                }
            }

            public void Telecoms(XmlNode parent, List<ElectronicCommunicationDetail> details)
            {
                foreach (var d in details ?? new List<ElectronicCommunicationDetail>())
                {
                    if (d == null || string.IsNullOrEmpty(d.Address)) continue;
                    string scheme = d.Medium == ElectronicCommunicationMedium.Fax ? "fax:" : d.Medium == ElectronicCommunicationMedium.ElectronicMail ? "mailto:" : "tel:";
                    var uses = (d.Usage ?? new List<ElectronicCommunicationUsage>()).Select(u => u == ElectronicCommunicationUsage.HomeAddress ? "H" : u == ElectronicCommunicationUsage.Mobile ? "MC" : "WP").Distinct();
                    El(parent, "telecom", "use", uses.Any() ? string.Join(" ", uses) : null, "value", scheme + d.Address);
                }
            }

            public void Organisation(XmlNode parent, Organisation organisation, bool withContacts)
            {
                if (organisation == null) return;
                foreach (var id in organisation.Identifiers ?? new List<Identifier>()) Id(parent, id);
                if (organisation.Name != null) Text(parent, "name", organisation.Name);
                if (withContacts)
                {
                    Telecoms(parent, organisation.ElectronicCommunicationDetails);
                    Addresses(parent, organisation.Addresses);
                }
            }

            /// <summary>An assigned entity: ids, role, addresses, contacts, the person and the employing organisation.</summary>
            public XmlElement Entity(XmlNode parent, string name, string personName, IPersonWithOrganisation person, ICodableText role, List<IAddress> addresses, List<ElectronicCommunicationDetail> contacts)
            {
                var e = El(parent, name);
                var ids = person?.Identifiers ?? new List<Identifier>();
                if (ids.Count == 0) El(e, "id", "nullFlavor", "NI");
                foreach (var id in ids) Id(e, id);
                Code(e, "code", role);
                Addresses(e, addresses);
                Telecoms(e, contacts);
                if (person != null)
                {
                    Names(El(e, personName), person.PersonNames);
                    if (person.Organisation != null && name == "assignedAuthor") Organisation(El(e, "representedOrganization"), person.Organisation, true);
                    else if (person.Organisation != null && name == "associatedEntity") Organisation(El(e, "scopingOrganization"), person.Organisation, true);
                }
                return e;
            }

            /// <summary>One section: a title and a narrative list of the items (nothing is written when there are none).</summary>
            public void Section(string title, List<Item> items)
            {
                if (items == null || items.Count == 0) return;
                var section = El(El(Body, "component"), "section");
                Text(section, "title", title);
                var list = El(El(section, "text"), "list");
                foreach (var item in items)
                {
                    var li = El(list, "item");
                    if (item.Text != null) li.AppendChild(Doc.CreateTextNode(Clean(item.Text)));
                    if (item.Narrative != null) Narrative(li, item.Narrative);
                    if (!string.IsNullOrEmpty(item.Link))
                    {
                        var file = System.IO.Path.GetFileName(item.Link);
                        Text(El(li, "paragraph"), "linkHtml", file).SetAttribute("href", file);
                    }
                }
            }

            private void Narrative(XmlNode parent, StrucDocText text)
            {
                foreach (var p in text.paragraph ?? new StrucDocParagraph[0]) Contents(El(parent, "paragraph"), p.content);
                if (text.content != null && text.content.Length > 0) Contents(El(parent, "paragraph"), text.content);
            }

            private void Contents(XmlNode parent, StrucDocContent[] contents)
            {
                foreach (var c in contents ?? new StrucDocContent[0])
                {
                    Text(parent, "content", string.Concat(c.Text ?? new string[0])).SetAttributeIfAny("styleCode", c.styleCode);
                    if (c.br != null) El(parent, "br");
                }
            }
        }

        private static void SetAttributeIfAny(this XmlElement element, string name, string value)
        {
            if (!string.IsNullOrEmpty(value)) element.SetAttribute(name, value);
        }
    }
}
