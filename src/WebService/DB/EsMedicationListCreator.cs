/*
 * Turns one database row into an Event Summary medication entry, acting as the processOneRecord
 * override of AbstractMedicationListCreator. Directions come from the first non-blank of the full
 * directions and dosage columns. The medicine is coded from the XML fragment in LINK_AMT_NODE when
 * it is present and readable, and falls back to the short description otherwise. Caller-supplied
 * medicationParams, matched by drug id, add change type, status, description and reason. When a
 * code-system version was read from the XML, it is also set on the change codes.
 */
using Nehta.HL7.CDA;
using Nehta.HL7.CDA.CDA.Entries;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.Common.Exceptions;
using Nehta.VendorLibrary.CDA.Generator.Enums;
using Nehta.VendorLibrary.CDA.SCSModel;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Renmera;
using RenleRio.DB;

namespace RenleRio.WebService.DB
{
    public class EsMedicationListCreator : AbstractMedicationListCreator
    {
        /// <summary>
        /// Matched against DRUG_ID for each row. When this is null, no row gets change details.
        /// </summary>
        public List<EsMedicationParams> medicationParams { get; set; }

        /// <summary>
        /// Linear search that returns the first entry with the given drugId, so with duplicates the
        /// earlier entry wins. Returns null when nothing matches.
        /// </summary>
        private EsMedicationParams getMedicationParamsByDrugId(int drugId)
        {
            foreach (EsMedicationParams em in medicationParams ?? new List<EsMedicationParams>()) // null when the caller sends no list
            {
                if (em.drugId == drugId)
                    return em;
            }

            return null;
        }

        public EsMedicationListCreator(DatabaseAccess db) : base(db)
        {

        }

        protected override object processOneRecord(System.Data.Common.DbDataReader reader)
        {
            var medicationItem = Nehta.VendorLibrary.CDA.Common.EventSummary.CreateMedication();

            // Indication and comment are filled only for drug ids listed in the base-class flag
            // arrays. A null or empty array leaves them unset for every row.
            if (MedicineClinicalIndicationFlags != null && MedicineClinicalIndicationFlags.Length > 0 && MedicineClinicalIndicationFlags.Contains(reader.GetInt32(reader.GetOrdinal("DRUG_ID"))))
            {
                medicationItem.ClinicalIndication = reader.GetString(reader.GetOrdinal("PROBLEM_TEXT")).Trim().Trim('\0');
            }
            if (MedicineIncludeCommentsFlags != null && MedicineIncludeCommentsFlags.Length > 0 && MedicineIncludeCommentsFlags.Contains(reader.GetInt32(reader.GetOrdinal("DRUG_ID"))))
            {
                medicationItem.Comment = reader.GetString(reader.GetOrdinal("NOTES")).Trim().Trim('\0');
            }

            // DBNull becomes an empty string before trimming, so a missing value and
            // whitespace-only text are treated alike.
            string directions = (reader.IsDBNull(reader.GetOrdinal("DIRECTIONS_FULL_TEXT")) ? "" : reader.GetString(reader.GetOrdinal("DIRECTIONS_FULL_TEXT"))).Trim();
            if (!String.IsNullOrEmpty(directions))
            {
                medicationItem.Directions = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateStructuredText(directions);   //REQUIRED
            }
            else
            {
                string dosage = (reader.IsDBNull(reader.GetOrdinal("DOSAGE_FULL_TEXT")) ? "" : reader.GetString(reader.GetOrdinal("DOSAGE_FULL_TEXT"))).Trim();

                if (!String.IsNullOrEmpty(dosage))
                    medicationItem.Directions = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateStructuredText(dosage);   //REQUIRED
                else
                {
                    // Directions are always set: when neither text is present, a NotApplicable
                    // null flavour is used.
                    medicationItem.Directions = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateStructuredText(NullFlavour.NotApplicable);
                }
            }

            string linkAmtNode = (reader.IsDBNull(reader.GetOrdinal("LINK_AMT_NODE")) ? "" : reader.GetString(reader.GetOrdinal("LINK_AMT_NODE"))).Trim();

            //Important! Convert NAFI code system version (just a decimal) to an URL
            string urlCodeSystemVersion = "http://snomed.info/sct/32506021000036107/version/";
            // Declared outside the try so the change codes below can tell whether a version was
            // actually read.
            string nafiCodeSystemVersion = "";

            // An empty node means there is no coded medicine, and the short description is passed
            // in two argument positions.
            if (String.IsNullOrEmpty(linkAmtNode))
            {
                //Not linked, therefore use NAFI Brand Name only.
                medicationItem.Medicine = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicine(null, null, reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'), reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'), null);
            }
            else
            {
                // Any exception while parsing or reading values leads to the catch and the
                // brand-name-only medicine. If the failure comes after the version was read,
                // nafiCodeSystemVersion stays set and the change codes still get the URL.
                try
                {
                    XmlDocument amt = new XmlDocument();
                    amt.LoadXml(linkAmtNode);

                    //Important! Convert NAFI code system version to an URL
                    nafiCodeSystemVersion = getXPathValue(amt, "/code/@codeSystemVersion");
                    // Example: a codeSystemVersion attribute of V makes the version URL the fixed
                    // prefix followed by V.
                    urlCodeSystemVersion += nafiCodeSystemVersion;


                    List<ICodableTranslation> medicineTranslations = new List<ICodableTranslation>()
                        {
                            BaseCDAModel.CreateCodableTranslation(getXPathValue(amt,"/code/translation/@code"),
                                                                  getXPathValue(amt,"/code/translation/@codeSystem"),
                                                                  getXPathValue(amt,"/code/translation/@codeSystemName"),
                                                                  getXPathValue(amt, "/code/translation/@codeSystemVersion"),
                                                                  getXPathValue(amt, "/code/translation/@displayName"))

                        };

                    medicationItem.Medicine = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicine(getXPathValue(amt, "/code/@code"),
                                                                                                    Nehta.VendorLibrary.CDA.Generator.Enums.CodingSystem.SnomedCT,
                                                                                                    urlCodeSystemVersion,
                                                                                                    getXPathValue(amt, "/code/@displayName"),
                                                                                                    reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'),
                                                                                                    medicineTranslations);
                }
                catch
                {
                    //If malformed, use NAFI Brand Name only.
                    medicationItem.Medicine = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicine(null, null, reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'), reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'), null);
                }
            }

            // Rows without a matching param get no change fields at all.
            var medParams = getMedicationParamsByDrugId(reader.GetInt32(reader.GetOrdinal("DRUG_ID")));

            if (medParams != null)
            {
                medicationItem.ChangeType = BaseCDAModel.CreateCodableText<Nehta.VendorLibrary.CDA.Common.Enums.ChangeTypeSnomed>
                    (Renmera.Common.Utils.NumToEnum<ChangeTypeSnomed>(medParams.changeType));

                medicationItem.ChangeStatus = BaseCDAModel.CreateCodableText<Nehta.VendorLibrary.CDA.Common.Enums.ChangeStatus>
                (Renmera.Common.Utils.NumToEnum<ChangeStatus>(medParams.recommOrChange));

                medicationItem.ChangeDescription = medParams.changeDescription;


                
                 // A null or empty reason becomes an Unknown null flavour, so the reason is always
                 // set.
                 medicationItem.ChangeReason = (!string.IsNullOrEmpty(medParams.changeReason)) ? BaseCDAModel.CreateStructuredText(medParams.changeReason) :
                           BaseCDAModel.CreateStructuredText(NullFlavour.Unknown);   //REQUIRED
                


                //Set codesystemversion if not empty in the NAFI table.
                if (!String.IsNullOrEmpty(nafiCodeSystemVersion))
                {
                    // Both change codes get the same version URL as the medicine, but only when
                    // the XML supplied a version. Otherwise CodeSystemVersion is left as created.
                    medicationItem.ChangeType.CodeSystemVersion = urlCodeSystemVersion;
                    medicationItem.ChangeStatus.CodeSystemVersion = urlCodeSystemVersion;
                }
            }

            return medicationItem;
        }
    }
}
