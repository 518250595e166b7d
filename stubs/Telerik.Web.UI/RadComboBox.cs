// Stand-in for the Telerik.Web.UI RadComboBox control (only the members this project calls): a text box for the typed
// text next to a drop-down of the items found for it. Posting new text raises ItemsRequested (the handler fills Items
// and may set a Message, shown beside the list); choosing an item raises SelectedIndexChanged, after which Text is the
// chosen item's text. The text box posts back when it changes (EnableLoadOnDemand or AutoPostBack), the drop-down when
// AutoPostBack is set. Items, Text and Message are kept in ViewState.
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public delegate void RadComboBoxItemsRequestedEventHandler(object sender, RadComboBoxItemsRequestedEventArgs e);

    public delegate void RadComboBoxSelectedIndexChangedEventHandler(object sender, RadComboBoxSelectedIndexChangedEventArgs e);

    [ValidationProperty("Text")]
    public class RadComboBox : WebControl, IPostBackDataHandler
    {
        private readonly RadComboBoxItemCollection _items = new RadComboBoxItemCollection();
        private string _requestedText;
        private RadComboBoxItem _chosenItem;

        public event RadComboBoxItemsRequestedEventHandler ItemsRequested;
        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged;

        public RadComboBoxItemCollection Items
        {
            get { return _items; }
        }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        public bool EnableLoadOnDemand
        {
            get
            {
                object o = ViewState["EnableLoadOnDemand"];
                return o != null && (bool)o;
            }
            set { ViewState["EnableLoadOnDemand"] = value; }
        }

        public bool AutoPostBack
        {
            get
            {
                object o = ViewState["AutoPostBack"];
                return o != null && (bool)o;
            }
            set { ViewState["AutoPostBack"] = value; }
        }

        private string Message
        {
            get { return (string)ViewState["Message"] ?? string.Empty; }
            set { ViewState["Message"] = value; }
        }

        private string SelectName
        {
            get { return UniqueID + "$list"; }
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
                _items.LoadState((string[])items);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!Enabled)
                return false;
            string chosenValue = postCollection[SelectName];
            if (!string.IsNullOrEmpty(chosenValue))
            {
                RadComboBoxItem chosen = _items.FindByValue(chosenValue);
                if (chosen != null)
                {
                    _chosenItem = chosen;
                    return true;
                }
            }
            // Items are requested here only on a postback whose text differs from the last kept
            // text. Telerik's RadComboBox requests them by callback as the user types, without a
            // postback.
            string typed = postCollection[UniqueID];
            if (typed != null && typed != Text)
            {
                Text = typed;
                _requestedText = typed;
                return true;
            }
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (_chosenItem != null)
            {
                Text = _chosenItem.Text;
                Message = string.Empty;
                OnSelectedIndexChanged(new RadComboBoxSelectedIndexChangedEventArgs(_chosenItem.Value));
            }
            else if (_requestedText != null)
            {
                // NumberOfItems is always 0 in this stub, so every request counts as a new search.
                // Telerik's RadComboBox passes the number of items already loaded when more
                // results are asked for.
                RadComboBoxItemsRequestedEventArgs args = new RadComboBoxItemsRequestedEventArgs(_requestedText, 0);
                OnItemsRequested(args);
                Message = args.Message ?? string.Empty;
            }
        }

        protected virtual void OnItemsRequested(RadComboBoxItemsRequestedEventArgs e)
        {
            if (ItemsRequested != null)
                ItemsRequested(this, e);
        }

        protected virtual void OnSelectedIndexChanged(RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string postBack = Page != null ? Page.ClientScript.GetPostBackEventReference(this, string.Empty) : string.Empty;

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_wrapper");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? "RadComboBox" : "RadComboBox " + CssClass);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "inline-block");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.AddAttribute("autocomplete", "off");
            if (!Width.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            if (!Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            else if (EnableLoadOnDemand || AutoPostBack)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, postBack);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.Write(" ");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, SelectName);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_list");
            if (!Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            else if (AutoPostBack)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange, postBack);
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            // Telerik renders one input with a client-side drop-down. Here a plain select follows
            // the text box, and its blank first option posts an empty value, which LoadPostData
            // treats as no choice.
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Empty);
            writer.RenderBeginTag(HtmlTextWriterTag.Option);
            writer.WriteEncodedText(_items.Count > 0 ? "-- choose --" : string.Empty);
            writer.RenderEndTag();
            foreach (RadComboBoxItem item in _items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value ?? string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text ?? string.Empty);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            if (Message.Length > 0)
            {
                // The handlers' messages carry <b> markup, as the original's drop-down footer showed them.
                writer.Write(" ");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "rcbMessage");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.Write(Message);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }

    public class RadComboBoxItem
    {
        public RadComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        public string Value { get; set; }
    }

    public class RadComboBoxItemCollection : StandInCollection<RadComboBoxItem>
    {
        internal RadComboBoxItem FindByValue(string value)
        {
            return _items.Find(i => i.Value == value);
        }

        internal string[] SaveState()
        {
            string[] state = new string[_items.Count * 2];
            for (int i = 0; i < _items.Count; i++)
            {
                state[2 * i] = _items[i].Text;
                state[2 * i + 1] = _items[i].Value;
            }
            return state;
        }

        internal void LoadState(string[] state)
        {
            _items.Clear();
            for (int i = 0; i + 1 < state.Length; i += 2)
                _items.Add(new RadComboBoxItem(state[i], state[i + 1]));
        }
    }

    /// <summary>
    /// Text: the text typed; NumberOfItems: how many items are already shown for it (0 for a new search); Message: shown
    /// beside the list.
    /// </summary>
    public class RadComboBoxItemsRequestedEventArgs : EventArgs
    {
        public RadComboBoxItemsRequestedEventArgs(string text, int numberOfItems)
        {
            Text = text;
            NumberOfItems = numberOfItems;
        }

        public string Text { get; private set; }

        public int NumberOfItems { get; private set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// These args carry only the chosen value in this stub. Telerik's version also gives the chosen
    /// text and the previous text and value.
    /// </summary>
    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        public RadComboBoxSelectedIndexChangedEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
