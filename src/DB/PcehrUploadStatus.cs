/*
 * PCEHR upload and delete results; pesUnknown is zero, the default value.
 */
namespace RenleRio.DB
{
	public enum PcehrUploadStatus
	{
		pesUnknown,
		pesUploaded,
		pesUploadFailed,
		pesDeleted,
		pesDeleteFailed
	}
}
