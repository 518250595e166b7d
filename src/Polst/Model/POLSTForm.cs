using System;
using System.Collections.Generic;

namespace Polst.Model
{
    /// <summary>
    /// One POLST form on file for a participant.
    /// </summary>
    public class POLSTForm
    {
        /// <summary>
        /// Ids of the registryformstatus lookup rows. FormValid and NOT_SCANNED are the call-log
        /// code's names for the form in force, INACTIVE its name for an archived form. Aliased
        /// members share a value, so the status name comes from the lookup, never from ToString().
        /// </summary>
        public enum Registry_Form_Status
        {
            Active = 1,
            FormValid = 1,
            NOT_SCANNED = 1,
            Archived = 2,
            INACTIVE = 2,
            Pending = 3,
            Unmatched = 4
        }

        /// <summary>
        /// Ids of the registryformversion lookup rows.
        /// </summary>
        public enum RegistryFormVersion
        {
            Original = 1,
            Version2011 = 2,
            V4_1 = 3
        }

        /// <summary>
        /// Ids of the pcpissigner lookup rows; -1 when nothing was chosen. The code only casts
        /// ints to it, so it names no members.
        /// </summary>
        public enum PCPIsSigner
        {
        }

        /// <summary>
        /// Ids of the receiptofinformation lookup rows (the ROI checkboxes of the form).
        /// </summary>
        public enum ReceiptOfInformation
        {
            Patient = 1,
            Health_Care_Representative = 2,
            Parent_of_minor = 3,
            Gaurdian = 4,
            Surrogate = 5,
            Other = 6
        }

        public int PolstFormId { get; set; }
        public int ParticipantId { get; set; }

        public Registry_Form_Status FormStatus { get; set; }
        public string FormStatusName { get; set; } = string.Empty;
        public RegistryFormVersion RegistryFormVersionId { get; set; }

        public ScannedForm ScannedForm { get; set; }

        // Section A
        public int CPRId { get; set; }

        // Section B
        public int MedinterventionId { get; set; }
        public string MedInterventionAdditionOrders { get; set; } = string.Empty;

        // Section C (original form only)
        public int AntibioticId { get; set; }

        // Section C/D: artificially administered nutrition
        public int AANId { get; set; }
        public string AANAdditionOrders { get; set; } = string.Empty;

        public string AdditionalInformation { get; set; } = string.Empty;

        // Discussed with / signed by
        public bool FormIsSigned { get; set; }
        public int SignerRelationId { get; set; }
        public string SignerRelation { get; set; } = string.Empty;
        public string SignerRelationDesc { get; set; } = string.Empty;

        // Back page
        public bool BackPageMissing { get; set; }
        public bool? FilledOutByHCP { get; set; }
        public int HCPFillerTitleId { get; set; }
        public string HCPFillerTitle { get; set; } = string.Empty;
        public PCPIsSigner PCPIsSignerId { get; set; }

        // Signing physician
        public string SigningPhysName { get; set; } = string.Empty;
        public int? SigningPhysCertId { get; set; }
        public string SigningPhysCert { get; set; } = string.Empty;
        public string SigningPhysLicenses { get; set; } = string.Empty;
        public DateTime? SigningPhysLicenseExpireDate { get; set; }
        public DateTime SigningPhysDate { get; set; }
        public bool SigningPhysVerified { get; set; }

        // Receipt of information
        public List<int> ROIIds { get; set; } = new List<int>();
        public string ROOtherNote { get; set; } = string.Empty;

        // Sender
        public DateTime DateReceived { get; set; }
        public bool NoSenderRequired { get; set; }
        public bool NoSignerInfo { get; set; }
        public PolstFormSender Sender { get; set; }

        // Archive
        public int ArchivedReasonId { get; set; }
        public string ArchivedReason { get; set; } = string.Empty;
        public string ArchivedReasonNote { get; set; } = string.Empty;
        public bool ValidFormWhenArchived { get; set; }
        public Guid ArchivedBy { get; set; }
        public string ArchivedByName { get; set; } = string.Empty;
        public DateTime ArchivedDate { get; set; }

        public User CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public User ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ModifiedNote { get; set; } = string.Empty;
    }

    /// <summary>
    /// Who sent the POLST form to the registry.
    /// </summary>
    public class PolstFormSender
    {
        public string Name { get; set; } = string.Empty;
        public string Address1 { get; set; } = string.Empty;
        public string Address2 { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
        public string StateID { get; set; } = string.Empty;
        public string Zip { get; set; } = string.Empty;
        public string Fax { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Ext { get; set; } = string.Empty;
    }

    /// <summary>
    /// One entry of a POLST form's change history.
    /// </summary>
    public class PolstFormUpdateRecord
    {
        public int PFormID { get; set; }
        /// <summary>The status the form was set to; null when the status did not change.</summary>
        public POLSTForm.Registry_Form_Status? RFormStatusChangedTo { get; set; }
        public DateTime UpdateDate { get; set; }
        public Guid UpdatedBy { get; set; }
        public string UpdatedByName { get; set; }
        public string UpdateNotes { get; set; }
    }
}
