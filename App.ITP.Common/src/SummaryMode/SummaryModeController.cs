/*
 * Drives the summary screen, which compares four routes side by side: default, salary, dividend
 * and an adjusted "your route". Execute runs Update and hands the result to the UI. Update turns
 * the user's inputs into a modified working copy of the project, splits the required income
 * between dividend and salary by the slider percentage, and asks the tax calculator for every
 * route. The zero-in-company buttons search for the required income that leaves nothing in the
 * company for one column, recalculating through ModifyDrawings at each step. A one-slot semaphore
 * keeps Update and that search from overlapping, and each navigation method saves the page before
 * leaving.
 */
using System;
using System.Threading;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using AF.Common;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.Pages;

namespace App.ITP.Common.SummaryMode
{
    internal class SummaryModeController : CalculateTaxModeController<ISummaryModeUserInterface>, ISummaryModeController
    {
        private readonly CountryInfoPage _countryInfoPage;
        /// <summary>
        /// Last computed summary. Update, ModifyDrawings and the search loops all read and
        /// overwrite it, and a read-only page keeps returning it unchanged.
        /// </summary>
        private Summary _summary;
        private readonly InternalProject _project;
        /// <summary>
        /// Working copy that Update and ModifyDrawings adjust for modified profit and required
        /// income; _project itself is not written in this class.
        /// </summary>
        private InternalProject _modifiedProject;
        private readonly ClientPage _clientPage;
        private readonly ITPIllustrationPage _illustrationPage;
        private SummaryInput _input;
        /// <summary>
        /// Set only by Update, so GetDefaultRouteHint needs Update to have run first.
        /// </summary>
        private Result _defaultRoute;
        private readonly Action<ChangeModeResult> _complete;
        /// <summary>
        /// One-slot semaphore serialising Update and ZeroInCompany. It is not re-entrant, so code
        /// holding it must release it before calling Update.
        /// </summary>
        private readonly Semaphore _updateSemaphore;

        public SummaryModeController(
            IApplication application,
            IApplicationInterface aI,
            CountryInfoPage countryInfo,
            ClientPage clientPage,
            ITPIllustrationPage illustrationPage,
            SummaryInput input,
            ITaxCalculator taxCalculator,
            Action<ChangeModeResult> complete)
            : base(application, aI, taxCalculator)
        {
            _updateSemaphore = new Semaphore(1, 1);
            _complete = complete;
            _countryInfoPage = countryInfo;
            _clientPage = clientPage;
            _illustrationPage = illustrationPage;
            _project = _illustrationPage.Project;
            _input = input;

            // A slider still at its default, or an input flagged for recalculation, makes the page
            // work out the best adjusted route first. The controller then adopts the page's
            // refreshed input and clears the flag.
            if (_input.SliderValue == SummaryInput.SliderDefaultValue || _input.NeedToRecalculateYourRoute)
            {
                _illustrationPage.CalculateBestAdjustedRoute(TaxCalculator, _clientPage);
                _input = _illustrationPage.SummaryInput;
                _input.NeedToRecalculateYourRoute = false;
            }

            // A copy, so later what-if changes are made on _modifiedProject while _project stays
            // as loaded.
            _modifiedProject = _project.Copy();
        }

        public override void Execute()
        {
            _summary = Update(ref _input);
            // A negative amount left in the company under the dividend route adds the
            // illegal-dividend hint to the opening screen.
            var additionalHint = _summary.LeftInCompany.DividendValue < 0 ? Common.Application.IllegalDividendHint : null;
            UI.Begin("Summary - " + _clientPage.UITitle + " - " + _illustrationPage.UIIllustrationDate,
                _countryInfoPage.CurrencySymbol,
                _summary,
                new SummaryInput(_input),
                !_illustrationPage.ReadOnly, additionalHint);
        }

        /// <summary>
        /// Recomputes every route from the given inputs and returns the new summary. Input is
        /// passed by ref because Enabled, the filled-in profit and income, and the split values are
        /// written back to the caller's variable.
        /// </summary>
        public Summary Update(ref SummaryInput input)
        {
            input.Enabled = !_illustrationPage.ReadOnly;
            // Once a read-only page has a summary, later calls return it without recalculating.
            if (_illustrationPage.ReadOnly && _summary != null)
                return _summary;

            // WaitOne without a timeout blocks until the slot is free, so this body never runs
            // alongside the zero-in-company search.
            if (_updateSemaphore.WaitOne())
            {
                int newRequiredIncome;
                if (input.UseModifiedData)
                {
                    // Zero is treated as "not entered", so the project's net profit and the
                    // partners' total required income become the starting values.
                    if (input.TaxableProfit == 0)
                        input.TaxableProfit += _project.NetProfit;
                    if (input.RequiredIncome == 0)
                        input.RequiredIncome += _project.PartnersTotalRequiredIncome;

                    // Adds the gap between TaxableProfit and the project's Turn - Ohds - COS to
                    // Turn. For example, Turn 100000, Ohds 20000 and COS 30000 give 50000, so a
                    // TaxableProfit of 60000 sets Turn to 110000.
                    _modifiedProject.Turn = _project.Turn + input.TaxableProfit - (_project.Turn - _project.Ohds - _project.COS);
                    _modifiedProject = ITPIllustrationPage.RaisePartnersRequiredIncome(input.RequiredIncome, _project, _modifiedProject);
                    newRequiredIncome = input.RequiredIncome;

                    // The page receives the working copy before the routes below are computed from
                    // its SelectedProject.
                    _illustrationPage.ModifiedProject = _modifiedProject;
                }
                else
                {
                    newRequiredIncome = _project.PartnersTotalRequiredIncome;
                }

                // SliderValue is the dividend percentage of required income, and the remainder
                // goes to salary, each rounded half away from zero. For example, 40000 at 25 gives
                // 10000 dividend and 30000 salary.
                input.DividendValue = (int)Math.Round(newRequiredIncome * (input.SliderValue / 100f), MidpointRounding.AwayFromZero);
                input.SalaryValue = (int)Math.Round(newRequiredIncome * (1 - (input.SliderValue / 100f)), MidpointRounding.AwayFromZero);
                _input = new SummaryInput(input);
                _illustrationPage.SummaryInput = _input;


                var selProject = _illustrationPage.SelectedProject;
                // All four routes share this default route and the same SalaryPer, but the
                // summary's headline profit and income come from the unmodified project.
                _defaultRoute = TaxCalculator.CalculateDefaultRoute(selProject, _clientPage, _illustrationPage.HMRC);
                var salaryRoute = TaxCalculator.CalculateSalaryRoute(selProject, _defaultRoute, _illustrationPage.HMRC, _input.SalaryPer);
                var dividendRoute = TaxCalculator.CalculateDividendRoute(selProject, _defaultRoute, _illustrationPage.HMRC, _input.SalaryPer);
                var adjustedRoute = TaxCalculator.CalculateAdjustedRoute(selProject, _defaultRoute, _illustrationPage.HMRC, _input.SalaryPer);

                // Passes true as the final flag, whereas ModifyDrawings passes false.
                _summary = new Summary(_countryInfoPage.CurrencySymbol, _project.NetProfit, _project.PartnersTotalRequiredIncome,
                    _defaultRoute, salaryRoute, dividendRoute, adjustedRoute, true);

                // Released only on this path; the read-only early return above never took the
                // slot.
                _updateSemaphore.Release();
            }

            return _summary;
        }

        /// <summary>
        /// The three buttons pick a column of the left-in-company row for ZeroInCompany: 0 salary,
        /// 1 dividend, 2 your route.
        /// </summary>
        public void SalaryZeroInCompanyButton()
        {
            ZeroInCompany(0);
        }

        public void DividendRouteZeroInCompanyButton()
        {
            ZeroInCompany(1);
        }

        public void YourRouteZeroInCompanyButton()
        {
            ZeroInCompany(2);
        }

        public Hint GetIllegalDividendHint()
        {
            return Common.Application.IllegalDividendHint;
        }

        public Hint GetDefaultRouteHint()
        {
            // The button title comes from _defaultRoute, which only Update sets.
            return new Hint(_defaultRoute.ButtonTitle, "A summary of the main tax liabilities for the business owner/s in the current business structure.");
        }

        public Hint GetSalaryRouteHint()
        {
            return new Hint("Salary", "A summary of the main tax liabilities for the business owner/s operating through a limited company and drawing a salary.");
        }

        public Hint GetDividendRouteHint()
        {
            return new Hint("Dividend", "A summary of the main tax liabilities for the business owner/s operating through a limited company and drawing a combination of salary and dividend.");
        }

        public Hint GetYourRouteRouteHint()
        {
            return new Hint("Your Route", "A summary of the main tax liabilities for the business owner/s operating through a limited company and drawing a selected combination of salary and dividend and taking into account possible changes to the profits and required income.");
        }

        public Hint GetZeroInCoHint()
        {
            return new Hint("Full Extraction", "Press the button and the software will recalculate the figures to leave zero pounds in the company and effectively maximize the amount of money in the individual’s hands.");
        }

        public Hint GetModifiedDataHint()
        {
            return new Hint("Modified data", "You can change the level of taxable profit up and down, or the amount of required income up or down and the software will recalculate the figures for all columns. Hence in an instant the impact of the changes can be seen and very powerful “what if” discussions can take place.");
        }

        public Hint GetAdjustSliderBarHint()
        {
            return new Hint("Adjust slider bar to modify ratios", "You can change the combination levels of salary and dividend and the software will recalculate the figures for “Your Route” column. Hence in an instant the impact of the changes can be seen and very powerful “what if” discussions can take place.");
        }

        /// <summary>
        /// Every navigation method saves the page before leaving the mode.
        /// </summary>
        public void ShowMenu()
        {
            SavePage();
            _complete(ChangeModeResult.Menu);
        }

        public void ShowDashboard()
        {
            SavePage();
            // Activates the first entry of AI.Applications instead of completing with a mode
            // result.
            AI.ActivateApplication(AI.Applications[0]);
        }

        public void ShowDataEntry()
        {
            SavePage();
            _complete(ChangeModeResult.DataEntry);
        }

        public void ShowPricing()
        {
            SavePage();
            _complete(ChangeModeResult.Pricing);
        }

        /// <summary>
        /// Walks the chosen left-in-company column toward zero in steps of changevalue. A positive
        /// balance raises required income until the column reaches zero or below, and anything else
        /// lowers it until the column reaches zero or above. The do-while always takes at least one
        /// step, so a column already at zero still moves one step down. Each step replaces
        /// _summary, which the loop condition reads again. An index outside 0 to 2 does nothing.
        /// </summary>
        private void CalculateModifyDrawings(int changevalue, int index)
        {

            switch (index)
            {
                case 0:
                    if (_summary.LeftInCompany.SalaryValue > 0)
                    {
                        do
                        {
                            ModifyDrawings(changevalue);
                        }
                        while (_summary.LeftInCompany.SalaryValue > 0);
                    }
                    else
                    {
                        do
                        {
                            ModifyDrawings(changevalue * -1);
                        }
                        while (_summary.LeftInCompany.SalaryValue < 0);
                    }
                    break;

                case 1:
                    if (_summary.LeftInCompany.DividendValue > 0)
                    {
                        do
                        {
                            ModifyDrawings(changevalue);
                        }
                        while (_summary.LeftInCompany.DividendValue > 0);
                    }
                    else
                    {
                        do
                        {
                            ModifyDrawings(changevalue * -1);
                        }
                        while (_summary.LeftInCompany.DividendValue < 0);
                    }
                    break;

                case 2:
                    if (_summary.LeftInCompany.YourRouteValue > 0)
                    {
                        do
                        {
                            ModifyDrawings(changevalue);
                        }
                        while (_summary.LeftInCompany.YourRouteValue > 0);
                    }
                    else
                    {
                        do
                        {
                            ModifyDrawings(changevalue * -1);
                        }
                        while (_summary.LeftInCompany.YourRouteValue < 0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies one search step: it shifts required income, rebuilds the working copy,
        /// recomputes all four routes into a fresh _summary, and pushes that summary to the UI. It
        /// leaves _defaultRoute and the page's input untouched.
        /// </summary>
        private void ModifyDrawings(int changeValue)
        {
            _input.RequiredIncome += changeValue;
            _modifiedProject = ITPIllustrationPage.RaisePartnersRequiredIncome(_input.RequiredIncome, _project, _modifiedProject);
            // ZeroInCompany sets UseModifiedData before searching, so the working copy is what
            // gets calculated during the search.
            var proj = _input.UseModifiedData ? _modifiedProject : _project;
            var defaultRoute = TaxCalculator.CalculateDefaultRoute(proj, _clientPage, _illustrationPage.HMRC);
            var salaryRoute = TaxCalculator.CalculateSalaryRoute(proj, defaultRoute, _illustrationPage.HMRC, _input.SalaryPer);
            var dividendRoute = TaxCalculator.CalculateDividendRoute(proj, defaultRoute, _illustrationPage.HMRC, _input.SalaryPer);
            var adjustedRoute = TaxCalculator.CalculateAdjustedRoute(proj, defaultRoute, _illustrationPage.HMRC, _input.SalaryPer);

            _summary = new Summary(_countryInfoPage.CurrencySymbol, _project.NetProfit, _project.PartnersTotalRequiredIncome,
                defaultRoute, salaryRoute, dividendRoute, adjustedRoute, false);

            UI.Update(_summary, new SummaryInput(_input));
        }

        private void ZeroInCompany(int index)
        {
            // With no net profit the buttons do nothing.
            if (_project.NetProfit == 0)
                return;

            if (_updateSemaphore.WaitOne())
            {
                // Without modified data, the search takes the project's own net profit as the
                // taxable profit.
                if (!_input.UseModifiedData)
                    _input.TaxableProfit = _project.NetProfit;

                _modifiedProject.Turn = _project.Turn + _input.TaxableProfit - (_project.Turn - _project.Ohds - _project.COS);

                // The search starts from zero required income and builds up from there.
                _input.RequiredIncome = 0;
                _input.UseModifiedData = true;

                // Steps shrink from 5000 down to 1. Each pass stops once the column crosses zero,
                // and the next, smaller pass walks back the other way, narrowing in on the income
                // that leaves the column at or just past zero. For example, a balance crossed
                // after three 5000 steps is then stepped back in 2500s until it crosses again.
                CalculateModifyDrawings(5000, index);
                CalculateModifyDrawings(2500, index);
                CalculateModifyDrawings(1000, index);
                CalculateModifyDrawings(500, index);
                CalculateModifyDrawings(250, index);
                CalculateModifyDrawings(100, index);
                CalculateModifyDrawings(10, index);
                CalculateModifyDrawings(1, index);
                // Released before the Update call below, which takes the same slot and would
                // otherwise block for good.
                _updateSemaphore.Release();
            }

            // Update recomputes with the income the search found, stores it in _input and on the
            // page, and the UI gets the final figures.
            UI.Update(Update(ref _input), new SummaryInput(_input));
        }

        private void SavePage()
        {
            // Writes the illustration page and its summary to the page's path.
            AI.PageWrite(Application, _illustrationPage.Path, _illustrationPage, _illustrationPage.Summary);
        }

        /// <summary>
        /// Values handed to the completion callback to choose the next mode.
        /// </summary>
        public enum ChangeModeResult
        {
            Menu,
            DataEntry,
            Pricing
        }
    }
}
