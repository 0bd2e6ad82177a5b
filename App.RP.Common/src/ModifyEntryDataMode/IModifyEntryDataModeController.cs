/*
 * Controller contract for the data-entry screen: a Hint getter for each entry field, a check on
 * whether alpha index trades are available, and navigation to the custom solution, your solution,
 * the illustration or the dashboard.
 */
using App.RP.Common.Externals;
using Lib.Common;
using Lib.Common.Modes;

namespace App.RP.Common.ModifyEntryDataMode
{
    public interface IModifyEntryDataModeController : IModeController
    {
        bool AlphaIndexTradesAvailable();

        Hint GetBusinessNameHint();
        Hint GetProfitsChargeableToCorporationTaxHint();
        Hint GetAmountToDistributeHint();
        Hint GetGrossDistributionsHint();
        Hint GetBalanceOnDirectorsLoanAccountHint();
        Hint GetNumberAsAssociatedCompaniesHint();
        Hint GetPercentageOfSharesHint();
        Hint GetSalaryAlreadyPaidHint();
        Hint GetOtherTaxableIncomeHint();
        Hint GetAlphaIndexTradesHint();
        Hint GetNumberOfOwnerManagersHint();

        void ShowCustomSolution();
        void ShowYourSolution();
        void ShowIllustration();

        void ShowDashboard();
    }
}
