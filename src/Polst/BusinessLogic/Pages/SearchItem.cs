using Polst.Model;

namespace Polst.BusinessLogic.Pages
{
    /// <summary>
    /// Where the back link of a form view leads, and its text.
    /// </summary>
    public class SearchItem
    {
        public string NavigateBackURL { get; set; }
        public string BackButtonText { get; set; }
    }

    /// <summary>
    /// The last list or search the user came from, with the form-status filter of the forms list.
    /// </summary>
    public class AdvancedSearchItem : SearchItem
    {
        public POLSTForm.Registry_Form_Status PolstFormsFormStatusValue { get; set; }
    }
}
