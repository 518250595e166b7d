using System.Data;
using Polst.DataService;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The signing physicians offered when a form is entered (signingphys table), cached until
    /// CacheProvider.ClearProposedSenderSigningPhysCache.
    /// </summary>
    public class SigningPhysProvider
    {
        /// <summary>
        /// Every signing physician, active and not, by name; columns SigningPhysID (primary key),
        /// Signing_Phys, Signing_Phys_CertID, Verified, Signing_Phys_Licenses,
        /// Signing_Phys_LicenseExpireDate, Active. The table is the caller's own copy.
        /// </summary>
        public DataTable GetPhysSignerTable()
        {
            return CacheProvider.GetTable(CacheProvider.SigningPhysTableKey, LoadTable);
        }

        private static DataTable LoadTable()
        {
            DataTable table = PolstDb.Fill(
                "SELECT signingphysid AS \"SigningPhysID\", signing_phys AS \"Signing_Phys\", "
                + "signing_phys_certid AS \"Signing_Phys_CertID\", verified AS \"Verified\", "
                + "signing_phys_licenses AS \"Signing_Phys_Licenses\", "
                + "signing_phys_licenseexpiredate AS \"Signing_Phys_LicenseExpireDate\", active AS \"Active\" "
                + "FROM signingphys ORDER BY signing_phys, signingphysid");
            table.TableName = "signingphys";
            table.PrimaryKey = new DataColumn[] { table.Columns["SigningPhysID"] };
            return table;
        }
    }
}
