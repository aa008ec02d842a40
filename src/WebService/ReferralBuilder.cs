/*
 * Builds an eReferral CDA document as XML from request parameters and database data.
 * BuildCdaReferral fills three parts of the model. The CDA context gets the ids, version,
 * custodian, legal authenticator and recipients. The SCS context gets the author and patient. The
 * SCS content gets the reason, dates, referee, medications, history and reactions, plus the usual
 * GP and investigations when not in mandatory-only mode. Participation objects come from
 * HealthProfessional instances, and clinical sections come from the database helper, which is
 * disposed before CDAGenerator produces the XML.
 */
using System;

using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.CDAModel;
using Nehta.VendorLibrary.CDA.Generator;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using Nehta.VendorLibrary.CDA.SCSModel.DischargeSummary.Interfaces;
using RenleRio.WebService;
using RenleRio.WebService.DB;
using RenleRio.Messaging.HL7;
using Renmera.Common;
using Utils = Renmera.Common.Utils;
using RenleRio.DB;

namespace RenleRio.WebService
{
    /// <summary>
    /// Relies on BuilderBase for PopulateCdaCommon, CreateCustodian,
    /// CreateInformationRecipientsFromReferralDoctors and SourceHealthProfessional.
    /// </summary>
    public class ReferralBuilder : BuilderBase
    {
        /// <summary>
        /// Main function used to build the Referral document using Nehta VSM library
        /// </summary>
        /// <param name="commonParam">Common parameter</param>
        /// <param name="referralParam">Other specific parameter for referral document</param>
        /// <param name="errorMessage">Out error message string</param>
        /// <returns>The generated CDA document as XML, or an empty string on failure</returns>
        public string BuildCdaReferral(CommonCdaParams commonParam, ReferralParams referralParam, out string errorMessage)
        {
            // A null commonParam returns empty text with an explanatory message, before any
            // database access.
            if (commonParam == null)
            {
                errorMessage = "Received param is null - is the WSDL/generated code up to date?";
                return string.Empty;
            }

            errorMessage = "";

            try
            {
                EReferral cdaEReferral = EReferral.CreateEReferral();
                cdaEReferral.ShowAdministrativeObservationsNarrativeAndTitle = false;
                // Creation time is set at day precision and carries the local UTC offset.
                cdaEReferral.DocumentCreationTime = new ISO8601DateTime(DateTime.Now, ISO8601DateTime.Precision.day, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
                
                // The database helper lives only for model building; it is disposed before XML
                // generation below.
                using (ClinicalWebServiceDatebaseAccess clinicalDb = new ClinicalWebServiceDatebaseAccess(commonParam.ServerPort))
                {
                    // Must run before CreateCustodian, SourceHealthProfessional and the recipient
                    // builder, which are used right after it.
                    PopulateCdaCommon(clinicalDb, referralParam.ReferringDoctorClinicCode, referralParam.ReferringDoctorCode, referralParam.ReferringDoctorOccupation, commonParam.mandatorySectionsOnly);

                    // A fresh GUID becomes the document id on every call, while the set id comes
                    // from the caller, so versions of one document share SetId. A VersionNumber of
                    // 0 or less is written as "1"; for example, 3 stays "3".
                    ICDAContextEReferral cdaContextEReferral = EReferral.CreateCDAContext();

                    // Document unique Id
                    cdaContextEReferral.DocumentId = BaseCDAModel.CreateIdentifier(BaseCDAModel.CreateGuid(), null);
                    // Document set Id
                    cdaContextEReferral.SetId = BaseCDAModel.CreateIdentifier(commonParam.DocumentSetId, null);
                    // Document version
                    cdaContextEReferral.Version = commonParam.VersionNumber > 0 ? commonParam.VersionNumber.ToString() : "1";
                    
                    cdaContextEReferral.Custodian = CreateCustodian(commonParam.mandatorySectionsOnly);
                    // In mandatory-only mode the legal authenticator is omitted entirely, so the
                    // flag passed on here is always false.
                    if (!commonParam.mandatorySectionsOnly) cdaContextEReferral.LegalAuthenticator = SourceHealthProfessional.CreateLegalAuthenticator(commonParam.mandatorySectionsOnly);
                    // Recipient ids and location ids are parsed as parallel integer lists.
                    cdaContextEReferral.InformationRecipients = CreateInformationRecipientsFromReferralDoctors(Renmera.Common.Utils.IntArrayFromString(commonParam.RecipientIds), Renmera.Common.Utils.IntArrayFromString(commonParam.RecipientLocations), commonParam.mandatorySectionsOnly);
                    
                    // An empty recipient list aborts the build, and the generic catch returns the
                    // full exception text.
                    if(cdaContextEReferral.InformationRecipients.Count == 0) throw new Exception("Referral must have at least one recipient");

                    cdaEReferral.CDAContext = cdaContextEReferral;

                    cdaEReferral.SCSContext = EReferral.CreateSCSContext();
                    cdaEReferral.SCSContext.Author = SourceHealthProfessional.CreateAuthor(commonParam.mandatorySectionsOnly);

                    // Build Subject Of Care (Patient)
                    cdaEReferral.SCSContext.SubjectOfCare = BaseCDAModel.CreateSubjectOfCare();
                    cdaEReferral.SCSContext.SubjectOfCare.Participant = BaseCDAModel.CreateParticipantForSubjectOfCare();

                    // Patient details are written into the participant in place.
                    clinicalDb.PopulateSubjectOfCareDetails(commonParam.PatientId, cdaEReferral.SCSContext.SubjectOfCare.Participant, commonParam.mandatorySectionsOnly);

                    // Check if user wants to send patient IHI or not
                    if (!referralParam.SendPatientIhi) cdaEReferral.SCSContext.SubjectOfCare.Participant.Person.Identifiers = null;

                    // Build SCS (Structured Clinical Statement content)
                    cdaEReferral.SCSContent = EReferral.CreateSCSContent();

                    cdaEReferral.SCSContent.ReferralReason = referralParam.ReferralReason;

                    DateTime now  = DateTime.Now;
                    // If the start date converts to null, .Value below throws and the build ends
                    // in the generic catch.
                    DateTime? referralDate = HL7Segment.ConvertHL7DateTimeToDateTime(referralParam.ValidDurationStartDate);
   
                    // The referral date uses day precision, while the validity bounds below use
                    // month precision.
                    cdaEReferral.SCSContent.ReferralDateTime = new ISO8601DateTime(referralDate.Value, ISO8601DateTime.Precision.day, TimeZoneInfo.Local.GetUtcOffset(now));

                    // A positive month count gives a low–high validity interval. For example, a
                    // start of 15 March with 6 months gives low March and high September; the high
                    // bound's offset is taken from now plus 6 months, so it can differ across a
                    // daylight-saving change. Zero or less gives an open interval with only the
                    // low bound.
                    if (referralParam.ValidDurationMonths > 0)
                    {
                        cdaEReferral.SCSContent.ValidityDuration = CdaInterval.CreateLowHigh(
                                new ISO8601DateTime(referralDate.Value, ISO8601DateTime.Precision.month, TimeZoneInfo.Local.GetUtcOffset(now)),
                                new ISO8601DateTime(referralDate.Value.AddMonths(referralParam.ValidDurationMonths), ISO8601DateTime.Precision.month, TimeZoneInfo.Local.GetUtcOffset(now.AddMonths(referralParam.ValidDurationMonths))));
                    }
                    else
                    {
                        cdaEReferral.SCSContent.ValidityDuration = CdaInterval.CreateLow(
                                new ISO8601DateTime(referralDate.Value, ISO8601DateTime.Precision.month, TimeZoneInfo.Local.GetUtcOffset(now)));
                    }
                    
                    int[] arrIds = Renmera.Common.Utils.IntArrayFromString(commonParam.RecipientIds);
                    int[] arrLocationIds = Renmera.Common.Utils.IntArrayFromString(commonParam.RecipientLocations);

                    // Only the first recipient becomes the referee, paired with the first location
                    // id; further recipients appear only as information recipients.
                    if (arrIds != null && arrIds.Length > 0)
                    {
                        cdaEReferral.SCSContent.Referee = AddressBookRepository.CreateHealthProfessionFromAddressBook(arrIds[0], arrLocationIds[0], referralParam.ReferringDoctorOccupation, false).CreateReferee();
                    }
                    // Add clinical content : Medication
                    IMedicationsEReferral referralMedications = clinicalDb.CreateReferralMedications(commonParam.PatientId, Utils.IntArrayFromString(commonParam.MedicineIds), null, Utils.IntArrayFromString(commonParam.MedicineCommentIntegerFlags), commonParam.ReasonForNoMedicineIds);
                    // Medicine ids, comment flags and the no-medicine reason come straight from
                    // the request.
                    cdaEReferral.SCSContent.Medications = referralMedications;

                   
                    // Add medical history
                    IMedicalHistory referralMedicalHistory = clinicalDb.CreateMedicalHistory(commonParam.PatientId, Utils.IntArrayFromString(commonParam.HistoryProblemIds), Utils.IntArrayFromString(commonParam.HistoryProcedureIds), Utils.IntArrayFromString(commonParam.HistoryOtherIds), Utils.IntArrayFromString(commonParam.HistoryProblemCommentIntegerFlags), Utils.IntArrayFromString(commonParam.HistoryOtherIdsCommentIntegerFlags), Utils.IntArrayFromString(commonParam.HistoryProcedureCommentIntegerFlags), commonParam.ReasonForNoHistoryProblemIds, commonParam.ReasonForNoHistoryProcedureIds);
                    // Problem, procedure and other history ids each come with their own
                    // comment-flag list and are parsed separately.
                    cdaEReferral.SCSContent.MedicalHistory = referralMedicalHistory;

                    // Add allergies and intolerances
                    cdaEReferral.SCSContent.AdverseReactions = clinicalDb.CreateAdverseReactions(commonParam.PatientId, Utils.IntArrayFromString(commonParam.AllergyIds));

                    // The usual GP and diagnostic investigations are only added outside
                    // mandatory-only mode.
                    if (!commonParam.mandatorySectionsOnly)
                    {
                        // Usual GP From Clinic's Doctor
                        if (!string.IsNullOrEmpty(referralParam.UsualDoctorCode))
                        {
                            // A clinic's treating doctor code takes precedence over an
                            // address-book doctor. An id of -1 or less means no address-book GP,
                            // and UsualGP then stays unset.
                            ClinicDetails clinicDetails = new ClinicDetails();
                            clinicalDb.PopulateClinicDetails(referralParam.UsualDoctorClinicCode, clinicDetails, commonParam.mandatorySectionsOnly);
                            
                            cdaEReferral.SCSContent.UsualGP = TreatingDoctorRepository.CreateHealthProfessionFromTreatingDoctor(referralParam.UsualDoctorCode, referralParam.UsualDoctorClinicCode, clinicDetails, referralParam.UsualDoctorOccupation, false).CreateUsualGP();
                        }
                        //Usual GP from Address Book
                        else if (referralParam.UsualDoctorReferralDoctorID > -1)
                        {
                            cdaEReferral.SCSContent.UsualGP = AddressBookRepository.CreateHealthProfessionFromAddressBook(referralParam.UsualDoctorReferralDoctorID, referralParam.UsualDoctorReferralDoctorLocationID, referralParam.UsualDoctorOccupation, false).CreateUsualGP();
                        }

                        DiagnosticInvestigationsBuilder diagnosticInvestigationsBuilder = new DiagnosticInvestigationsBuilder();
                        cdaEReferral.SCSContent.DiagnosticInvestigations = diagnosticInvestigationsBuilder.CreateDiagnosticInvestigations(clinicalDb, referralParam, RenleRio.WebService.DB.ModelType.EReferral);
                    }
                }
                

                // Generate CDA document from the CDAModel object
                try
                {
                    // Generation validates the model. A ValidationException's messages go to
                    // errorMessage, and execution falls through to the empty-string return.
                    var xmlDoc = CDAGenerator.GenerateEReferral(cdaEReferral);

                    return xmlDoc.OuterXml;
                }
                catch (ValidationException err)
                {
                    errorMessage = err.GetMessagesString();
                }

            }
            catch(ClinicalException err)
            {
                // For clinical errors, the innermost exception's message is returned and the outer
                // message is logged.
                errorMessage = err.GetBaseException().Message;
                Renmera.Common.ZedLog.LogError(err.Message);
            }
            catch (Exception err)
            {
                // Any other failure returns the full exception text, stack trace included, without
                // logging.
                errorMessage = err.ToString();
            }
            return string.Empty;
        }
    }
}
