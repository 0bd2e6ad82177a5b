/*
 * Builds the replacement fields for one detailed-workings section chosen by index: 0 bonus, 1
 * dividend, 2 interest, 3 hedge fund.
 */
using Lib.Common.PDF;
using App.RP.Common.Externals;
using Lib.Common.Pages;
using App.RP.Common.Pages;
using Lib.Common;
using App.RP.Common.RemunerationCalculations.RPEngine3.DetailedWorkings;

namespace App.RP.Common.RemunerationCalculations.RPEngine3
{
    class WorkingFieldsReplacer : IWorkingFieldsReplacer
    {
        public ReplacementField[][] GenerateFields(ClientPage clientPage, IllustrationPage page, string currencySymbol, int index)
        {
            BaseDetailed detailedInfo = null;
            // Any other index leaves detailedInfo null, so the method returns null and callers
            // must handle a missing section.
            switch (index)
            {
                case 0:
                    detailedInfo = new DetailedBonus(clientPage, page, currencySymbol);
                    break;
                case 1:
                    detailedInfo = new DetailedDividend(clientPage, page, currencySymbol);
                    break;
                case 2:
                    detailedInfo = new DetailedInterest(clientPage, page, currencySymbol);
                    break;
                case 3:
                    detailedInfo = new DetailedHedgeFund(clientPage, page, currencySymbol);
                    break;
            }

            if (detailedInfo != null)
            {
                // Each detailed class works out its fields from the client page, illustration page
                // and currency symbol passed in here.
                return detailedInfo.GenerateFields();
            }

            return null;
        }
    }
}
