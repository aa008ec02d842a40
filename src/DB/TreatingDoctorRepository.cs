/*
 * Builds Nehta CDA HealthProfessional objects from a person row in the patients database and a
 * ClinicDetails value, and lists erx_entity_id values of active treating doctors. The two builder
 * methods differ only in their source: TREATING_DOCTORS keyed by doctor code, or STAFF keyed by
 * user name. Each reads the name, title and HPI-I of the first matching row and throws
 * ApplicationException when none matches. It then fills the organisation fields from the clinic
 * details after the connection is closed.
 */
namespace RenleRio.DB
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Text;
    using System.Data.Common;
    using System.Data;
    using Nehta.VendorLibrary.CDA;
    using Nehta.VendorLibrary.CDA.Common;
    using RenleRio.Common;
    using RenleRio.WebService;
    using RenleRio.WebService.DB;

    public class TreatingDoctorRepository
    {
        /// <summary>
        /// Every name part is cleaned by trimming whitespace and then '?' characters from both
        /// ends, so a stored " ?? " becomes empty. The given name is always a single entry, even
        /// when empty, and the name usage is always OfficialRecord.
        /// </summary>
        public static HealthProfessional CreateHealthProfessionFromTreatingDoctor(string doctorCode, string clinicCode, ClinicDetails clinicDetail, string occupation = null, bool mandatorySectionsOnly = false)
        {

            HealthProfessional ret = new HealthProfessional();
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // EHEALTHID is aliased to HPII so the reader uses the same column name as the
                // STAFF query.
                string strHealthProfSQL = "SELECT TITLE, GIVEN_NAME, FAMILY_NAME, EHEALTHID AS HPII FROM TREATING_DOCTORS WHERE DOCTOR_CODE='{0}'";

                using (DbCommand dbc = dbA.getPatientsCommand(string.Format(strHealthProfSQL, SqlLiteral.Escape(doctorCode))))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            IPersonName pn = BaseCDAModel.CreatePersonName();
                            pn.FamilyName = dbr.GetString(dbr.GetOrdinal("FAMILY_NAME")).Trim().Trim('?');

                            pn.GivenNames = new List<string> { dbr.GetString(dbr.GetOrdinal("GIVEN_NAME")).Trim().Trim('?') };
                            pn.NameUsages = new List<Nehta.VendorLibrary.CDA.Common.Enums.NameUsage>() { Nehta.VendorLibrary.CDA.Common.Enums.NameUsage.OfficialRecord };

                            // A title is added only when it is non-empty after cleanup, so an
                            // empty or all-'?' TITLE leaves Titles unset.
                            if (!string.IsNullOrEmpty(dbr.GetString(dbr.GetOrdinal("TITLE")).Trim().Trim('?')))
                            {
                                pn.Titles = new List<string>();
                                pn.Titles.Add(dbr.GetString(dbr.GetOrdinal("TITLE")).Trim().Trim('?'));
                            }

                            ret.PersonName = pn;
                            ret.PersonHpiI = dbr.GetString(dbr.GetOrdinal("HPII")).Trim().Trim('?');
                        }
                        else
                        {
                            // The lookup uses only the doctor code; clinicCode appears only in
                            // this message.
                            throw new ApplicationException("Doctor " + doctorCode + " ClinicCode " + clinicCode + " not found");
                        }
                    }
                }
            }

            // These steps run only after a row was found. The clinic address is always added,
            // while the phone is added as a workplace telephone only when it is non-empty.
            ret.PersonOccupation = CdaUtils.TryParseDoctorOccupation(occupation);
            ret.OrganisationName = clinicDetail.ClinicName;
            ret.OrganisationHpiO = clinicDetail.ClinicHpiO;
            ret.AddOrganisationAddress(clinicDetail.ClinicAddress);
            if (!string.IsNullOrEmpty(clinicDetail.ClinicPhone))
            {
                ret.AddOrganisationCommunicationDetails(Nehta.VendorLibrary.CDA.Common.Enums.ElectronicCommunicationUsage.Workplace, Nehta.VendorLibrary.CDA.Common.Enums.ElectronicCommunicationMedium.Telephone, clinicDetail.ClinicPhone);
            }

            return ret;
        }

        /// <summary>
        /// Builds the result the same way as CreateHealthProfessionFromTreatingDoctor, except that
        /// the person is read from STAFF by user name and the HPII column is read directly.
        /// </summary>
        public static HealthProfessional CreateHealthProfessionFromUser(string LoggedInUserName, string clinicCode, ClinicDetails clinicDetail, string occupation = null, bool mandatorySectionsOnly = false)
        {

            HealthProfessional ret = new HealthProfessional();
            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                string strHealthProfSQL = "SELECT TITLE, GIVEN_NAME, FAMILY_NAME, HPII FROM STAFF WHERE User_Name='{0}'";

                using (DbCommand dbc = dbA.getPatientsCommand(string.Format(strHealthProfSQL, SqlLiteral.Escape(LoggedInUserName))))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        if (dbr.Read())
                        {
                            IPersonName pn = BaseCDAModel.CreatePersonName();
                            pn.FamilyName = dbr.GetString(dbr.GetOrdinal("FAMILY_NAME")).Trim().Trim('?');

                            pn.GivenNames = new List<string> { dbr.GetString(dbr.GetOrdinal("GIVEN_NAME")).Trim().Trim('?') };
                            pn.NameUsages = new List<Nehta.VendorLibrary.CDA.Common.Enums.NameUsage>() { Nehta.VendorLibrary.CDA.Common.Enums.NameUsage.OfficialRecord };

                            if (!string.IsNullOrEmpty(dbr.GetString(dbr.GetOrdinal("TITLE")).Trim().Trim('?')))
                            {
                                pn.Titles = new List<string>();
                                pn.Titles.Add(dbr.GetString(dbr.GetOrdinal("TITLE")).Trim().Trim('?'));
                            }

                            ret.PersonName = pn;
                            ret.PersonHpiI = dbr.GetString(dbr.GetOrdinal("HPII")).Trim().Trim('?');
                        }
                        else
                        {
                            throw new ApplicationException("User " + LoggedInUserName + " ClinicCode " + clinicCode + " not found");
                        }
                    }
                }
            }

            ret.PersonOccupation = CdaUtils.TryParseDoctorOccupation(occupation);
            ret.OrganisationName = clinicDetail.ClinicName;
            ret.OrganisationHpiO = clinicDetail.ClinicHpiO;
            ret.AddOrganisationAddress(clinicDetail.ClinicAddress);
            if (!string.IsNullOrEmpty(clinicDetail.ClinicPhone))
            {
                ret.AddOrganisationCommunicationDetails(Nehta.VendorLibrary.CDA.Common.Enums.ElectronicCommunicationUsage.Workplace, Nehta.VendorLibrary.CDA.Common.Enums.ElectronicCommunicationMedium.Telephone, clinicDetail.ClinicPhone);
            }

            return ret;
        }

        /// <summary>
        /// Returns the distinct non-empty erx_entity_id values of locations whose doctor is active,
        /// each trimmed of whitespace and '?'. The collection is empty when none qualify.
        /// </summary>
        public static StringCollection GetErxEntityIds()
        {
            var ret = new StringCollection();
            var strsql = "Select Distinct tdl.erx_entity_id From treating_doctor_locations tdl, treating_doctors td ";
                strsql += "Where (td.doctor_code = tdl.doctor_code) And (td.is_Active = 'Y') and (tdl.erx_entity_id <> '')";

            using (DatabaseAccess dbA = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                using (DbCommand dbc = dbA.getPatientsCommand(strsql))
                {
                    using (DbDataReader dbr = dbc.ExecuteReader())
                    {
                        while (dbr.Read())
                        { 
                            string entId = dbr.GetString(dbr.GetOrdinal("erx_entity_id")).Trim().Trim('?');
                            // An id made only of spaces and '?' passes the SQL filter but is empty
                            // after cleanup, so it is skipped here.
                            if(!string.IsNullOrEmpty(entId)){
                                ret.Add(entId);
                            }
                        }
                    }
                }
            }
            return ret;
        }
    }
}
