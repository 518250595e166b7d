using System.Collections.Generic;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The signing physicians' certifications (cert table), active and not, in the order they
    /// were added; cached with the other lookup lists. The select/insert/update methods of the cert
    /// list page's data source. (The form page reads the same rows as a table through
    /// PolstFormProvider.GetCertList.)
    /// </summary>
    public class CertProvider
    {
        public List<Certification> GetCerts()
        {
            return CacheProvider.GetList(CacheProvider.CertListKey, LoadCerts);
        }

        public void InsertCert(string Cert, bool Active)
        {
            PolstDb.Execute("INSERT INTO cert (cert, active) VALUES (@cert, @active)",
                PolstDb.Param("cert", Clean(Cert)),
                PolstDb.Param("active", Active));
            new CacheProvider().ClearPolstDBListCache();
        }

        public void UpdateCert(int CertID, string Cert, bool Active)
        {
            PolstDb.Execute("UPDATE cert SET cert = @cert, active = @active WHERE certid = @certid",
                PolstDb.Param("cert", Clean(Cert)),
                PolstDb.Param("active", Active),
                PolstDb.Param("certid", CertID));
            new CacheProvider().ClearPolstDBListCache();
        }

        private static string Clean(string name)
        {
            return name == null ? string.Empty : name.Trim();
        }

        private static List<Certification> LoadCerts()
        {
            List<Certification> certs = new List<Certification>();
            foreach (DataRow row in PolstDb.Fill("SELECT certid, cert, active FROM cert ORDER BY certid").Rows)
            {
                certs.Add(new Certification
                {
                    CertID = PolstDb.Value<int>(row, "certid"),
                    Cert = PolstDb.Value<string>(row, "cert"),
                    Active = PolstDb.Value<bool>(row, "active")
                });
            }
            return certs;
        }
    }
}
