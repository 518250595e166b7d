namespace Polst.Model
{
    /// <summary>
    /// A certification of a signing physician (MD, DO, NP...), a row of the cert list.
    /// </summary>
    public class Certification
    {
        public int CertID { get; set; }
        public string Cert { get; set; }
        public bool Active { get; set; }
    }
}
