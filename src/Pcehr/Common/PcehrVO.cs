/*
 * Carries the patient, user, organisation, certificate and access details for one My Health Record
 * request, plus fixed product identity strings that CreatePcehrHeader puts into the request
 * header. The service base URL is static, so the single value set by PcehrCommon.PopulatePcehrVO
 * is shared by every instance and thread. The Get and URL methods at the end append an operation
 * name to it.
 */
using System;
using Nehta.VendorLibrary.PCEHR;
using RenleRio.Pcehr.Common;
using Renmera.Common;

namespace RenleRio.Pcehr.Common
{
  public class PcehrVO
  {
    /// <summary>
    /// Fixed values exposed through the read-only Platform, ProductName, ProductVersion and Vendor
    /// properties and copied into every request header.
    /// </summary>
    private const string PLATFORM = "Windows";
    private const string PRODUCT_NAME = "Renmera";
    private const string PRODUCT_VERSION = "29.0";
    private const string VENDOR = "Renmera";
    /// <summary>
    /// Static, so it is process-wide. A later PopulatePcehrVO for another port replaces it for all
    /// callers.
    /// </summary>
    private static string pcehrServiceURL;

    private string ihiNumber;
    private string hpiiNumber;
    /// <summary>
    /// CreatePcehrHeader fills the header's user name from UserId, not from this field.
    /// </summary>
    private string userName;
    private string organisationName;
    private string organisationId;
    /// <summary>
    /// Holds a certificate serial number, which CreatePcehrSertificate uses for its lookup in the
    /// local machine store.
    /// </summary>
    private string sertificateId;
    private string clinicCode;
    private string userId;
    private PCEHRProfile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType accessType;
    private bool hiddenAccess;
    private string accessCode;
    private string orgTypeCode;
    private string orgServiceCode;


    public static string PcehrServiceURL
    {
      get { return pcehrServiceURL; }
      set
      {
        // Appends "/" only when it is missing. For example, "abc" becomes "abc/" and "abc/" stays
        // unchanged, so the operation names below join cleanly. A null value throws on EndsWith.
        pcehrServiceURL = value + (value.EndsWith("/") ? "" : "/");
      }
    }
		
    public string IhiNumber
    {
      get { return ihiNumber; }
      set { ihiNumber = value; }
    }
    public string HpiiNumber
    {
      get { return hpiiNumber; }
      set { hpiiNumber = value; }
    }
    public string UserName 
    {
      get { return userName; }
      set { userName = value; }
 
    }
    public string OrganisationName 
    {
      get { return organisationName; }
      set { organisationName = value; }
    }
    public string OrganisationId 
    {
      get { return organisationId; }
      set { organisationId = value; }
    }
    public string Platform
    {
      get { return PLATFORM; }
    }
    public string ProductName
    {
      get { return PRODUCT_NAME; }
    }
    public string ProductVersion
    {
      get { return PRODUCT_VERSION; }
    }
    public string Vendor
    {
      get { return VENDOR; }
    }
		
    public string SertificateId 
    {
      get { return sertificateId; }
      set { sertificateId = value; }
    }
    public string ClinicCode 
    {
      get { return clinicCode; }
      set { clinicCode = value; }
    }
    public string UserId 
    {
      get { return userId; }
      set { userId = value; }
    }
    public PCEHRProfile.gainPCEHRAccessPCEHRRecordAuthorisationDetailsAccessType AccessType 
    {
      get { return accessType; }
      set { accessType = value; }
    }
    public bool HiddenAccess
    {
      get { return hiddenAccess; }
      set { hiddenAccess = value; }
    }
    public string AccessCode
    {
      get { return accessCode; }
      set { accessCode = value; }
    }
    public string OrgTypeCode
    {
      get { return orgTypeCode; }
      set { orgTypeCode = value; }
    }

    public string OrgServiceCode
    {
      get { return orgServiceCode; }
      set { orgServiceCode = value; }
    }

    #region Service URLs
    /// <summary>
    /// If the base URL was never set, null concatenates as empty and the result is just the
    /// operation name, "doesPCEHRExist".
    /// </summary>
    public static String GetPcehrExistUrl()
    {
      return PcehrServiceURL + "doesPCEHRExist";
    }

    public static String GetUploadDocumentUrl()
    {
      return PcehrServiceURL + "uploadDocument";
    }

    public static String GetPCEHRView()
    {
      return PcehrServiceURL + "getView";
    }

    public static String GainPCEHRAccessURL()
    {
      return PcehrServiceURL + "gainPCEHRAccess";
    }

    public static String GetDocumentListURL()
    {
      return PcehrServiceURL + "getDocumentList";
    }

    public static String GetDocumentURL()
    {
      return PcehrServiceURL + "getDocument";
    }

    public static string GetRemoveDocumentURL()
    {
      return PcehrServiceURL + "removeDocument";
    }

    public static string GetDocumentChangeHistory()
    {
      return PcehrServiceURL + "getChangeHistoryView";
    }

    public static string RegisterPcehrUrl()
    {
        return PcehrServiceURL + "registerPCEHR";
    }
    #endregion
  }
}
