/*
 * Reads and writes electronic-prescription drug records in the clinical database. A prescribed
 * drug line is found by its eRx SCID and sequence number and joined to its encounter for the
 * patient id. That record can then be paired with a dispense notification and stored as a new
 * crs_drug_notification row. Error text can also be written back onto all drug rows for a SCID.
 * Each public call opens and disposes its own DatabaseAccess.
 */
using Nehta.VendorLibrary.SM.ErxNotification;
using System;
using System.Data.Common;
using RenleRio.Common;
using RenleRio.WebService;

namespace RenleRio.DB
{
    public class DrugRepository
    {
        /// <summary>
        /// Holds one row of the SCID lookup; Repeats stays null when its column is null, and text
        /// fields default to empty strings.
        /// </summary>
        public class EncounterSegmentDrug
        {
            public int PatientId = 0;
            public int DrugId = 0;
            public int DrugCount = 0;
            public DateTime? ScriptDate = null;
            public string DosageFullText = "";
            public string ScriptNumber = "";
            public string ShortDescription = "";
            public string Quantity = "";
            public int? Repeats = null;
        }

        /// <summary>
        /// Has the same shape as EncounterSegmentDrug, with DosageInstruction in place of
        /// DosageFullText.
        /// </summary>
        public class DrugNotification
        {
            public int PatientId = 0;
            public int DrugId = 0;
            public int DrugCount = 0;
            public DateTime? ScriptDate = null;
            public string DosageInstruction = "";
            public string ScriptNumber = "";
            public string ShortDescription = "";
            public string Quantity = "";
            public int? Repeats = null;
        }

        public static EncounterSegmentDrug GetEncounterSegmentDrugByERXSCIDSequence(string scid, int sequenceNo)
        {
            EncounterSegmentDrug res = null;

            // A null SCID is treated as an empty string and its quotes are doubled; the sequence
            // number is an int and goes in as digits.
            string sSQL =
                "select e.Patient_id, esd.drug_id, esd.drug_count, esd.script_date, ";
            sSQL +=
                "    esd.Dosage_full_text, esd.script_number, esd.Short_Desc, esd.Quantity, esd.Repeats ";
            sSQL +=
                "    from crs_encounter e, crs_enc_segment_drug esd ";
            sSQL +=
                "    where (e.encounter_id = esd.encounter_id) and ";
            sSQL +=
                "    (esd.erx_scid = '" + (scid ?? "").Replace("'", "''") + "') and (esd.erx_sequence_no = " + sequenceNo.ToString() + ")";

            using (DatabaseAccess clinDatAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {

                using (var clinDbCmd = clinDatAccess.getClinicalCommand(sSQL))
                using (DbDataReader myDataReader = clinDbCmd.ExecuteReader())
                {
                    // Only the first matching row is read; no match leaves the result null, which
                    // callers must handle.
                    if (myDataReader.Read())
                    {
                        res = new EncounterSegmentDrug();
                        res.PatientId = myDataReader.GetInt32(myDataReader.GetOrdinal("Patient_id"));
                        res.DrugId = myDataReader.GetInt32(myDataReader.GetOrdinal("Drug_id"));
                        res.DrugCount = myDataReader.GetInt32(myDataReader.GetOrdinal("drug_count"));
                        res.ScriptDate = DatabaseAccess.GetDateTime(myDataReader, "script_date");
                        // Text columns are trimmed of whitespace and then of NUL characters.
                        res.DosageFullText = myDataReader.GetString(myDataReader.GetOrdinal("Dosage_full_text")).Trim().Trim(new[] { '\0' });
                        res.ScriptNumber = myDataReader.GetString(myDataReader.GetOrdinal("script_number")).Trim().Trim(new[] { '\0' });
                        res.ShortDescription = myDataReader.GetString(myDataReader.GetOrdinal("Short_Desc")).Trim().Trim(new[] { '\0' });
                        res.Quantity = myDataReader.GetString(myDataReader.GetOrdinal("Quantity")).Trim().Trim(new[] { '\0' });
                        if (!myDataReader.IsDBNull(myDataReader.GetOrdinal("Repeats")))
                        {
                            res.Repeats = myDataReader.GetInt32(myDataReader.GetOrdinal("Repeats"));
                        }
                    }
                }
            }
            return res;
        }

        public static void InsertDrugNotification(EncounterSegmentDrug drug, ErxNotification.PrescriptionType prescriptionType)
        {
            int? remainingRepeats = null;
            // Remaining repeats are known only when both counts are present: 5 authorised with
            // supply number 2 gives 3; otherwise null is passed to SqlInsertUpdateInt.
            if (prescriptionType.NumberOfRepeatsAuthorised != null && prescriptionType.SupplyNumber != null)
            {
                remainingRepeats = prescriptionType.NumberOfRepeatsAuthorised.Value - prescriptionType.SupplyNumber.Value;
            }

            using (DatabaseAccess clinDatAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // The new notify_id comes from the CRS_DRUG_NOTIFY_ID_GEN generator on the
                // clinical connection of this same DatabaseAccess.
                int newId = Identity.GetNextGeneratorID("CRS_DRUG_NOTIFY_ID_GEN", clinDatAccess.ClinicalConnection);

                string sSQL =
                    "insert into crs_drug_notification ";
                sSQL +=
                    "    (notify_id, patient_id, drug_id, drug_count, script_date, short_desc, dosage_instruction, quantity, repeats, script_number, notification_type, dispensed_date, dispensed_pharmacy, dispensed_quantity, dispensed_product, remaining_repeat, pharmacy_comments) ";
                // The values follow the column list in order. Patient and drug fields come from
                // the stored drug and notification_type comes from the notification's State.
                // Dispense details, remaining repeats and pharmacy comments come from the
                // notification.
                sSQL +=
                    "    Values (" + newId.ToString() + ", " + drug.PatientId + "," + drug.DrugId + "," + drug.DrugCount + "," + clinDatAccess.SqlInsertUpdateDateTime(drug.ScriptDate) + ",'" + drug.ShortDescription.Replace("'", "''") + "','" + drug.DosageFullText.Replace("'", "''") + "','" + drug.Quantity.Replace("'", "''") + "'," + DatabaseAccess.SqlInsertUpdateInt(drug.Repeats) + ",'" + drug.ScriptNumber.Replace("'", "''") + "','" + prescriptionType.State + "'," + clinDatAccess.SqlInsertUpdateDateTime(prescriptionType.DispenseDate) + ",'" + prescriptionType.PharmacyName.Replace("'", "''") + "'," + DatabaseAccess.SqlInsertUpdateInt(prescriptionType.DispensedQuantity) + ",'" + prescriptionType.DispensedItemDescription.Replace("'", "''") + "'," + DatabaseAccess.SqlInsertUpdateInt(remainingRepeats) + ",'" + prescriptionType.PharmacyNotes.Replace("'", "''") + "')";

                clinDatAccess.ClinicalExecSql(sSQL);
            }
        }

        public static void UpdateErxErrorsByScid(ErxScript erxScript, string errors)
        {
            using (DatabaseAccess clinDatAccess = new DatabaseAccess(SessionContext.DatabaseSession))
            {
                // Every drug row carrying this SCID is updated, whatever its sequence number, and
                // the error text replaces any earlier value.
                string sSQL =
                    "Update crs_enc_segment_drug ";
                sSQL +=
                    "    Set Erx_Errors = '" + errors.Replace("'", "''") + "'";
                sSQL +=
                    "    Where Erx_Scid = '" + erxScript.Scid.Replace("'", "''") + "'";

                clinDatAccess.ClinicalExecSql(sSQL);
            }
        }
    }
}
