namespace RenleRio.Messaging.Helpers.SecureMessaging
{
    /// <summary>
    /// Values of MessageRecipient.HL7ObservationResultsFormat(), an int: 0 is RTF/text, 1 is PDF.
    /// Constants rather than an enum, because callers compare them with that int.
    /// </summary>
    public static class ReferralInfoFormat
    {
        public const int hriPDF = 1;
    }
}
