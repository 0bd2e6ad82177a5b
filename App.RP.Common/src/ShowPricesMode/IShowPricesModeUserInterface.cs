/*
 * View contract for the prices screen: Begin receives the options and the large-company flag, a
 * function that turns a bool into a new option list, and a function that takes the selected option
 * and returns the updated list.
 */
using System;
using System.Collections.Generic;
using App.RP.Common.Externals;
using Lib.Common.Modes;
using Lib.Common.PDF;

namespace App.RP.Common.ShowPricesMode
{
    public interface IShowPricesModeUserInterface : IModeUserInterface
    {
        void Begin(string title, bool editable, string currencySymbol, 
            bool isLargeCompany,
            IList<PriceOption> options, bool isFromYourSolutions,
            Func<bool, IList<PriceOption>> updateSolutionProvider, 
            Func<PriceOption, IList<PriceOption>> updateSeletedPriceOption);

        IPDFTool CreatePDFTool();
    }
}
