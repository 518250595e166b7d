using System;

namespace Polst.Model
{
    /// <summary>
    /// A call-log record: a search of the registry made for a caller (for example a medic unit).
    /// </summary>
    public class CallForm
    {
        public int CallFormID { get; set; }
        /// <summary>The POLST form found for the call; -1 when none.</summary>
        public int PolstFormID { get; set; } = -1;
        public string RegistryID { get; set; } = string.Empty;
        public bool ParticipantFound { get; set; }

        public int MedicUnitID { get; set; } = -1;
        public int HospitalID { get; set; } = -1;
        public int CallReasonID { get; set; } = -1;
        /// <summary>Id of the callstation row where the call was taken; -1 when none.</summary>
        public int CallTakenAt { get; set; } = -1;
        /// <summary>Medical resource hospital consulted (1 yes, 0 no); null when not answered.</summary>
        public int? MRHConsult { get; set; }

        public string RequestingName { get; set; } = string.Empty;
        public string EDFax { get; set; } = string.Empty;
        public string AdditionalNotes { get; set; } = string.Empty;

        public DateTime SearchStartedAt { get; set; }
        /// <summary>Null while the search is still going on.</summary>
        public DateTime? SearchEndedAt { get; set; }

        public User CallRecordedBy { get; set; }
        public User CallTakenBy { get; set; }
    }
}
