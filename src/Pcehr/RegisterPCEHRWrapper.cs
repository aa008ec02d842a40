/*
 * Sends an assisted registration for a personal health record to the registration web service,
 * built from one stored registration row, and writes the outcome back to that row. RegisterPCEHR
 * loads the row into an AssistedRegistrationVO and fills a PcehrVO with the staff member's HPII,
 * the patient's IHI and the practice details. From those it builds the certificate, header and
 * client. The private set and add helpers then fill in the request; addAssertions must run first
 * because it creates the assertions object the others write into. Every path through the call
 * updates the row's status: 0 on success, 1 on a non-success code or any exception. A global
 * certificate validation callback is added for the call and removed in finally.
 */
using System;
using System.Text;
using Nehta.VendorLibrary.PCEHR.RegisterPCEHR;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using Nehta.VendorLibrary.PCEHR;
using Nehta.VendorLibrary.Common;
using Renmera.Common;
using RenleRio.DB;
using System.Data;
using System.Data.Common;
using RenleRio.Pcehr.Common;
using System.Text.RegularExpressions;
using System.Net;

namespace RenleRio.Pcehr
{
    /// <summary>
    /// Holds no fields, so each call to RegisterPCEHR works only from the port and registration id
    /// passed in and the data read from the database.
    /// </summary>
    class RegisterPCEHRWrapper
    {
        /// <summary>
        /// Builds the assertions object and its six document consents in a fixed order. Each
        /// consent status comes from a getter on the VO, which is loaded from the Y/N consent
        /// columns.
        /// </summary>
        private void addAssertions(registerPCEHR request, AssistedRegistrationVO assistedRegistrationVO)
        {
            // Store Declaration
            request.assertions = new registerPCEHRAssertions();
            // The terms and conditions flag is sent as accepted on every request, whatever the
            // stored row holds.
            request.assertions.acceptedTermsAndConditions = true;

            // Store Document Consent
            registerPCEHRAssertionsDocument documentConsentChildImmunisation = new registerPCEHRAssertionsDocument();
            documentConsentChildImmunisation.type = registerPCEHRAssertionsDocumentType.ACIR;
            documentConsentChildImmunisation.status = assistedRegistrationVO.getConsentChildImmunisation();

            registerPCEHRAssertionsDocument documentConsentOrganDonor = new registerPCEHRAssertionsDocument();
            documentConsentOrganDonor.type = registerPCEHRAssertionsDocumentType.AODR;
            documentConsentOrganDonor.status = assistedRegistrationVO.getConsentOrganDonor();

            registerPCEHRAssertionsDocument documentConsentFutureMBS = new registerPCEHRAssertionsDocument();
            documentConsentFutureMBS.type = registerPCEHRAssertionsDocumentType.MBS;
            documentConsentFutureMBS.status = assistedRegistrationVO.getConsentFutureMBS();

            registerPCEHRAssertionsDocument documentConsentPastMBS = new registerPCEHRAssertionsDocument();
            documentConsentPastMBS.type = registerPCEHRAssertionsDocumentType.MBSPastAssimilation;
            documentConsentPastMBS.status = assistedRegistrationVO.getConsentPastMBS();

            registerPCEHRAssertionsDocument documentConsentFuturePBS = new registerPCEHRAssertionsDocument();
            documentConsentFuturePBS.type = registerPCEHRAssertionsDocumentType.PBS;
            documentConsentFuturePBS.status = assistedRegistrationVO.getConsentFuturePBS();

            registerPCEHRAssertionsDocument documentConsentPastPBS = new registerPCEHRAssertionsDocument();
            documentConsentPastPBS.type = registerPCEHRAssertionsDocumentType.PBSPastAssimilation;
            documentConsentPastPBS.status = assistedRegistrationVO.getConsentPastPBS();

            // The array size matches the six consent objects built above, so adding a consent type
            // means changing both the size and the index assignments.
            request.assertions.documentConsent = new registerPCEHRAssertionsDocument[6];
            request.assertions.documentConsent[0] = documentConsentChildImmunisation;
            request.assertions.documentConsent[1] = documentConsentOrganDonor;
            request.assertions.documentConsent[2] = documentConsentFutureMBS;
            request.assertions.documentConsent[3] = documentConsentPastMBS;
            request.assertions.documentConsent[4] = documentConsentFuturePBS;
            request.assertions.documentConsent[5] = documentConsentPastPBS;
        }

        /// <summary>
        /// Needs request.assertions to exist already, so addAssertions has to be called first. It
        /// sets the identity verification type and indigenous status, and attaches the signed
        /// consent form only when one was supplied.
        /// </summary>
        private void setIdentity(registerPCEHR request, AssistedRegistrationVO assistedRegistrationVO, string attachment)
        {
            // Identity Evidence
            request.assertions.identity = new registerPCEHRAssertionsIdentity();
            registerPCEHRAssertionsIdentityEvidenceOfIdentity registerPCEHRAssertionsIdentityEvidenceOfIdentity = new registerPCEHRAssertionsIdentityEvidenceOfIdentity();
            registerPCEHRAssertionsIdentityEvidenceOfIdentity.type = assistedRegistrationVO.getIdentityVerificationMethod();
            request.assertions.identity.evidenceOfIdentity = registerPCEHRAssertionsIdentityEvidenceOfIdentity;

            request.assertions.identity.indigenousStatus = assistedRegistrationVO.getIndigenousStatus();

            // A blank or whitespace-only attachment means no consent form is sent. Anything else
            // must be valid Base64, or FromBase64String throws.
            if (!attachment.Trim().Equals(""))
            {
                request.assertions.identity.signedConsentForm = System.Convert.FromBase64String(attachment);
            }
        }

        /// <summary>
        /// Sets the channel for sending the identity verification code. Contact details are filled
        /// in only for the channel that needs them: an email address for email, a mobile number for
        /// sms.
        /// </summary>
        private void setCorrespondence(registerPCEHR request, AssistedRegistrationVO assistedRegistrationVO)
        {
            // Correspondence
            registerPCEHRAssertionsIvcCorrespondence registerPCEHRAssertionsIvcCorrespondence = new registerPCEHRAssertionsIvcCorrespondence();
            request.assertions.ivcCorrespondence = registerPCEHRAssertionsIvcCorrespondence;
            registerPCEHRAssertionsIvcCorrespondence.channel = assistedRegistrationVO.getIdentityVerificationCode();
            // For any channel other than none, an empty contactDetails object is created first. A
            // channel that is neither email nor sms therefore keeps an empty contactDetails.
            if (!registerPCEHRAssertionsIvcCorrespondence.channel.Equals(null) && !registerPCEHRAssertionsIvcCorrespondence.channel.Equals(registerPCEHRAssertionsIvcCorrespondenceChannel.none))
            {
                registerPCEHRAssertionsIvcCorrespondence.contactDetails = new contactDetailsType();
                if (registerPCEHRAssertionsIvcCorrespondence.channel == registerPCEHRAssertionsIvcCorrespondenceChannel.email)
                {
                    registerPCEHRAssertionsIvcCorrespondence.contactDetails.emailAddress = assistedRegistrationVO.IdentityEmail;
                }

                if (registerPCEHRAssertionsIvcCorrespondence.channel == registerPCEHRAssertionsIvcCorrespondenceChannel.sms)
                {
                    registerPCEHRAssertionsIvcCorrespondence.contactDetails.mobilePhoneNumber = assistedRegistrationVO.IdentitySMS;
                }
            }
        }

        /// <summary>
        /// Only called when the patient has no IHI, so the service has to identify the patient from
        /// name, sex, date of birth and either a Medicare or a DVA number.
        /// </summary>
        private void setIndividualDemographics(registerPCEHR request, AssistedRegistrationVO assistedRegistrationVO)
        {
            request.individual = new registerPCEHRIndividual();
            request.individual.demographics = new registerPCEHRIndividualDemographics();
            request.individual.demographics.name = new nameTypeSupp();
            // The single trimmed given name from the row becomes a one-element array, because the
            // name type allows several given names.
            request.individual.demographics.name.givenName = new string[] { assistedRegistrationVO.PatGivenName };
            request.individual.demographics.name.familyName = assistedRegistrationVO.PatFamilyName;
            request.individual.demographics.sex = assistedRegistrationVO.getPatientGender();
            request.individual.demographics.dateOfBirth = assistedRegistrationVO.PatDOB;

            // Medicare takes priority. The DVA file number is sent only when the Medicare value is
            // blank, and the two are never sent together.
            if (!assistedRegistrationVO.PatMedicare.Trim().Equals(""))
            {
                // The stored Medicare value must be at least 11 characters long. The first ten are
                // the card number and the eleventh is the IRN, so "12345678901" gives card
                // "1234567890" and IRN "1". A shorter value throws, and the caller's catch records
                // that as a failed registration.
                request.individual.demographics.medicareCardNumber = assistedRegistrationVO.PatMedicare.Substring(0, 10);
                request.individual.demographics.medicareIRN = assistedRegistrationVO.PatMedicare.Substring(10, 1);
            }
            else
            {
                request.individual.demographics.dvaFileNumber = assistedRegistrationVO.PatVeteran;
            }
        }

        /// <summary>
        /// Both flags start false, so a patient aged 18 or over is sent with no representative and
        /// no representative declaration.
        /// </summary>
        private void setRepresentativeDeclaration(registerPCEHR request, AssistedRegistrationVO assistedRegistrationVO)
        {
            request.assertions.representativeDeclaration = false;
            request.assertions.representativeDeclarationSpecified = false;

            // Age is the number of days since birth divided by 365, rounded down. For example,
            // 6000 days gives 16.43, which floors to 16, so the representative section is built.
            double patientAge = Math.Floor(DateTime.Now.Subtract(assistedRegistrationVO.PatDOB).TotalDays / 365);
            if (patientAge < 18)
            {
                // For minors, the "specified" flag follows the stored parental-responsibility Y/N
                // value, while the declaration itself is set only when representative details
                // exist below.
                request.assertions.representativeDeclarationSpecified = assistedRegistrationVO.RepParentalResponsDeclared;

                // Any one of family name, given name or IHI is enough to count the representative
                // as present. These fields were already trimmed when the row was loaded.
                if (!assistedRegistrationVO.RepFamilyName.Equals("") ||
                    !assistedRegistrationVO.RepGivenName.Equals("") ||
                    !assistedRegistrationVO.RepIHI.Equals(""))
                {
                    request.assertions.representativeDeclaration = true;

                    request.representative = new registerPCEHRRepresentative();

                    // The representative is identified either by IHI alone or, when there is no
                    // IHI, by demographics. The two are never sent together.
                    if (assistedRegistrationVO.RepIHI.Trim().Equals(""))
                    {
                        request.representative.demographics = new registerPCEHRRepresentativeDemographics();
                        request.representative.demographics.name = new nameTypeSupp();
                        request.representative.demographics.name.givenName = new string[] { assistedRegistrationVO.RepGivenName };
                        request.representative.demographics.name.familyName = assistedRegistrationVO.RepFamilyName;
                        request.representative.demographics.sex = assistedRegistrationVO.getRepresentativeGender();
                        request.representative.demographics.dateOfBirth = assistedRegistrationVO.RepDOB;

                        // Representative Medicare is optional and has no DVA fallback. When
                        // present, it uses the same 10-digit card plus 1-digit IRN split as the
                        // patient's number.
                        if (!assistedRegistrationVO.RepMedicare.Trim().Equals(""))
                        {
                            request.representative.demographics.medicareCardNumber = assistedRegistrationVO.RepMedicare.Substring(0, 10);
                            request.representative.demographics.medicareIRN = assistedRegistrationVO.RepMedicare.Substring(10, 1);
                        }
                    }
                    else
                    {
                        request.representative.ihiNumber = assistedRegistrationVO.RepIHI;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the practice name and HPI-O from the first row of PRACTICE into the PcehrVO. It
        /// throws if the table is empty, which stops the registration before any request is sent.
        /// </summary>
        private void populatePracticeDetails(int port, PcehrVO pcehrVO)
        {
            using (DatabaseAccess da = new DatabaseAccess(port))
            {
                using (DbCommand dbCommand = da.getPatientsCommand("SELECT PRACTICE_NAME, EHEALTHID FROM PRACTICE"))
                using (DbDataReader reader = dbCommand.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new ArgumentException("Populate Assisted Registration could not find a Assisted Registration ID");
                    }
                    // Spaces are trimmed first and then NUL characters, so a value padded with
                    // both is fully cleaned only when the NULs sit outside the spaces.
                    pcehrVO.OrganisationName = reader.GetString(reader.GetOrdinal("PRACTICE_NAME")).Trim().Trim('\0');
                    pcehrVO.OrganisationId = reader.GetString(reader.GetOrdinal("EHEALTHID")).Trim().Trim('\0');
                }
            }
        }

        /// <summary>
        /// Writes the status, error code and error message onto one registration row through a
        /// parameterised UPDATE. Each call opens its own connection on the given port.
        /// </summary>
        private void updateRegistredRecordStatus(int status, string code, string description, int registrationId, int port)
        {
            using (DatabaseAccess da = new DatabaseAccess(port))
            {
                string statment = @" UPDATE PCEHR_ASSISTED_REGISTRATION SET REGISTRATION_STATUS = @REGISTRATION_STATUS, 
                                           REGISTRATION_ERROR_CODE= @REGISTRATION_ERROR_CODE, 
                                           REGISTRATION_ERROR_MESSAGE=@REGISTRATION_ERROR_MESSAGE
                                           WHERE ASSISTED_REGISTRATION_ID=@ASSISTED_REGISTRATION_ID
                                        ";

                using (DbCommand dbCommand = da.getPatientsCommand(statment))
                {
                    DbUtils.AddParameter(dbCommand, "REGISTRATION_STATUS", status);
                    DbUtils.AddParameter(dbCommand, "REGISTRATION_ERROR_CODE", code);
                    DbUtils.AddParameter(dbCommand, "REGISTRATION_ERROR_MESSAGE", description);
                    DbUtils.AddParameter(dbCommand, "ASSISTED_REGISTRATION_ID", registrationId);
                    dbCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Looks up the HPII of the doctor linked to pcehrVO.UserId, so UserId must be set before
        /// this is called. Only the first matching row is read.
        /// </summary>
        private void setHpiiForPcehrVO(int port, PcehrVO pcehrVO)
        {
            using (DatabaseAccess da = new DatabaseAccess(port))
            {
                using (DbCommand dbCommand = da.getPatientsCommand("SELECT EHEALTHID FROM TREATING_DOCTORS JOIN STAFF ON STAFF.DOCTOR_CODE=TREATING_DOCTORS.DOCTOR_CODE WHERE STAFF.STAFF_ID=@STAFF_ID"))
                {
                    DbUtils.AddParameter(dbCommand, "STAFF_ID", pcehrVO.UserId);
                    using (DbDataReader reader = dbCommand.ExecuteReader())
                    {
                        string hpii = "";
                        // When no doctor matches the staff id, HpiiNumber is set to an empty
                        // string instead of being left unchanged.
                        if (reader.Read())
                        {
                            hpii = reader.GetString(reader.GetOrdinal("EHEALTHID")) ?? "";
                        }
                        pcehrVO.HpiiNumber = hpii;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the service response on success. On failure it records status 1 on the
        /// registration row and throws, either a PcehrException with the service's error code or a
        /// plain Exception that wraps the original.
        /// </summary>
        public registerPCEHRResponse RegisterPCEHR(int port, int registrationId, string attachment)
        {
            PcehrVO pcehrVO = new PcehrVO();

            ZedLog.Log(String.Format("RegisterPCEHR Begin - Data - port={0} ihi={1} hpii={2} userId={3} hpio={4} practiceName={5}", 
                port, pcehrVO.IhiNumber, pcehrVO.HpiiNumber, pcehrVO.UserId, pcehrVO.OrganisationId, pcehrVO.OrganisationName));

            AssistedRegistrationVO assistedRegistrationVO = new AssistedRegistrationVO();
            // This must come first, because the staff id, the IHI and every request field below
            // are read from the loaded registration VO.
            populateAssistedRegistrationVO(assistedRegistrationVO, port, registrationId);

            // The staff member who made the registration becomes the user on the request, and
            // their HPII is then looked up by that id.
            pcehrVO.UserId = assistedRegistrationVO.RegistrationStaffId;
            setHpiiForPcehrVO(port, pcehrVO);

            // The patient's IHI is copied only when the row has one. A blank IHI leaves the VO's
            // default value, and the patient is then sent by demographics instead.
            if (!assistedRegistrationVO.PatIHI.Trim().Equals(""))
            {
                pcehrVO.IhiNumber = assistedRegistrationVO.PatIHI;
            }

            // Practice details are read before PcehrCommon.PopulatePcehrVO, so that call sees the
            // organisation name and id already set.
            populatePracticeDetails(port, pcehrVO);

            PcehrCommon.PopulatePcehrVO(port, pcehrVO);

            X509Certificate2 serviceCert = PcehrCommon.CreatePcehrSertificate(pcehrVO);
            CommonPcehrHeader commonHeader = PcehrCommon.CreatePcehrHeader(pcehrVO);

            // The same certificate is passed for both certificate arguments of the client.
            RegisterPCEHRClient registerPCEHRClient = new RegisterPCEHRClient(new Uri(PcehrVO.RegisterPcehrUrl()), serviceCert, serviceCert);

            System.Net.Security.RemoteCertificateValidationCallback vc = new System.Net.Security.RemoteCertificateValidationCallback(PcehrCommon.ValidateServiceCertificate);
            // The callback is attached to the process-wide ServicePointManager. Any other HTTPS
            // call made in the meantime also passes through it until the finally block removes it.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += vc;

            try
            {
                // Building the request is inside the try, so a bad attachment or Medicare value
                // also marks the registration failed and removes the callback.
                registerPCEHR requestData = new registerPCEHR();

                // The order matters: addAssertions creates request.assertions, and the next three
                // helpers write into it. Calling them first would throw a NullReferenceException.
                addAssertions(requestData, assistedRegistrationVO);
                setIdentity(requestData, assistedRegistrationVO, attachment);
                setCorrespondence(requestData, assistedRegistrationVO);
                setRepresentativeDeclaration(requestData, assistedRegistrationVO);

                // The individual section is added only when there is no patient IHI, which matches
                // the rule that the IHI and the demographic identity are alternatives.
                if (assistedRegistrationVO.PatIHI.Trim().Equals(""))
                {
                    setIndividualDemographics(requestData, assistedRegistrationVO);
                }

                registerPCEHRResponse response = registerPCEHRClient.RegisterPCEHR(commonHeader, requestData);
                PcehrCommon.logSoap(registerPCEHRClient.SoapMessages, "RegisterPCEHR", false);
                // The SOAP response and the serialised result are logged with the ivcDetails
                // element cut out.
                ZedLog.Log("RegisterPCEHR - SoapResponse\r\n----------\r\n" + removeIVCfromLogInfo(registerPCEHRClient.SoapMessages.SoapResponse) + "\r\n----------");
                ZedLog.Log("RegisterPCEHR  - Result:\r\n----------\r\n" + removeIVCfromLogInfo(response.SerializeToXml().OuterXml) + "\r\n----------");

                string statuscode = "";
                string statusdescription = "";
                // A missing response or status leaves both strings empty, so that case falls
                // through to the failure branch and status 1.
                if ((response != null) && (response.responseStatus != null))
                {
                    statuscode = response.responseStatus.code;
                    statusdescription = response.responseStatus.description;
                }

                // The code is compared after trimming and upper-casing, so " pcehr_success " also
                // counts as success and writes status 0.
                if (statuscode.Trim().ToUpper().Equals("PCEHR_SUCCESS"))
                {
                    updateRegistredRecordStatus(0, statuscode, statusdescription, registrationId, port);
                }
                else
                {
                    updateRegistredRecordStatus(1, statuscode, statusdescription, registrationId, port);
                }

                return response;
            }
            catch (FaultException<StandardErrorType> fex)
            {
                ZedLog.Log("GainPcehrAccess End Error - FaultException");

                PcehrCommon.logSoap(registerPCEHRClient.SoapMessages, "RegisterPCEHR", false);
                ZedLog.Log("RegisterPCEHR - SoapResponse\r\n----------\r\n" + removeIVCfromLogInfo(registerPCEHRClient.SoapMessages.SoapResponse) + "\r\n----------");

                ZedLog.LogError(fex, "RegisterPCEHR " + fex.Detail.errorCode + " " + fex.Detail.message);

                // A SOAP fault stores the service's own error code and message on the row before
                // the fault is rethrown as a PcehrException.
                updateRegistredRecordStatus(1, fex.Detail.errorCode.ToString(), fex.Detail.message, registrationId, port);

                throw new PcehrException(fex.Detail.errorCode.ToString(), fex.Detail.message);
            }
            catch (Exception ex)
            {
                ZedLog.Log("RegisterPCEHR End Error - Exception");

                PcehrCommon.logSoap(registerPCEHRClient.SoapMessages, "RegisterPCEHR", false);
                ZedLog.Log("RegisterPCEHR - MTOMResponse\r\n----------\r\n" + (registerPCEHRClient.SoapMessages.MtomResponse == null ? "" : removeIVCfromLogInfo(System.Text.Encoding.UTF8.GetString(registerPCEHRClient.SoapMessages.MtomResponse))) + "\r\n----------");
                ZedLog.LogError(ex, "RegisterPCEHR " + ex.Message + (ex.Data != null ? ex.Data.ToString() : ""));

                // A non-fault exception stores an empty error code, with the exception message
                // plus the text of ex.Data as the error message.
                updateRegistredRecordStatus(1, "", ex.Message + (ex.Data != null ? ex.Data.ToString() : ""), registrationId, port);

                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // This runs on success and on both failure paths, so the callback added before the
                // try never stays attached after the call.
                System.Net.ServicePointManager.ServerCertificateValidationCallback -= vc;
            }
        }

        /// <summary>
        /// Loads one PCEHR_ASSISTED_REGISTRATION row into the VO and throws if the id matches no
        /// row. String columns are trimmed, and Y/N columns are turned into booleans with
        /// Utils.YNToBoolean.
        /// </summary>
        private void populateAssistedRegistrationVO(AssistedRegistrationVO assistedRegistrationVO, int port, int registrationId)
        {
            using (DatabaseAccess da = new DatabaseAccess(port))
            {
                using (DbCommand dbCommand = da.getPatientsCommand("SELECT * FROM PCEHR_ASSISTED_REGISTRATION WHERE ASSISTED_REGISTRATION_ID=" + registrationId.ToString()))
                using (DbDataReader reader = dbCommand.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new ArgumentException("Populate Assisted Registration could not find a Assisted Registration ID");
                    }
                    assistedRegistrationVO.AssistedRegistrationId = registrationId;
                    assistedRegistrationVO.PatPatientId = reader.GetInt32(reader.GetOrdinal("PAT_PATIENT_ID"));
                    assistedRegistrationVO.PatFamilyName = reader.GetString(reader.GetOrdinal("PAT_FAMILY_NAME")).Trim();
                    assistedRegistrationVO.PatGivenName = reader.GetString(reader.GetOrdinal("PAT_GIVEN_NAME")).Trim();
                    assistedRegistrationVO.PatDOB = reader.GetDateTime(reader.GetOrdinal("PAT_DOB"));
                    assistedRegistrationVO.PatMedicare = reader.GetString(reader.GetOrdinal("PAT_MEDICARE")).Trim();
                    assistedRegistrationVO.PatVeteran = reader.GetString(reader.GetOrdinal("PAT_VETERAN")).Trim();
                    assistedRegistrationVO.ATSI = reader.GetInt32(reader.GetOrdinal("ATSI"));
                    assistedRegistrationVO.PatIHI = reader.GetString(reader.GetOrdinal("PAT_IHI")).Trim();
                    assistedRegistrationVO.PatInitial = reader.GetString(reader.GetOrdinal("PAT_INITIAL")).Trim();
                    assistedRegistrationVO.PatGender = reader.GetString(reader.GetOrdinal("PAT_GENDER")).Trim();

                    assistedRegistrationVO.RepPatientId = reader.GetInt32(reader.GetOrdinal("REP_PATIENT_ID"));
                    assistedRegistrationVO.RepFamilyName = reader.GetString(reader.GetOrdinal("REP_FAMILY_NAME")).Trim();
                    assistedRegistrationVO.RepGivenName = reader.GetString(reader.GetOrdinal("REP_GIVEN_NAME")).Trim();
                    // REP_DOB is the only column checked for DBNull. When it is null, RepDOB keeps
                    // the VO's default value.
                    if (!reader.IsDBNull(reader.GetOrdinal("REP_DOB"))) { assistedRegistrationVO.RepDOB = reader.GetDateTime(reader.GetOrdinal("REP_DOB")); }
                    assistedRegistrationVO.RepMedicare = reader.GetString(reader.GetOrdinal("REP_MEDICARE")).Trim();
                    assistedRegistrationVO.RepInitial = reader.GetString(reader.GetOrdinal("REP_INITIAL")).Trim();
                    assistedRegistrationVO.RepGender = reader.GetString(reader.GetOrdinal("REP_GENDER")).Trim();
                    assistedRegistrationVO.RepIHI = reader.GetString(reader.GetOrdinal("REP_IHI")).Trim();
                    assistedRegistrationVO.RepParentalResponsDeclared = Utils.YNToBoolean(reader.GetString(reader.GetOrdinal("REP_PARENTAL_RESPONS_DECLARED")).Trim());

                    assistedRegistrationVO.ConsentFutureMBS = Utils.YNToBoolean(reader.GetString(reader.GetOrdinal("CONSENT_FUTURE_MBS")).Trim());
                    assistedRegistrationVO.ConsentPastMBS = Utils.YNToBoolean(reader.GetString(reader.GetOrdinal("CONSENT_PAST_MBS")).Trim());
                    assistedRegistrationVO.ConsentFuturePBS = Utils.YNToBoolean(reader.GetString(reader.GetOrdinal("CONSENT_FUTURE_PBS")).Trim());
                    assistedRegistrationVO.ConsentPastPBS = Utils.YNToBoolean(reader.GetString(reader.GetOrdinal("CONSENT_PAST_PBS")).Trim());
                    assistedRegistrationVO.ConsentOrganDonor = Utils.YNToBoolean(reader.GetString(reader.GetOrdinal("CONSENT_ORGAN_DONOR")).Trim());
                    assistedRegistrationVO.ConsentChildImmunisation = Utils.YNToBoolean(reader.GetString(reader.GetOrdinal("CONSENT_CHILD_IMMUNISATION")).Trim());

                    assistedRegistrationVO.IdentityVerificMethod = reader.GetInt32(reader.GetOrdinal("IDENTITY_VERIFIC_METHOD"));
                    assistedRegistrationVO.IdentityVerificCode = reader.GetInt32(reader.GetOrdinal("IDENTITY_VERIFIC_CODE"));
                    assistedRegistrationVO.IdentitySMS = reader.GetString(reader.GetOrdinal("IDENTITY_SMS")).Trim();
                    assistedRegistrationVO.IdentityEmail = reader.GetString(reader.GetOrdinal("IDENTITY_EMAIL")).Trim();

                    assistedRegistrationVO.RegistrationStaffId = reader.GetString(reader.GetOrdinal("REGISTRATION_STAFF_ID")).Trim();
                    assistedRegistrationVO.RegistrationDate = reader.GetDateTime(reader.GetOrdinal("REGISTRATION_DATE"));
                }
            }
        }

        /// <summary>
        /// Cuts the first ivcDetails element, whatever its namespace prefix, from an XML string so
        /// it is left out of the logs. For example,
        /// "a&lt;ns:ivcDetails&gt;x&lt;/ns:ivcDetails&gt;b" becomes "ab".
        /// </summary>
        private string removeIVCfromLogInfo(string assistedRegistrationResponse)
        {
            // REMOVE ivcDetails FROM LOG
            Match startMatch = Regex.Match(assistedRegistrationResponse, @"<\w+:ivcDetails>");
            Match endMatch = Regex.Match(assistedRegistrationResponse, @"</\w+:ivcDetails>");
            // When either the opening or the closing tag is missing, the text is returned
            // unchanged. Only the first pair is removed, so any later ivcDetails elements remain.
            if (startMatch.Success && endMatch.Success)
            {
                int start = startMatch.Index;
                int end = endMatch.Index;
                if (start >= 0 && end >= 0)
                {
                    string first = assistedRegistrationResponse.Substring(0, start);
                    // The text kept after the cut starts just past the closing tag, at end +
                    // endMatch.Length, and runs to the end of the string.
                    string second = assistedRegistrationResponse.Substring(end + endMatch.Length, assistedRegistrationResponse.Length - (end + endMatch.Length));
                    assistedRegistrationResponse = first + second;
                }
            }
            return assistedRegistrationResponse;
        }

        /// <summary>
        /// Accepts a server certificate with no policy errors. It also accepts a certificate whose
        /// only error is a name mismatch when the request host is localhost, and rejects every
        /// other case.
        /// </summary>
        private bool ValidateServiceCertificate(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }
            else
            {
                // The check is an exact match, so a name mismatch combined with a chain error is
                // rejected even for localhost.
                if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)
                {
                    // The sender is cast to HttpWebRequest to read the target host, so this
                    // callback expects to be raised by an HttpWebRequest.
                    HttpWebRequest httpRequest = (HttpWebRequest)sender;
                    if (httpRequest.Address.Host.Equals("localhost", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // test with localhost only works if httprequest is overridden, to accept hostname mistake of URL
                        // it is no good setting hostname override to localhost, because the actual required hostname is in the certificate
                        return true;
                    }
                }

                // Do not allow this client to communicate with unauthenticated servers.
                return false;
            }
        }
    }
}
