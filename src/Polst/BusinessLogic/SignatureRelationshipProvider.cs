/*
 * Lists the active signer relationships as Id and Name pairs. GetSignatureRelationships passes the
 * key SignatureRelationshipListKey and LoadRelationships to CacheProvider.GetList, and
 * LoadRelationships reads the table in one query.
 */
using System.Collections.Generic;
using System.Data;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// The active relationships of a form's signer to the patient (signaturerelationship table),
    /// cached with the other lookup lists.
    /// </summary>
    public class SignatureRelationshipProvider
    {
        public List<SignatureRelationship> GetSignatureRelationships()
        {
            return CacheProvider.GetList(CacheProvider.SignatureRelationshipListKey, LoadRelationships);
        }

        private static List<SignatureRelationship> LoadRelationships()
        {
            List<SignatureRelationship> relationships = new List<SignatureRelationship>();
            // Only rows with active set are read, ordered by id. PolstFormMapper's LEFT JOIN on
            // signaturerelationship has no active filter, so a form can still show the name of a
            // relationship that is missing from this list.
            DataTable table = PolstDb.Fill("SELECT signaturerelationshipid, signaturerelationship FROM signaturerelationship "
                + "WHERE active ORDER BY signaturerelationshipid");
            foreach (DataRow row in table.Rows)
            {
                relationships.Add(new SignatureRelationship
                {
                    Id = PolstDb.Value<int>(row, "signaturerelationshipid"),
                    Name = PolstDb.Value<string>(row, "signaturerelationship")
                });
            }
            return relationships;
        }
    }
}
