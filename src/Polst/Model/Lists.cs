namespace Polst.Model
{
    /// <summary>
    /// A care facility a participant may live in.
    /// </summary>
    public class Facility
    {
        public int FacilityID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string AptNumber { get; set; }
        public string City { get; set; }
        /// <summary>Null when no state is set.</summary>
        public string StateID { get; set; }
        public int? CountyID { get; set; }
        /// <summary>Null when no zip is set.</summary>
        public string Zip { get; set; }
        public bool Active { get; set; }
        /// <summary>The facility preselected for a new registrant.</summary>
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// Title of the health care professional who filled out the back page of a form.
    /// </summary>
    public class HCPTitle
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }

    public class Hospice
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>
    /// A state; Id is its two-letter code.
    /// </summary>
    public class State
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class County
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Relationship of the person who signed the form to the patient. Id 6 ("Other") needs a
    /// description.
    /// </summary>
    public class SignatureRelationship
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
