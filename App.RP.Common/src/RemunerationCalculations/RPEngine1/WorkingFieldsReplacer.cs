/*
 * Picks the detailed working for one calculation column by index (0 bonus, 1 dividend, 2 interest,
 * 3 hedge fund) and returns the replacement fields it generates.
 */
using Lib.Common.PDF;
using Lib.Common.Pages;

using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations.RPEngine1.DetailedWorkings;

namespace App.RP.Common.RemunerationCalculations.RPEngine1 {
  class WorkingFieldsReplacer : IWorkingFieldsReplacer {
    public ReplacementField[][] GenerateFields( ClientPage clientPage, IllustrationPage page, string currencySymbol, int index ) {
      BaseDetailed detail = null;
      switch ( index ) {
        case 0:
          detail = new DetailedBonus( clientPage, page, currencySymbol );
          break;
        case 1:
          detail = new DetailedDividend( clientPage, page, currencySymbol );
          break;
        case 2:
          detail = new DetailedInterest( clientPage, page, currencySymbol );
          break;
        case 3:
          detail = new DetailedHedgeFund( clientPage, page, currencySymbol );
          break;

      }
      // Any other index leaves detail null, so the method returns null rather than throwing.
      return detail?.GenerateFields();
    }
  }
}
