// Stand-in for the Telerik.Web.UI RadWindowManager control (only the members this project uses): holds the RadWindows
// declared in its <Windows> and renders the client script behind them:
//   radopen(url, name)            opens url (or the named window's NavigateUrl) in the browser window of RadWindow "name";
//   $find(windowClientID)         the window object: show(), close(arg), setUrl(url), get_navigateUrl(), BrowserWindow;
//   GetRadWindow()                in a popup page: { BrowserWindow: window.opener, close(arg) }; close(arg) calls the
//                                 opener's OnClientClose function (args.get_argument() returns arg) and closes the popup.
// A window the user closes by hand also calls OnClientClose (with a null argument).
using System;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadWindowManager : WebControl
    {
        private const string Script =
            "(function(){" +
            "if(window.__radWindows){return;}" +
            "var defs={};var byName={};" +
            "function features(d){var f='resizable=yes,scrollbars=yes';if(d.width){f+=',width='+d.width;}if(d.height){f+=',height='+d.height;}return f;}" +
            "function Win(d){this._d=d;this._w=null;this._reported=true;this.BrowserWindow=window;}" +
            "Win.prototype={" +
            "get_id:function(){return this._d.id;}," +
            "get_name:function(){return this._d.name;}," +
            "get_navigateUrl:function(){return this._d.url;}," +
            "setUrl:function(url){this._d.url=url;if(this._w&&!this._w.closed){this._w.location.href=url;}}," +
            "isClosed:function(){return !this._w||this._w.closed;}," +
            "show:function(){var self=this;" +
            "this._w=window.open(this._d.url||'about:blank',this._d.id,features(this._d));" +
            "this._reported=false;" +
            "if(this._w){try{this._w.focus();}catch(e){}" +
            "var timer=window.setInterval(function(){if(!self._w||self._w.closed){window.clearInterval(timer);closed(self._d.id,null);}},500);}" +
            "return this;}," +
            "close:function(arg){if(this._w&&!this._w.closed){this._w.close();}closed(this._d.id,arg);}};" +
            "function find(name){return defs[name]||byName[name]||null;}" +
            "function closed(name,arg){var w=find(name);if(!w||w._reported){return;}w._reported=true;" +
            "var fn=w._d.onClientClose?window[w._d.onClientClose]:null;" +
            "if(typeof fn==='function'){fn(w,{get_argument:function(){return arg;}});}}" +
            "window.__radWindows={" +
            "register:function(d){var w=new Win(d);defs[d.id]=w;if(d.name){byName[d.name]=w;}window.__radStandIns[d.id]=w;" +
            "if(d.visibleOnPageLoad){if(window.addEventListener){window.addEventListener('load',function(){w.show();});}else{w.show();}}}," +
            "closed:closed};" +
            "window.radopen=function(url,name){var w=find(name);" +
            "if(!w){w=new Win({id:name||'RadWindow',name:name||'RadWindow',url:url||'',width:0,height:0,onClientClose:''});defs[w._d.id]=w;}" +
            "if(url){w._d.url=url;}return w.show();};" +
            "if(typeof window.GetRadWindow==='undefined'){" +
            "window.GetRadWindow=function(){if(!window.opener){return null;}return{BrowserWindow:window.opener," +
            "close:function(arg){try{if(window.opener&&!window.opener.closed&&window.opener.__radWindows){window.opener.__radWindows.closed(window.name,arg);}}catch(e){}window.close();}};};}" +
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
            RegisterScript(Page);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }

        internal static void RegisterScript(Page page)
        {
            if (page == null)
                return;
            ClientComponents.Register(page);
            page.ClientScript.RegisterClientScriptBlock(typeof(RadWindowManager), "windows", "<script type=\"text/javascript\">" + Script + "</script>", false);
        }
    }

    public class RadWindowCollection : Collection<RadWindow>
    {
    }
}
