/*
 * Holds the details of one assisted registration and turns its stored codes and flags into the
 * enum values of the registerPCEHR library types. Integer codes, consent flags and gender letters
 * sit in private fields behind public properties, and each get method reads its property or field
 * at call time and maps it to a library enum, with a fallback for values outside the known set.
 * The methods share no other state and need no call order, beyond setting a property before
 * reading its converted form.
 */
using System;
using Nehta.VendorLibrary.PCEHR.RegisterPCEHR;

namespace RenleRio.Pcehr.Common
{
    /// <summary>
    /// Has no access modifier, so as a top-level class it is internal to its assembly.
    /// </summary>
    class AssistedRegistrationVO
    {
        public int AssistedRegistrationId { get; set; }

        /// <summary>
        /// The Pat-prefixed values describe the patient; the Rep-prefixed block below holds a
        /// parallel set, with its own gender read through getRepresentativeGender.
        /// </summary>
        public int PatPatientId { get; set; }
        public string PatFamilyName { get; set; }
        public string PatGivenName { get; set; }
        public DateTime PatDOB { get; set; }
        public string PatMedicare { get; set; }
        public string PatVeteran { get; set; }
        public string PatIHI { get; set; }
        public string PatInitial { get; set; }

        public int RepPatientId { get; set; }
        public string RepFamilyName { get; set; }
        public string RepGivenName { get; set; }
        public DateTime RepDOB { get; set; }
        public string RepMedicare { get; set; }
        public string RepInitial { get; set; }
        public string RepIHI { get; set; }
        public bool RepParentalResponsDeclared { get; set; }

        /// <summary>
        /// Stored only; no member of this class reads these identity contact values.
        /// </summary>
        public string IdentitySMS { get; set; }
        public string IdentityEmail { get; set; }
        /// <summary>
        /// Unset fields keep these defaults, so an untouched object reports every consent as
        /// notAllowed and maps the three integer codes to the first enum entry of each switch (NPD,
        /// non_indigenous, DAS).
        /// </summary>
        private bool consentACIR = false;
        private bool consentAODR = false;
        private bool consentPBSPastAssimilation = false;
        private bool consentMBSPastAssimilation = false;
        private bool consentPBS = false;
        private bool consentMBS = false;
        private int identityVerificationMethod = 0;
        private int indigenousStatus = 0;
        private int identityVerificationCode = 0;
        /// <summary>
        /// Starts as null, and toNehtaGender calls ToUpper on it, so PatGender or RepGender must be
        /// set before the matching get method is called.
        /// </summary>
        private string patientGender;
        private string representativeGender;

        /// <summary>
        /// Plain storage for registration outcome data; nothing in this class reads these
        /// properties.
        /// </summary>
        public string RegistrationStaffId { get; set; }
        public DateTime RegistrationDate { get; set; }
        public int RegistrationStatus { get; set; }
        public string RegistrationErrorCode { get; set; }
        public string RegistrationErrorMessage { get; set; }


        public string PatGender { set { this.patientGender = value; } get { return this.patientGender; } }

        public string RepGender { set { this.representativeGender = value; } get { return this.representativeGender; } }

        /// <summary>
        /// Compares case-insensitively: "f" becomes "F" and yields sex.F, while any value other
        /// than F or M, such as "U" or an empty string, yields sex.I.
        /// </summary>
        private sex toNehtaGender(string gender)
        {
            if (gender.ToUpper().Equals("F"))
            {
                return sex.F;
            }
            else if (gender.ToUpper().Equals("M"))
            {
                return sex.M;
            }
            else
                return sex.I;
        }

        public sex getPatientGender()
        {
            return toNehtaGender(this.PatGender);
        }
        public sex getRepresentativeGender()
        {
            return toNehtaGender(this.RepGender);
        }

        /// <summary>
        /// Stores the raw channel code that getIdentityVerificationCode maps; no range is enforced
        /// on set.
        /// </summary>
        public int IdentityVerificCode { set { this.identityVerificationCode = value; } get { return this.identityVerificationCode; } }

        /// <summary>
        /// Codes 0 to 3 select a channel; any other value, for example 9 or -1, falls back to NPD,
        /// the same result as 0.
        /// </summary>
        public registerPCEHRAssertionsIvcCorrespondenceChannel getIdentityVerificationCode()
        {

            switch (this.IdentityVerificCode)
            {
                case 0: return registerPCEHRAssertionsIvcCorrespondenceChannel.NPD;
                case 1: return registerPCEHRAssertionsIvcCorrespondenceChannel.email;
                case 2: return registerPCEHRAssertionsIvcCorrespondenceChannel.mail;
                case 3: return registerPCEHRAssertionsIvcCorrespondenceChannel.mobile;
                default: return registerPCEHRAssertionsIvcCorrespondenceChannel.NPD;
            }
        }

        public int ATSI { set { this.indigenousStatus = value; } get { return this.indigenousStatus; } }

        /// <summary>
        /// Reads the backing field directly rather than the ATSI property, which returns the same
        /// value; codes 4, 5 and anything out of range all give undefined.
        /// </summary>
        public registerPCEHRAssertionsIdentityIndigenousStatus getIndigenousStatus()
        {
            switch (this.indigenousStatus)
            {
                case 0: return registerPCEHRAssertionsIdentityIndigenousStatus.non_indigenous;
                case 1: return registerPCEHRAssertionsIdentityIndigenousStatus.aboriginal;
                case 2: return registerPCEHRAssertionsIdentityIndigenousStatus.torres_strait_islander;
                case 3: return registerPCEHRAssertionsIdentityIndigenousStatus.both;
                case 4: return registerPCEHRAssertionsIdentityIndigenousStatus.undefined;
                case 5: return registerPCEHRAssertionsIdentityIndigenousStatus.undefined;
                default: return registerPCEHRAssertionsIdentityIndigenousStatus.undefined;
            }
        }

        public int IdentityVerificMethod { set { this.identityVerificationMethod = value; } get { return this.identityVerificationMethod; } }

        /// <summary>
        /// Codes 0 to 6 map to distinct evidence types; 7 and every unlisted value give other.
        /// </summary>
        public registerPCEHRAssertionsIdentityEvidenceOfIdentityType getIdentityVerificationMethod()
        {
            switch (this.identityVerificationMethod)
            {
                case 0: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.DAS;
                case 1: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.DCS;
                case 2: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.DOI;
                case 3: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.DOF;
                case 4: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.DP;
                case 5: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.DSO;
                case 6: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.DV;
                case 7: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.other;
                default: return registerPCEHRAssertionsIdentityEvidenceOfIdentityType.other;
            }
        }

        /// <summary>
        /// Backed by consentMBS, the future counterpart of consentMBSPastAssimilation used by
        /// ConsentPastMBS.
        /// </summary>
        public bool ConsentFutureMBS { set { this.consentMBS = value; } get { return this.consentMBS; } }

        /// <summary>
        /// Each consent converter has this shape: true becomes allowed and false becomes
        /// notAllowed, with no third state.
        /// </summary>
        public registerPCEHRAssertionsDocumentStatus getConsentFutureMBS()
        {
            if (this.ConsentFutureMBS == true)
            {
                return registerPCEHRAssertionsDocumentStatus.allowed;
            }
            else
            {

                return registerPCEHRAssertionsDocumentStatus.notAllowed;
            }
        }

        public bool ConsentPastMBS { set { this.consentMBSPastAssimilation = value; } get { return this.consentMBSPastAssimilation; } }

        public registerPCEHRAssertionsDocumentStatus getConsentPastMBS()
        {
            if (this.ConsentPastMBS == true)
            {
                return registerPCEHRAssertionsDocumentStatus.allowed;
            }
            else
            {

                return registerPCEHRAssertionsDocumentStatus.notAllowed;
            }
        }

        /// <summary>
        /// Backed by consentPBS, while ConsentPastPBS uses consentPBSPastAssimilation; a swap of
        /// these fields would silently exchange the past and future answers.
        /// </summary>
        public bool ConsentFuturePBS { set { this.consentPBS = value; } get { return this.consentPBS; } }
        public registerPCEHRAssertionsDocumentStatus getConsentFuturePBS()
        {
            if (this.ConsentFuturePBS == true)
            {
                return registerPCEHRAssertionsDocumentStatus.allowed;
            }
            else
            {

                return registerPCEHRAssertionsDocumentStatus.notAllowed;
            }
        }

        public bool ConsentPastPBS { set { this.consentPBSPastAssimilation = value; } get { return this.consentPBSPastAssimilation; } }

        public registerPCEHRAssertionsDocumentStatus getConsentPastPBS()
        {
            if (this.ConsentPastPBS == true)
            {
                return registerPCEHRAssertionsDocumentStatus.allowed;
            }
            else
            {

                return registerPCEHRAssertionsDocumentStatus.notAllowed;
            }
        }


        /// <summary>
        /// Backed by consentAODR; its converter follows the same true-to-allowed rule as the other
        /// consents.
        /// </summary>
        public bool ConsentOrganDonor { set { this.consentAODR = value; } get { return this.consentAODR; } }

        public registerPCEHRAssertionsDocumentStatus getConsentOrganDonor()
        {
            if (this.ConsentOrganDonor == true)
            {
                return registerPCEHRAssertionsDocumentStatus.allowed;
            }
            else
            {

                return registerPCEHRAssertionsDocumentStatus.notAllowed;
            }
        }

        /// <summary>
        /// Backed by consentACIR, which defaults to false and so converts to notAllowed until set.
        /// </summary>
        public bool ConsentChildImmunisation { set { this.consentACIR = value; } get { return this.consentACIR; } }

        public registerPCEHRAssertionsDocumentStatus getConsentChildImmunisation()
        {
            if (this.ConsentChildImmunisation == true)
            {
                return registerPCEHRAssertionsDocumentStatus.allowed;
            }
            else
            {

                return registerPCEHRAssertionsDocumentStatus.notAllowed;
            }
        }
    }
}
