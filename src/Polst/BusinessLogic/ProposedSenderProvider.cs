using System.Data;
using Polst.DataService;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The senders offered when a form is entered (proposedsender table), cached until
    /// CacheProvider.ClearProposedSenderSigningPhysCache.
    /// </summary>
    public class ProposedSenderProvider
    {
        /// <summary>
        /// Every proposed sender, active and not, by name; columns ProposedSenderID (primary key),
        /// Name, Address1, Address2, City, StateID, Zip, Fax, Phone, Ext, Active. The table is the
        /// caller's own copy.
        /// </summary>
        public DataTable GetProposedSenderTable()
        {
            return CacheProvider.GetTable(CacheProvider.ProposedSenderTableKey, LoadTable);
        }

        private static DataTable LoadTable()
        {
            DataTable table = PolstDb.Fill(
                "SELECT proposedsenderid AS \"ProposedSenderID\", name AS \"Name\", address1 AS \"Address1\", "
                + "address2 AS \"Address2\", city AS \"City\", stateid AS \"StateID\", zip AS \"Zip\", fax AS \"Fax\", "
                + "phone AS \"Phone\", ext AS \"Ext\", active AS \"Active\" "
                + "FROM proposedsender ORDER BY name, proposedsenderid");
            table.TableName = "proposedsender";
            table.PrimaryKey = new DataColumn[] { table.Columns["ProposedSenderID"] };
            return table;
        }
    }
}
