namespace RenleRio.Messaging.HL7
{
	/// <summary>
	/// Indigenous appears to be the most up to date version!
	/// </summary>
	public enum Race
	{
		/// <summary>
		/// Values are 1 to 4 and 9; the numbers 5 to 8 are unused, and 0 is not a defined member.
		/// </summary>
		AboriginalAndNotTorresStaitIslanderOrigin = 1, // Indigenous
		TorresStaitIslanderAndNotAboriginalOrigin = 2, // Indigenous
		AboriginalAndTorresStraitIslanderOrigin = 3, // Indigenous
		NotAboriginalNotTorresStraitIslanderOrigin = 4, // Indigenous
		NotStated = 9
	}
}
