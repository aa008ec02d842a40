/*
 * Holds one health professional's name, HPI-I and occupation, plus the employing organisation's
 * name, HPI-O, addresses and electronic contacts, and turns them into Nehta CDA participation
 * objects: author, legal authenticator, referee, information recipient and usual GP. Callers set
 * the properties and call the Add methods first, then any Create method, because each Create
 * method reads the fields at the moment it is called. CreatePersonWithOrganisation is the shared
 * person-plus-organisation block used by the author, referee and usual GP builders. The address
 * and communication lists are handed to results by reference, not copied, so later Add calls also
 * show up in participations that already took those lists.
 */
using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using Nehta.VendorLibrary.CDA.SCSModel.DischargeSummary.Interfaces;
using System;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace

namespace RenleRio.WebService
{
    public class HealthProfessional
    {
        /// <summary>
        /// Null until the PersonName property is set; it is then placed into every person-name list
        /// built below.
        /// </summary>
        private IPersonName _professionalName;
        /// <summary>
        /// Empty means no HPI-I. CreatePersonWithOrganisation then leaves Identifiers unassigned,
        /// while the legal authenticator and information recipient still pass the value to
        /// CreateHealthIdentifierList.
        /// </summary>
        private string _professionalHpiI = string.Empty;
        /// <summary>
        /// Null means no role: the author, referee and usual GP only receive a Role when this has a
        /// value.
        /// </summary>
        private Occupation? _professionalOccupation = null;

        /// <summary>
        /// Created lazily by AddOrganisationCommunicationDetails and stays null when no non-blank
        /// contact was added; the Create methods then pass that null on.
        /// </summary>
        private List<ElectronicCommunicationDetail> _organisationCommunicationDetails;
        /// <summary>
        /// Created lazily by AddOrganisationAddress, so null means no address was added.
        /// CreateAuthor filters this list, while the other builders assign it as is.
        /// </summary>
        private List<IAddress> _organisationAddressList;
        private string _organisationHpiO = string.Empty;
        private string _organisationName = string.Empty;

        #region -- Public Methods --

        /// <summary>
        /// Builds the organisation with NameOfOrganisation usage and an HPI-O identifier, an
        /// optional HPI-I, and a single-entry name list. Its addresses are two fresh placeholder
        /// Australian addresses with absent indicator NI and purpose H, not the entries added
        /// through AddOrganisationAddress; its electronic contacts are the shared list.
        /// </summary>
        public IPersonWithOrganisation CreatePersonWithOrganisation()
        {
            IPersonWithOrganisation personWithHealthProfession = BaseCDAModel.CreatePersonWithOrganisation();
            personWithHealthProfession.Organisation = BaseCDAModel.CreateEmploymentOrganisation();
            personWithHealthProfession.Organisation.Name = _organisationName;
            personWithHealthProfession.Organisation.NameUsage = OrganisationNameUsage.NameOfOrganisation;
            personWithHealthProfession.Organisation.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.HPIO, _organisationHpiO);

            // An empty or null HPI-I leaves Identifiers unassigned instead of adding an empty
            // identifier.
            if (!string.IsNullOrEmpty(_professionalHpiI))
            {
                personWithHealthProfession.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.HPII, _professionalHpiI);
            }

            personWithHealthProfession.PersonNames = new List<IPersonName>();
            personWithHealthProfession.PersonNames.Add(_professionalName);

            // At least one of the addresses should be populated with properly formatted Austrlian Address

            var personAddress = BaseCDAModel.CreateAddress();
            personAddress.AddressAbsentIndicator = AddressAbsentIndicator.NI;
            personAddress.AddressPurpose = AddressPurpose.H;
            personAddress.AustralianAddress = BaseCDAModel.CreateAustralianAddress();

            var organisationAddress = BaseCDAModel.CreateAddress();
            organisationAddress.AddressAbsentIndicator = AddressAbsentIndicator.NI;
            organisationAddress.AddressPurpose = AddressPurpose.H;
            organisationAddress.AustralianAddress = BaseCDAModel.CreateAustralianAddress();

            // Both placeholders go on the organisation; none are put on the person.
            List<IAddress> addresses = new List<IAddress> {personAddress, organisationAddress};

            personWithHealthProfession.Organisation.Addresses = addresses;
            personWithHealthProfession.Organisation.ElectronicCommunicationDetails = _organisationCommunicationDetails;

            return personWithHealthProfession;
        }

        /// <summary>
        /// Minimal organisation with only the name and HPI-O; addresses and contacts are not
        /// carried over.
        /// </summary>
        public IOrganisation CreateOrganisation()
        {
            IOrganisation organisation = BaseCDAModel.CreateOrganisation();

            organisation.Name = _organisationName;
            organisation.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.HPIO, _organisationHpiO);

            return organisation;
        }
        #endregion

        #region -- Properties --

        public IPersonName PersonName
        {
            get { return _professionalName; }
            set { _professionalName = value; }
        }

        public string PersonHpiI
        {
            get { return _professionalHpiI; }
            set { _professionalHpiI = value; }
        }

        public Occupation? PersonOccupation
        {
            get { return _professionalOccupation; }
            set { _professionalOccupation = value; }
        }

        public string OrganisationName
        {
            get { return _organisationName; }
            set { _organisationName = value; }
        }

        public string OrganisationHpiO
        {
            get { return _organisationHpiO; }
            set { _organisationHpiO = value; }
        }


        #endregion

        #region -- Additional Details --

        /// <summary>
        /// Null addresses are ignored. The list is created on the first non-null address and keeps
        /// insertion order, duplicates included.
        /// </summary>
        public void AddOrganisationAddress(IAddress address)
        {
            if (address != null)
            {
                if (_organisationAddressList == null)
                {
                    _organisationAddressList = new List<IAddress>();
                }
                _organisationAddressList.Add(address);
            }
        }

        public void AddOrganisationCommunicationDetails(ElectronicCommunicationUsage communicationType, ElectronicCommunicationMedium communicationMedium, string address)
        {
            // A null address throws NullReferenceException here; whitespace-only input trims to
            // empty and is dropped without error.
            address = address.Trim();
            if (!string.IsNullOrEmpty(address))
            {
                if (_organisationCommunicationDetails == null)
                {
                    _organisationCommunicationDetails = new List<ElectronicCommunicationDetail>();
                }

                var communicationDetail = BaseCDAModel.CreateElectronicCommunicationDetail();
                communicationDetail.Address = address;
                // Each detail gets exactly one usage, and calling twice with the same address adds
                // two entries.
                communicationDetail.Usage = new List<ElectronicCommunicationUsage> { communicationType };
                communicationDetail.Medium = communicationMedium;

                _organisationCommunicationDetails.Add(communicationDetail);
            }
        }
        #endregion

        /// <summary>
        /// Builds the document author. The authored date is today at day precision with no UTC
        /// offset, and the person block comes from CreatePersonWithOrganisation. The participant's
        /// own addresses are chosen below.
        /// </summary>
        public IParticipationDocumentAuthor CreateAuthor(bool mandatorySectionsOnly)
        {
            IParticipationDocumentAuthor author = BaseCDAModel.CreateAuthor();
            
            DateTime now = DateTime.Now;
            author.AuthorParticipationPeriodOrDateTimeAuthored = BaseCDAModel.CreateParticipationPeriod(new ISO8601DateTime(now, ISO8601DateTime.Precision.day));

            IAuthor participant = BaseCDAModel.CreateParticipantForAuthor();

            participant.Person = CreatePersonWithOrganisation();
            
            // With mandatorySectionsOnly set, the added addresses are skipped entirely; otherwise
            // only those with an AustralianAddress are kept. For example, one international and
            // one Australian address added gives a one-item list.
            if (!mandatorySectionsOnly && _organisationAddressList != null)
            {
                // Only include australian addresses, skip if none are populated
                foreach (var address in _organisationAddressList)
                {
                    if (address.AustralianAddress != null)
                    {
                        if (participant.Addresses == null)
                            participant.Addresses = new List<IAddress>();
                        participant.Addresses.Add(address);
                    }
                }
            }

            // Must contain at least one address
            if (participant.Addresses == null)
            {
                // Reached when the mode is mandatory-only, when nothing was added, or when no
                // added address was Australian. A single placeholder with absent indicator NI and
                // purpose B keeps the list non-empty.
                var temp = BaseCDAModel.CreateAddress();
                temp.AddressAbsentIndicator = AddressAbsentIndicator.NI;
                temp.AddressPurpose = AddressPurpose.B;
                temp.AustralianAddress = BaseCDAModel.CreateAustralianAddress();
                participant.Addresses = new List<IAddress> {temp};
            }

            // Shared list reference, which may be null.
            participant.ElectronicCommunicationDetails = _organisationCommunicationDetails;

            author.Participant = participant;

            if (_professionalOccupation != null) author.Role = BaseCDAModel.CreateRole(_professionalOccupation.Value);

            return author;
        }

        /// <summary>
        /// The authentication date is today at day precision with the local UTC offset. The person
        /// always carries the name and the HPI-I, even an empty HPI-I. Organisation name, HPI-O,
        /// the unfiltered address list and contacts are added only when mandatorySectionsOnly is
        /// false.
        /// </summary>
        public IParticipationLegalAuthenticator CreateLegalAuthenticator(bool mandatorySectionsOnly)
        {
            IParticipationLegalAuthenticator legalAuthenticatorParticipant = BaseCDAModel.CreateLegalAuthenticator();
            ILegalAuthenticator legalAuthenticator = BaseCDAModel.CreateParticipantForLegalAuthenticator();

            legalAuthenticatorParticipant.Participant = legalAuthenticator;

            DateTime now = DateTime.Now;
            legalAuthenticator.DateTimeAuthenticated = new ISO8601DateTime(now, ISO8601DateTime.Precision.day,TimeZoneInfo.Local.GetUtcOffset(now));

            legalAuthenticator.Person = BaseCDAModel.CreatePerson();
            legalAuthenticator.Person.PersonNames = new List<IPersonName> {_professionalName};
            legalAuthenticator.Person.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.HPII, _professionalHpiI);

            if (!mandatorySectionsOnly)
            {
                legalAuthenticator.Organisation = BaseCDAModel.CreateOrganisationName();
                legalAuthenticator.Organisation.Name = _organisationName;
                legalAuthenticator.Organisation.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.HPIO, _organisationHpiO);
                legalAuthenticator.Addresses = _organisationAddressList;
                legalAuthenticator.ElectronicCommunicationDetails = _organisationCommunicationDetails;
            }

            return legalAuthenticatorParticipant;
        }

        /// <summary>
        /// The referee is built from the person-with-organisation block. The participant's
        /// addresses and contacts are set straight from the added lists, null if none were added.
        /// There is no mandatory-only switch here.
        /// </summary>
        public IParticipationReferee CreateReferee()
        {
            IParticipationReferee refereeParticipant = EReferral.CreateReferee();
            IReferee referee = EReferral.CreateParticipantForReferee();

            refereeParticipant.Participant = referee;

            refereeParticipant.Participant.Person = CreatePersonWithOrganisation();

            if (_professionalOccupation != null) refereeParticipant.Role = BaseCDAModel.CreateRole(_professionalOccupation.Value);

            referee.Addresses = _organisationAddressList;
            referee.ElectronicCommunicationDetails = _organisationCommunicationDetails;

            return refereeParticipant;
        }

        /// <summary>
        /// With mandatorySectionsOnly the recipient keeps only its type and an empty Person.
        /// Otherwise the name, HPI-I, organisation name, HPI-O, addresses and contacts are filled
        /// in.
        /// </summary>
        public IParticipationInformationRecipient CreateInformationRecipient(RecipientType recipientType, bool mandatorySectionsOnly)
        {
            var informationRecipient = BaseCDAModel.CreateInformationRecipient();

            informationRecipient.Participant = BaseCDAModel.CreateParticipantForInformationRecipient();
            informationRecipient.Participant.RecipientType = recipientType;

            informationRecipient.Participant.Person = BaseCDAModel.CreatePerson();

            if (!mandatorySectionsOnly)
            {
                informationRecipient.Participant.Person.PersonNames = new List<IPersonName>();
                informationRecipient.Participant.Person.PersonNames.Add(_professionalName);
                informationRecipient.Participant.Person.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.HPII, _professionalHpiI);

                informationRecipient.Participant.Organisation = BaseCDAModel.CreateOrganisationName();

                informationRecipient.Participant.Organisation.Name = _organisationName;
                informationRecipient.Participant.Organisation.Identifiers = CdaUtils.CreateHealthIdentifierList(HealthIdentifierType.HPIO, _organisationHpiO);
                informationRecipient.Participant.Addresses = _organisationAddressList;
                informationRecipient.Participant.ElectronicCommunicationDetails = _organisationCommunicationDetails;
            }
            return informationRecipient;
        }

        /// <summary>
        /// Built like the referee but through the usual-GP participation factories; the Role goes
        /// on the participation, not the participant.
        /// </summary>
        public IParticipationUsualGP CreateUsualGP()
        {
            IParticipationUsualGP usualGPParticipant = EReferral.CreateUsualGP();
            usualGPParticipant.Participant = EReferral.CreateParticipantForUsualGP();

            usualGPParticipant.Participant.Person = CreatePersonWithOrganisation();
            usualGPParticipant.Participant.Addresses = _organisationAddressList;
            usualGPParticipant.Participant.ElectronicCommunicationDetails = _organisationCommunicationDetails;

            if (_professionalOccupation != null) usualGPParticipant.Role = BaseCDAModel.CreateRole(_professionalOccupation.Value);

            return usualGPParticipant;
        }

    }
}
