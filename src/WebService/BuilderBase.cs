/*
 * Gathers the sending clinic and health professional data shared by CDA document builders and
 * turns it into CDA participation objects. A derived builder first calls PopulateCdaCommon or
 * PopulateCdaCommonByUser, which query the clinic by code and build the sending health
 * professional. CreateCustodian reads those clinic details, so it must run after one of them.
 * CreateInformationRecipientsFromReferralDoctors stands apart: it loads each recipient from the
 * address book by id and location.
 */
using System;
using System.Collections.Generic;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.SCSModel;

using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using RenleRio.WebService.DB;
using RenleRio.DB;
using Renmera.Common;

namespace RenleRio.WebService
{
    /// <summary>
    /// Base class for public and private versions of the eReferral or eClinicalRecord builder classes
    /// </summary>
    public abstract class BuilderBase
    {
        // source data
        private ClinicDetails _sourceClinicDetails = new ClinicDetails();
        /// <summary>
        /// Null until one of the two populate methods assigns it.
        /// </summary>
        private HealthProfessional _sourceHealthProfessional;

        /// <summary>
        /// The clinic details object exists from construction and is never replaced, so reading it
        /// before population gives default values rather than null.
        /// </summary>
        protected ClinicDetails SourceClinicDetails
        {
            get { return _sourceClinicDetails; }
        }

        protected HealthProfessional SourceHealthProfessional
        {
            get { return _sourceHealthProfessional; }
        }

        #region CDA common population

        /// <summary>
        /// The same SourceClinicDetails instance goes to the database call and then to the doctor
        /// lookup, so the professional is built against the clinic just requested; a second call
        /// replaces the professional.
        /// </summary>
        protected void PopulateCdaCommon
            (ClinicalWebServiceDatebaseAccess db,
            String sourceClinicCode,
            String sourceDoctorCode,
            String sourceDoctorOccuptation,
            bool mandatorySectionsOnly)
        {
            db.PopulateClinicDetails(sourceClinicCode, SourceClinicDetails, mandatorySectionsOnly);
            _sourceHealthProfessional = TreatingDoctorRepository.CreateHealthProfessionFromTreatingDoctor(sourceDoctorCode, sourceClinicCode, SourceClinicDetails, sourceDoctorOccuptation, mandatorySectionsOnly);
        }

        /// <summary>
        /// Same sequence as PopulateCdaCommon, but the professional is built from a logged-in user
        /// identifier instead of a treating doctor code.
        /// </summary>
        protected void PopulateCdaCommonByUser(
            ClinicalWebServiceDatebaseAccess db,
            System.String sourceClinicCode,
            System.String sourceLoggedInInUser,
            System.String sourceOccuptation,
            bool mandatorySectionsOnly)
        {
            db.PopulateClinicDetails(sourceClinicCode, SourceClinicDetails, mandatorySectionsOnly);
            _sourceHealthProfessional = TreatingDoctorRepository.CreateHealthProfessionFromUser(sourceLoggedInInUser, sourceClinicCode, SourceClinicDetails, sourceOccuptation, mandatorySectionsOnly);
        }

        /// <summary>
        /// The organisation name is always set. HPI-O identifiers are attached only when the clinic
        /// has a non-empty HPI-O. The workplace telephone is added only when full sections are
        /// requested, so a mandatory-only custodian has just the name and, when present, the HPI-O.
        /// </summary>
        protected IParticipationCustodian CreateCustodian(bool mandatorySectionsOnly)
        {
            IParticipationCustodian custodian = BaseCDAModel.CreateCustodian();
            custodian.Participant = BaseCDAModel.CreateParticipantCustodian();
            custodian.Participant.Organisation = BaseCDAModel.CreateOrganisationName();
            custodian.Participant.Organisation.Name = SourceClinicDetails.ClinicName;

            if (!string.IsNullOrEmpty(SourceClinicDetails.ClinicHpiO))
            {
                custodian.Participant.Organisation.Identifiers = SourceClinicDetails.CreateClinicHpiOIdentifierList();
            }
            if (!mandatorySectionsOnly)
            {
                ElectronicCommunicationDetail electronicCommunication = BaseCDAModel.CreateElectronicCommunicationDetail(SourceClinicDetails.ClinicPhone, ElectronicCommunicationMedium.Telephone, ElectronicCommunicationUsage.WorkPlace);
                custodian.Participant.ElectronicCommunicationDetail = electronicCommunication;
            }

            return custodian;
        }

        protected List<IParticipationInformationRecipient> CreateInformationRecipientsFromReferralDoctors(int[] recipientIds, int[] recipientLocations, bool mandatorySectionsOnly)
        {
            // Indexing the first element makes an empty array fail here with an
            // IndexOutOfRangeException, and a null array with a NullReferenceException, before any
            // lookup runs.
            _ = recipientIds[0];

            List<IParticipationInformationRecipient> aRecipients = new List<IParticipationInformationRecipient>();

            for (int i = 0; i < recipientIds.Length; i++)
            {
                // recipientLocations is read at the same index, so it needs at least as many
                // entries as recipientIds; mandatorySectionsOnly is applied only when the
                // recipient is created below.
                HealthProfessional hpRefTo = AddressBookRepository.CreateHealthProfessionFromAddressBook(recipientIds[i], recipientLocations[i], null, false);

                // Only the first recipient is primary: ids [12, 40, 7] give Primary, Secondary,
                // Secondary.
                RecipientType recipientType = (i == 0)
                    ? RecipientType.Primary
                    : RecipientType.Secondary;

                IParticipationInformationRecipient recipient = hpRefTo.CreateInformationRecipient(recipientType, mandatorySectionsOnly);

                aRecipients.Add(recipient);
            }

            if (aRecipients.Count == 0)
            {
                aRecipients = null;
            }
            return aRecipients;
        }

        #endregion
    }
}
