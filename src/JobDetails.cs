/*
 * Carries the data for one send job: its id and retries left, the patient, referral and document
 * ids, clinic, doctor and staff codes, recipients, message and job type, document format, and the
 * ids of a previous PCEHR upload. Both constructors set the id, the retry count and the job type,
 * and give the job a new DocumentFormat.
 */
using System.Collections.Generic;
using System.Globalization;
using RenleRio.DB;

namespace RenleRio {
	public class JobDetails {
		/// <summary>
		/// This field has no initializer, so it stays null until a caller assigns it; ToString then
		/// prints "null".
		/// </summary>
		public List<MessageRecipient> CopyToRecipients;
		public bool IsReferral;

		/// <summary>
		/// Chains to the three-argument constructor with JobType.Unknown.
		/// </summary>
		public JobDetails(int jobId, int retries)
			: this(jobId, retries, JobType.Unknown) {
			DocumentFormat = new DocumentFormat();
		}

		public JobDetails(int jobId, int retries, JobType jobType) {
			DocumentFormat = new DocumentFormat();
			JobId = jobId;
			RetriesLeft = retries;
			JobType = jobType;
		}

		public int JobId { get; set; }
		public int RetriesLeft { get; set; }

		public int PatientId { get; set; }
		public int? ReferralId { get; set; }
		public int? DocumentId { get; set; }
		public int? DocumentSetId { get; set; }
		public string ClinicCode { get; set; }
		public string DoctorCode { get; set; }
		public string StaffCode { get; set; }
		public string PCEHR_UserName { get; set; }
		public string OutboxContentId { get; set; }

		public MessageRecipient PrimaryRecipient { get; set; }
		public MessageType MessageType { get; set; }
		public JobType JobType { get; set; }
		public DocumentFormat DocumentFormat { get; set; }

		// Previous PCEHR Id used in upload
		public string PrevPcehrDocumentId { get; set; }

		// Previous PCEHR RepositoryId used in upload
		public string PrevPcehrRepositoryId { get; set; }

		/// <summary>
		/// Maps IsReferral to the entity kind: true gives deReferral and false gives deDocument.
		/// </summary>
		public DocumentEntity GetDocumentEntity() {
			return IsReferral ? DocumentEntity.deReferral : DocumentEntity.deDocument;
		}

		/// <summary>
		/// Builds a one-line log text. Integers use the invariant culture, and an absent nullable
		/// id prints as an empty value; for JobId 12 and RetriesLeft 3 the text starts "Job: ID=12
		/// RetriesLeft=3".
		/// </summary>
		public override string ToString() {
			return "Job: ID=" + JobId.ToString(CultureInfo.InvariantCulture) +
				" RetriesLeft=" + RetriesLeft.ToString(CultureInfo.InvariantCulture) +
				" PatientID=" + PatientId.ToString(CultureInfo.InvariantCulture) +
				" ReferralID=" + (ReferralId.HasValue ? ReferralId.ToString() : "") +
				" DocumentID=" + (DocumentId.HasValue ? DocumentId.ToString() : "") +
				" ClinicCode=" + ClinicCode +
				" DoctorCode=" + DoctorCode +
				" MessageType=" + MessageType +
				" PrimaryRecipientID=" +
					(PrimaryRecipient != null && PrimaryRecipient.AddressBookId.HasValue
						? PrimaryRecipient.AddressBookId.Value.ToString(CultureInfo.InvariantCulture)
						: "null") +
				" EsendTransport=" +
					(PrimaryRecipient == null ? "null" : PrimaryRecipient.EsendTransport.ToString(CultureInfo.InvariantCulture)) +
				" OutboxContentID=" + OutboxContentId +
				" CopyToRecipients=" + (CopyToRecipients == null ? "null" : CopyToRecipients.ToString());
		}
	}
}
