// Stand-in for the Telerik.Web.UI RadAjaxManager control (only the members this project calls). Client code calls
// $find("<%= RadAjaxManager1.ClientID %>").ajaxRequest(arg), which posts the page back to the manager
// (__doPostBack(UniqueID, arg)); the manager then raises AjaxRequest with that argument. Postbacks are full postbacks.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public delegate void AjaxRequestEventHandler(object sender, AjaxRequestEventArgs e);

    public class AjaxRequestEventArgs : EventArgs
    {
        public AjaxRequestEventArgs(string argument)
        {
            Argument = argument;
        }

        public string Argument { get; private set; }
    }

    public class RadAjaxManager : WebControl, IPostBackEventHandler
    {
        public event AjaxRequestEventHandler AjaxRequest;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
            {
                // Makes sure the page defines __doPostBack.
                Page.ClientScript.GetPostBackEventReference(this, string.Empty);
                ClientComponents.Register(Page);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
            writer.RenderBeginTag(HtmlTextWriterTag.Script);
            writer.Write("window.__radStandIns[" + ClientComponents.Quote(ClientID) + "]={" +
                "ajaxRequest:function(arg){__doPostBack(" + ClientComponents.Quote(UniqueID) + ",arg==null?'':String(arg));}};");
            writer.RenderEndTag();
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            OnAjaxRequest(new AjaxRequestEventArgs(eventArgument ?? string.Empty));
        }

        protected virtual void OnAjaxRequest(AjaxRequestEventArgs e)
        {
            if (AjaxRequest != null)
                AjaxRequest(this, e);
        }
    }
}
