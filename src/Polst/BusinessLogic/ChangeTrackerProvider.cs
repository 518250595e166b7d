/*
 * Builds a change note by walking the public readable properties of POLSTForm with reflection and
 * comparing each pair of values as displayed text. Each property is routed by its type: the sender
 * is compared field by field, the scanned form by id, id lists as sorted sets, and simple values
 * through Text. Text turns lookup ids into their names, using tables loaded once per instance and
 * kept in _lookupTables. Properties of any other type, and those named in NotCompared, are passed
 * over.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Polst.DataService;
using Polst.Model;

namespace Polst.BusinessLogic
{
    /// <summary>
    /// Describes in words how an edited POLST form differs from the form as it was, for the form's
    /// change history.
    /// </summary>
    public class ChangeTrackerProvider
    {
        /// <summary>
        /// New makes Compare return a fixed sentence without reading either form, while Edit does
        /// the real comparison.
        /// </summary>
        public enum ChangeType
        {
            Edit,
            New
        }

        // Not compared: ids of the record, who/when fields, and texts that go with a compared id.
        private static readonly string[] NotCompared =
        {
            "PolstFormId", "ParticipantId", "FormStatusName", "SignerRelation", "HCPFillerTitle", "SigningPhysCert",
            "ArchivedReason", "ArchivedBy", "CreatedBy", "CreatedDate", "ModifiedBy", "ModifiedDate", "ModifiedNote"
        };

        /// <summary>
        /// Display names for property names. Label falls back to the raw property name, so a
        /// property without an entry still appears in notes under its own name.
        /// </summary>
        private static readonly Dictionary<string, string> Labels = new Dictionary<string, string>
        {
            { "FormStatus", "Form Status" },
            { "RegistryFormVersionId", "Form Version" },
            { "ScannedForm", "Scanned Form" },
            { "CPRId", "CPR" },
            { "MedinterventionId", "Medical Interventions" },
            { "MedInterventionAdditionOrders", "Medical Interventions Additional Orders" },
            { "AntibioticId", "Antibiotics" },
            { "AANId", "Artificially Administered Nutrition" },
            { "AANAdditionOrders", "Artificially Administered Nutrition Additional Orders" },
            { "AdditionalInformation", "Additional Information" },
            { "FormIsSigned", "Form Is Signed" },
            { "SignerRelationId", "Signer Relationship" },
            { "SignerRelationDesc", "Signer Relationship Description" },
            { "BackPageMissing", "Back Page Missing" },
            { "FilledOutByHCP", "Filled Out By Health Care Professional" },
            { "HCPFillerTitleId", "Health Care Professional Title" },
            { "PCPIsSignerId", "Primary Care Provider Is Signer" },
            { "SigningPhysName", "Signing Physician" },
            { "SigningPhysCertId", "Signing Physician Cert" },
            { "SigningPhysLicenses", "Signing Physician Licenses" },
            { "SigningPhysLicenseExpireDate", "Signing Physician License Expire Date" },
            { "SigningPhysDate", "Date Signed" },
            { "SigningPhysVerified", "Signer Verified" },
            { "ROIIds", "Discussed With" },
            { "ROOtherNote", "Discussed With Other" },
            { "DateReceived", "Date Received" },
            { "NoSenderRequired", "No Sender Required" },
            { "NoSignerInfo", "No Signer Info" },
            { "Sender", "Sender" },
            { "ArchivedReasonId", "Archived Reason" },
            { "ArchivedReasonNote", "Archived Reason Note" },
            { "ValidFormWhenArchived", "Valid Form When Archived" },
            { "ArchivedByName", "Archived By" },
            { "ArchivedDate", "Archived Date" }
        };

        // Properties holding the id of a lookup row: table, id column, text column.
        private static readonly Dictionary<string, string[]> Lookups = new Dictionary<string, string[]>
        {
            { "FormStatus", new[] { "registryformstatus", "rformstatusid", "rformstatus" } },
            { "RegistryFormVersionId", new[] { "registryformversion", "rformversionid", "rformversion" } },
            { "CPRId", new[] { "cpr", "cprid", "cpr" } },
            { "MedinterventionId", new[] { "medintervention", "medinterventionid", "medintervention" } },
            { "AntibioticId", new[] { "antibiotic", "antibioticid", "antibiotic" } },
            { "AANId", new[] { "aanutrition", "aanutritionid", "aanutrition" } },
            { "SignerRelationId", new[] { "signaturerelationship", "signaturerelationshipid", "signaturerelationship" } },
            { "HCPFillerTitleId", new[] { "hcptitle", "hcptitleid", "hcptitle" } },
            { "PCPIsSignerId", new[] { "pcpissigner", "pcpissignerid", "pcpissigner" } },
            { "SigningPhysCertId", new[] { "cert", "certid", "cert" } },
            { "ArchivedReasonId", new[] { "rfarchivedreason", "rfarchivedreasonid", "rfarchivedreason" } },
            { "ROIIds", new[] { "receiptofinformation", "roiid", "roi" } }
        };

        /// <summary>
        /// These properties are shown with ToShortDateString (current culture, no time), and every
        /// other DateTime is shown with its time.
        /// </summary>
        private static readonly string[] DateOnly = { "SigningPhysDate", "SigningPhysLicenseExpireDate", "DateReceived" };

        private readonly ChangeType _changeType;
        /// <summary>
        /// Lookup tables loaded by LookupText, keyed by property name. Each is queried at most once
        /// for the life of this instance, so names changed in the database later are not seen by
        /// the same instance.
        /// </summary>
        private readonly Dictionary<string, DataTable> _lookupTables = new Dictionary<string, DataTable>();

        public ChangeTrackerProvider(ChangeType changeType)
        {
            _changeType = changeType;
        }

        /// <summary>
        /// The changes from original to edited as "X changed from A to B; ..."; empty when nothing
        /// differs. A new form is described as such. ignore is not read (its only caller passes an
        /// empty list).
        /// </summary>
        public string Compare(POLSTForm original, POLSTForm edited, List<string> ignore)
        {
            // The New check comes first, so even null forms give the new-form sentence.
            if (_changeType == ChangeType.New)
            {
                return "New POLST Form entered.";
            }
            // A null edited form yields no changes rather than listing every field as blanked.
            if (edited == null)
            {
                return string.Empty;
            }
            // A missing original is replaced by an empty form, so every field set on the edited
            // form is listed as changed from (blank).
            if (original == null)
            {
                original = new POLSTForm();
            }

            // Names are matched case-insensitively, so NotCompared entries need not match the
            // property casing exactly.
            HashSet<string> skip = new HashSet<string>(NotCompared, StringComparer.OrdinalIgnoreCase);

            List<string> changes = new List<string>();
            foreach (PropertyInfo property in typeof(POLSTForm).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because GetValue with no index arguments cannot read them.
                if (skip.Contains(property.Name) || !property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                object before = property.GetValue(original, null);
                object after = property.GetValue(edited, null);

                // The sender and scanned form types are tested before the general cases. A
                // property whose type no branch accepts adds nothing.
                if (property.PropertyType == typeof(PolstFormSender))
                {
                    CompareSender((PolstFormSender)before, (PolstFormSender)after, changes);
                }
                else if (property.PropertyType == typeof(ScannedForm))
                {
                    ScannedForm sfBefore = (ScannedForm)before;
                    ScannedForm sfAfter = (ScannedForm)after;
                    int? idBefore = sfBefore == null ? (int?)null : sfBefore.ScannedFormId;
                    int? idAfter = sfAfter == null ? (int?)null : sfAfter.ScannedFormId;
                    // A scanned form counts as changed only when its id differs, with a null form
                    // giving a null id, and the note then shows the file names.
                    if (idBefore != idAfter)
                    {
                        AddChange(changes, Label(property.Name),
                            sfBefore == null ? null : sfBefore.FileName, sfAfter == null ? null : sfAfter.FileName);
                    }
                }
                else if (typeof(IEnumerable<int>).IsAssignableFrom(property.PropertyType))
                {
                    // Duplicates and order are dropped before comparing, so [3, 1, 3] and [1, 3]
                    // are equal and give no note. A null list counts as empty.
                    List<int> listBefore = before == null ? new List<int>() : ((IEnumerable<int>)before).Distinct().OrderBy(i => i).ToList();
                    List<int> listAfter = after == null ? new List<int>() : ((IEnumerable<int>)after).Distinct().OrderBy(i => i).ToList();
                    if (!listBefore.SequenceEqual(listAfter))
                    {
                        // Each id is shown as its lookup text, and the texts are joined with
                        // commas.
                        AddChange(changes, Label(property.Name),
                            string.Join(", ", listBefore.Select(i => LookupText(property.Name, i))),
                            string.Join(", ", listAfter.Select(i => LookupText(property.Name, i))));
                    }
                }
                else if (IsSimple(property.PropertyType))
                {
                    string textBefore = Text(property.Name, before);
                    string textAfter = Text(property.Name, after);
                    // The comparison is on displayed text, not raw values. Strings differing only
                    // in leading or trailing spaces, and DateOnly dates differing only in time,
                    // give no note.
                    if (textBefore != textAfter)
                    {
                        AddChange(changes, Label(property.Name), textBefore, textAfter);
                    }
                }
            }

            // Notes follow reflection order, for example "Form Is Signed changed from 'No' to
            // 'Yes'; CPR changed from 'A' to 'B'".
            return string.Join("; ", changes);
        }

        private void CompareSender(PolstFormSender before, PolstFormSender after, List<string> changes)
        {
            // A missing sender on either side is compared as an empty sender, so every filled
            // field of the other one is listed.
            if (before == null)
            {
                before = new PolstFormSender();
            }
            if (after == null)
            {
                after = new PolstFormSender();
            }
            foreach (PropertyInfo property in typeof(PolstFormSender).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string textBefore = Text(property.Name, property.GetValue(before, null));
                string textAfter = Text(property.Name, property.GetValue(after, null));
                if (textBefore != textAfter)
                {
                    // Each sender property is read through Text under its own name and labeled
                    // "Sender " plus that name, with StateID labeled as State.
                    AddChange(changes, "Sender " + (property.Name == "StateID" ? "State" : property.Name), textBefore, textAfter);
                }
            }
        }

        private static void AddChange(List<string> changes, string label, string before, string after)
        {
            changes.Add(label + " changed from " + Shown(before) + " to " + Shown(after));
        }

        private static string Shown(string text)
        {
            // Null and empty both show as (blank), and anything else is quoted as is.
            return string.IsNullOrEmpty(text) ? "(blank)" : "'" + text + "'";
        }

        private static bool IsSimple(Type type)
        {
            // Nullable types are unwrapped first, so int? and DateTime? count as simple, just like
            // int and DateTime.
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            return underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(string)
                || underlying == typeof(DateTime) || underlying == typeof(decimal) || underlying == typeof(Guid);
        }

        private static string Label(string propertyName)
        {
            string label;
            return Labels.TryGetValue(propertyName, out label) ? label : propertyName;
        }

        /// <summary>
        /// The value as shown in a change note: the lookup text for a lookup id, dates without time
        /// where only the date counts, Yes/No for flags; empty for nothing.
        /// </summary>
        private string Text(string propertyName, object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Lookup properties are checked before the type tests, so an id or enum value such as
            // FormStatus goes through Convert.ToInt32 and is shown by its lookup name.
            if (Lookups.ContainsKey(propertyName))
            {
                return LookupText(propertyName, Convert.ToInt32(value));
            }
            if (value is bool)
            {
                // A false flag reads No rather than blank, so a nullable flag going from null to
                // false is noted as (blank) to 'No'.
                return (bool)value ? "Yes" : "No";
            }
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                // The DateTime default is shown as blank, the same as a null date.
                if (date == default(DateTime))
                {
                    return string.Empty;
                }
                return DateOnly.Contains(propertyName) ? date.ToShortDateString() : date.ToString();
            }
            // An empty Guid shows as blank, like a missing one.
            if (value is Guid && (Guid)value == Guid.Empty)
            {
                return string.Empty;
            }
            return value.ToString().Trim();
        }

        private string LookupText(string propertyName, int id)
        {
            // Ids of zero or below show as blank without touching the database.
            if (id <= 0)
            {
                return string.Empty;
            }
            string[] lookup = Lookups[propertyName];
            DataTable table;
            if (!_lookupTables.TryGetValue(propertyName, out table))
            {
                // Table and column names come from the fixed list above, never from input.
                table = PolstDb.Fill("SELECT " + lookup[1] + " AS id, " + lookup[2] + " AS name FROM " + lookup[0]);
                _lookupTables[propertyName] = table;
            }
            // Rows are searched one by one, and an id with no matching row is shown as its number,
            // so 42 shows as '42'.
            DataRow row = table.Rows.Cast<DataRow>().FirstOrDefault(r => Convert.ToInt32(r["id"]) == id);
            return row == null ? id.ToString() : row["name"].ToString();
        }
    }
}
