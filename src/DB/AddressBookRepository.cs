/*
 * Builds a CDA HealthProfessional from the local address book for one referral doctor at one of
 * their locations. A single join of REFERRAL_DOCTORS with REFERRAL_DOCTOR_LOCATIONS supplies the
 * person's name, title and HPII, the organisation's name and HPIO, a work address, and business
 * phone, fax and email. Only the first matching row is used, and an unmatched pair of ids raises
 * KeyNotFoundException instead of returning null. Text columns are cleaned of surrounding
 * whitespace and NUL characters before use.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using RenleRio.Common;
using RenleRio.WebService;

namespace RenleRio.DB
{
    public static class AddressBookRepository
    {
        /// <summary>
        /// Returns a filled HealthProfessional or throws; the optional occupation text goes through
        /// CdaUtils.TryParseDoctorOccupation and is the only source of PersonOccupation.
        /// </summary>
        public static HealthProfessional CreateHealthProfessionFromAddressBook(int referralDoctorId, int locationId, string occupation = null, bool mandatorySectionsOnly = false)
        {
            HealthProfessional healthProfessional = null;
            using (var dbAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // Both ids are ints, so formatting them into the WHERE clause yields plain
                // numbers; the two EHEALTHID columns are aliased HPII and HPIO so each can be read
                // by name.
                var selectString = string.Format(@"SELECT 
                                r.REFERRAL_DOCTOR_ID,
                                l.LOCATION_ID,
                                r.GIVEN_NAME, 
                                r.FAMILY_NAME, 
                                r.TITLE, 
                                r.HOME_PHONE_NUMBER, 
                                r.MOBILE_PHONE_NUMBER, 
                                r.E_MAIL, 
                                r.PAGER, 
                                r.AH_PHONE_NUMBER, 
                                r.EHEALTHID as HPII,
                                l.ORGANISATION_NAME,
                                l.WORK_ADDRESS_LINE_1,
                                l.WORK_ADDRESS_LINE_2,
                                l.WORK_ADDRESS_LINE_3,
                                l.WORK_ADDRESS_LINE_4,
                                l.WORK_PHONE_NUMBER,
                                l.WORK_FAX_NUMBER,
                                l.POSTCODE,
                                l.WORK_SUBURB_TOWN,
                                l.EHEALTHID as HPIO
                           FROM REFERRAL_DOCTORS r INNER JOIN REFERRAL_DOCTOR_LOCATIONS l ON r.REFERRAL_DOCTOR_ID = l.REFERRAL_DOCTOR_ID
                           WHERE r.REFERRAL_DOCTOR_ID ={0} AND l.LOCATION_ID = {1}", referralDoctorId, locationId);
                using (DbCommand cmd = dbAccess.getPatientsCommand(selectString))
                {
                    using (DbDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            healthProfessional = new HealthProfessional();

                            IPersonName personName = BaseCDAModel.CreatePersonName();
                            // Whitespace is trimmed first and NUL characters second, so a value
                            // such as " Smith\0\0" becomes "Smith".
                            personName.FamilyName = reader.GetString(reader.GetOrdinal("FAMILY_NAME")).Trim().Trim(new[] { '\0' });
                            personName.GivenNames = new List<string> { reader.GetString(reader.GetOrdinal("GIVEN_NAME")).Trim().Trim(new[] { '\0' }) };
                            // The name is always marked as the legal name.
                            personName.NameUsages = new List<NameUsage> { NameUsage.LegalName };

                            // Titles are optional (e.g. MR etc.)
                            var titleValue = reader.GetString(reader.GetOrdinal("TITLE")).Trim();
                            // A title that is empty or only NULs is left off, so Titles keeps
                            // whatever the newly created name holds.
                            if (!string.IsNullOrEmpty(titleValue.Trim(new[] { '\0' })))
                            {
                                personName.Titles = new List<string> { reader.GetString(reader.GetOrdinal("TITLE")).Trim().Trim(new[] { '\0' }) };
                            }

                            healthProfessional.PersonName = personName;
                            healthProfessional.PersonHpiI = reader.GetString(reader.GetOrdinal("HPII")).Trim().Trim(new[] { '\0' });
                            healthProfessional.PersonOccupation = CdaUtils.TryParseDoctorOccupation(occupation);
                            healthProfessional.OrganisationName = reader.GetString(reader.GetOrdinal("ORGANISATION_NAME")).Trim().Trim(new[] { '\0' });
                            healthProfessional.OrganisationHpiO = reader.GetString(reader.GetOrdinal("HPIO")).Trim().Trim(new[] { '\0' });

                            

                            // The work address is built through the vendor library's factory
                            // methods and tagged with the Work purpose.
                            var address = BaseCDAModel.CreateAddress();
                            address.AustralianAddress = BaseCDAModel.CreateAustralianAddress();
                            address.AddressPurpose = AddressPurpose.Work;

                            var austAddress = address.AustralianAddress;
                            austAddress.PostCode = reader.GetString(reader.GetOrdinal("POSTCODE")).Trim().Trim(new[] { '\0' });
                            austAddress.SuburbTownLocality = reader.GetString(reader.GetOrdinal("WORK_SUBURB_TOWN")).Trim().Trim(new[] { '\0' });

                            // Address lines (besides suburb and postcode) are optional
                            address.AustralianAddress.UnstructuredAddressLines = new List<string>();
                            // WORK_ADDRESS_LINE_1 to WORK_ADDRESS_LINE_4 are read in order, and a
                            // line is kept only if it is non-empty after trimming, so "12 High
                            // St", "", "\0", "Level 2" gives two lines.
                            for (int i = 1; i <= 4; i++)
                            {
                                var val = reader.GetString(reader.GetOrdinal("WORK_ADDRESS_LINE_" + i));

                                if (!string.IsNullOrEmpty(val))
                                {
                                    val = val.Trim().Trim(new[]{'\0'});
                                }

                                if (!string.IsNullOrEmpty(val))
                                {
                                    address.AustralianAddress.UnstructuredAddressLines.Add(val);
                                }
                            }

                            healthProfessional.AddOrganisationAddress(address);
                            // Phone, fax and email are all added as business contacts of the
                            // organisation, not of the person, even though E_MAIL comes from the
                            // doctor's row.
                            healthProfessional.AddOrganisationCommunicationDetails(ElectronicCommunicationUsage.Business, ElectronicCommunicationMedium.TelephoneNumber, reader.GetString(reader.GetOrdinal("WORK_PHONE_NUMBER")).Trim().Trim(new[] { '\0' }));
                            healthProfessional.AddOrganisationCommunicationDetails(ElectronicCommunicationUsage.Business, ElectronicCommunicationMedium.Fax, reader.GetString(reader.GetOrdinal("WORK_FAX_NUMBER")).Trim().Trim(new[] { '\0' }));
                            healthProfessional.AddOrganisationCommunicationDetails(ElectronicCommunicationUsage.Business, ElectronicCommunicationMedium.ElectronicMail, reader.GetString(reader.GetOrdinal("E_MAIL")).Trim().Trim(new[] { '\0' }));
                        }
                        else
                        {
                            // No row means the doctor id and location id do not match any joined
                            // record; the message carries both ids.
                            throw new KeyNotFoundException(string.Format("Referral Doctor {0} at Location {1} not found", referralDoctorId, locationId));
                        }
                    }
                }
            }

            return healthProfessional;
        }
    }
}
