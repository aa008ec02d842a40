/*
 * Message statuses with explicit numbers from UNDELIVERED (0) to ERROR (13), so each name keeps
 * its integer value if members are reordered.
 */
using RenleRio.ArgusWebService;
using System.ServiceModel.Security;
using System.CodeDom.Compiler;

namespace RenleRio.Messaging.Argus
{
	public enum ArgusStatus
	{
	   UNDELIVERED = 0,
	   DELIVERED = 1,
	   RETRIEVED = 2,
	   ACKNOWLEDGED = 3,
	   ACKNOWLEDGED_ERROR = 4,
	   EXPIRED = 5,
	   RECEIVED = 6,
	   PROCESSING = 7,
	   PROCESSED = 8,
	   PROCESSING_FAILED = 9,
	   REMOVED = 10,
	   ARCHIVED = 11,
	   DELETED = 12,
	   ERROR = 13
	}
}
