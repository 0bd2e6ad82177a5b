/*
 * Builds the replacement fields for one detailed working page, chosen by index: 0 bonus, 1
 * dividend, 2 interest, 3 hedge fund. Any other index returns null instead of fields.
 */
using Lib.Common.PDF;
using Lib.Common.Pages;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine2.DetailedWorkings;

namespace App.RP.Common.RemunerationCalculations.RPEngine2
{
  class WorkingFieldsReplacer : IWorkingFieldsReplacer
  {
    public ReplacementField[][] GenerateFields(ClientPage clientPage, IllustrationPage page, string currencySymbol, int index)
    {
      BaseDetailed baseDetailed = null;

      switch (index)
      {
        case 0:
          baseDetailed = new DetailedBonus(clientPage, page, currencySymbol);
          break;

        case 1:
          baseDetailed = new DetailedDividend(clientPage, page, currencySymbol);
          break;
        case 2:
            baseDetailed = new DetailedInterest(clientPage, page, currencySymbol);
            break;
        case 3:
            baseDetailed = new DetailedHedgeFund(clientPage, page, currencySymbol);
            break;
      }

      if (baseDetailed != null)

        return baseDetailed.GenerateFields();

      return null;
    }
  }

}
