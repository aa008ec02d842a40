/*
 * Maps one row of a medication query to an e-referral medication instruction, as the per-row step
 * the inherited list creator reaches through processOneRecord. Directions use the dosage text, or
 * a not-applicable null flavour when it is blank. The medicine carries only the short description
 * as text.
 */
using System;
using System.Data.Common;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.CDAModel;
using Nehta.VendorLibrary.CDA.Generator.Enums;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.Common;
using Renmera.Common;
using RenleRio.DB;

namespace RenleRio.WebService.DB
{
    public class ERefMedicationListCreator : AbstractMedicationListCreator
    {
        public ERefMedicationListCreator(DatabaseAccess db)
            : base(db)
        {
        }

        protected override object processOneRecord(DbDataReader reader)
        {
            IMedicationInstruction medication = EReferral.CreateMedication();

            string dosage = (reader.GetString(reader.GetOrdinal("DOSAGE_FULL_TEXT")) ?? "").Trim();
            if (!String.IsNullOrEmpty(dosage))
                medication.Directions = BaseCDAModel.CreateStructuredText(dosage);
            else
                medication.Directions = BaseCDAModel.CreateStructuredText(NullFlavour.NotApplicable);

            // NUL characters are stripped from both ends after whitespace is trimmed.
            medication.Medicine = BaseCDAModel.CreateMedicine(null, null, null, reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim(new char[] { '\0' }));

            return medication;
        }
    }
}
