namespace Polst.Model
{
    /// <summary>
    /// Holds the ePOLST submission status ids (the Web API model's EParticipant is the full one).
    /// </summary>
    public class EParticipant
    {
        /// <summary>
        /// Ids of the ep_submissionstatus lookup rows. ReceivedFromEPolst and Uploaded are the
        /// same status: possible matches to review.
        /// </summary>
        public enum EPolstStatus
        {
            ReceivedFromEPolst = 1,
            Uploaded = 1,
            Pending = 2,
            Matched = 3,
            Failure = 4
        }
    }
}
