/*
 * Wraps a quote page's client ID and trading entity as string properties. Each value is cached in
 * a private field after its first read, and a set writes both the cache and a keyed field.
 */
using AF.Common;
using Lib.Common.Externals;

namespace Lib.Common.Pages
{
    public class QuotePage : Page
    {
        private const string _clientIDFieldKey = "clientid";
        private const string _tradingEntityFieldKey = "tradingentity";

        private string _tradingEntity;
        private string _clientId;

        public string ClientId
        {
            // A null cache triggers a read from the stored field, with an empty string as the
            // fallback. Because a null cache means "not loaded", setting null makes the next read
            // go back to the field.
            get { return _clientId ?? (_clientId = DefaultValue(GetField<StringField>(_clientIDFieldKey), f => f.Value, "")); }
            set
            {
                _clientId = value;
                var field = new StringField { Key = _clientIDFieldKey, Value = value };
                SetField(field);
            }
        }

        public string TradingEntity
        {
            get
            {
                return _tradingEntity ?? (_tradingEntity = DefaultValue(GetField<StringField>(_tradingEntityFieldKey), f => f.Value, string.Empty));
            }
            set
            {
                _tradingEntity = value;
                var field = new StringField { Key = _tradingEntityFieldKey, Value = value };
                SetField(field);
            }
        }

        public QuotePage()
        {
        }

        /// <summary>
        /// Only the base data is copied. The copy's caches start null and fill from the copied
        /// fields on their first read.
        /// </summary>
        public QuotePage(QuotePage original)
            : base(original)
        {
        }

    }
}
