// Stand-in for the Telerik.Web.UI RadMenu control (only the members this project calls): a nested list of links whose
// sub-lists open on hover, keeping its items across postbacks in ViewState.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum ItemFlow
    {
        Vertical = 0,
        Horizontal = 1
    }

    public class RadMenu : WebControl
    {
        private const string Styles =
            ".RadMenu ul{list-style:none;margin:0;padding:0}" +
            ".RadMenu li{position:relative;margin:0;padding:0}" +
            ".RadMenu ul.rmHorizontal>li{display:inline-block;vertical-align:top}" +
            ".RadMenu .rmLink{display:block;padding:4px 10px;white-space:nowrap}" +
            ".RadMenu span.rmDisabled{color:#888}" +
            ".RadMenu li>ul{display:none;position:absolute;left:0;top:100%;z-index:1000;background:#fff;border:1px solid #999;min-width:10em}" +
            ".RadMenu li li>ul{left:100%;top:0}" +
            ".RadMenu li:hover>ul{display:block}";

        private readonly RadMenuItemCollection _items = new RadMenuItemCollection();

        public RadMenuItemCollection Items
        {
            get { return _items; }
        }

        protected override object SaveViewState()
        {
            ViewState["Items"] = _items.SaveState();
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            object items = ViewState["Items"];
            if (items != null)
                _items.LoadState((object[])items);
        }

        /// <summary>
        /// Unlike Telerik's RadMenu, which opens its groups through its own client-side script and
        /// skins, this stub writes an inline style block and opens sub-lists with CSS :hover alone;
        /// the root list is always laid out horizontally.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? "RadMenu" : "RadMenu " + CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
            writer.RenderBeginTag(HtmlTextWriterTag.Style);
            writer.Write(Styles);
            writer.RenderEndTag();
            RenderGroup(writer, _items, ItemFlow.Horizontal, "rmRootGroup");
            writer.RenderEndTag();
        }

        private void RenderGroup(HtmlTextWriter writer, RadMenuItemCollection items, ItemFlow flow, string groupClass)
        {
            if (items.Count == 0)
                return;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, groupClass + (flow == ItemFlow.Horizontal ? " rmHorizontal" : " rmVertical"));
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (RadMenuItem item in items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rmItem");
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                // A disabled menu still shows its items, without links.
                if (Enabled && !string.IsNullOrEmpty(item.NavigateUrl))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rmLink");
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveUrl(item.NavigateUrl));
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, Enabled ? "rmLink" : "rmLink rmDisabled");
                    writer.RenderBeginTag(HtmlTextWriterTag.Span);
                }
                writer.WriteEncodedText(item.Text ?? string.Empty);
                writer.RenderEndTag();
                RenderGroup(writer, item.Items, item.GroupSettings.Flow, "rmGroup");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }

    public class RadMenuItem
    {
        private readonly RadMenuItemCollection _items = new RadMenuItemCollection();
        private readonly MenuItemGroupSettings _groupSettings = new MenuItemGroupSettings();

        public RadMenuItem(string text)
        {
            Text = text;
        }

        public RadMenuItem(string text, string navigateUrl)
        {
            Text = text;
            NavigateUrl = navigateUrl;
        }

        public string Text { get; set; }

        /// <summary>
        /// The link; "~/" is resolved against the application root when the menu renders.
        /// </summary>
        public string NavigateUrl { get; set; }

        public string SkinID { get; set; }

        /// <summary>
        /// The item's sub-items, shown in a list that opens on hover.
        /// </summary>
        public RadMenuItemCollection Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Settings of the list of sub-items (Flow: side by side or one below the other).
        /// </summary>
        public MenuItemGroupSettings GroupSettings
        {
            get { return _groupSettings; }
        }

        internal object[] SaveState()
        {
            return new object[] { Text, NavigateUrl, (int)_groupSettings.Flow, _items.SaveState() };
        }

        internal static RadMenuItem FromState(object[] state)
        {
            RadMenuItem item = new RadMenuItem((string)state[0], (string)state[1]);
            item.GroupSettings.Flow = (ItemFlow)(int)state[2];
            item.Items.LoadState((object[])state[3]);
            return item;
        }
    }

    public class MenuItemGroupSettings
    {
        public ItemFlow Flow { get; set; }
    }

    public class RadMenuItemCollection : StandInCollection<RadMenuItem>
    {
        internal object[] SaveState()
        {
            object[] state = new object[_items.Count];
            for (int i = 0; i < _items.Count; i++)
                state[i] = _items[i].SaveState();
            return state;
        }

        internal void LoadState(object[] state)
        {
            _items.Clear();
            foreach (object itemState in state)
                _items.Add(RadMenuItem.FromState((object[])itemState));
        }
    }
}
