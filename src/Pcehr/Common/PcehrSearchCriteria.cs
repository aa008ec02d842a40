/*
 * Holds filters for a My Health Record document search: status, class, type, practice setting,
 * facility type and format codes, a document id and a creation-time range. Each Get method returns
 * its matching property unchanged.
 */
using System;


namespace RenleRio.Pcehr.Common
{
  public class PcehrSearchCriteria
  {
    public string DocStatus { get; set; }
    public string ClassCode { get; set; }
    public string GetClassCodes()
    {
      return ClassCode;
    }
    public string TypeCode { get; set; }
    public string GetTypeCode()
    {
     return TypeCode;
    }
    public string PracticeSettingCode { get; set; }
    public string GetPracticeSettingCode()
    {
      return PracticeSettingCode;
    }
    public string DocumentUniqueId { get; set; }
    public string HealthcareFacilityTypeCode { get; set; }
   
    public string GetHealthcareFacilityTypeCode()
    {
      return HealthcareFacilityTypeCode;
    }

    /// <summary>
    /// These dates are not nullable, so an unset range is DateTime.MinValue.
    /// </summary>
    public DateTime CreationTimeFrom { get; set; }
    public DateTime CreationTimeTo { get; set; }

    public string FormatCode { get; set; }
    public string GetFormatCode()
    {
      return FormatCode;
    }

  }
}
