/*
 * Gives a read-only view of a country information page: the currency symbol and sales tax suffix
 * as strings and the sales tax percentage as a double. Each value is read from a keyed field,
 * falling back to an empty string or zero. There are no setters, so the values come only from the
 * fields the page already holds.
 */
using AF.Common;
using Lib.Common.Externals;

namespace Lib.Common.Pages
{
    public class CountryInfoPage : Page
    {
        private const string _currencySymbolKey = "currencysymbol";
        private const string _salesTaxSuffixKey = "salestaxsuffix";
        private const string _salesTaxPercentageKey = "salestaxpercentage";

        private const string _countryInfoPagePath = "@/countryinfo";

        public string CurrencySymbol
        {
            get
            {
                return DefaultValue(GetField<StringField>(_currencySymbolKey), f => f.Value, "");
            }
        }

        public string SalesTaxSuffix
        {
            get
            {
                return DefaultValue(GetField<StringField>(_salesTaxSuffixKey), f => f.Value, "");
            }
        }

        public double SalesTaxPercentage
        {
            get
            {
                return DefaultValue(GetField<DoubleField>(_salesTaxPercentageKey), f => f.Value, 0);
            }
        }

        public static string GetPagePath()
        {
            return _countryInfoPagePath;
        }
    }
}
