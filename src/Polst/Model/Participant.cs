using System;
using System.Collections.Generic;

namespace Polst.Model
{
    /// <summary>
    /// A registrant of the POLST registry with the POLST forms on file for them.
    /// </summary>
    public class Participant
    {
        /// <summary>
        /// Ids of the participantstatus lookup rows.
        /// </summary>
        public enum ParticipantStatus
        {
            Active = 1,
            Un_registered = 2
        }

        public int ParticipantID { get; set; }
        public string RegistryId { get; set; } = string.Empty;

        public string LastName { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string MiddleName { get; set; } = string.Empty;
        public string AliasName { get; set; } = string.Empty;
        public string SSN { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;

        public int BirthMonth { get; set; }
        public int BirthDay { get; set; }
        public int BirthYear { get; set; }

        /// <summary>Id of the gender lookup row ("M", "F", "U"); empty when not given.</summary>
        public string GenderId { get; set; } = string.Empty;
        public string Gender { get; set; } = string.Empty;

        public string InCareOf { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public string ApartmentNumber { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string StateId { get; set; } = string.Empty;
        public string Zip { get; set; } = string.Empty;
        public int? CountyId { get; set; }
        public string County { get; set; } = string.Empty;

        public int? FacilityId { get; set; }
        public string FacilityName { get; set; } = string.Empty;
        public int? HospiceId { get; set; }
        public string Hospice { get; set; } = string.Empty;

        /// <summary>Null when the participant has no separate mailing address.</summary>
        public MailingAddress MailingAddress { get; set; }

        public string Note { get; set; } = string.Empty;
        public DateTime? PrintDate { get; set; }

        public ParticipantStatus ParticipantStatusId { get; set; }
        public string ParticipantStatusName { get; set; } = string.Empty;

        public List<POLSTForm> POLSTForms { get; set; } = new List<POLSTForm>();

        public User CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public User ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    /// <summary>
    /// A participant's mailing address when it differs from the residence address.
    /// </summary>
    public class MailingAddress
    {
        public string InCareOf { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public string AptNumber { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        /// <summary>State name (display text).</summary>
        public string State { get; set; } = string.Empty;
        public string StateId { get; set; } = string.Empty;
        public string Zip { get; set; } = string.Empty;
    }
}
