/*
 * Deep-copies a POLSTForm through the Clone extension method. Clone sets each listed property of a
 * new form from the original. For the sender, the scanned form and the two user properties it
 * calls the private Copy overloads, which build new instances field by field, and it rebuilds the
 * ROI id list as a new List. A null at any of these levels stays null in the copy. Every other
 * property is assigned as it stands, so any reference-type value among them is shared by both
 * forms.
 */
using System.Collections.Generic;
using Polst.Model;

namespace Polst.Utils.Extensions
{
    public static class PolstFormExtensions
    {
        /// <summary>
        /// A copy of the form whose ROI list, sender and scanned form are copies too, so that
        /// changing the copy or the original leaves the other as it was.
        /// </summary>
        public static POLSTForm Clone(this POLSTForm form)
        {
            // A null form gives null instead of throwing, so callers can clone a lookup result
            // that may have found nothing.
            if (form == null)
            {
                return null;
            }

            // Properties are copied one by one, so a property of POLSTForm that is not listed
            // below keeps whatever new POLSTForm() gives it rather than the original's value.
            POLSTForm copy = new POLSTForm();
            copy.PolstFormId = form.PolstFormId;
            copy.ParticipantId = form.ParticipantId;
            copy.FormStatus = form.FormStatus;
            copy.FormStatusName = form.FormStatusName;
            copy.RegistryFormVersionId = form.RegistryFormVersionId;
            // The compiler picks the Copy(ScannedForm) overload from the property's static type,
            // so the copy gets its own ScannedForm object.
            copy.ScannedForm = Copy(form.ScannedForm);
            copy.CPRId = form.CPRId;
            copy.MedinterventionId = form.MedinterventionId;
            copy.MedInterventionAdditionOrders = form.MedInterventionAdditionOrders;
            copy.AntibioticId = form.AntibioticId;
            copy.AANId = form.AANId;
            copy.AANAdditionOrders = form.AANAdditionOrders;
            copy.AdditionalInformation = form.AdditionalInformation;
            copy.FormIsSigned = form.FormIsSigned;
            copy.SignerRelationId = form.SignerRelationId;
            copy.SignerRelation = form.SignerRelation;
            copy.SignerRelationDesc = form.SignerRelationDesc;
            copy.BackPageMissing = form.BackPageMissing;
            copy.FilledOutByHCP = form.FilledOutByHCP;
            copy.HCPFillerTitleId = form.HCPFillerTitleId;
            copy.HCPFillerTitle = form.HCPFillerTitle;
            copy.PCPIsSignerId = form.PCPIsSignerId;
            copy.SigningPhysName = form.SigningPhysName;
            copy.SigningPhysCertId = form.SigningPhysCertId;
            copy.SigningPhysCert = form.SigningPhysCert;
            copy.SigningPhysLicenses = form.SigningPhysLicenses;
            copy.SigningPhysLicenseExpireDate = form.SigningPhysLicenseExpireDate;
            copy.SigningPhysDate = form.SigningPhysDate;
            copy.SigningPhysVerified = form.SigningPhysVerified;
            // A null list stays null rather than becoming empty, so code that tests ROIIds for
            // null sees the same answer on the copy; otherwise the new list holds the same ints in
            // the same order.
            copy.ROIIds = form.ROIIds == null ? null : new List<int>(form.ROIIds);
            copy.ROOtherNote = form.ROOtherNote;
            copy.DateReceived = form.DateReceived;
            copy.NoSenderRequired = form.NoSenderRequired;
            copy.NoSignerInfo = form.NoSignerInfo;
            copy.Sender = Copy(form.Sender);
            copy.ArchivedReasonId = form.ArchivedReasonId;
            copy.ArchivedReason = form.ArchivedReason;
            copy.ArchivedReasonNote = form.ArchivedReasonNote;
            copy.ValidFormWhenArchived = form.ValidFormWhenArchived;
            copy.ArchivedBy = form.ArchivedBy;
            copy.ArchivedByName = form.ArchivedByName;
            copy.ArchivedDate = form.ArchivedDate;
            // Both user properties get separate User copies, so editing the copy's CreatedBy or
            // ModifiedBy leaves the original's users unchanged.
            copy.CreatedBy = Copy(form.CreatedBy);
            copy.CreatedDate = form.CreatedDate;
            copy.ModifiedBy = Copy(form.ModifiedBy);
            copy.ModifiedDate = form.ModifiedDate;
            copy.ModifiedNote = form.ModifiedNote;
            return copy;
        }

        /// <summary>
        /// The returned sender holds only the nine properties set below; any other property of
        /// PolstFormSender keeps its default in the copy.
        /// </summary>
        private static PolstFormSender Copy(PolstFormSender sender)
        {
            if (sender == null)
            {
                return null;
            }
            return new PolstFormSender
            {
                Name = sender.Name,
                Address1 = sender.Address1,
                Address2 = sender.Address2,
                City = sender.City,
                StateID = sender.StateID,
                Zip = sender.Zip,
                Fax = sender.Fax,
                Phone = sender.Phone,
                Ext = sender.Ext
            };
        }

        /// <summary>
        /// The copy carries ScannedFormId and FileName, which are the two properties ScannedForm
        /// declares.
        /// </summary>
        private static ScannedForm Copy(ScannedForm scannedForm)
        {
            if (scannedForm == null)
            {
                return null;
            }
            return new ScannedForm
            {
                ScannedFormId = scannedForm.ScannedFormId,
                FileName = scannedForm.FileName
            };
        }

        /// <summary>
        /// The copy sets both the inherited AspnetUser properties and User's own properties. If the
        /// argument is an instance of a class derived from User, the result is still a plain User.
        /// </summary>
        private static User Copy(User user)
        {
            if (user == null)
            {
                return null;
            }
            return new User
            {
                UserID = user.UserID,
                Username = user.Username,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Role = user.Role
            };
        }
    }
}
