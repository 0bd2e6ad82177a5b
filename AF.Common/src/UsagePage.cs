/*
 * Records one use per index across the app, feature and datetime field lists. Add appends at
 * Count. The read properties turn each list into an array, and the app ids are parsed back from
 * their string form. RemoveFirst reads all three arrays, clears the fields and re-adds the
 * remaining entries from index zero.
 */
using System;
using System.Linq;

namespace AF.Common
{
    /// <summary>
    /// Feature use not yet sent to the service, as three lists kept in step by Index.
    /// </summary>
    internal class UsagePage : Page
    {
        private const string _appIdFieldKey = "app";
        private const string _featureCodeFieldKey = "feature";
        private const string _dateTimeFieldKey = "datetime";

        public Guid[] AppIds
        {
            get { return DefaultValues(GetFields<StringField>(_appIdFieldKey), f => new Guid(f.Value)).ToArray(); }
        }

        public int[] FeatureCodes
        {
            get { return DefaultValues(GetFields<IntField>(_featureCodeFieldKey), f => f.Value).ToArray(); }
        }

        public DateTime[] DateTimes
        {
            get { return DefaultValues(GetFields<DateField>(_dateTimeFieldKey), f => f.Value).ToArray(); }
        }

        public int Count
        {
            // Only the app list is counted, which relies on Add always writing all three lists
            // together.
            get { return GetFields<StringField>(_appIdFieldKey).Count; }
        }

        public void Add(Guid appId, int featureCode, DateTime dateTime)
        {
            Add(Count, appId, featureCode, dateTime);
        }

        /// <summary>
        /// Drops the oldest entries, those already sent.
        /// </summary>
        public void RemoveFirst(int count)
        {
            // The arrays must be read before the fields are cleared, or the entries to keep would
            // be lost.
            var appIds = AppIds;
            var featureCodes = FeatureCodes;
            var dateTimes = DateTimes;
            ClearField<StringField>(_appIdFieldKey);
            ClearField<IntField>(_featureCodeFieldKey);
            ClearField<DateField>(_dateTimeFieldKey);
            // With five entries and a count of 2, entries 2 to 4 are written back at indexes 0 to
            // 2. A count at or above the length leaves the lists empty.
            for (var i = count; i < appIds.Length; i++)
            {
                Add(i - count, appIds[i], featureCodes[i], dateTimes[i]);
            }
        }

        private void Add(int index, Guid appId, int featureCode, DateTime dateTime)
        {
            SetField(new StringField { Key = _appIdFieldKey, Index = index, Value = appId.ToString() });
            SetField(new IntField { Key = _featureCodeFieldKey, Index = index, Value = featureCode });
            SetField(new DateField { Key = _dateTimeFieldKey, Index = index, Value = dateTime });
        }
    }
}
