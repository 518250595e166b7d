using System.Collections.Generic;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The titles of health care professionals (hcptitle table), active and not, in the order
    /// they were added; cached with the other lookup lists. Also the select/insert/update methods
    /// of the title list page's data source.
    /// </summary>
    public class HCPTitleProvider
    {
        public List<HCPTitle> GetHCPTitles()
        {
            return CacheProvider.GetList(CacheProvider.HCPTitleListKey, LoadTitles);
        }

        public void InsertHCPTitle(string Name, bool Active)
        {
            PolstDb.Execute("INSERT INTO hcptitle (hcptitle, active) VALUES (@hcptitle, @active)",
                PolstDb.Param("hcptitle", PolstDb.Clean(Name)),
                PolstDb.Param("active", Active));
            new CacheProvider().ClearPolstDBListCache();
        }

        public void UpdateHCPTitle(int Id, string Name, bool Active)
        {
            PolstDb.Execute("UPDATE hcptitle SET hcptitle = @hcptitle, active = @active WHERE hcptitleid = @hcptitleid",
                PolstDb.Param("hcptitle", PolstDb.Clean(Name)),
                PolstDb.Param("active", Active),
                PolstDb.Param("hcptitleid", Id));
            new CacheProvider().ClearPolstDBListCache();
        }

        private static List<HCPTitle> LoadTitles()
        {
            List<HCPTitle> titles = new List<HCPTitle>();
            foreach (DataRow row in PolstDb.Fill("SELECT hcptitleid, hcptitle, active FROM hcptitle ORDER BY hcptitleid").Rows)
            {
                titles.Add(new HCPTitle
                {
                    Id = PolstDb.Value<int>(row, "hcptitleid"),
                    Name = PolstDb.Value<string>(row, "hcptitle"),
                    Active = PolstDb.Value<bool>(row, "active")
                });
            }
            return titles;
        }
    }
}
