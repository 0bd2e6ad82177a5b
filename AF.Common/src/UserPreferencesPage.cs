using System;

namespace AF.Common
{
    /// <summary>
    /// The user's preferences: dashboard icon positions per module and the client list filter.
    /// </summary>
    public class UserPreferencesPage : Page
    {
        private const string _iconXFieldKeyPrefix = "iconx";
        private const string _iconYFieldKeyPrefix = "icony";
        private const string _clientSelectionShowAllFieldKey = "clientselectionshowall";

        public UserPreferencesPage()
        {
        }

        public UserPreferencesPage(UserPreferencesPage original)
            : base(original)
        {
        }

        public bool ClientSelectionShowAll
        {
            get { return DefaultValue(GetField<BoolField>(_clientSelectionShowAllFieldKey), f => f.Value, false); }
            set { SetField(new BoolField { Key = _clientSelectionShowAllFieldKey, Value = value }); }
        }

        /// <summary>
        /// Returns false, with x and y zero, when no location is stored for the module.
        /// </summary>
        public bool GetDashboardIconLocation(Guid appId, out float x, out float y)
        {
            var xField = GetField<DoubleField>(_iconXFieldKeyPrefix + appId);
            var yField = GetField<DoubleField>(_iconYFieldKeyPrefix + appId);
            x = (float)DefaultValue(xField, f => f.Value, 0);
            y = (float)DefaultValue(yField, f => f.Value, 0);
            return xField != null && yField != null;
        }

        public void SetDashboardIconLocation(Guid appId, float x, float y)
        {
            SetField(new DoubleField { Key = _iconXFieldKeyPrefix + appId, Value = x });
            SetField(new DoubleField { Key = _iconYFieldKeyPrefix + appId, Value = y });
        }
    }
}
