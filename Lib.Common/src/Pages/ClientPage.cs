/*
 * Stores one client's contact, address and business details as keyed fields on a Page. Each
 * property reads its field through DefaultValue, falling back to a default when the field is
 * absent, and writes by passing a new field object to SetField. The static helpers give every
 * client page a path under one shared prefix, so pages can be enumerated and created there.
 * GetSelectionSchemaItems builds the editable field list for a client: it pairs each property's
 * getter and setter with a label and limits. It also reads the trading entities and countries
 * pages to fill options and to decide whether the SIC item appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AF.Common;
using Lib.Common.Selection;

namespace Lib.Common.Pages
{
    public class ClientPage : Page
    {
        /// <summary>
        /// The dashboard GUID is placed between the "@/" segments. Adding the "client" prefix gives
        /// "@/{guid}/@/@/client", which all client page paths start with.
        /// </summary>
        static readonly string _clientPagesPath = string.Concat("@/", Utils.DashboardGuid.ToString(), "/@/@/");
        public const int NameMaximumLength = 50;
        public const int EmailAddressMaximumLength = 50;
        public const int BusinessNameMaximumLength = 50;
        public const int AddressFieldMaximumLength = 50;
        public const int TownMaximumLength = 20;
        const string _clientIDFieldKey = "clientid";
        const string _nameFieldKey = "name";
        const string _emailAddressFieldKey = "emailaddress";
        const string _businessNameFieldKey = "businessname";
        const string _address1FieldKey = "address1";
        const string _address2FieldKey = "address2";
        const string _address3FieldKey = "address3";
        const string _townFieldKey = "town";
        const string _postcodeFieldKey = "postcode";
        const string _countyFieldKey = "county";
        const string _countryFieldKey = "country";
        const string _latitudeFieldKey = "latitude";
        const string _longitudeFieldKey = "longitude";
        const string _tradingEntityFieldKey = "trading";
        const string _yearEndFieldKey = "yearend";
        const string _ukSICFieldKey = "uksic";
        const string _clientPagesPrefix = "client";

        public string ClientId
        {
            // Guid.NewGuid is evaluated on every read. So while no client id field is stored, each
            // read returns a different GUID until a value is set.
            get { return DefaultValue(GetField<StringField>(_clientIDFieldKey), f => f.Value, Guid.NewGuid().ToString()); }
            set { SetField(new StringField { Key = _clientIDFieldKey, Value = value }); }
        }

        public string Name
        {
            // An absent field reads as an empty string, never null; most of the string properties
            // below use the same empty default.
            get { return DefaultValue(GetField<StringField>(_nameFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _nameFieldKey, Value = value }); }
        }

        public string EmailAddress
        {
            get { return DefaultValue(GetField<StringField>(_emailAddressFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _emailAddressFieldKey, Value = value }); }
        }

        public string BusinessName
        {
            get { return DefaultValue(GetField<StringField>(_businessNameFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _businessNameFieldKey, Value = value }); }
        }

        public string Address1
        {
            get { return DefaultValue(GetField<StringField>(_address1FieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _address1FieldKey, Value = value }); }
        }

        public string Address2
        {
            get { return DefaultValue(GetField<StringField>(_address2FieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _address2FieldKey, Value = value }); }
        }

        public string Address3
        {
            get { return DefaultValue(GetField<StringField>(_address3FieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _address3FieldKey, Value = value }); }
        }

        public string Town
        {
            get { return DefaultValue(GetField<StringField>(_townFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _townFieldKey, Value = value }); }
        }

        public string Postcode
        {
            get { return DefaultValue(GetField<StringField>(_postcodeFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _postcodeFieldKey, Value = value }); }
        }

        public string County
        {
            get { return DefaultValue(GetField<StringField>(_countyFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _countyFieldKey, Value = value }); }
        }

        public string Country
        {
            get { return DefaultValue(GetField<StringField>(_countryFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _countryFieldKey, Value = value }); }
        }

        public string Latitude
        {
            get { return DefaultValue(GetField<StringField>(_latitudeFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _latitudeFieldKey, Value = value }); }
        }

        public string Longitude
        {
            get { return DefaultValue(GetField<StringField>(_longitudeFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _longitudeFieldKey, Value = value }); }
        }

        public string TradingEntity
        {
            get { return DefaultValue(GetField<StringField>(_tradingEntityFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _tradingEntityFieldKey, Value = value }); }
        }

        public DateTime? YearEnd
        {
            get { return DefaultValue(GetField<DateField>(_yearEndFieldKey), f => (DateTime?)f.Value, null); }
            // A null value removes the field rather than storing one, so the getter falls back to
            // null again.
            set { if (value.HasValue) { SetField(new DateField { Key = _yearEndFieldKey, Value = value.Value }); } else ClearField<DateField>(_yearEndFieldKey); }
        }

        public string UKSIC
        {
            get { return DefaultValue(GetField<StringField>(_ukSICFieldKey), f => f.Value, ""); }
            set { SetField(new StringField { Key = _ukSICFieldKey, Value = value }); }
        }

        public string UITitle
        {
            // The business name comes first. For example, BusinessName "X" and Name "Y" give "X,
            // Y"; with no business name the result is just "Y".
            get { return (String.IsNullOrEmpty(BusinessName) ? String.Empty : BusinessName + ", ") + Name; }
        }

        public string FPATitle
        {
            // Puts the name first, the reverse of UITitle: the same example gives "Y, X".
            get { return Name + (String.IsNullOrEmpty(BusinessName) ? String.Empty : ", " + BusinessName); }
        }

        public static string[] GetPagePaths(IApplicationInterface aI, IApplication application)
        {
            // Passes the full client prefix, so only paths built by NewPagePath are expected to
            // match.
            return aI.PageEnumerate(application, _clientPagesPath + _clientPagesPrefix);
        }

        public static string NewPagePath(IApplicationInterface aI, IApplication application)
        {
            // The path is the client prefix followed by a fresh GUID, which keeps each new page
            // under the prefix that GetPagePaths enumerates.
            return _clientPagesPath + _clientPagesPrefix + Guid.NewGuid().ToString();
        }

        public static IList<SelectionSchemaItem<ClientPage>> GetSelectionSchemaItems(IApplicationInterface aI, IApplication application)
        {
            // Items appear in the order they are added here. Each item reads and writes its
            // ClientPage property through the two lambdas it is given.
            var list = new List<SelectionSchemaItem<ClientPage>>();

            list.Add(new StringSelectionSchemaItem<ClientPage>("Contact Name", false, p => p.Name, (p, v) => p.Name = v, NameMaximumLength));
            list.Add(new StringSelectionSchemaItem<ClientPage>("Email Address", true, p => p.EmailAddress, (p, v) => p.EmailAddress = v, EmailAddressMaximumLength));
            list.Add(new StringSelectionSchemaItem<ClientPage>("Business Name", true, p => p.BusinessName, (p, v) => p.BusinessName = v, BusinessNameMaximumLength));
            list.Add(new StringSelectionSchemaItem<ClientPage>("Address 1", true, p => p.Address1, (p, v) => p.Address1 = v, AddressFieldMaximumLength));
            list.Add(new StringSelectionSchemaItem<ClientPage>("Address 2", true, p => p.Address2, (p, v) => p.Address2 = v, AddressFieldMaximumLength));
            list.Add(new StringSelectionSchemaItem<ClientPage>("Address 3", true, p => p.Address3, (p, v) => p.Address3 = v, AddressFieldMaximumLength));
            list.Add(new StringSelectionSchemaItem<ClientPage>("Town", true, p => p.Town, (p, v) => p.Town = v, AddressFieldMaximumLength));

            // The postcode and county items are kept in locals because the Country item below is
            // given both of them.
            var postcodeItem = new PostcodeSelectionSchemaItem<ClientPage>("Postcode", true, p => p.Postcode, (p, v) => p.Postcode = v);
            list.Add(postcodeItem);

            var countyItem = new CountySelectionSchemaItem<ClientPage>("County", true, p => p.County, (p, v) => p.County = v);
            list.Add(countyItem);

            // Besides its own getter and setter, the Country item receives the county item, the
            // postcode item and the application interface.
            list.Add(new CountrySelectionSchemaItem<ClientPage>("Country", true, p => p.Country, (p, v) => p.Country = v, countyItem, postcodeItem, aI, application));

            // PageRead can yield null here. In that case the trading entity option list falls back
            // to an empty array rather than the page's Names.
            var tradingEntitiesPage = aI.PageRead<TradingEntitiesPage>(application, TradingEntitiesPage.GetPagePath());
            
            // The allowed options are the Names array of the trading entities page, read once when
            // the schema is built.
            list.Add(new StringOptionSelectionSchemaItem<ClientPage>("Trading Entity", false, (p => p.TradingEntity), (p, v) => p.TradingEntity = v, tradingEntitiesPage == null ? new string[] { } : tradingEntitiesPage.Name));

            list.Add(new DateSelectionSchemaItem<ClientPage>("Year End", false, p => p.YearEnd, (p, v) => p.YearEnd = v));

            // Unlike the trading entities page above, this result is used without a null check.
            var countriesPage = aI.PageRead<CountriesPage>(application, CountriesPage.GetPagePath());

            // The SIC item is added only when the countries page's SIC country id equals the
            // user's country id. That id reads as 0 when its field is missing.
            if (countriesPage.UKSICCountryId == aI.UserCountryId)
                list.Add(new UKSICSelectionSchemaItem<ClientPage>("SIC 2007", false, p => p.UKSIC, (p, v) => p.UKSIC = v, aI, application));

            return list;
        }
    }
}
