using System.Collections.Generic;
using System.Data;
using System.Linq;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The signing physicians' certifications (cert table), active and not, in the order they
    /// were added, read from the table that PolstFormProvider.GetCertList caches for the form page.
    /// The select/insert/update methods of the cert list page's data source.
    /// </summary>
    public class CertProvider
    {
        public List<Certification> GetCerts()
        {
            List<Certification> certs = new List<Certification>();
            foreach (DataRow row in new PolstFormProvider().GetCertList().Rows.Cast<DataRow>()
                .OrderBy(r => PolstDb.Value<int>(r, "certid")))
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

        public void InsertCert(string Cert, bool Active)
        {
            PolstDb.Execute("INSERT INTO cert (cert, active) VALUES (@cert, @active)",
                PolstDb.Param("cert", PolstDb.Clean(Cert)),
                PolstDb.Param("active", Active));
            new CacheProvider().ClearPolstDBListCache();
        }

        public void UpdateCert(int CertID, string Cert, bool Active)
        {
            PolstDb.Execute("UPDATE cert SET cert = @cert, active = @active WHERE certid = @certid",
                PolstDb.Param("cert", PolstDb.Clean(Cert)),
                PolstDb.Param("active", Active),
                PolstDb.Param("certid", CertID));
            new CacheProvider().ClearPolstDBListCache();
        }
    }
}
