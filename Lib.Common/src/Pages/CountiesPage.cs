/*
 * Exposes the stored counties as three arrays: ids, names and country ids. Each array collects
 * every field with its key through DefaultValues. GetPagePath returns the fixed path the page is
 * read from.
 */
using System.Linq;
using AF.Common;

namespace Lib.Common.Pages
{
    public class CountiesPage : Page
    {
        const string _IdFieldKey = "id";
        const string _nameFieldKey = "name";
        const string _countryIdFieldKey = "countryid";
        const string _countiesPagePath = "counties";

        public int[] Ids
        {
            get { return DefaultValues(GetFields<IntField>(_IdFieldKey), f => f.Value).ToArray(); }
        }

        public string[] Names
        {
            get { return DefaultValues(GetFields<StringField>(_nameFieldKey), f => f.Value).ToArray(); }
        }

        /// <summary>
        /// Holds the country id field values, one entry per stored field with that key.
        /// </summary>
        public int[] CountryIds
        {
            get { return DefaultValues(GetFields<IntField>(_countryIdFieldKey), f => f.Value).ToArray(); }
        }

        public static string GetPagePath()
        {
            return _countiesPagePath;
        }
    }
}
