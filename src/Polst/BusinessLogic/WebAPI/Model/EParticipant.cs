using System.Collections.Generic;

namespace Polst.BusinessLogic.WebAPI.Model
{
    /// <summary>
    /// A person submitted by the ePOLST system, with the state of its processing in the registry.
    /// </summary>
    public class EParticipant
    {
        /// <summary>
        /// Ids of the ep_submissionstatus lookup rows (same values as
        /// Polst.Model.EParticipant.EPolstStatus).
        /// </summary>
        public enum ParticipantStatus
        {
            Pending = 2,
            Matched = 3
        }

        public int Id { get; set; }
        /// <summary>The registry participant the submission was matched to; null until matched.</summary>
        public int? ActualParticipantId { get; set; }

        public SubmissionStatus SubmissionStatus { get; set; }
        /// <summary>Null when the submission has no sub-status.</summary>
        public SubmissionSubStatus SubmissionSubStatus { get; set; }
        public List<EParticipantError> Errors { get; set; } = new List<EParticipantError>();
        /// <summary>The submitted POLST form; null when the submission holds none.</summary>
        public ERegistryForm RegistryForm { get; set; }

        public string LastName { get; set; }
        public string FirstName { get; set; }
        public int BirthDay { get; set; }
        public int BirthMonth { get; set; }
        public int BirthYear { get; set; }
    }

    public class SubmissionStatus
    {
        public int Id { get; set; }
    }

    public class SubmissionSubStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// One error recorded for an ePOLST submission.
    /// </summary>
    public class EParticipantError
    {
        public int Id { get; set; }
        public int EParticipantId { get; set; }
        public string error { get; set; }
    }

    /// <summary>
    /// The POLST form of an ePOLST submission.
    /// </summary>
    public class ERegistryForm
    {
        /// <summary>The registry POLST form made from it; null until one is made.</summary>
        public int? ActualPolstFormId { get; set; }
        /// <summary>The form's PDF; null when none was submitted.</summary>
        public EScannedForm EScannedForm { get; set; }
    }

    /// <summary>
    /// The PDF of an ePOLST form (without its content).
    /// </summary>
    public class EScannedForm
    {
        public int Id { get; set; }
    }
}
