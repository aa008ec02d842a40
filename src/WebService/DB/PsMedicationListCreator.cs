/*
 * Turns one database row into a dispense request and fills its medication item with indication,
 * comment, directions and medicine, acting as the processOneRecord override of
 * AbstractMedicationListCreator. The steps follow EsMedicationListCreator, except that no change
 * details are built. When LINK_AMT_NODE is empty or unreadable, the medicine comes from a
 * four-argument CreateMedicine call with only the short description. Directions fall back from
 * full directions to dosage text to a NotApplicable null flavour, so they are always set.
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
    public class PsMedicationListCreator : AbstractMedicationListCreator
    {
        public PsMedicationListCreator(DatabaseAccess db) : base(db)
        {

        }

        protected override object processOneRecord(System.Data.Common.DbDataReader reader)
        {
            var respItem = BaseCDAModel.CreateDispenseRequest();


            // Indication and comment depend on the drug id appearing in the base-class flag
            // arrays. A null or empty array skips them.
            if (MedicineClinicalIndicationFlags != null && MedicineClinicalIndicationFlags.Length > 0 && MedicineClinicalIndicationFlags.Contains(reader.GetInt32(reader.GetOrdinal("DRUG_ID"))))
            {
                respItem.MedicationItem.ClinicalIndication = reader.GetString(reader.GetOrdinal("PROBLEM_TEXT")).Trim().Trim('\0');
            }

            if (MedicineIncludeCommentsFlags != null && MedicineIncludeCommentsFlags.Length > 0 && MedicineIncludeCommentsFlags.Contains(reader.GetInt32(reader.GetOrdinal("DRUG_ID"))))
            {
                respItem.MedicationItem.Comment = reader.GetString(reader.GetOrdinal("NOTES")).Trim().Trim('\0');
            }

            // DBNull reads as empty, so null and blank directions both fall through to the dosage
            // column.
            string directions = (reader.IsDBNull(reader.GetOrdinal("DIRECTIONS_FULL_TEXT")) ? "" : reader.GetString(reader.GetOrdinal("DIRECTIONS_FULL_TEXT"))).Trim();
            if (!String.IsNullOrEmpty(directions))
            {
                respItem.MedicationItem.Directions = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateStructuredText(directions);   //REQUIRED
            }
            else
            {
                string dosage = (reader.IsDBNull(reader.GetOrdinal("DOSAGE_FULL_TEXT")) ? "" : reader.GetString(reader.GetOrdinal("DOSAGE_FULL_TEXT"))).Trim();

                if (!String.IsNullOrEmpty(dosage))
                    respItem.MedicationItem.Directions = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateStructuredText(dosage);   //REQUIRED
                else
                {
                    respItem.MedicationItem.Directions = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateStructuredText(NullFlavour.NotApplicable);
                }
            }

            // Holds the trimmed XML fragment. An empty value or DBNull means the row has no coded
            // medicine.
            string linkAmtNode = (reader.IsDBNull(reader.GetOrdinal("LINK_AMT_NODE")) ? "" : reader.GetString(reader.GetOrdinal("LINK_AMT_NODE"))).Trim();

            //Important! Convert NAFI code system version (just a decimal) to an URL
            string urlCodeSystemVersion = "http://snomed.info/sct/32506021000036107/version/";

            if (String.IsNullOrEmpty(linkAmtNode))
            {
                //Not linked, therefore use NAFI Brand Name only.
                respItem.MedicationItem.Medicine = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicine(null,null,null, reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'));
            }
            else
            {
                // Any parse or lookup failure is swallowed and replaced by the brand-name-only
                // medicine, so a bad fragment does not stop processing of the row.
                try
                {
                    XmlDocument amt = new XmlDocument();
                    amt.LoadXml(linkAmtNode);

                    //Important! Convert NAFI code system version to an URL
                    urlCodeSystemVersion += getXPathValue(amt, "/code/@codeSystemVersion");


                    List<ICodableTranslation> medicineTranslations = new List<ICodableTranslation>()
                        {
                            BaseCDAModel.CreateCodableTranslation(getXPathValue(amt,"/code/translation/@code"),
                                                                  getXPathValue(amt,"/code/translation/@codeSystem"),
                                                                  getXPathValue(amt,"/code/translation/@codeSystemName"),
                                                                  getXPathValue(amt, "/code/translation/@codeSystemVersion"),
                                                                  getXPathValue(amt, "/code/translation/@displayName"))

                        };

                    respItem.MedicationItem.Medicine = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicine(getXPathValue(amt, "/code/@code"),
                                                                                                    Nehta.VendorLibrary.CDA.Generator.Enums.CodingSystem.SnomedCT,
                                                                                                    urlCodeSystemVersion,
                                                                                                    getXPathValue(amt, "/code/@displayName"),
                                                                                                    reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'),
                                                                                                    medicineTranslations);
                }
                catch
                {
                    //If malformed, use NAFI Brand Name only.
                    respItem.MedicationItem.Medicine = Nehta.VendorLibrary.CDA.Common.BaseCDAModel.CreateMedicine(null, null, null, reader.GetString(reader.GetOrdinal("SHORT_DESC")).Trim().Trim('\0'));
                
                }
            }

            return respItem;
        }
    }
}
