/*
 * View contract for pricing. It starts with service levels, profit and income figures, goodwill
 * values, the planning option and an enabled flag. It also takes an updater that maps service
 * levels plus a bool to new service levels, and it creates PDF tools.
 */
using System;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using Lib.Common.Modes;
using Lib.Common.PDF;

namespace App.ITP.Common.PricingMode
{
    public interface IPricingModeUserInterface : IModeUserInterface
    {
        void Begin(string title, string currencySymbol, ServiceLevel[] serviceLevels, bool addSolicitor, float expectedProfit, float requiredIncome, float savedAmount, bool displayGoodwillSection, int goodwill, double goodwillSaving, double goodwillAdditionalInvestment, IllustrationOptions.PlanningOptionsOnGoodwill selectedPlanningOption, bool enabled, Func<ServiceLevel[], bool, ServiceLevel[]> serviceLevelUpdater);

        IPDFTool CreatePDFTool();
    }
}
