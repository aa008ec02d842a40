using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.CDAModel;
using Nehta.VendorLibrary.CDA.Generator.Enums;
using Nehta.VendorLibrary.Common;
using Nehta.VendorLibrary.CDA.Generator;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.PCEHR;
using RenleRio.WebService.DB;
using RenleRio.Common;
using System.Xml;
using RenleRio.Messaging.Argus;
using RenleRio.Messaging.HL7;
using FirebirdSql.Data.FirebirdClient;
using Renmera.Common;
using RenleRio.DB;

namespace RenleRio.WebService
{
	/// <summary>
	/// Builds a Shared Health Summary CDA document from the clinic database for one patient and the
	/// treating doctor.
	/// </summary>
	public class SharedHealthSummaryBuilder : BuilderBase
	{
		/// <summary>
		/// Reads a Shared Health Summary dump file as the PCEHR returns it (a CDA package, or the CDA
		/// document itself) and returns the CDA document's XML.
		/// </summary>
		public string ImportShsDumpFile(string filename)
		{
			byte[] data = System.IO.File.ReadAllBytes(filename);
			if (Compression.IsZip(data))
				foreach (CompressionFileDetail zf in Compression.UnzipFile(data))
					if (zf.Filename.ToUpper().EndsWith("CDA_ROOT.XML"))
						data = zf.FileData;
			return System.Text.Encoding.UTF8.GetString(data);
		}

		/// <summary>
		/// Returns the generated XML, or an empty string with errorMessage set; callers must check
		/// errorMessage rather than rely on an exception.
		/// </summary>
		public string BuildCdaSharedHealthSummary(CommonCdaParams commonParam, SharedHealthSummaryParams shsParam, out string errorMessage)
		{
			// Null parameters return early with a message instead of throwing, so the caller
			// always gets a reason back.
			if(commonParam == null || shsParam == null)
			{
				errorMessage = "Received param is null - is the WSDL/generated code up to date?";
				return string.Empty;
			}

			errorMessage = string.Empty;

			try
			{
				//Generators needs 4 inputs - SharedHealthSummary, SharedHealthSummaryHeader, ICDAContext, and ISCSContext
				//In the SHS class itself there is a static method -> CreateSharedHealthSummary - which takes care of the first 2
				//Then we create ICDAContext, ISCSContext
				//SharedHealthSummary class needs to have its references assigned CDAContext, SCSContent, and SCSContext references - as can be seen below

				SharedHealthSummary sharedHealthSummary = SharedHealthSummary.CreateSharedHealthSummary(DocumentStatus.Final);

				//Make the SHS hide the administrative observations, because NEHTA does not like them
				sharedHealthSummary.ShowAdministrativeObservationsNarrativeAndTitle = false;

				//DocumentCreationTime is far too granular, causes an INDIVO error (see CsrV1.0 update for details)
				sharedHealthSummary.DocumentCreationTime = new ISO8601DateTime(DateTime.Now, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));

				// create this outside a USING so it also works outside a using as well! (not sure why it wouldnt work! maybe has something to do with the connection being closed?
				_immunisationIds = ImmunisationId.MakeImmunisationIds(shsParam.ImmunisationIdsEncounterIDs, shsParam.ImmunisationIdsImmunisationCounts, shsParam.ImmunisationIdsImmunisationTypeIds, shsParam.ImmunisationIdsSegmentIDs);

				// The connection is disposed on every exit path, including the return of the
				// generated XML inside this block.
				using (ClinicalWebServiceDatebaseAccess dba = new ClinicalWebServiceDatebaseAccess(commonParam.ServerPort))
				{
					//fill the relevant info up for header fields (creare header, set ... etc).
					if (!shsParam.DoctorCode.Trim().Equals("???"))
					{
						// A real doctor code fills the header from that doctor's record.
						PopulateCdaCommon(dba, shsParam.ClinicCode, shsParam.DoctorCode, shsParam.DoctorOccupation, commonParam.mandatorySectionsOnly);
					}
					else if (shsParam.DoctorCode.Trim().Equals("???") && !shsParam.PCEHR_UserName.Trim().Equals(""))
					{
						// When the doctor code is "???", the header is filled from the user name
						// instead, but only if that name is not blank.
						PopulateCdaCommonByUser(dba, shsParam.ClinicCode, shsParam.PCEHR_UserName, shsParam.DoctorOccupation, commonParam.mandatorySectionsOnly);
					}

					#region CDA Context creation/filling in

					ICDAContextSharedHealthSummary cdaContext = SharedHealthSummary.CreateCDAContext();

					//Id
					cdaContext.DocumentId = BaseCDAModel.CreateIdentifier(BaseCDAModel.CreateGuid(), null);
					// The set id comes from the caller so that later versions of the same document
					// share one set, while DocumentId is a fresh GUID each time.
					cdaContext.SetId = BaseCDAModel.CreateIdentifier(commonParam.DocumentSetId, null);
					// Set to "1" on every build.
					cdaContext.Version = "1";

					// this is yucky but Nehta wont let the document creation time be too granular!

					DateTime now = DateTime.Now;
					// Second precision with the local UTC offset, e.g. 10:15:30 at +10:00, not the
					// full tick value of DateTime.Now.
					sharedHealthSummary.DocumentCreationTime = new ISO8601DateTime(now, ISO8601DateTime.Precision.Second, TimeZoneInfo.Local.GetUtcOffset(now));

					//Custodian
					cdaContext.Custodian = CreateCustodian(commonParam.mandatorySectionsOnly);

					//mandatorySectionsOnly was skipped from the next two methods for shs (to play nice with mandatorySectionsOnly = true, which is default) 
					//but Nehta's validation is on so this needs to be skipped too
					if(! commonParam.mandatorySectionsOnly)
					{
					// The legal authenticator is added only when all sections are requested,
					// matching the generator's validation for mandatory-only output.
					cdaContext.LegalAuthenticator = SourceHealthProfessional.CreateLegalAuthenticator(commonParam.mandatorySectionsOnly);
					}

					// Any named recipient outside the repository location is refused; the
					// exception is caught below and returned as errorMessage.
					if (!string.IsNullOrEmpty(commonParam.RecipientIds) && !commonParam.RecipientLocations.Equals("My Health Record Respository", StringComparison.CurrentCultureIgnoreCase))
					{
						throw new NotImplementedException("Cannot send My Health Record to individual recipients, only to My Health Record Repositories");
					}

					// The CDA context must be assigned before generation, because the generator
					// reads it from the document.
					sharedHealthSummary.CDAContext = cdaContext;
					#endregion

					#region SCSContext creation/filling in
					sharedHealthSummary.SCSContext = SharedHealthSummary.CreateSCSContext();
					sharedHealthSummary.SCSContext.Author = SourceHealthProfessional.CreateAuthor(commonParam.mandatorySectionsOnly);

					//Subject of care
					sharedHealthSummary.SCSContext.SubjectOfCare = BaseCDAModel.CreateSubjectOfCare();
					sharedHealthSummary.SCSContext.SubjectOfCare.Participant = BaseCDAModel.CreateParticipantForSubjectOfCare();
					//PcEHR: Subject of care location and provider organisation
					dba.PopulateSubjectOfCareDetails(commonParam.PatientId, sharedHealthSummary.SCSContext.SubjectOfCare.Participant, commonParam.mandatorySectionsOnly);
					#endregion

					#region SCSContent creation/filling in
					// Each list below is filtered by the id and flag arrays the caller supplied
					// for that section.
					sharedHealthSummary.SCSContent = SharedHealthSummary.CreateSCSContent();

					// facility to exclude certain medicines if the mode is excludsion (default) else ...
					// include certain meds if the mode is inclusion (user has to enable it)

					sharedHealthSummary.SCSContent.Medications = dba.CreateShsMedications(commonParam.PatientId, Renmera.Common.Utils.IntArrayFromString(commonParam.MedicineIds), Renmera.Common.Utils.IntArrayFromString(commonParam.MedicineClinicalIndicationIntegerFlags), Renmera.Common.Utils.IntArrayFromString(commonParam.MedicineCommentIntegerFlags));

					sharedHealthSummary.SCSContent.MedicalHistory = dba.CreateMedicalHistorySharedHealth(commonParam.PatientId, Renmera.Common.Utils.IntArrayFromString(commonParam.HistoryProblemIds), Renmera.Common.Utils.IntArrayFromString(commonParam.HistoryProcedureIds), Renmera.Common.Utils.IntArrayFromString(commonParam.HistoryOtherIds), Renmera.Common.Utils.IntArrayFromString(commonParam.HistoryProblemCommentIntegerFlags), Renmera.Common.Utils.IntArrayFromString(commonParam.HistoryOtherIdsCommentIntegerFlags), Renmera.Common.Utils.IntArrayFromString(commonParam.HistoryProcedureCommentIntegerFlags));

					// facility to exclude immunisations if the mode is excludsion (default)
					// include immunisations if the mode is inclusion (user has to enable it)
					sharedHealthSummary.SCSContent.Immunisations = dba.CreateReviewedImmunisations(commonParam.PatientId, _immunisationIds);

					sharedHealthSummary.SCSContent.AdverseReactions = dba.CreateAdverseReactions(commonParam.PatientId, Renmera.Common.Utils.IntArrayFromString(commonParam.AllergyIds));
					#endregion

					#region Generate CDA SHS
					try
					{
						// The generator validates the whole model and throws ValidationException
						// listing every failed rule.
						XmlDocument generatedDocument = CDAGenerator.GenerateSharedHealthSummary(sharedHealthSummary);
						return generatedDocument.OuterXml;
					}
					catch (ValidationException ex)
					{
						// Validation failures give a readable list of messages, not a stack trace.
						errorMessage = ex.GetMessagesString();
					}
					#endregion
				}
			}
			catch (Exception ex)
			{
				// Any other failure, including the recipient check above, returns the full
				// exception text.
				errorMessage = ex.ToString();
			}

			// Reached only after a validation failure or a caught exception.
			return string.Empty;
		}

		/// <summary>
		/// Formats a name as titles, then given names, then family name, each separated by a space.
		/// For example, titles {"Dr"}, given {"Ann","Lee"} and family "Smith" give "Dr Ann Lee
		/// Smith". A null name throws ArgumentNullException.
		/// </summary>
		static string PersonNameToString(IPersonName iPersonName)
		{
			if (iPersonName == null)
			{
				throw new ArgumentNullException();
			}
		
			//if you need to print a name, an easy method is created below.
			string salutations = string.Empty;
		
			if (iPersonName.Titles != null)
			{
				salutations = iPersonName.Titles.Aggregate(salutations,
															(current, title) => current + 
															 (title + " "));
			}
		
		
			return salutations + String.Join(" ", iPersonName.GivenNames.ToArray()) + 
				" " + 
				iPersonName.FamilyName;

		}

		private List<ImmunisationId> _immunisationIds;

		/// <summary>
		/// Looks the doctor up by HPI-I and returns the address book key only when exactly one
		/// entry matches; no match or several matches give null.
		/// </summary>
		static string FindSenderAddressId(ArgusWrapper argusWapper, string doctorHpii)
		{
			ArgusService[] asms = argusWapper.ListAddresses("", "", false, "", "", "", "", false, "", "HPI-I", doctorHpii, "", true, 2, 1);
			if (asms.Length != 1)
			{
				return null;
			}

			return asms[0].AddressBookPrimaryKey;
		}

	}

	/// <summary>
	/// Raised when a messaging recipient cannot be resolved; it carries only a message.
	/// </summary>
	class ArgusRecipientNotFoundException : Exception
	{
		public ArgusRecipientNotFoundException(string message) : base(message)
		{
		}
	}
}
