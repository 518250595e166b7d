// Part of the Telerik.Web.UI stand-in: the small client-side registry behind $find for the stand-in controls'
// client objects (RadAjaxManager). ASP.NET AJAX's own $find still answers for every other id.
using System.Web.UI;

namespace Telerik.Web.UI
{
    internal static class ClientComponents
    {
        private const string Script =
            "(function(){" +
            "if(window.__radStandIns){return;}" +
            "window.__radStandIns={};" +
            "function install(){" +
            "var f=window.$find;" +
            "if(f&&f.__radStandIn){return;}" +
            "var find=function(id,parent){var c=window.__radStandIns[id];if(c){return c;}return f?f(id,parent):null;};" +
            "find.__radStandIn=true;" +
            "window.$find=find;}" +
            "install();" +
            "if(window.addEventListener){window.addEventListener('DOMContentLoaded',install);window.addEventListener('load',install);}" +
            "})();";

        /// <summary>
        /// Registers the registry script once per page (call from OnPreRender).
        /// </summary>
        public static void Register(Page page)
        {
            if (page != null)
                // Its own <script> element: ASP.NET joins script blocks registered with tags into one element, where an
                // error in a page's earlier block would stop this one.
                page.ClientScript.RegisterClientScriptBlock(typeof(ClientComponents), "registry", "<script type=\"text/javascript\">" + Script + "</script>", false);
        }

        /// <summary>
        /// Quotes a string as a JavaScript string literal.
        /// </summary>
        public static string Quote(string value)
        {
            return System.Web.HttpUtility.JavaScriptStringEncode(value ?? string.Empty, true);
        }
    }
}
