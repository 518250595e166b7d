namespace Polst.Model
{
    /// <summary>
    /// An uploaded scan of a paper POLST form (the content is read separately).
    /// </summary>
    public class ScannedForm
    {
        /// <summary>
        /// Ids of the scannedformstatus lookup rows. New and Active are the same status: uploaded
        /// and on no POLST form yet. Assigned: the scan belongs to a POLST form.
        /// </summary>
        public enum FormStatus
        {
            New = 1,
            Active = 1,
            Assigned = 2
        }

        public int ScannedFormId { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// The PDF of an ePOLST submission with its content.
    /// </summary>
    public class EScannedFormWithContent
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Form { get; set; }
    }
}
