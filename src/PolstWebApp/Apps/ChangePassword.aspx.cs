/*
 * On the first request, sets both the continue and cancel destinations of the change-password
 * control. They point to the referring page if there is one, or else to the forms page.
 */
using System;

using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PolstWebApp.Apps
{
    public partial class ChangePassword : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Destinations are set only on the first request, so the referrer captured is the page
            // that opened this one rather than this page posting back to itself.
            if (!this.Page.IsPostBack)
            {
                if (Request.UrlReferrer != null)
                {
                    ChangePassword1.ContinueDestinationPageUrl = Request.UrlReferrer.ToString();
                    ChangePassword1.CancelDestinationPageUrl = Request.UrlReferrer.ToString();
                }
                else
                {
                    ChangePassword1.ContinueDestinationPageUrl = Page.ResolveUrl("~/apps/PolstForms.aspx");
                    ChangePassword1.CancelDestinationPageUrl = Page.ResolveUrl("~/apps/PolstForms.aspx");
                }
            }
        }

        protected void ChangePassword1_ChangingPassword(object sender, LoginCancelEventArgs e)
        {
        }
   }
}
