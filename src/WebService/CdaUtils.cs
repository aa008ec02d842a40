/*
 * Static helpers that turn loose text values from the database into Nehta CDA model types. They
 * parse occupations and exclusion statements, compact address lines, build Australian addresses
 * and build health identifier lists. CreateAustraliaAddress uses GetAddressLinesList for its
 * street lines; the other helpers stand alone.
 */
using System;
using System.Collections.Generic;

using Nehta.VendorLibrary.CDA.Common;
using Nehta.VendorLibrary.CDA.Common.Enums;
using Nehta.VendorLibrary.CDA.SCSModel.Common;
using Nehta.VendorLibrary.CDA;
using Renmera.Common;

namespace RenleRio.WebService
{
    internal class CdaUtils
    {
        /// <summary>
        /// Returns null for a null or empty description and for text that is not an Occupation
        /// name. A failed parse is logged, not thrown.
        /// </summary>
        public static Occupation? TryParseDoctorOccupation(string occupationDescription)
        {
            try
            {
                if (!string.IsNullOrEmpty(occupationDescription))
                {
                    switch (occupationDescription)
                    {
                        default:
                            // Matching ignores case. Enum parsing also accepts a numeric string as
                            // the underlying value.
                            return (Occupation)Occupation.Parse(typeof(Occupation), occupationDescription, ignoreCase: true);
                    }
                }
                else
                {
                    return null;
                }

            }
            catch (ArgumentException ex)
            {
                // Enum parsing reports an unknown name with ArgumentException. Only that type is
                // caught here, so other exceptions still reach the caller.
                ZedLog.Log(LogCategory.Exception, "TryParseDoctorOccupation failed, returning Occupation.Undefined  " + ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the occupation parser, this throws on both null and unrecognised text, so callers
        /// must pass one of the three phrases.
        /// </summary>
        public static NCTISGlobalStatementValues ParseExclustionStatement(string exclusionStatement)
        {
            if (exclusionStatement != null)
            {
                // Upper-casing makes the match case-insensitive, but spacing must be exact: "none
                // known" maps to NoneKnown, while "None  Known" with two spaces throws.
                switch (exclusionStatement.ToUpper())
                {
                    case "NOT ASKED": return NCTISGlobalStatementValues.NotAsked;
                    case "NONE KNOWN": return NCTISGlobalStatementValues.NoneKnown;
                    case "NONE SUPPLIED": return NCTISGlobalStatementValues.NoneSupplied;
                    default: throw new Exception("Invalid Exclusion Statement '" + exclusionStatement + "'");

                }
            }
            else
            {
                throw new Exception("Exclusion Statement not defined");
            }
        }

        /// <summary>
        /// Passes empty third and fourth lines, which the four-line overload drops.
        /// </summary>
        public static List<string> GetAddressLinesList(string addressLine1, string addressLine2)
        {
            return GetAddressLinesList(addressLine1, addressLine2, "", "");
        }

        /// <summary>
        /// Returns null when all four lines are null or empty. Otherwise it returns only the
        /// non-empty lines, in order, so gaps close up: ("1 Main St", "", "Unit 2", null) gives ["1
        /// Main St", "Unit 2"].
        /// </summary>
        public static List<string> GetAddressLinesList(
            string addressLine1,
            string addressLine2,
            string addressLine3,
            string addressLine4)
        {
            List<string> aAddressLines = null;
            if (!string.IsNullOrEmpty(addressLine1) || !string.IsNullOrEmpty(addressLine2) || !string.IsNullOrEmpty(addressLine3) || !string.IsNullOrEmpty(addressLine4))
            {
                aAddressLines = new List<string>();
                if (!string.IsNullOrEmpty(addressLine1))
                {
                    aAddressLines.Add(addressLine1);
                }
                if (!string.IsNullOrEmpty(addressLine2))
                {
                    aAddressLines.Add(addressLine2);
                }
                if (!string.IsNullOrEmpty(addressLine3))
                {
                    aAddressLines.Add(addressLine3);
                }
                if (!string.IsNullOrEmpty(addressLine4))
                {
                    aAddressLines.Add(addressLine4);
                }
            }
            return aAddressLines;
        }

        public static IAddress CreateAustraliaAddress(
            AddressPurpose addressPurpose,
            string addressLine1,
            string addressLine2,
            string addressLine3,
            string addressLine4,
            string suburb,
            String postcode,
            AustralianState state,
            bool mandatorySectionsOnly)
        {
            IAddress oAddress = BaseCDAModel.CreateAddress();
            List<string> aAddressLines = GetAddressLinesList(addressLine1, addressLine2, addressLine3, addressLine4);

            oAddress.AddressPurpose = addressPurpose;

            // The AustralianAddress object is created even in mandatory-only mode, where it gets
            // no lines, suburb, postcode or state; only AddressPurpose is always filled.
            oAddress.AustralianAddress = BaseCDAModel.CreateAustralianAddress();
            if (!mandatorySectionsOnly)
            {
                // Can assign null when all four lines are empty, because GetAddressLinesList
                // returns null rather than an empty list.
                oAddress.AustralianAddress.UnstructuredAddressLines = aAddressLines;
                oAddress.AustralianAddress.SuburbTownLocality = suburb;
                // An empty postcode leaves PostCode unset instead of storing an empty string.
                if (!string.IsNullOrEmpty(postcode))
                {
                    oAddress.AustralianAddress.PostCode = postcode;
                }
                oAddress.AustralianAddress.State = state;
            }
            return oAddress;
        }

        /// <summary>
        /// Always returns a list, which is empty when the identifier is null or empty, so callers
        /// can assign it without a null check.
        /// </summary>
        public static List<Identifier> CreateHealthIdentifierList(HealthIdentifierType identifierType, string identifier)
        {
            List<Identifier> aHealthIdentifierList = new List<Identifier>();
            if (!string.IsNullOrEmpty(identifier))
            {
                aHealthIdentifierList.Add(BaseCDAModel.CreateHealthIdentifier(identifierType, identifier));
            }
            return aHealthIdentifierList;
        }

    }


}
