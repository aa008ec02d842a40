/*
 * Reads one patient's given name, family name and date of birth by PATIENT_ID through the patients
 * command and returns them in out parameters, throwing ApplicationException when no row matches.
 */
using System;
using System.Data.Common;
using RenleRio.Common;

namespace RenleRio.DB
{
	public static class PatientRepository
	{
        /// <summary>
        /// Patient details
        /// </summary>
		public static void GetPatientDetailsByPatientId(int patientId, out string patientGivenName, out string patientFamilyName, out DateTime? patientDOB)
		{
			// The out parameters are assigned first so that every normal return leaves them set,
			// as C# requires.
			patientGivenName = "";
			patientFamilyName = "";
			patientDOB = default(DateTime?);

			using (DatabaseAccess da = new DatabaseAccess(SessionContext.DatabaseSession))
			{
				// patientId is an int, so the text added to the SQL is only its digits.
				using (DbCommand cmdPatients = da.getPatientsCommand("SELECT GIVEN_NAME, FAMILY_NAME, DATE_OF_BIRTH FROM PATIENTS WHERE PATIENT_ID=" + patientId.ToString()))
				{

                    using (DbDataReader drPatients = cmdPatients.ExecuteReader())
                    {
                        // Only the first row is read if more than one matches.
                        if (drPatients.Read())
                        {
                            // A NULL name column gives an empty name.
                            patientFamilyName = (drPatients.IsDBNull(drPatients.GetOrdinal("FAMILY_NAME")) ? "" : drPatients.GetString(drPatients.GetOrdinal("FAMILY_NAME"))).Trim();
                            patientGivenName = (drPatients.IsDBNull(drPatients.GetOrdinal("GIVEN_NAME")) ? "" : drPatients.GetString(drPatients.GetOrdinal("GIVEN_NAME"))).Trim();
                            // The date of birth is read through the DatabaseAccess.GetDateTime
                            // helper rather than directly from the reader.
                            patientDOB = DatabaseAccess.GetDateTime(drPatients,"DATE_OF_BIRTH");
                     
                        }
                        else
                        {
                            throw new System.ApplicationException(String.Format("PatientID {0} not found", patientId));
                        }
                    }
				}
			}
		}
	}
}
