using AF.Common;
using System;

namespace Lib.Common.Pages
{
    public class AppGlobalInfoPage : Page
    {
        private const String _pelbeVelDomainFieldKey = "sbdomain";
        public String PelbeVelDomain {
            // Falls back to an empty string when the field is absent, so callers never get null
            // from an unset domain.
            get { return DefaultValue(GetField<StringField>(_pelbeVelDomainFieldKey), f => f.Value, ""); }
            internal set { SetField(new StringField { Key = _pelbeVelDomainFieldKey, Value = value }); }
        }

        /// <summary>
        /// Built once per process from the dashboard GUID; the page key is the fixed segment
        /// "appglobalinfo" rather than a GUID.
        /// </summary>
        private static readonly String _globalInfoMasterPagePath = "@/" + Utils.DashboardGuid + "/appglobalinfo";

        /// <summary>
        /// Retrieves the page path of this page similar to '@/pageFolderGuid/pageGuid'.
        /// </summary>
        /// <returns>The page path of this page</returns>
        public static String GetPagePath()
        {
            return _globalInfoMasterPagePath;
        }
    }
}
