/*
 * Uploads one or more scanned files, storing each under its file name without folder or extension,
 * with status New. Submit works in two passes. First, every upload is checked against the names in
 * the New forms table; if any name matches, nothing is stored and the matches are listed.
 * Otherwise each file's bytes are read and saved. The rid value chosen on first load and kept in
 * view state decides how the page ends: showing a results list, or closing the popup with the last
 * new form's id.
 */
using System;
using System.Data;
using System.Text;

using System.Web.UI;
using System.Linq;

using Polst.BusinessLogic;
using Polst.BusinessLogic.Pages;
using Polst.Model;
using Telerik.Web.UI;
using System.Web.UI.WebControls;

namespace PolstWebApp.Apps.Forms
    {
        public partial class NewScannedForm : System.Web.UI.Page
        {

            /// <summary>
            /// The values match the numeric rid request parameter. A value of 1 also limits the
            /// upload control to one file input.
            /// </summary>
            enum rid
            {
             POLSTForm = 1,
             ScannedForms = 2
            };

            private rid ReturnID
            {
                get
                {
                    // When nothing is stored, for example when rid was absent on the first
                    // request, ScannedForms is assumed.
                    return (rid)(ViewState["rid"] ?? rid.ScannedForms);
                }
                set
                {
                    ViewState["rid"] = value;
                }
            }

            protected void Page_Load(object sender, EventArgs e)
            {

                if (User.IsInRole("User"))
                {
                    Response.Redirect("~/apps/noaccess.aspx");
                }

            if (!IsPostBack)
            {
            if (Request.Params["rid"] != null)
                {
                    // int.Parse throws on a non-numeric rid. Any number other than 1 selects
                    // ScannedForms.
                    if (int.Parse(Request.Params["rid"]) == (int)rid.POLSTForm)
                    {
                        RadUpload1.MaxFileInputsCount = 1;
                        ReturnID = rid.POLSTForm;
                    }
                    else
                    {
                        ReturnID = rid.ScannedForms;
                    }
                }
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
            {
                try
                {

                   
                    if (RadUpload1.UploadedFiles.Count > 0)
                    {
                        User _User = SessionVars.CurrentUser;

                        ScannedFormProvider _provider = new ScannedFormProvider();
                        // The duplicate check runs against the table returned for FormStatus.New.
                        // It is loaded once and re-filtered for each file.
                        DataView dv = _provider.GetScannedForms(ScannedForm.FormStatus.New).DefaultView;

                        StringBuilder objSB = new StringBuilder();

                        foreach (UploadedFile _File in RadUpload1.UploadedFiles)
                        {
                            string _FileName = GetShortFileName(_File.FileName);

                            // Single quotes are doubled for the filter expression, e.g. the name
                            // a'b becomes 'a''b'.
                            dv.RowStateFilter = DataViewRowState.OriginalRows;
                            dv.RowFilter = "FileName = '" + _FileName.Trim().Replace("'", "''") + "'";

                            if (dv.Count > 0)
                            {
                                if (objSB.Length == 0)
                                {
                                    // With several files, every match is listed under one heading.
                                    // With a single file, a fixed message is used and the loop
                                    // stops.
                                    if (RadUpload1.UploadedFiles.Count > 1)
                                    {
                                        objSB.Append("Could not upload any files because the following file name(s) already exist in the database: <br/><br/>");
                                    }
                                    else
                                    {
                                        objSB.Append("Could not upload the file because the file name already exists in the database.");
                                        break;
                                    }
                                }

                                // Names are HTML-encoded because the label renders its text as
                                // HTML with <br/> separators.
                                objSB.Append(Server.HtmlEncode(_FileName) + "<br/>");

                            }

                        }

                        if (objSB.Length > 0)
                        {
                            lblMessage.Text = objSB.ToString();
                            lblMessage.Visible = true;
                        }
                        else
                        {
                            // Holds the id of the last stored file, which is sent back to the
                            // opener when ReturnID is POLSTForm and only one file input was
                            // allowed.
                            int intLastSFID = 0;

                            foreach (UploadedFile _File in RadUpload1.UploadedFiles)
                            {
                                // The buffer is sized to the reported content length, so each file
                                // is stored as one byte array.
                                Byte[] fileData = new Byte[_File.ContentLength];
                                _File.InputStream.Read(fileData, 0, _File.ContentLength);

                                string _FileName = GetShortFileName(_File.FileName);

                                var _sf = _provider.AddScannedForm(_FileName, fileData, _File.ContentType, _File.ContentLength, _User, DateTime.Now, ScannedForm.FormStatus.New);

                                intLastSFID = _sf.ScannedFormId;
                            }

                            if (ReturnID == rid.ScannedForms)
                            {
                                repeaterValidResults.Visible = true;
                                repeaterValidResults.DataSource = RadUpload1.UploadedFiles;
                                repeaterValidResults.DataBind();
                            }
                            else {
                                // The new form's id is embedded as a quoted string argument in the
                                // client script call.
                                ClientScript.RegisterStartupScript(this.Page.GetType(), "mykey", "CloseAndRefreshPage('" + intLastSFID + "');", true);
                            }
                        }
                    }



                }
                catch (System.Threading.ThreadAbortException)
                {
                    // do nothing
                }
                catch (Exception ex)
                {
                    // Other errors show the encoded message in the label and send an error email.
                    lblMessage.Visible = true;
                    lblMessage.Text = "Error: " + Server.HtmlEncode(ex.Message);

                    ErrorHandler errH = new ErrorHandler();
                    errH.SendErrorEmail(ex);
                }
            }

            /// <summary>
            /// Strips the folder and the last extension, e.g. "C:\scans\form.2.pdf" gives "form.2".
            /// Both checks need the index to be above zero, so ".pdf" is returned unchanged.
            /// </summary>
            public string GetShortFileName(string LongFileName)
            {
                
                string temp = LongFileName;
                if (temp.IndexOf("\\") > 0)
                {
                    temp = temp.Substring(temp.LastIndexOf("\\") + 1);
                }

                if (temp.IndexOf(".") > 0)
                {
                    temp = temp.Substring(0, temp.LastIndexOf("."));
                }
                return temp;
            }

            protected void btnClose_Click(object sender, EventArgs e)
            {
                // The close script gets true, unlike the form id passed after a POLSTForm upload.
                ClientScript.RegisterStartupScript(this.Page.GetType(), "mykey", "CloseAndRefreshPage(true);", true);
            }
        }
    }
