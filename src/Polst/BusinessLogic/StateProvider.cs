/*
 * Lists the states as Id and Name pairs, where Id is the text stateid. GetStates passes the key
 * StateListKey and LoadStates to CacheProvider.GetList.
 */
using System.Collections.Generic;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The states (state table), cached with the other lookup lists.
    /// </summary>
    public class StateProvider
    {
        public List<State> GetStates()
        {
            return CacheProvider.GetList(CacheProvider.StateListKey, LoadStates);
        }

        private static List<State> LoadStates()
        {
            List<State> states = new List<State>();
            // Every row of the table is read, with no active filter, and the rows are ordered by
            // state name rather than by id.
            foreach (DataRow row in PolstDb.Fill("SELECT stateid, state FROM state ORDER BY state").Rows)
            {
                states.Add(new State
                {
                    Id = PolstDb.Value<string>(row, "stateid"),
                    Name = PolstDb.Value<string>(row, "state")
                });
            }
            return states;
        }
    }
}
