// Stand-in for the Telerik.Web.UI RadUpload control (only the members this project calls): renders file inputs in a
// multipart form and gives the files posted through them as UploadedFiles.
using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadUpload : WebControl
    {
        private UploadedFileCollection _uploadedFiles;

        /// <summary>
        /// How many file inputs to show; 0 (the default) shows one input that takes several files at once.
        /// </summary>
        public int MaxFileInputsCount
        {
            get
            {
                object o = ViewState["MaxFileInputsCount"];
                return o == null ? 0 : (int)o;
            }
            set { ViewState["MaxFileInputsCount"] = value; }
        }

        /// <summary>
        /// The files posted through this control's inputs, in input order; inputs left empty are skipped.
        /// </summary>
        public UploadedFileCollection UploadedFiles
        {
            get
            {
                if (_uploadedFiles == null)
                    _uploadedFiles = CollectUploadedFiles();
                return _uploadedFiles;
            }
        }

        private string InputNamePrefix
        {
            get { return UniqueID + "$file"; }
        }

        private UploadedFileCollection CollectUploadedFiles()
        {
            UploadedFileCollection files = new UploadedFileCollection();
            HttpContext context = Context;
            if (context != null && context.Request.HttpMethod == "POST")
            {
                HttpFileCollection posted = context.Request.Files;
                string[] keys = posted.AllKeys;
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i] == null || !keys[i].StartsWith(InputNamePrefix, StringComparison.Ordinal))
                        continue;
                    HttpPostedFile file = posted[i];
                    if (file != null && !string.IsNullOrEmpty(file.FileName))
                        files.Add(new UploadedFile(file));
                }
            }
            return files;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            EnsureMultipartForm();
        }

        private void EnsureMultipartForm()
        {
            if (Page != null && Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? "RadUpload" : "RadUpload " + CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            int count = MaxFileInputsCount > 0 ? MaxFileInputsCount : 1;
            for (int i = 0; i < count; i++)
            {
                string index = i.ToString(CultureInfo.InvariantCulture);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
                writer.AddAttribute(HtmlTextWriterAttribute.Name, InputNamePrefix + index);
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_file" + index);
                if (MaxFileInputsCount <= 0)
                    writer.AddAttribute("multiple", "multiple");
                if (!Enabled)
                    writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// One uploaded file, as posted.
    /// </summary>
    public class UploadedFile
    {
        private readonly HttpPostedFile _file;

        public UploadedFile(HttpPostedFile file)
        {
            _file = file;
        }

        /// <summary>
        /// The file name as the browser posted it (some browsers send the full client path).
        /// </summary>
        public string FileName
        {
            get { return _file.FileName; }
        }

        public int ContentLength
        {
            get { return _file.ContentLength; }
        }

        public string ContentType
        {
            get { return _file.ContentType; }
        }

        public Stream InputStream
        {
            get { return _file.InputStream; }
        }
    }

    public class UploadedFileCollection : StandInCollection<UploadedFile>
    {
    }
}
