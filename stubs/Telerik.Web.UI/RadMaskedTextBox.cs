// Stand-in for the Telerik.Web.UI RadMaskedTextBox control (only the members this project calls): a TextBox with a Mask
// such as "##/##/####" or "(###) ###-####". TextWithLiterals is the text with the mask's literals: typed characters
// that fill every mask position are placed into the mask ("01022010" -> "01/02/2010"); text already written with the
// literals is kept as written ("1/2/2010"). Text is the same text without the mask's literals ("01022010").
// The box shows, and validators read, TextWithLiterals.
using System.Collections.Specialized;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [ValidationProperty("TextWithLiterals")]
    public class RadMaskedTextBox : TextBox
    {
        private bool _rendering;

        public string Mask
        {
            get { return (string)ViewState["Mask"] ?? string.Empty; }
            set { ViewState["Mask"] = value; }
        }

        public override string Text
        {
            get { return _rendering ? TextWithLiterals : RemoveLiterals(base.Text); }
            set { base.Text = value; }
        }

        public string TextWithLiterals
        {
            get { return ApplyMask(base.Text); }
            set { base.Text = value; }
        }

        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || ReadOnly)
                return false;
            string before = TextWithLiterals;
            base.Text = posted;
            return TextWithLiterals != before;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            _rendering = true;
            try
            {
                base.Render(writer);
            }
            finally
            {
                _rendering = false;
            }
        }

        /// <summary>
        /// The mask's literal characters (every character but '#').
        /// </summary>
        private string Literals()
        {
            return Mask.Replace("#", string.Empty);
        }

        private string RemoveLiterals(string text)
        {
            if (string.IsNullOrEmpty(text) || Mask.Length == 0)
                return text ?? string.Empty;
            string literals = Literals();
            StringBuilder raw = new StringBuilder();
            foreach (char c in text)
            {
                if (literals.IndexOf(c) < 0 && !char.IsWhiteSpace(c))
                    raw.Append(c);
            }
            return raw.ToString();
        }

        private string ApplyMask(string text)
        {
            string mask = Mask;
            if (string.IsNullOrEmpty(text) || mask.Length == 0)
                return text ?? string.Empty;

            string raw = RemoveLiterals(text);
            int positions = mask.Length - Literals().Length;
            // Text written with the literals but not filling the mask exactly (e.g. "1/2/2010") stays as written.
            if (raw.Length != positions && raw.Length != text.Length)
                return text;

            StringBuilder result = new StringBuilder();
            int next = 0;
            for (int i = 0; i < mask.Length && next < raw.Length; i++)
            {
                if (mask[i] == '#')
                    result.Append(raw[next++]);
                else
                    result.Append(mask[i]);
            }
            // Characters beyond the mask are kept rather than dropped.
            if (next < raw.Length)
                result.Append(raw.Substring(next));
            return result.ToString();
        }
    }
}
