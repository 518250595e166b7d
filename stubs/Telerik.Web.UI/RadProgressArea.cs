// Stand-in for the Telerik.Web.UI RadProgressArea control: upload progress is not shown, so it renders nothing.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadProgressArea : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
