using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The application cache (HttpRuntime.Cache) of the registry's lists. Every list read from a
    /// lookup table is cached under a key starting with ListKeyPrefix and is dropped by
    /// ClearPolstDBListCache; the proposed senders and signing physicians are cached apart and are
    /// dropped by ClearProposedSenderSigningPhysCache.
    /// </summary>
    public class CacheProvider
    {
        /// <summary>Every key that ClearPolstDBListCache clears starts with this.</summary>
        public const string ListKeyPrefix = "Polst.DBList.";

        public const string StateListKey = ListKeyPrefix + "States";
        public const string CountyListKey = ListKeyPrefix + "Counties";
        public const string FacilityListKey = ListKeyPrefix + "Facilities";
        public const string HospiceListKey = ListKeyPrefix + "Hospices";
        public const string SignatureRelationshipListKey = ListKeyPrefix + "SignatureRelationships";
        public const string HCPTitleListKey = ListKeyPrefix + "HCPTitles";
        /// <summary>DataTable of certs (PolstFormProvider.GetCertList, read by CertProvider too).</summary>
        public const string CertTableKey = ListKeyPrefix + "CertTable";
        public const string ZipCodeCountyTableKey = ListKeyPrefix + "ZipCodeCounties";
        public const string MedInterventionTableKey = ListKeyPrefix + "MedInterventions";
        public const string CPRTableKey = ListKeyPrefix + "CPR";
        public const string AntibioticsTableKey = ListKeyPrefix + "Antibiotics";
        public const string AANTableKey = ListKeyPrefix + "AANutrition";
        public const string PCPIsSignerTableKey = ListKeyPrefix + "PCPIsSigner";
        public const string RegistryFormStatusTableKey = ListKeyPrefix + "RegistryFormStatuses";
        public const string ArchiveReasonTableKey = ListKeyPrefix + "ArchiveReasons";

        public const string ProposedSenderTableKey = "Polst.SenderSigner.ProposedSenders";
        public const string SigningPhysTableKey = "Polst.SenderSigner.SigningPhys";

        /// <summary>How long a cached list lives when nothing clears it.</summary>
        private static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);

        /// <summary>
        /// Drops every cached lookup list, so the next read loads it from the database.
        /// </summary>
        public void ClearPolstDBListCache()
        {
            List<string> keys = new List<string>();
            IDictionaryEnumerator entries = HttpRuntime.Cache.GetEnumerator();
            while (entries.MoveNext())
            {
                string key = entries.Key as string;
                if (key != null && key.StartsWith(ListKeyPrefix, StringComparison.Ordinal))
                {
                    keys.Add(key);
                }
            }
            foreach (string key in keys)
            {
                HttpRuntime.Cache.Remove(key);
            }
        }

        /// <summary>
        /// Drops the cached proposed sender and signing physician tables.
        /// </summary>
        public void ClearProposedSenderSigningPhysCache()
        {
            HttpRuntime.Cache.Remove(ProposedSenderTableKey);
            HttpRuntime.Cache.Remove(SigningPhysTableKey);
        }

        /// <summary>
        /// A copy of the list cached under key, loaded and cached first when it is not there. The
        /// items are shared with the cache, the list is not.
        /// </summary>
        internal static List<T> GetList<T>(string key, Func<List<T>> load)
        {
            List<T> list = HttpRuntime.Cache[key] as List<T>;
            if (list == null)
            {
                list = load();
                Store(key, list);
            }
            return new List<T>(list);
        }

        /// <summary>
        /// A copy of the table cached under key (with its primary key), loaded and cached first
        /// when it is not there. Callers may filter or change the copy freely.
        /// </summary>
        internal static DataTable GetTable(string key, Func<DataTable> load)
        {
            DataTable table = HttpRuntime.Cache[key] as DataTable;
            if (table == null)
            {
                table = load();
                Store(key, table);
            }
            lock (table)
            {
                return table.Copy();
            }
        }

        private static void Store(string key, object value)
        {
            HttpRuntime.Cache.Insert(key, value, null, DateTime.UtcNow.Add(Lifetime), Cache.NoSlidingExpiration);
        }
    }
}
