namespace RenleRio.WebService.DB
{
    /// <summary>
    /// Values are explicit, so reordering members keeps their numbers; Undefined is 0, the default
    /// for an unset field. By their definitions, Amended and CancelledOrAborted apply only after a
    /// Final release.
    /// </summary>
    public enum DiagnosticReportStatus
    {
        /// <Code value="undefined"/>
        Undefined = 0,
        /// <Code value="registered"/>
        /// <Definition value="The existence of the report is registered, but there is nothing yet available."/>
        Registered = 1,
        /// <Code value="interim"/>
        /// <Definition value="This is a partial (e.g. initial, interim or preliminary) report: data in the report may be incomplete or unverified."/>
        Interim = 2,
        /// <Code value="final"/>
        /// <Definition value="The report is complete and verified by an authorised person."/>
        Final = 3,
        /// <Code value="amended"/>
        /// <Definition value="The report has been modified subsequent to being Final, and is complete and verified by an authorised person."/>
        Amended = 4,
        /// <Code value="cancelled or aborted"/>
        /// <Definition value="The report has been withdrawn following a previous final release."/>
        CancelledOrAborted = 5,
    }
}
