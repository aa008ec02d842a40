/*
 * Maps one row of a medication query to a shared health summary medication, as the per-row step
 * the inherited list creator reaches through processOneRecord. Inherited drug-id flag arrays
 * decide, row by row, whether the clinical indication and notes are copied. Directions fall back
 * from full directions to dosage text to a not-applicable null flavour. The medicine is coded from
 * an XML fragment in LINK_AMT_NODE when one is present; otherwise it carries just the short
 * description.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml;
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
    public class ShsMedicationListCreator : AbstractMedicationListCreator
    {
        public ShsMedicationListCreator(DatabaseAccess db)
            : base(db)
        {
        }

        protected override object processOneRecord(DbDataReader reader)
        {
            IMedication medication = SharedHealthSummary.CreateMedication();

            // Only rows whose DRUG_ID appears in the flag array get a clinical indication; a null
            // or empty array turns this off for every row.
            if (MedicineClinicalIndicationFlags != null && MedicineClinicalIndicationFlags.Length > 0
                && MedicineClinicalIndicationFlags.Contains(reader.GetInt32(reader.GetOrdinal("DRUG_ID"))))
            {
                medication.ClinicalIndication = reader.GetString(reader.GetOrdinal("PROBLEM_TEXT")).Trim().Trim(new char[] { '\0' });
            }


            // Notes follow the same rule with the comment flag array, e.g. flags {12, 40} copy
            // notes only for drugs 12 and 40.
            if (MedicineIncludeCommentsFlags != null && MedicineIncludeCommentsFlags.Length > 0
                && MedicineIncludeCommentsFlags.Contains(reader.GetInt32(reader.GetOrdinal("DRUG_ID"))))
            {
                medication.Comment = reader.GetString(reader.GetOrdinal("NOTES")).Trim().Trim(new char[] { '\0' });
            }

            // A null column is read as empty, so null, empty and blank directions all fall through
            // to the dosage text.
            string directions = (reader.IsDBNull(reader.GetOrdinal("DIRECTIONS_FULL_TEXT")) ? "" : reader.GetString(reader.GetOrdinal("DIRECTIONS_FULL_TEXT"))).Trim();
            if (!String.IsNullOrEmpty(directions))
            {
                medication.Directions = BaseCDAModel.CreateStructuredText(directions);
            }
            else
            {
                string dosage = (reader.IsDBNull(reader.GetOrdinal("DOSAGE_FULL_TEXT")) ? "" : reader.GetString(reader.GetOrdinal("DOSAGE_FULL_TEXT"))).Trim();
                if (!String.IsNullOrEmpty(dosage))
                    medication.Directions = BaseCDAModel.CreateStructuredText(dosage);
                else
                    medication.Directions = BaseCDAModel.CreateStructuredText(NullFlavour.NotApplicable);
            }

            // The XPath reads below expect a root code element with a translation child; an empty
            // value leaves the medicine uncoded.
            string nodeAmt = (reader.IsDBNull(reader.GetOrdinal("LINK_AMT_NODE")) ? "" : reader.GetString(reader.GetOrdinal("LINK_AMT_NODE"))).Trim();

            if (String.IsNullOrEmpty(nodeAmt))
            {
                medication.Medicine = BaseCDAModel.CreateMedicine(null, null, reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim(new char[] { '\0' }),
                    reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim(new char[] { '\0' }));
            }
            else
            {
                try
                {
                    XmlDocument nodeDoc = new XmlDocument();
                    nodeDoc.LoadXml(nodeAmt);

                    List<ICodableTranslation> translations = new List<ICodableTranslation>
                    {
                        BaseCDAModel.CreateCodableTranslation(
                            getXPathValue(nodeDoc, "/code/translation/@code"), getXPathValue(nodeDoc, "/code/translation/@codeSystem"),
                            getXPathValue(nodeDoc, "/code/translation/@codeSystemName"), getXPathValue(nodeDoc, "/code/translation/@codeSystemVersion"),
                            getXPathValue(nodeDoc, "/code/translation/@displayName") )
                    };

                    // The code is tagged with the Australian national clinical terminology code
                    // system, and the short description is kept alongside the coded display name.
                    medication.Medicine = BaseCDAModel.CreateMedicine(getXPathValue(nodeDoc, "/code/@code"),
                        CodingSystem.NationalClinicalTerminologyServiceAustraliaAP, getXPathValue(nodeDoc, "/code/@codeSystemVersion"), getXPathValue(nodeDoc, "/code/@displayName"), reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim(new char[] { '\0' }), translations);
                }
                catch
                {
                    // Any failure while parsing or reading the fragment, such as malformed XML,
                    // falls back to the same uncoded medicine as an empty fragment.
                    medication.Medicine = BaseCDAModel.CreateMedicine(null, null, reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim(new char[] { '\0' }),
                    reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim(new char[] { '\0' }));
                }
            }


            return medication;
        }
    }
}
