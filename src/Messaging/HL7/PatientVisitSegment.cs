using RenleRio.Messaging.Common;

// ReSharper disable once CheckNamespace
namespace RenleRio.Messaging.HL7
{
    public class PatientVisitSegment : HL7Segment
    {
        public PatientVisitSegment(HL7Encoding encoding) : base(encoding)
        {
            // Defaulted in the constructor so PV1-2 is always populated even when the caller sets
            // nothing.
            PatientClass = "N";
        }

        #region HL7Segment members

        public override string SegmentType => "PV1";

        #endregion

        /// <summary>
        ///     Gets or sets the patient class.
        ///     PV1-2
        /// </summary>
        public string PatientClass
        {
            // Write-only; the value is stored straight into field 2.
            set
            {
                // PV1-2
                // this should be N, since we don't support Emergency, Inpatient
                SetField(2, value);
            }
        }

        /// <summary>
        ///     Sets the referring provider.
        /// </summary>
        /// <param name="provider"></param>
        public void AddReferringProvider(Provider provider)
        {
            // PV1-8
            AddProvider(8, provider);
        }

        /// <summary>
        /// Set replaces field 9, whereas the referring provider on field 8 is appended to.
        /// </summary>
        public void SetAssigneeProvider(Provider provider)
        {
            // PV1-9
            SetProvider(9, provider);
        }
    }
}
