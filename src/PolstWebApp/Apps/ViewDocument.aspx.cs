/*
 * Streams a stored scanned document to the browser as a PDF during PreLoad, before normal page
 * processing. An integer "item" query value reads a scanned form and its content through separate
 * calls, while "epitem" reads an e-scanned form with its content in one call. "item" wins when
 * both are present; a missing or non-integer value writes nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Polst.BusinessLogic;
using Polst.BusinessLogic.WebAPI;
using Polst.Model;

namespace PolstWebApp.Apps
{
    public class ViewDocument : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;

        protected void Page_PreLoad(object sender, EventArgs e)
        {
            int id = -1;
            if (Request.Params["item"] != null)
            {
                bool isInt = int.TryParse(Request.Params["item"], out id);
                if (isInt)
                {
                    //Create an intance of the Scanned Form Provider
                    ScannedFormProvider sfp = new ScannedFormProvider();
                    ScannedForm sf = sfp.GetScannedForm(id);

                    // The name gets ".pdf" appended here, while the epitem branch uses the stored
                    // file name as is.
                    Response.AppendHeader("content-disposition", "filename=" + sf.FileName + ".pdf");
                    Response.ContentType = "application/pdf";
                    var returnFile = sfp.GetScannedFormContent(id);
                    Response.OutputStream.Write(returnFile, 0, returnFile.Length);
                    // Response.End stops the request after the bytes are written, so no page
                    // markup is added to the PDF.
                    Response.End();
                }
            }
            else if (Request.Params["epitem"] != null)
            {
                bool isInt = int.TryParse(Request.Params["epitem"], out id);
                if (isInt)
                {
                    //Create an intance of the Scanned Form Provider
                    EScannedFormProvider sfp = new EScannedFormProvider();
                    EScannedFormWithContent sf = sfp.GetEScannedFormWithContent(id);

                    Response.AppendHeader("content-disposition", "filename=" + sf.FileName );
                    Response.ContentType = "application/pdf";
                    Response.OutputStream.Write(sf.Form, 0, sf.Form.Length);
                    Response.End();
                }
            }
        }
    }
}
