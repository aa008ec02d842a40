/*
 * Two document set kinds; dstRenmera is zero and so the default.
 */
namespace RenleRio.DB
{
	public enum DocumentSetTypes
	{
		dstRenmera,
		dstPcehr
	}
}
