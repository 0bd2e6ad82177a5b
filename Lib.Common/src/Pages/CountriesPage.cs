/*
 * Exposes the stored countries as arrays of ids, names and mandatory postcode flags, each built
 * from every field with its key. Two single values, the maximum postcode length and the SIC
 * country id, read as 0 when absent. GetPagePath returns the fixed path; ClientPage reads the page
 * there to decide whether to offer the SIC item.
 */
using System.Linq;
using AF.Common;

namespace Lib.Common.Pages
{
    public class CountriesPage : Page
    {
        const string _IdFieldKey = "id";
        const string _nameFieldKey = "name";
        const string _mandatoryPostcodeFieldKey = "mandatorypostcode";
        const string _maximumPostcodeLengthFieldKey = "maximumpostcodelength";
        const string _ukSICCountryIdFieldKey = "uksicid";
        const string _countriesPagePath = "countries";

        public int[] Ids
        {
            get { return DefaultValues(GetFields<IntField>(_IdFieldKey), f => f.Value).ToArray(); }
        }

        public string[] Names
        {
            get { return DefaultValues(GetFields<StringField>(_nameFieldKey), f => f.Value).ToArray(); }
        }

        public bool[] MandatoryPostcodes
        {
            get { return DefaultValues(GetFields<BoolField>(_mandatoryPostcodeFieldKey), f => f.Value).ToArray(); }
        }

        /// <summary>
        /// A single value for the whole page, not one per country, unlike the arrays above.
        /// </summary>
        public int MaximumPostcodeLength
        {
            get { return DefaultValue(GetField<IntField>(_maximumPostcodeLengthFieldKey), f => f.Value, 0); }
        }

        public int UKSICCountryId
        {
            // ClientPage compares this with the user's country id, so an absent field (0) only
            // matches a user country id of 0.
            get { return DefaultValue(GetField<IntField>(_ukSICCountryIdFieldKey), f => f.Value, 0); }
        }

        public static string GetPagePath()
        {
            return _countriesPagePath;
        }
    }
}
