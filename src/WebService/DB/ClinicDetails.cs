/*
 * Holds a clinic's contact details and HPI-O, and builds its CDA address and organisation objects
 * through BaseCDAModel factories at construction.
 */
using System.Collections.Generic;
using Nehta.VendorLibrary.CDA;
using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.SCSModel.Common;

namespace RenleRio.WebService.DB
{
    public class ClinicDetails
    {
        public string ClinicPhone;
        public string ClinicName;
        public string ClinicHpiO;
        public IAddress ClinicAddress;
        public IOrganisation ClinicOrganisation;

        public ClinicDetails()
        {
            ClinicAddress = BaseCDAModel.CreateAddress();
            ClinicOrganisation = BaseCDAModel.CreateOrganisation();
        }

        /// <summary>
        /// Builds a new one-item list on each call, reading ClinicHpiO at that moment, so set
        /// ClinicHpiO before calling.
        /// </summary>
        public List<Identifier> CreateClinicHpiOIdentifierList()
        {
            return new List<Identifier> { BaseCDAModel.CreateHealthIdentifier(HealthIdentifierType.HPIO, ClinicHpiO) };
        }
    }
}
