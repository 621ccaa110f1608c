/*
 * Keeps the parameter values each user last entered for each report, so they can be offered again.
 * Entries are found by a key of user, report id and name, and a key can act as a partial pattern.
 * Reading an entry resets its expiry time and can remove values that must not be kept.
 * CleanExpiredEntries removes entries that have gone unused too long.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Toolkit;

namespace WelraTro.ReportPlayer
{
    public struct ParametersHistoryKey
    {
        public string User;
        public Guid   ReportId;
        public string ReportName;
        public DateTime LastUsed;

        public ParametersHistoryKey(string user, Guid reportId, string reportName)
        {
            User = user;
            ReportId = reportId;
            ReportName = reportName;

            // LastUsed takes no part in Equals or GetHashCode, so updating it does not affect
            // lookup.
            LastUsed = DateTime.Now;
        }

        public override bool Equals(object obj)
        {
            var target = (ParametersHistoryKey)obj;

            // An empty User, an empty Guid or an empty ReportName in the argument matches any
            // value; for example, a target with only ReportId set matches every user's entry for
            // that report.
            if (string.IsNullOrEmpty(target.User) || target.User == User)
                if (target.ReportId == Guid.Empty || target.ReportId == ReportId)
                    return string.IsNullOrEmpty(target.ReportName) || target.ReportName == ReportName;

            return false;
        }

        public override int GetHashCode()
        {
            return User.GetHashCode() ^ ReportId.GetHashCode() ^ ReportName.GetHashCode();
        }

        public override string ToString()
        {
            return "User=" + User + ", ReportId=" + ReportId.ToString() + ", ReportName=" + ReportName;
        }
    }

    /// <summary>
    /// The parameterless constructor and the public fields are what XmlSerializer uses to read and
    /// write the "Parameters" element.
    /// </summary>
    [XmlRoot("Parameters")]
    public class ParametersHistory : IKeyedObject<ParametersHistoryKey>
    {
        public ParametersHistoryKey Key;
        public ParameterValueCollection Values;

        public ParametersHistory()
        {
        }

        public ParametersHistory(string user, Guid reportId, string reportName)
        {
            Key= new ParametersHistoryKey(user, reportId, reportName);
        }

        ParametersHistoryKey IKeyedObject<ParametersHistoryKey>.GetKey()
        {
            return Key;
        }
    }

    public class ParametersHistoryCollection : KeyedObjectCollectionBase<ParametersHistoryKey, ParametersHistory>
    {
        private static readonly TimeSpan PARAMETERS_LIFETIME = new TimeSpan(90, 00, 00, 00);     // A report parameters has 90 days lifetime in the local cache

        public void SetHistory(string user, Guid reportId, string reportName, ParameterValueCollection values)
        {
            // Passing null parameter infos means no values are removed, and an existing entry gets
            // its LastUsed time refreshed.
            var paramsHistory   = GetHistory(user, reportId, reportName, null);

            if (paramsHistory == null)
            {
                paramsHistory = new ParametersHistory(user, reportId, reportName);
                Add(paramsHistory);
            }

            // The stored collection is replaced, not merged, so values left out of the new
            // collection are lost.
            paramsHistory.Values   = values;
        }

        public ParametersHistory GetHistory(string user, Guid reportId, string reportName, ParameterCollection parameterInfos)
        {
            var key = new ParametersHistoryKey(user, reportId, reportName);
            ParametersHistory history;

            if (TryGetValue(key, out history))
            {
                // Key is a field of a class, so this changes the stored entry's struct directly,
                // not a copy of it.
                history.Key.LastUsed = DateTime.Now;     // This parameter history is used by some user. Refresh the expiration time to 90 days later.
            }

            if (history != null && parameterInfos != null)
            {
                // Remove the params with KeepHistory == false
                foreach (var param in parameterInfos)
                {
                    // Removing from the stored collection is permanent, so those values are gone
                    // for later calls too.
                    if (!param.KeepHistory && history.Values.Contains(param.Name))
                        history.Values.Remove(param.Name);
                }
            }

            return history;
        }

        public void CleanExpiredEntries()
        {
            // The keys are gathered first so that the collection is not changed while it is being
            // enumerated.
            var itemsToRemove = new List<ParametersHistoryKey>();

            foreach (var pair in this)
            {
                // An entry last used 91 days ago has passed the 90-day limit and is removed; one
                // used 89 days ago is kept.
                if (pair.Key.LastUsed + PARAMETERS_LIFETIME < DateTime.Now)
                {
                    itemsToRemove.Add(pair.Key);
                }
            }

            foreach (var key in itemsToRemove)
            {
                Remove(key);
            }
        }
    }
}
