/*
 * Exposes a company's bank details and two on/off settings as typed properties over keyed fields
 * of a Page, and gives the two fixed paths of the settings pages. Each getter looks up one field
 * by its key and supplies a fallback value when none is stored. Each setter builds a new field
 * with the same key and passes it to SetField. The copy constructor replays every value through
 * those setters, so the copy ends up with all seven keys written.
 */
using System;
using AF.Common;
using Lib.Common.Externals;

namespace Lib.Common.Pages
{
    public class CompanySettingsPage : Page
    {
        /// <summary>
        /// These keys are public constants, and each property below reads and writes only the field
        /// under its own key.
        /// </summary>
        public const string _bankNameFieldKey = "bankname";
        public const string _bankAddressFieldKey = "bankaddress";
        public const string _bankAccountNameFieldKey = "bankaccountname";
        public const string _bankSortCodeFieldKey = "banksortcode";
        public const string _bankAccountNumberFieldKey = "bankaccountnumber";
        public const string _salesTaxRegisteredFieldKey = "salestaxregistered";
        public const string _summarySwipeEnabledFieldKey = "summaryswipeenabled";

        /// <summary>
        /// Both paths are built once, when the type is initialised, from the dashboard GUID. They
        /// differ only in the two extra "@" segments before the final name.
        /// </summary>
        private static readonly string _companySettingsMasterPagePath = "@/" + Utils.DashboardGuid + "/companysettings";
        private static readonly string _companySettingsPagePath = "@/" + Utils.DashboardGuid + "/@/@/companysettings";

        public string BankName
        {
            // When no bank name is stored, each read returns an empty string.
            get { return DefaultValue(GetField<StringField>(_bankNameFieldKey), f => f.Value, string.Empty); }
            set
            {
                // The setter never reads the old field. It passes the value unchanged, including
                // null, so null is not replaced by the empty-string fallback here.
                var field = new StringField {Key = _bankNameFieldKey, Value = value};
                SetField(field);
            }
        }

        public string BankAddress
        {
            get
            {
                // An unset address reads as an empty string, as the bank name does.
                return DefaultValue(GetField<StringField>(_bankAddressFieldKey), f => f.Value, string.Empty);
            }
            set
            {
                var field = new StringField { Key = _bankAddressFieldKey, Value = value };
                SetField(field);
            }
        }

        public string BankAccountName
        {
            get
            {
                // Like the name and address, an unset account name reads as an empty string.
                return DefaultValue(GetField<StringField>(_bankAccountNameFieldKey), f => f.Value, string.Empty);
            }
            set
            {
                var field = new StringField { Key = _bankAccountNameFieldKey, Value = value };
                SetField(field);
            }
        }

        public string BankSortCode
        {
            get
            {
                return DefaultValue(GetField<StringField>(_bankSortCodeFieldKey), f => f.Value, string.Empty);
            }
            set
            {
                var field = new StringField { Key = _bankSortCodeFieldKey, Value = value };
                SetField(field);
            }
        }

        public string BankAccountNumber
        {
            get
            {
                return DefaultValue(GetField<StringField>(_bankAccountNumberFieldKey), f => f.Value, string.Empty);
            }
            set
            {
                var field = new StringField { Key = _bankAccountNumberFieldKey, Value = value };
                SetField(field);
            }
        }

        public bool SalesTaxRegistered
        {
            get
            {
                // Unlike the string properties, an unset flag reads as true, not false, so a page
                // with no salestaxregistered field counts as registered.
                return DefaultValue(GetField<BoolField>(_salesTaxRegisteredFieldKey), f => f.Value, true);
            }
            set
            {
                var field = new BoolField { Key = _salesTaxRegisteredFieldKey, Value = value };
                SetField(field);
            }
        }

        public bool SummarySwipeEnabled
        {
            get
            {
                // This flag also falls back to true when its field is absent.
                return DefaultValue(GetField<BoolField>(_summarySwipeEnabledFieldKey), f => f.Value, true);
            }
            set
            {
                var field = new BoolField { Key = _summarySwipeEnabledFieldKey, Value = value };
                SetField(field);
            }
        }

        /// <summary>
        /// Returns the string built once in the static initialiser, the path without the extra "@"
        /// segments.
        /// </summary>
        public static string GetMasterPagePath()
        {
            return _companySettingsMasterPagePath;
        }
        /// <summary>
        /// Returns the path that has the two extra "@" segments before companysettings.
        /// </summary>
        public static string GetPagePath()
        {
            return _companySettingsPagePath;
        }

        /// <summary>
        /// Leaves every field unset, so each getter returns its fallback until a setter runs.
        /// </summary>
        public CompanySettingsPage()
        {
        }

        /// <summary>
        /// Copies each value through the setters, so after the base copy any field the original
        /// lacked is written with the value its getter returned, an empty string for the bank strings
        /// or true for the flags.
        /// </summary>
        public CompanySettingsPage(CompanySettingsPage original)
            : base(original)
        {
            // Each assignment writes a separate key, so the order of these lines does not change
            // the result.
            BankName = original.BankName;
            BankAddress = original.BankAddress;
            BankAccountName = original.BankAccountName;
            BankSortCode = original.BankSortCode;
            BankAccountNumber = original.BankAccountNumber;
            SalesTaxRegistered = original.SalesTaxRegistered;
            SummarySwipeEnabled = original.SummarySwipeEnabled;
        }
    }
}
