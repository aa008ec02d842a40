namespace RenleRio.WebService.DB
{
    public enum DiagnosticAttachmentType
    {
        /// <summary>
        /// Unknown is -1, so Rtf is 0 and default(DiagnosticAttachmentType) is Rtf.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// RichTextFormat report
        /// </summary>
        Rtf,
        /// <summary>
        /// Portable document
        /// </summary>
        Pdf,
        /// <summary>
        /// Web page
        /// </summary>
        Html

    }
}
