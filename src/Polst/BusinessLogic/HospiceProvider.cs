/*
 * Reads and writes the hospice lookup table. GetHospices goes through CacheProvider.GetList with
 * LoadHospices as its loader. InsertHospice and UpdateHospice each run one statement and then call
 * ClearPolstDBListCache on a new CacheProvider, the same list cache GetHospices reads through.
 */
using System.Collections.Generic;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The hospices (hospice table), active and not, in the order they were added; cached with the
    /// other lookup lists. Also the select/insert/update methods of the hospice list page's data
    /// source.
    /// </summary>
    public class HospiceProvider
    {
        public List<Hospice> GetHospices()
        {
            return CacheProvider.GetList(CacheProvider.HospiceListKey, LoadHospices);
        }

        public void InsertHospice(string Name, bool Active)
        {
            PolstDb.Execute("INSERT INTO hospice (hospice, active) VALUES (@hospice, @active)",
                PolstDb.Param("hospice", PolstDb.Clean(Name)),
                PolstDb.Param("active", Active));
            // The cache is cleared only after Execute returns, so a statement that throws leaves
            // the cached list as it was.
            new CacheProvider().ClearPolstDBListCache();
        }

        public void UpdateHospice(int Id, string Name, bool Active)
        {
            PolstDb.Execute("UPDATE hospice SET hospice = @hospice, active = @active WHERE hospiceid = @hospiceid",
                PolstDb.Param("hospice", PolstDb.Clean(Name)),
                PolstDb.Param("active", Active),
                PolstDb.Param("hospiceid", Id));
            new CacheProvider().ClearPolstDBListCache();
        }

        private static List<Hospice> LoadHospices()
        {
            List<Hospice> hospices = new List<Hospice>();
            // There is no WHERE clause, so inactive hospices are loaded too. Each row becomes one
            // Hospice with its Active flag carried over, and the column named hospice becomes
            // Name.
            foreach (DataRow row in PolstDb.Fill("SELECT hospiceid, hospice, active FROM hospice ORDER BY hospiceid").Rows)
            {
                hospices.Add(new Hospice
                {
                    Id = PolstDb.Value<int>(row, "hospiceid"),
                    Name = PolstDb.Value<string>(row, "hospice"),
                    Active = PolstDb.Value<bool>(row, "active")
                });
            }
            return hospices;
        }
    }
}
