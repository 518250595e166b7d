using System.Collections.Generic;

namespace Polst.DataService
{
    /// <summary>
    /// The ePOLST submission statuses (ep_submissionstatus lookup).
    /// </summary>
    public class tbl_EP_SubmissionStatus
    {
        /// <summary>
        /// Ids of the ep_submissionstatus rows. ReceivedFromEPolst: possible matches to review.
        /// </summary>
        public enum SubmissionStatusType
        {
            ReceivedFromEPolst = 1,
            Pending = 2,
            Failure = 4
        }

        /// <summary>
        /// The statuses the ePOLST list page can show: Pending ("Success"), ReceivedFromEPolst
        /// ("Possible Matches") and Failure.
        /// </summary>
        public static IEnumerable<int> SubmissionStatus
        {
            get
            {
                return new int[]
                {
                    (int)SubmissionStatusType.Pending,
                    (int)SubmissionStatusType.ReceivedFromEPolst,
                    (int)SubmissionStatusType.Failure
                };
            }
        }
    }
}
