/*
 * Presents the SIC code list page as "code: description" strings, pairing each sic field with the
 * description field that has the same Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AF.Common;
using Lib.Common.Externals;

namespace Lib.Common.Pages
{
    public class UKSICsPage : AF.Common.Page
    {
        private const string _sicFieldKey = "sic";
        private const string _descriptionFieldKey = "description";

        private const string _ukSICsPagePath = "@/siccodes2007";

        public string[] Codes
        {
            get
            {
                IList<StringField> descriptions = GetFields<StringField>(_descriptionFieldKey);
                // For example, a sic field with Value A and Index 3, paired with the description
                // field whose Index is 3 and Value is B, yields the entry "A: B".
                return DefaultValues(GetFields<StringField>(_sicFieldKey), f => f.Value + ": " + descriptions.FirstOrDefault(d => d.Index == f.Index).Value).ToArray();
            }
        }

        public static string GetPagePath()
        {
            return _ukSICsPagePath;
        }
    }
}
