/*
 * Builds the results screen. Execute picks the original or modified project from the saved summary
 * input and calculates the default route, then derives the salary and dividend routes from it. It
 * attaches hints to each route, negates cost of sales and passes the three routes to the UI. The
 * navigation methods report a ChangeModeResult through the callback given to the constructor,
 * except ShowDashboard, which activates an application directly.
 */
using System;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using AF.Common;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.ITP.Common.ResultsMode
{
    internal class ResultModeController : CalculateTaxModeController<IResultsModeUserInterface>, IResultModeController
    {
        private readonly CountryInfoPage _countryInfo;
        private readonly ClientPage _clientPage;
        /// <summary>
        /// Read once in the constructor from the illustration page, so it holds the page's project
        /// as it was at construction.
        /// </summary>
        private readonly InternalProject _project;
        private readonly ITPIllustrationPage _illustrationPage;
        /// <summary>
        /// Callback that ends this mode; the caller decides where each ChangeModeResult leads.
        /// </summary>
        private readonly Action<ChangeModeResult> _complete;

        public ResultModeController(IApplication application,
            IApplicationInterface aI,
            ClientPage clientPage,
            CountryInfoPage countryInfo,
            ITPIllustrationPage illustrationPage,
            ITaxCalculator taxCalculator,
            Action<ChangeModeResult> complete)
            : base(application, aI, taxCalculator)
        {
            _countryInfo = countryInfo;
            _illustrationPage = illustrationPage;
            _project = _illustrationPage.Project;
            _clientPage = clientPage;
            _complete = complete;
        }

        public override void Execute()
        {
            // Uses the modified project only when the summary screen last switched to modified
            // data, so both screens show the same figures.
            var proj = _illustrationPage.SummaryInput.UseModifiedData
                ? _illustrationPage.ModifiedProject
                : _project;

            var defaultRoute = TaxCalculator.CalculateDefaultRoute(proj, _clientPage, _illustrationPage.HMRC);
            // The hint is a lambda capturing the result, so the title is read when the hint is
            // shown.
            defaultRoute.Hint = () => GetDefaultRouteHint(defaultRoute);
            // The retained profit hint is built at once, whereas the route hints are built only
            // when shown.
            defaultRoute.RetainedProfit.Hint = GetRetainedProfitHint();
            // Cost of sales is negated on every route for display; the routes are recalculated on
            // each Execute, so the sign flips only once.
            defaultRoute.CostOfSales.Value *= -1;

            // Salary and dividend routes are derived from the default route and take the salary
            // percentage from the saved summary input.
            var salaryRoute = TaxCalculator.CalculateSalaryRoute(proj,
                defaultRoute, _illustrationPage.HMRC,
                _illustrationPage.SummaryInput.SalaryPer);
            // The method group is stored as the hint, so a new Hint is built each time it is
            // requested.
            salaryRoute.Hint = GetSalaryRouteHint;
            salaryRoute.RetainedProfit.Hint = GetRetainedProfitHint();
            salaryRoute.CostOfSales.Value *= -1;

            // Takes the same default route and salary percentage as the salary route, so the two
            // columns compare like with like.
            var dividendRoute = TaxCalculator.CalculateDividendRoute(proj,
                defaultRoute, _illustrationPage.HMRC,
                _illustrationPage.SummaryInput.SalaryPer);
            dividendRoute.Hint = GetDividendRouteHint;
            dividendRoute.RetainedProfit.Hint = GetRetainedProfitHint();
            dividendRoute.CostOfSales.Value *= -1;

            // A negative amount left in the company under the dividend route adds the illegal
            // dividend hint.
            var additionalHint = dividendRoute.LeftInCompany < 0 ? Common.Application.IllegalDividendHint : null;
            // The UI receives the routes in the order default, salary, dividend, and the title
            // reads "Results - client title - illustration date".
            UI.Begin("Results - " + _clientPage.UITitle + " - " + _illustrationPage.UIIllustrationDate, _countryInfo.CurrencySymbol, new[] { defaultRoute, salaryRoute, dividendRoute }, additionalHint);

        }

        public void ShowMenu()
        {
            _complete(ChangeModeResult.Menu);
        }

        public void ShowDashboard()
        {
            // Treats the first entry in AI.Applications as the dashboard, so at least one
            // application must be registered.
            AI.ActivateApplication(AI.Applications[0]);
        }

        public void ShowDataEntry()
        {
            _complete(ChangeModeResult.DataEntry);
        }

        public void ShowSummary()
        {
            _complete(ChangeModeResult.Summary);
        }

        /// <summary>
        /// The values passed to _complete; each navigation method sends exactly one of them.
        /// </summary>
        public enum ChangeModeResult
        {
            Menu,
            DataEntry,
            Summary
        }

        /// <summary>
        /// Returns a new Hint on every call, so each route gets its own instance.
        /// </summary>
        public Hint GetRetainedProfitHint()
        {
            return new Hint("\"Retained\" Profit",
                    "\"Retained\" profit represents profit on ordinary activities before taxation, but after dividends. "
                    + "The corporation tax charge needs to be deducted to arrive at the usual definition of Retained Profit within statutory accounts.");
        }

        /// <summary>
        /// Takes the route as an argument because the default route's title comes from the
        /// calculation, unlike the fixed salary and dividend titles.
        /// </summary>
        private Hint GetDefaultRouteHint(Result defaultRoute)
        {
            return new Hint(defaultRoute.ButtonTitle,
                    "An overview of the tax liabilities for the business owner/s in the current business structure.");
        }

        private Hint GetSalaryRouteHint()
        {
            return new Hint("Salary Route",
                            "An overview of the tax liabilities for the business owner/s should the same business be operated "
                            + "through a limited company and the business owner/s take salaries that equate to their current drawings.");
        }

        private Hint GetDividendRouteHint()
        {
            return new Hint("Dividend Route",
                "An overview of the tax liabilities for the business owner/s should the same business be operated through "
                + "a limited company and the business owner/s take a combination of salary/ies (up to the amount of unused "
                + "personal allowance) and dividends that equate to their current drawings.");
        }
    }
}
