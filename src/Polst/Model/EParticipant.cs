namespace Polst.Model
{
    /// <summary>
    /// Holds the ePOLST submission status ids (the Web API model's EParticipant is the full one).
    /// </summary>
    public class EParticipant
    {
        /// <summary>
        /// Ids of the ep_submissionstatus lookup rows. Uploaded: possible matches to review.
        /// </summary>
        public enum EPolstStatus
        {
            Uploaded = 1
        }
    }
}
