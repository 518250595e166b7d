/*
 * Fills a read-only participant summary table from a Participant object: name, identifiers, birth
 * date and computed age, primary and mailing addresses, print date and note. loadParticipant
 * writes the cells in order and then calls ShowHideDataEntryFields, which sets the visibility of
 * the in-care-of and print date rows by the current user's roles. The registry id and note rows
 * are hidden when those values are empty.
 */
using System;

using System.Web.UI;
using System.Web.UI.WebControls;
using Polst.BusinessLogic;
using Polst.Model;

namespace PolstWebApp.Apps.Controls
{
    public partial class ParticipantDemographics : System.Web.UI.UserControl
    {
        public void loadParticipant(ref Polst.Model.Participant objP)
        {
            // The middle name is appended with a leading space only when it is not the empty
            // string, giving "Last, First Middle" or "Last, First" with no trailing space.
            tclName.InnerText = string.Format("{0}, {1}{2}", objP.LastName, objP.FirstName,
                objP.MiddleName == string.Empty ? string.Empty : " " + objP.MiddleName);
           
            tclAlias.InnerText = objP.AliasName;
            // The whole registry id row is hidden rather than showing an empty cell.
            if (!string.IsNullOrEmpty(objP.RegistryId))
            {
                tclRegistryID.InnerText = objP.RegistryId;
            }
            else
            {
                trwRegistryId.Visible = false;
            }
            // Builds month/day/year from separate parts, e.g. 3, 7 and 1950 give "3/7/1950". The
            // age step below parses this same cell text.
            tclDOB.InnerText = string.Format("{0}/{1}/{2}", objP.BirthMonth, objP.BirthDay, objP.BirthYear);
            tclSSN.InnerText = objP.SSN;
            tclGender.InnerText = objP.Gender;
            // A facility named "private residence", in any letter case and with surrounding
            // spaces, is shown blank, the same as no facility.
            tclFacilityOfResidence.InnerText = string.IsNullOrEmpty(objP.FacilityName) || objP.FacilityName.ToLower().Trim() == "private residence" ? string.Empty : objP.FacilityName;
            tclHospice.InnerText = objP.Hospice;

            tclCO.InnerText = objP.InCareOf;
            tclAddresPrimary.InnerText = objP.Address + (string.IsNullOrWhiteSpace(objP.ApartmentNumber) ?
                                                      string.Empty : " Apt. # " + objP.ApartmentNumber);
            tclCityPrimary.InnerText = objP.City;
            tclstatePrimary.InnerText = objP.StateId;
            tclZipPrimary.InnerText = objP.Zip;
            tclCountyPrimary.InnerText = objP.County;
            
                 
            // The address should always blank if it was null
            if (objP.MailingAddress !=null)
            {
                tclCOSecondary.InnerText = objP.MailingAddress.InCareOf;
                tclAddressSecondary.InnerText = objP.MailingAddress.Address + (string.IsNullOrWhiteSpace(objP.MailingAddress.AptNumber) ?
                                                        string.Empty : " Apt. # " + objP.MailingAddress.AptNumber);
                tclCitySecondary.InnerText = objP.MailingAddress.City;
                tclStateSecondary.InnerText = objP.MailingAddress.StateId;
                // A mailing zip stored as "-1" is displayed as blank.
                tclZipSecondary.InnerText = objP.MailingAddress.Zip == "-1" ? string.Empty : objP.MailingAddress.Zip;
            }
            else
            {
                tclCOSecondary.InnerText = string.Empty;
                tclAddressSecondary.InnerText = string.Empty;
                tclCitySecondary.InnerText = string.Empty;
                tclStateSecondary.InnerText = string.Empty;
                tclZipSecondary.InnerText = string.Empty;
            }
                       

            
            if (objP.PrintDate == null)
            {
                tclPrintDate.InnerText = string.Empty;
            }
            else {
                tclPrintDate.InnerText = objP.PrintDate.Value.ToShortDateString();
            }


            // The note row is hidden only when Note equals the empty string exactly.
            if (objP.Note == string.Empty)
            {
                trwNote.Visible = false;
                tclNote.InnerText = string.Empty;
            }
            else
            {
                trwNote.Visible = true;
                tclNote.InnerText = objP.Note;
            }

            ParticipantProvider participantProvider = new ParticipantProvider();
            bool isDateTime = false;
            DateTime Dater;
            // DateTime.TryParse reads the DOB text in the server's current culture. If it fails,
            // for example when a date part is empty, the age cell is left blank instead of
            // throwing.
            isDateTime = DateTime.TryParse(tclDOB.InnerText, out Dater);
            if (isDateTime == true)
            {
                tclAge.InnerText = participantProvider.ExactAge(DateTime.Parse(tclDOB.InnerText)).ToString();
            }
            else
            {
            tclAge.InnerText = string.Empty;
            }

        

            // Visibility is applied last, after every cell has been filled regardless of role.
            ShowHideDataEntryFields();
        }

        /// <summary>
        /// Roles come from the current HTTP context's user, not from the participant. For a user in
        /// neither admin nor dataentry, the in-care-of, secondary in-care-of and print date rows
        /// are set to Visible = false, so Web Forms does not render them although their cells still
        /// hold text on the server.
        /// </summary>
        public void ShowHideDataEntryFields()
        {
            if (System.Web.HttpContext.Current.User.IsInRole("admin") || System.Web.HttpContext.Current.User.IsInRole("dataentry"))
            {
                trwCO.Visible = true;
                trwCOSecondary.Visible = true;
                trwPrintDate.Visible = true;
               
            }
            else
            {
                trwCO.Visible = false;
                trwCOSecondary.Visible = false;
                trwPrintDate.Visible = false;
               
            }
        }
    }
}
