// Stand-in for the Telerik.Web.UI RadWindowManager control (only the members this project uses): holds the RadWindows
// declared in its <Windows> and renders the client script behind them:
//   radopen(url, name)            opens url (or the named window's NavigateUrl) in the browser window of RadWindow "name";
//   __radWindows.closed(id, arg)  called by a popup page's GetRadWindow().close(arg) with its window.name: calls the
//                                 window's OnClientClose function (args.get_argument() returns arg).
// A window the user closes by hand also calls OnClientClose (with a null argument).
using System;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadWindowManager : WebControl
    {
        private const string Script =
            "(function(){" +
            "if(window.__radWindows){return;}" +
            "var defs={};var byName={};" +
            "function features(d){var f='resizable=yes,scrollbars=yes';if(d.width){f+=',width='+d.width;}if(d.height){f+=',height='+d.height;}return f;}" +
            "function Win(d){this._d=d;this._w=null;this._reported=true;}" +
            "Win.prototype={" +
            "show:function(){var self=this;" +
            "this._w=window.open(this._d.url||'about:blank',this._d.id,features(this._d));" +
            "this._reported=false;" +
            "if(this._w){try{this._w.focus();}catch(e){}" +
            "var timer=window.setInterval(function(){if(!self._w||self._w.closed){window.clearInterval(timer);closed(self._d.id,null);}},500);}" +
            "return this;}};" +
            "function find(name){return defs[name]||byName[name]||null;}" +
            "function closed(name,arg){var w=find(name);if(!w||w._reported){return;}w._reported=true;" +
            "var fn=w._d.onClientClose?window[w._d.onClientClose]:null;" +
            "if(typeof fn==='function'){fn(w,{get_argument:function(){return arg;}});}}" +
            "window.__radWindows={" +
            "register:function(d){var w=new Win(d);defs[d.id]=w;if(d.name){byName[d.name]=w;}}," +
            "closed:closed};" +
            "window.radopen=function(url,name){var w=find(name);" +
            "if(url){w._d.url=url;}return w.show();};" +
            "})();";

        private readonly RadWindowCollection _windows = new RadWindowCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadWindowCollection Windows
        {
            get { return _windows; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            foreach (RadWindow window in _windows)
                Controls.Add(window);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null)
                Page.ClientScript.RegisterClientScriptBlock(typeof(RadWindowManager), "windows", "<script type=\"text/javascript\">" + Script + "</script>", false);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }
    }

    public class RadWindowCollection : Collection<RadWindow>
    {
    }
}
