/*
 * Holds a practice's name and HPI-O, and creates its CDA organisation object through a
 * BaseCDAModel factory at construction.
 */
using System.Collections.Generic;
using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.SCSModel.Common;

namespace RenleRio.WebService.DB
{
    public class PracticeDetails
    {
        public string PracticeName;
        public string PracticeHpiO;
        public IOrganisation PracticeOrganisation;

        public PracticeDetails()
        {
            PracticeOrganisation = BaseCDAModel.CreateOrganisation();
        }

        /// <summary>
        /// Wraps the current PracticeHpiO as a single HPIO identifier in a fresh list on each call.
        /// </summary>
        public List<Identifier> CreatePracticeHpiOIdentifierList()
        {
            return new List<Identifier> { BaseCDAModel.CreateHealthIdentifier(HealthIdentifierType.HPIO, PracticeHpiO) };
        }
    }
}
