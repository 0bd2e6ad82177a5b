/*
 * Keeps the logged-in user's details as keyed fields on the page, so they are stored and read back
 * with it. The login constructor writes every value through SetString and SetInt and the feature
 * list through SetObject. Each property reads its field back and gives null or 0 when the field is
 * absent. AppFeatures is also held in _appFeatures, which is passed by reference to GetObject, and
 * the getter never returns null.
 */
namespace AF.Common
{
    /// <summary>
    /// The logged-in user as the service returned it, kept so a later start can skip the login.
    /// </summary>
    internal class SessionPage : Page
    {
        /// <summary>
        /// These keys name the stored fields, so changing one makes a page saved under the old key
        /// read back as null or 0.
        /// </summary>
        private const string _tokenFieldKey = "token";
        private const string _nameFieldKey = "name";
        private const string _companyNameFieldKey = "companyname";
        private const string _divisionNameFieldKey = "divisionname";
        private const string _divisionAddressFieldKey = "divisionaddress";
        private const string _divisionWorkTelephoneFieldKey = "divisionworktelephone";
        private const string _sectorIdFieldKey = "sectorid";
        private const string _companyIdFieldKey = "companyid";
        private const string _divisionIdFieldKey = "divisionid";
        private const string _contactIdFieldKey = "contactid";
        private const string _countryIdFieldKey = "countryid";
        private const string _appFeaturesObjectKey = "appfeatures";

        /// <summary>
        /// Set by the login constructor; otherwise it is reached only through GetObject's ref
        /// parameter.
        /// </summary>
        private AppFeature[] _appFeatures;

        public SessionPage()
        {
        }

        /// <summary>
        /// Writes every value, even a null string or a zero id, so each key gets a field.
        /// </summary>
        public SessionPage(CoreLoginResult login)
        {
            SetString(_tokenFieldKey, login.Token);
            SetString(_nameFieldKey, login.Name);
            SetString(_companyNameFieldKey, login.CompanyName);
            SetString(_divisionNameFieldKey, login.DivisionName);
            SetString(_divisionAddressFieldKey, login.DivisionAddress);
            SetString(_divisionWorkTelephoneFieldKey, login.DivisionWorkTelephone);
            SetInt(_sectorIdFieldKey, login.SectorId);
            SetInt(_companyIdFieldKey, login.CompanyId);
            SetInt(_divisionIdFieldKey, login.DivisionId);
            SetInt(_contactIdFieldKey, login.ContactId);
            SetInt(_countryIdFieldKey, login.CountryId);
            // A null list from the login becomes an empty array, so both the stored object and the
            // cache hold an array.
            _appFeatures = login.AppFeatures ?? new AppFeature[0];
            SetObject(_appFeaturesObjectKey, _appFeatures);
        }

        public string Token { get { return GetString(_tokenFieldKey); } }
        public string Name { get { return GetString(_nameFieldKey); } }
        public string CompanyName { get { return GetString(_companyNameFieldKey); } }
        public string DivisionName { get { return GetString(_divisionNameFieldKey); } }
        public string DivisionAddress { get { return GetString(_divisionAddressFieldKey); } }
        public string DivisionWorkTelephone { get { return GetString(_divisionWorkTelephoneFieldKey); } }
        public int SectorId { get { return GetInt(_sectorIdFieldKey); } }
        public int CompanyId { get { return GetInt(_companyIdFieldKey); } }
        public int DivisionId { get { return GetInt(_divisionIdFieldKey); } }
        public int CountryId { get { return GetInt(_countryIdFieldKey); } }

        public AppFeature[] AppFeatures
        {
            // The empty-array fallback lets callers loop over the features without checking for
            // null.
            get { return GetObject(_appFeaturesObjectKey, ref _appFeatures) ?? new AppFeature[0]; }
        }

        private string GetString(string key)
        {
            return DefaultValue(GetField<StringField>(key), f => f.Value, null);
        }

        private void SetString(string key, string value)
        {
            SetField(new StringField { Key = key, Value = value });
        }

        private int GetInt(string key)
        {
            // An id of 0 therefore cannot be told apart from an id that was never stored.
            return DefaultValue(GetField<IntField>(key), f => f.Value, 0);
        }

        private void SetInt(string key, int value)
        {
            SetField(new IntField { Key = key, Value = value });
        }
    }
}
