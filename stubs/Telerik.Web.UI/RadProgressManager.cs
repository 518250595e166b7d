// Stand-in for the Telerik.Web.UI RadProgressManager control: upload progress is not tracked, so it renders nothing.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadProgressManager : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
