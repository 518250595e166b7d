using System.Collections.Generic;
using System.Data;
using Npgsql;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The care facilities (facility table). The list is cached with the other lookup lists; a
    /// single facility is always read from the database.
    /// </summary>
    public class FacilityProvider
    {
        private const string SelectFacility =
            "SELECT facilityid, name, address, aptnumber, city, stateid, countyid, zip, active, isdefault FROM facility ";

        /// <summary>
        /// Every facility, active and not, by name.
        /// </summary>
        public List<Facility> GetFacilities()
        {
            return CacheProvider.GetList(CacheProvider.FacilityListKey, LoadFacilities);
        }

        /// <summary>
        /// The facility with this id. When there is none (the registrant page asks for -1, "No
        /// Facility Reported") a facility with only this id and no address is returned, so the
        /// address fields are cleared.
        /// </summary>
        public Facility GetFacility(int facilityId)
        {
            DataTable table = PolstDb.Fill(SelectFacility + "WHERE facilityid = @facilityid",
                PolstDb.Param("facilityid", facilityId));
            if (table.Rows.Count == 0)
            {
                return new Facility { FacilityID = facilityId };
            }
            return FacilityFromRow(table.Rows[0]);
        }

        /// <summary>
        /// Inserts the facility when FacilityID &lt;= 0 (and sets FacilityID), else updates it.
        /// </summary>
        public void UpsertFacility(Facility facility)
        {
            if (facility.FacilityID <= 0)
            {
                object id = PolstDb.Scalar(
                    "INSERT INTO facility (name, address, aptnumber, city, stateid, countyid, zip, active, isdefault) "
                    + "VALUES (@name, @address, @aptnumber, @city, @stateid, @countyid, @zip, @active, @isdefault) "
                    + "RETURNING facilityid",
                    Parameters(facility));
                facility.FacilityID = (int)id;
            }
            else
            {
                PolstDb.Execute(
                    "UPDATE facility SET name = @name, address = @address, aptnumber = @aptnumber, city = @city, "
                    + "stateid = @stateid, countyid = @countyid, zip = @zip, active = @active, isdefault = @isdefault "
                    + "WHERE facilityid = @facilityid",
                    Parameters(facility, PolstDb.Param("facilityid", facility.FacilityID)));
            }
            new CacheProvider().ClearPolstDBListCache();
        }

        private static NpgsqlParameter[] Parameters(Facility facility, params NpgsqlParameter[] more)
        {
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>
            {
                PolstDb.Param("name", facility.Name ?? string.Empty),
                PolstDb.Param("address", facility.Address),
                PolstDb.Param("aptnumber", facility.AptNumber),
                PolstDb.Param("city", facility.City),
                // An empty state is no state (stateid refers to the state table).
                PolstDb.Param("stateid", string.IsNullOrEmpty(facility.StateID) ? null : facility.StateID),
                PolstDb.Param("countyid", facility.CountyID),
                PolstDb.Param("zip", facility.Zip),
                PolstDb.Param("active", facility.Active),
                PolstDb.Param("isdefault", facility.IsDefault)
            };
            parameters.AddRange(more);
            return parameters.ToArray();
        }

        private static List<Facility> LoadFacilities()
        {
            List<Facility> facilities = new List<Facility>();
            foreach (DataRow row in PolstDb.Fill(SelectFacility + "ORDER BY name, facilityid").Rows)
            {
                facilities.Add(FacilityFromRow(row));
            }
            return facilities;
        }

        private static Facility FacilityFromRow(DataRow row)
        {
            return new Facility
            {
                FacilityID = PolstDb.Value<int>(row, "facilityid"),
                Name = PolstDb.Value<string>(row, "name"),
                Address = PolstDb.Value<string>(row, "address"),
                AptNumber = PolstDb.Value<string>(row, "aptnumber"),
                City = PolstDb.Value<string>(row, "city"),
                StateID = PolstDb.Value<string>(row, "stateid"),
                CountyID = PolstDb.Value<int?>(row, "countyid"),
                Zip = PolstDb.Value<string>(row, "zip"),
                Active = PolstDb.Value<bool>(row, "active"),
                IsDefault = PolstDb.Value<bool>(row, "isdefault")
            };
        }
    }
}
