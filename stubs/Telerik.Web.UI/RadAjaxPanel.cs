// Stand-in for the Telerik.Web.UI RadAjaxPanel control: a plain ASP.NET Panel (postbacks are full postbacks).
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadAjaxPanel : Panel
    {
    }
}
