// Stand-in for the Telerik.Web.UI RadWindow control (only the members this project uses): the page in NavigateUrl opens
// in a browser window (window.open, named after the RadWindow's ClientID). Client code opens it with radopen(url, "rwX").
// When the popup page calls GetRadWindow().close(arg), the opener's OnClientClose function gets (window, args) with
// args.get_argument().
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadWindow : WebControl
    {
        public string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? string.Empty; }
            set { ViewState["NavigateUrl"] = value; }
        }

        public string Title
        {
            get { return (string)ViewState["Title"] ?? string.Empty; }
            set { ViewState["Title"] = value; }
        }

        /// <summary>
        /// Name of a global JavaScript function called as f(window, args) when the window closes.
        /// </summary>
        public string OnClientClose
        {
            get { return (string)ViewState["OnClientClose"] ?? string.Empty; }
            set { ViewState["OnClientClose"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string url = NavigateUrl.Length > 0 ? ResolveUrl(NavigateUrl) : string.Empty;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
            writer.RenderBeginTag(HtmlTextWriterTag.Script);
            writer.Write("__radWindows.register({" +
                "id:" + ClientComponents.Quote(ClientID) +
                ",name:" + ClientComponents.Quote(ID) +
                ",url:" + ClientComponents.Quote(url) +
                ",title:" + ClientComponents.Quote(Title) +
                ",width:" + PixelsOf(Width) +
                ",height:" + PixelsOf(Height) +
                ",onClientClose:" + ClientComponents.Quote(OnClientClose) + "});");
            writer.RenderEndTag();
        }

        private static string PixelsOf(Unit unit)
        {
            if (unit.IsEmpty || unit.Type != UnitType.Pixel)
                return "0";
            return ((int)unit.Value).ToString(CultureInfo.InvariantCulture);
        }
    }
}
