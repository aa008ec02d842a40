/*
 * Holds options for a My Health Record view request: a from and to date range and three integer
 * settings for grouping, view mode and view type.
 */
using System;

namespace RenleRio.Pcehr.Common
{
  public class PcehrViewCriteria
  {
    /// <summary>
    /// Unset fields keep their type defaults: DateTime.MinValue for the dates and 0 for the
    /// integers.
    /// </summary>
    private DateTime fromDate;
    private DateTime toDate;
    private int grouping;
    private int viewMode;
    private int viewType;

    public DateTime FromDate
    {
      get { return fromDate; }
      set { fromDate = value; }
    }
    public DateTime ToDate
    {
      get { return toDate; }
      set { toDate = value; }
    }
    public int Grouping
    {
      get { return grouping; }
      set { grouping = value; }
    }
    public int ViewMode
    {
      get { return viewMode; }
      set { viewMode = value; }
    }
    public int ViewType
    {
      get { return viewType; }
      set { viewType = value; }
    }
  }
}
