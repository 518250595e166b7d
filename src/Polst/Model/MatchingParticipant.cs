namespace Polst.Model
{
    /// <summary>
    /// A registered participant whose name and birth date match an ePOLST submission (one row of
    /// the matching grid).
    /// </summary>
    public class MatchingParticipant
    {
        public int ParticipantID { get; set; }
        public string RegistryId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public int BirthMonth { get; set; }
        public int BirthDay { get; set; }
        public int BirthYear { get; set; }
        /// <summary>Birth date as M/d/yyyy.</summary>
        public string BirthDate { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string ParticipantStatusName { get; set; }
        /// <summary>Id of the participant's form in force (Active); null when there is none.</summary>
        public int? ValidPolstFormId { get; set; }
        /// <summary>Number of POLST forms on file for the participant.</summary>
        public int PolstFormCount { get; set; }
    }
}
