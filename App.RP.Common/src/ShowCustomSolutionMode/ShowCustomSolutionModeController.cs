using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AF.Common;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using App.RP.Common.RemunerationCalculations;
using App.RP.Common.ShowIllustrationMode;
using Lib.Common;
using Lib.Common.Pages;

namespace App.RP.Common.ShowCustomSolutionMode
{
    /// <summary>
    /// The custom solution screen. The user types the dividend, interest and Alpha Index Trades
    /// amounts; bonus takes what is left of the amount to distribute, and the results are worked
    /// out again at once. Best Tax and Best Net try every split of the amount in chunks between
    /// bonus and the routes that are not frozen, and keep the split with the largest tax saving or
    /// the largest net amount received.
    /// </summary>
    internal class ShowCustomSolutionModeController : CalculateTaxModeController<IShowCustomSolutionModeUserInterface>, IShowCustomSolutionModeController
    {
        /// <summary>
        /// The accuracy levels offered: how many chunks the amount to share out is cut into. More
        /// chunks check more splits and take longer.
        /// </summary>
        private static readonly int[] _scenarioChunks = { 10, 20, 50, 100 };
        private static readonly string[] _scenarioTitles =
        {
            "Quick check - shares of 10%",
            "Standard check - shares of 5%",
            "Detailed check - shares of 2%",
            "Full check - shares of 1% (slow)"
        };

        private const int _progressInterval = 500;

        private readonly CountryInfoPage _countryInfoPage;
        private readonly Action<IIllustrationChangeModeResult, IllustrationMenuPanel> _complete;
        private readonly object _searchLock = new object();
        private bool _searchRunning;
        private volatile bool _cancelRequested;

        public ShowCustomSolutionModeController(IApplication application, IApplicationInterface aI, CountryInfoPage countryInfoPage, RPGlobalInfoPage globalInfoPage, IllustrationPage rpQuotePage, Action<IIllustrationChangeModeResult, IllustrationMenuPanel> complete)
            : base(application, aI, globalInfoPage, rpQuotePage)
        {
            _countryInfoPage = countryInfoPage;
            _complete = complete;
        }

        public override void Execute()
        {
            UI.Begin("Custom Solution", RPQuotePage.QuoteIsValid, _countryInfoPage.CurrencySymbol, RPQuotePage.Distribute,
                CreateCustomSolution(RPQuotePage), UpdateRouteProvider, Calculator.SupportsHedgeFund());
        }

        #region Hints

        public Hint GetEffectiveRatePersonalTaxHint()
        {
            return HintManager.Shared.GetEffectiveRatePersonalTaxCustomSolutionHint();
        }

        public Hint GetEffectiveTaxRateOnExtractionInclFees()
        {
            return HintManager.Shared.GetEffectiveTaxRateOnExtractionInclFees();
        }

        public Hint GetCustomSolutionHint()
        {
            return HintManager.Shared.GetCustomSolutionHint();
        }

        public Hint GetEffectiveRatePersonalTaxCustomSolutionHint()
        {
            return HintManager.Shared.GetEffectiveRatePersonalTaxCustomSolutionHint();
        }

        public Hint GetBestTaxResultHint()
        {
            return HintManager.Shared.GetBestTaxResultHint();
        }

        public Hint GetBestNetResultHint()
        {
            return HintManager.Shared.GetBestNetResultHint();
        }

        public Hint GetBonusRouteHint()
        {
            return HintManager.Shared.GetBonusRouteHint();
        }

        public Hint GetDividendRouteHint()
        {
            return HintManager.Shared.GetDividendRouteHint();
        }

        public Hint GetInterestRouteHint()
        {
            return HintManager.Shared.GetInterestRouteHint();
        }

        public Hint GetAlphaIndexTradesRouteHint()
        {
            return HintManager.Shared.GetAlphaIndexTradesRouteHint();
        }

        public Hint GetPotentialTaxSavingCustomSolutionHint()
        {
            return HintManager.Shared.GetPotentialTaxSavingCustomSolutionHint();
        }

        public Hint GetEditDistributeAmountsHint()
        {
            return HintManager.Shared.GetEditDistributeAmountsHint();
        }

        #endregion

        #region Navigation

        public void ShowPricing()
        {
            Cancel();
            _complete(IIllustrationChangeModeResult.PanelSelected, new IllustrationMenuPanel { PanelType = IllustrationMenuPanelType.Prices });
        }

        public void ShowIllustration()
        {
            Cancel();
            _complete(IIllustrationChangeModeResult.ReturnToIllustration, null);
        }

        public void ShowDashboard()
        {
            Cancel();
            AI.ActivateApplication(AI.Applications[0]);
        }

        #endregion

        #region Entered amounts

        /// <summary>
        /// Stores the entered amounts and their freeze switches and returns the results for them.
        /// Amounts that come to more than the amount to distribute are refused with a warning, and
        /// the stored amounts are shown again. An accepted quote is not changed.
        /// </summary>
        private CustomSolution UpdateRouteProvider(CustomRouteEntry customRouteEntry)
        {
            if (RPQuotePage.QuoteNotAccepted)
            {
                var total = customRouteEntry.DividendRoute.Value + customRouteEntry.InterestRoute.Value + customRouteEntry.HedgeFundRoute.Value;
                if (total > RPQuotePage.Distribute)
                {
                    UI.ShowWarningMessage(string.Format("The amounts entered come to {0}{1:#,0}, which is more than the amount to distribute of {0}{2:#,0}. Please correct.",
                        _countryInfoPage.CurrencySymbol, total, RPQuotePage.Distribute));
                }
                else
                {
                    RPQuotePage.DividendRoute = new NumberBooleanItem(customRouteEntry.DividendRoute);
                    RPQuotePage.InterestRoute = new NumberBooleanItem(customRouteEntry.InterestRoute);
                    RPQuotePage.HedgeFundRoute = new NumberBooleanItem(customRouteEntry.HedgeFundRoute);
                    AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
                }
            }
            return CreateCustomSolution(RPQuotePage);
        }

        private CustomSolution CreateCustomSolution(IllustrationPage page)
        {
            return new CustomSolution
            {
                BonusRoute = page.BonusRouteValue,
                CustomRouteEntry = new CustomRouteEntry
                {
                    DividendRoute = new NumberBooleanItem(page.DividendRoute ?? new NumberBooleanItem()),
                    InterestRoute = new NumberBooleanItem(page.InterestRoute ?? new NumberBooleanItem()),
                    HedgeFundRoute = new NumberBooleanItem(page.HedgeFundRoute ?? new NumberBooleanItem())
                },
                Scenarios = _scenarioTitles.ToList(),
                Solution = Calculator.GetCustomSolutionStrategy().SolutionFormulas(page)
            };
        }

        #endregion

        #region Best result search

        public void BestTaxResult(Action<CustomSolution, bool> updateSolutionAction, int scenarioIndex)
        {
            StartSearch(updateSolutionAction, scenarioIndex, true);
        }

        public void BestNetResult(Action<CustomSolution, bool> updateSolutionAction, int scenarioIndex)
        {
            StartSearch(updateSolutionAction, scenarioIndex, false);
        }

        public void Cancel()
        {
            _cancelRequested = true;
        }

        /// <summary>
        /// The search runs in the background; updateSolutionAction gets the best split so far as
        /// it improves and, last, the split kept (also after Cancel) with true. A second search
        /// while one runs is ignored.
        /// </summary>
        private void StartSearch(Action<CustomSolution, bool> updateSolutionAction, int scenarioIndex, bool bestTax)
        {
            lock (_searchLock)
            {
                if (_searchRunning)
                    return;
                _searchRunning = true;
                _cancelRequested = false;
            }

            // A row outside the list (none selected gives -1) uses the first accuracy level.
            // The screen's UI is kept, as leaving the mode clears UI while the search may still run.
            var ui = UI;
            int chunks = _scenarioChunks[scenarioIndex >= 0 && scenarioIndex < _scenarioChunks.Length ? scenarioIndex : 0];

            Task.Run(() =>
            {
                try
                {
                    Search(ui, updateSolutionAction, chunks, bestTax);
                }
                catch (Exception ex)
                {
                    ui.ShowWarningMessage("The search could not be completed: " + ex.Message);
                    updateSolutionAction(CreateCustomSolution(RPQuotePage), true);
                }
                finally
                {
                    lock (_searchLock)
                    {
                        _searchRunning = false;
                    }
                }
            });
        }

        private void Search(IShowCustomSolutionModeUserInterface ui, Action<CustomSolution, bool> updateSolutionAction, int chunks, bool bestTax)
        {
            if (!RPQuotePage.QuoteIsValid)
            {
                updateSolutionAction(CreateCustomSolution(RPQuotePage), true);
                return;
            }

            // The splits are tried on a copy, so the stored quote changes only once, at the end.
            var work = new IllustrationPage(RPQuotePage, RPQuotePage.HMRCYear);
            var routes = new[] { work.DividendRoute, work.InterestRoute, work.HedgeFundRoute };
            var limits = RouteLimits(work);

            // Frozen routes keep their amounts; bonus and the other routes share the rest.
            double fixedAmount = routes.Where(r => r.Enabled).Sum(r => r.Value);
            double available = work.Distribute - fixedAmount;
            if (available < 0)
            {
                ui.ShowWarningMessage("The frozen amounts come to more than the amount to distribute. Please correct them first.");
                updateSolutionAction(CreateCustomSolution(RPQuotePage), true);
                return;
            }

            var free = Enumerable.Range(0, routes.Length).Where(i => !routes[i].Enabled && limits[i] > 0).ToArray();
            foreach (var i in Enumerable.Range(0, routes.Length).Where(i => !routes[i].Enabled))
            {
                routes[i].Value = 0;
            }

            long total = CountSplits(chunks, free.Length);
            long tried = 0;
            double bestScore = double.NegativeInfinity;
            double[] bestValues = null;
            bool improved = false;
            var strategy = Calculator.GetCustomSolutionStrategy();
            var shares = new int[free.Length];

            ui.ShowProgressMessage(string.Format("Checking {0:#,0} scenarios...", total));
            do
            {
                tried++;
                bool allowed = true;
                for (int f = 0; f < free.Length; f++)
                {
                    var route = free[f];
                    var value = Math.Round(available * shares[f] / chunks, 0);
                    // Alpha Index Trades below the minimum contribution are not offered.
                    if (value > limits[route] || (route == 2 && value > 0 && value < work.MinAlchemyCon))
                    {
                        allowed = false;
                        break;
                    }
                    routes[route].Value = value;
                }

                if (allowed)
                {
                    var solution = strategy.SolutionFormulas(work);
                    var score = bestTax ? solution.PotentialTaxSaving : solution.NetAmountRecieved;
                    if (!double.IsNaN(score) && score > bestScore)
                    {
                        bestScore = score;
                        bestValues = routes.Select(r => r.Value).ToArray();
                        improved = true;
                    }
                }

                if (tried % _progressInterval == 0)
                {
                    ui.ShowProgressMessage(string.Format("Checked {0:#,0} of {1:#,0} scenarios", tried, total));
                    if (improved)
                    {
                        updateSolutionAction(SolutionFor(work, routes, bestValues), false);
                        improved = false;
                    }
                }
            }
            while (!_cancelRequested && NextSplit(shares, chunks));

            if (bestValues != null && RPQuotePage.QuoteNotAccepted)
            {
                RPQuotePage.DividendRoute = new NumberBooleanItem { Enabled = routes[0].Enabled, Value = bestValues[0] };
                RPQuotePage.InterestRoute = new NumberBooleanItem { Enabled = routes[1].Enabled, Value = bestValues[1] };
                RPQuotePage.HedgeFundRoute = new NumberBooleanItem { Enabled = routes[2].Enabled, Value = bestValues[2] };
                AI.PageWrite(Application, RPQuotePage.Path, RPQuotePage, RPQuotePage.Summary);
            }

            ui.ShowProgressMessage(string.Format(_cancelRequested ? "Cancelled after {0:#,0} of {1:#,0} scenarios" : "Checked all {1:#,0} scenarios", tried, total));
            updateSolutionAction(CreateCustomSolution(RPQuotePage), true);
        }

        private CustomSolution SolutionFor(IllustrationPage work, NumberBooleanItem[] routes, double[] values)
        {
            var current = routes.Select(r => r.Value).ToArray();
            for (int i = 0; i < routes.Length; i++)
                routes[i].Value = values[i];
            var customSolution = CreateCustomSolution(work);
            for (int i = 0; i < routes.Length; i++)
                routes[i].Value = current[i];
            return customSolution;
        }

        /// <summary>
        /// The largest amount each route (dividend, interest, Alpha Index Trades) may take. Interest
        /// needs a director's loan and goes up to the loan times the borrowing rate; Alpha Index
        /// Trades are left out when the engine has none or the Your Solutions check removes them.
        /// </summary>
        private double[] RouteLimits(IllustrationPage page)
        {
            double interestLimit = page.DirLoan == 0 ? 0 : page.DirLoan * page.ITLoan;
            double hedgeFundLimit = 0;
            if (Calculator.SupportsHedgeFund())
            {
                var solutions = Calculator.YourSolutionsFormulas(page);
                string message;
                if (solutions.Count > 4 && !Calculator.CheckRemoveHedgeFund(page, solutions[4].ThirdPartyPersonalFees, solutions[4].LessHedgeFundTrade, out message))
                    hedgeFundLimit = double.MaxValue;
            }
            return new[] { double.MaxValue, interestLimit, hedgeFundLimit };
        }

        /// <summary>
        /// Number of ways to give up to chunks to the free routes, bonus taking the rest.
        /// </summary>
        private static long CountSplits(int chunks, int routes)
        {
            long count = 1;
            for (int i = 1; i <= routes; i++)
                count = count * (chunks + i) / i;
            return count;
        }

        /// <summary>
        /// Steps to the next split whose shares come to at most chunks, like an odometer. Returns
        /// false after the last one.
        /// </summary>
        private static bool NextSplit(int[] shares, int chunks)
        {
            for (int i = 0; i < shares.Length; i++)
            {
                shares[i]++;
                if (shares.Sum() <= chunks)
                    return true;
                shares[i] = 0;
            }
            return false;
        }

        #endregion
    }
}
