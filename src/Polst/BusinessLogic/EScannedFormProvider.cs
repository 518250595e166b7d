using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Reads the PDFs of ePOLST submissions (ep_scannedform).
    /// </summary>
    public class EScannedFormProvider
    {
        /// <summary>
        /// The PDF with its content; null when there is none with this id.
        /// </summary>
        public EScannedFormWithContent GetEScannedFormWithContent(int eScannedFormId)
        {
            DataTable table = PolstDb.Fill(
                "SELECT filename, contenttype, content FROM ep_scannedform WHERE escannedformid = @id",
                PolstDb.Param("id", eScannedFormId));
            if (table.Rows.Count == 0)
            {
                return null;
            }

            DataRow row = table.Rows[0];
            return new EScannedFormWithContent
            {
                FileName = PolstDb.Value<string>(row, "filename"),
                ContentType = PolstDb.Value<string>(row, "contenttype"),
                Form = PolstDb.Value<byte[]>(row, "content") ?? new byte[0]
            };
        }
    }
}
