/*
 * Lists every trading entity name on the trading entities page, one array entry per field under
 * the name key, building a new array on each read.
 */
using System.Linq;
using AF.Common;
using Lib.Common.Externals;

namespace Lib.Common.Pages
{
    public class TradingEntitiesPage : Page
    {
        private const string _nameFieldKey = "name";

        private const string _tradingEntitiesPagePath = "@/tradingentities";

        public string[] Name
        {
            get { return DefaultValues(GetFields<StringField>(_nameFieldKey), f => f.Value).ToArray(); }
        }

        public static string GetPagePath()
        {
            return _tradingEntitiesPagePath;
        }
    }
}
