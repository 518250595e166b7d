/*
 * Serves the county list from the shared application cache, loading it with one query when the
 * entry is missing or has expired.
 */
using System.Collections.Generic;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The counties (county table), cached with the other lookup lists.
    /// </summary>
    public class CountyProvider
    {
        public List<County> GetCounties()
        {
            // The key starts with ListKeyPrefix, so ClearPolstDBListCache drops this list too.
            return CacheProvider.GetList(CacheProvider.CountyListKey, LoadCounties);
        }

        private static List<County> LoadCounties()
        {
            List<County> counties = new List<County>();
            // Sorted by name, with countyid breaking ties between equal names so that the order
            // stays stable.
            foreach (DataRow row in PolstDb.Fill("SELECT countyid, county FROM county ORDER BY county, countyid").Rows)
            {
                counties.Add(new County
                {
                    Id = PolstDb.Value<int>(row, "countyid"),
                    Name = PolstDb.Value<string>(row, "county")
                });
            }
            return counties;
        }
    }
}
