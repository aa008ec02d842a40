/*
 * Builds a typed list of patient medications by running one or two SQL queries per requested drug
 * id. The first row found goes to processOneRecord, which derived classes override to create the
 * medication object of type T. The first query ties the drug to the problem text of its latest
 * encounter. When that query yields no row, a second query reads the drug table alone and accepts
 * only a drug flagged current. getXPathValue is a helper that derived classes can use to read
 * values from XML.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Data.Common;
using RenleRio.DB;

namespace RenleRio.WebService.DB
{
    /// <summary>
    /// Derived classes must override processOneRecord to return objects castable to the T used when
    /// calling createMedications.
    /// </summary>
    public abstract class AbstractMedicationListCreator
    {
        /// <summary>
        /// Supplies a new clinical command for each query; each command and reader is disposed at
        /// the end of its using block.
        /// </summary>
        private readonly DatabaseAccess _db;
        public int[] MedicineClinicalIndicationFlags { get; set; }

        public int[] MedicineIncludeCommentsFlags { get; set; }

        public AbstractMedicationListCreator(DatabaseAccess db)
        {
            _db = db;
        }
        /**
         * derived classes create one medication from the current record
         */
        protected virtual Object processOneRecord(DbDataReader reader)
        {
            return null;
        }

        /// <summary>
        /// Evaluates the xpath relative to the document element and returns "" when nothing
        /// matches. Otherwise it returns the node's Value, which System.Xml gives as null for
        /// element nodes, so the expression should select an attribute or text node.
        /// </summary>
        protected string getXPathValue(XmlDocument doc, String xpath)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(xpath);
            if (node == null)
            {
                return "";
            }
            return node.Value;
        }

        /// <summary>
        /// Returns one entry for each id that either query finds, in the order of medicineIds. Ids
        /// with no row are skipped, and a null or empty id array gives an empty list.
        /// </summary>
        public List<T> createMedications<T>(int patientId, int[] medicineIds)
        {
            List<T> medications = new List<T>();
            if (medicineIds != null && medicineIds.Length > 0)
            {
                for (int i = 0; i < medicineIds.Length; i++)
                {
                    // True means no row has been taken for this id yet, which triggers the
                    // fallback query below.
                    bool isCurrentDrugQuery = true;
                    // The subquery keeps only rows from the highest encounter id in which the
                    // patient has this drug in a segment, and the ORDER BY puts the latest expiry
                    // first. If drug 31 of patient 5 appears in encounters 3 and 9, only encounter
                    // 9 rows remain; of two segments there, the later-expiring one is read.
                    // Because of the RIGHT JOIN, a segment with no matching problem still yields a
                    // row, with a null PROBLEM_TEXT.
                    using (DbCommand aCommand = _db.getClinicalCommand(

                    string.Format(@"SELECT P_DRUG.DRUG_ID,
                                             PAT_PROBLEM.PROBLEM_TEXT, 
                                             P_DRUG.SHORT_DESC, 
                                             P_DRUG.DOSAGE_FULL_TEXT,
                                             P_DRUG.DIRECTIONS_FULL_TEXT,
                                             P_DRUG.NOTES,
                                             P_DRUG.LINK_AMT_NODE, P_DRUG.GGPIREFERENCEGUID
                                             FROM 
                                             CRS_PATIENT_DRUG P_DRUG, CRS_ENC_SEGMENT_DRUG SEG_DRUG, 
                                       CRS_PATIENT_PROBLEM PAT_PROBLEM RIGHT JOIN                           CRS_ENC_SEGMENT SEG_PROBLEM ON
                                      (SEG_PROBLEM.PATIENT_ID=PAT_PROBLEM.PATIENT_ID) AND
                                      (SEG_PROBLEM.PROBLEM_ID = PAT_PROBLEM.PROBLEM_ID) 
                                       WHERE 
                                             P_DRUG.PATIENT_ID={0} 
                                         AND P_DRUG.DRUG_ID={1}
                                         AND P_DRUG.PATIENT_ID=SEG_PROBLEM.PATIENT_ID 
                                         AND P_DRUG.DRUG_ID=SEG_DRUG.DRUG_ID
                            AND P_DRUG.PATIENT_ID=SEG_PROBLEM.PATIENT_ID
                            AND SEG_PROBLEM.ENCOUNTER_ID=SEG_DRUG.ENCOUNTER_ID
                            AND SEG_PROBLEM.SEGMENT_ID=SEG_DRUG.SEGMENT_ID
                            AND SEG_DRUG.encounter_id = 
                              (
                              select Max(SEG.encounter_id) from CRS_ENC_SEGMENT_DRUG SEG, CRS_ENC_SEGMENT SEG_PRB
                              WHERE SEG.SEGMENT_ID=SEG_PRB.SEGMENT_ID
                              AND SEG.ENCOUNTER_ID=SEG_PRB.ENCOUNTER_ID
                              AND SEG_PRB.PATIENT_ID = {0}
                              AND SEG.DRUG_ID=SEG_DRUG.DRUG_ID
                              )
                           ORDER BY P_DRUG.DRUG_ID, SEG_DRUG.EXPIRY_DATETIME DESC
                        ",
                        patientId,
                        medicineIds[i]))
                    )
                    {
                        using (DbDataReader aReader = aCommand.ExecuteReader())
                        {
                            // Only the first row is used; any further rows for the same drug are
                            // ignored.
                            if (aReader.Read())
                            {
                                // The cast throws InvalidCastException if processOneRecord returns
                                // an object of a type other than T.
                                medications.Add((T)processOneRecord(aReader));
                                isCurrentDrugQuery = false;
                            }
                        }
                    }
                    // When the drug is linked to no encounter problem, fall back to the drug table
                    // alone, with a null PROBLEM_TEXT column (the creators read it by name), and only if the drug is flagged current.
                    if (isCurrentDrugQuery)
                    {
                        using (DbCommand aCommand = _db.getClinicalCommand(

                             string.Format(@"SELECT P_DRUG.DRUG_ID,null AS PROBLEM_TEXT, P_DRUG.SHORT_DESC, 
                                               P_DRUG.DOSAGE_FULL_TEXT,
                                               P_DRUG.DIRECTIONS_FULL_TEXT,
                                               P_DRUG.NOTES,
                                               P_DRUG.LINK_AMT_NODE, P_DRUG.GGPIREFERENCEGUID
                         FROM CRS_PATIENT_DRUG P_DRUG
                                                    WHERE 
                                             P_DRUG.PATIENT_ID={0} 
                                           AND P_DRUG.DRUG_ID={1} AND P_DRUG.CURRENT_FLAG='Y'
                           ORDER BY P_DRUG.DRUG_ID DESC
                         ",
                            patientId,
                            medicineIds[i]))
                            )
                        {
                            using (DbDataReader aReader = aCommand.ExecuteReader())
                            {
                                // Handled like the first query. If this also returns nothing, the
                                // id adds no medication.
                                if (aReader.Read())
                                {
                                    medications.Add((T)processOneRecord(aReader));
                                    isCurrentDrugQuery = true;
                                }
                            }
                        }
                    }
                }
            }
            return medications;
        }
    }

}
