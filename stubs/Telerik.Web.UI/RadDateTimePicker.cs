// Stand-in for the Telerik.Web.UI RadDateTimePicker control (only the members this project calls): a text box holding a
// date and time. SelectedDate is parsed from its text with DateTime.TryParse (empty or unreadable text gives null) and
// is shown in the culture's short date and time format.
using System;
using System.Globalization;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadDateTimePicker : TextBox
    {
        public DateTime? SelectedDate
        {
            get
            {
                DateTime value;
                if (DateTime.TryParse(Text.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
                    return value;
                return null;
            }
            set { Text = value.HasValue ? value.Value.ToString("g", CultureInfo.CurrentCulture) : string.Empty; }
        }
    }
}
