/*
 * Builds the options menu for two settings: division-wide settings, and a single illustration
 * page. It then turns the edited menu rows back into QuoteOptions, HMRCYear and bank-details
 * objects. Each constructor stores its sources and calls LoadPages, which makes one row per
 * setting and then calls GeneratePages to arrange the rows into menu items published through
 * Groups. Whether _page is null decides the setting: division level adds accountant details and
 * copy/reset buttons and locks the HMRC rows except the year, while page level adds report and
 * workings buttons and enables rows only while the quote is not accepted. The Cal methods read the
 * rows' current values and build new model objects, reversing the percent scaling applied on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.Common;
using AF.Common;
using Lib.Common.Externals;
using Lib.Common.OptionsTool;
using Lib.Common.OptionsTool.Items;
using Lib.Common.Pages;
using App.RP.Common.Internal;
using App.RP.Common.Pages;
using App.RP.Common.Externals;

namespace App.RP.Common.Internals
{
    /// <summary>
    /// The rows built here are both the menu shown to the user and the edit state itself; the Cal
    /// methods read the edited values straight back out of these same row objects, so they must be
    /// the instances placed in Groups.
    /// </summary>
    internal class Options
    {
        // HMRC

        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> SmallCoMin { get; set; }
        /// <summary>
        /// Each numeric row holds the value as displayed: a rate is shown multiplied by 100 with a
        /// "%" suffix, and any other amount keeps its size with the currency as suffix. The Cal
        /// methods use that suffix to undo the scaling.
        /// </summary>
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> SmallCoMax { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> SmallCoValue { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> SmallCoStd { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> SmallCoPrem { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> BigCoMin { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> BigCoMax { get; set; }
        /// <summary>
        /// Price ceiling for the advanced service only; it sits in the large company pricing menu
        /// next to BigCoMax.
        /// </summary>
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> Preplusmax { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> BigCoPrem { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> BigCoPremPlus { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> BigCoAdd { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> AlchemyCo { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> AlchemyCoFin { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> AlchemyInd { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> MinAlchemyCon { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> PerContractVal { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITPA { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITHighBand { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITAddBand { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> AllAdd { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITBasic { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITHigher { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITAdd { get; set; }
        /// <summary>
        /// DivAll and BRDivs stay null unless the loaded tax year is one of the two years LoadPages
        /// tests for, so any reader must check for null first.
        /// </summary>
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> DivAll { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> BRDivs { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> CTDivs { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ARDivs { get; set; }
        /// <summary>
        /// Built and read back like the other HMRC rows, but GeneratePages places it in no menu
        /// group.
        /// </summary>
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITCumHR { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ITLoan { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> CTSmall { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> CTFull { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> CTProfitSmall { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> CTProfitBig { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> CTMargFrac { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> CTCredit { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> MRTaxRate { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> EESprimary { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> EESupper { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> EEShigher { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> EESrate { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ERSlower { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> ERSrate { get; set; }
        internal Lib.Common.OptionsTool.GenericLabelRow<double, string> VAT { get; set; }
        /// <summary>
        /// One option per tax year string in the global info page. The index of the selected option
        /// is written back as DefaultTaxYearIndex.
        /// </summary>
        internal Lib.Common.OptionsTool.SelectRow TaxYear { get; set; }

        // Everything

        private Lib.Common.OptionsTool.GenericLabelRow<bool, string, string> _lbPaymentType;
        /// <summary>
        /// Each template row carries a document id taken from _quoteOptions; CalQuoteOptions copies
        /// every id back from the row, so a template changed through a row ends up in the returned
        /// options.
        /// </summary>
        private Lib.Common.OptionsTool.LabelRow _lbFPALargeDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbFPASmallDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPAdvancedDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPPremiumPlusDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPPremiumDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPPremiumSmallDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPStandardDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPValueDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPShowWorkingsDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbRPYourResultsDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbAlphaIndexFirstDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbAlphaIndexSecondDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbAlphaIndexThirdDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbBonusFirstDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbBonusSecondDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbBonusThirdDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbDividendFirstDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbDividendSecondDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbDividendThirdDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbInterestFirstDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbInterestSecondDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbInterestThirdDocumentID;
        /// <summary>
        /// These two template rows are shown under the Payment Type menu rather than under Edit
        /// Templates.
        /// </summary>
        private Lib.Common.OptionsTool.LabelRow _lbDirectDebitDocumentID;
        private Lib.Common.OptionsTool.LabelRow _lbStandingOrderDocumentID;

        // Bank

        private Lib.Common.OptionsTool.GenericLabelRow<string> _lbBankName;
        /// <summary>
        /// Bank rows are filled from the company settings page and are editable only at division
        /// level; CalBankDetails returns their current strings.
        /// </summary>
        private Lib.Common.OptionsTool.GenericLabelRow<string> _lbBankAddress;
        private Lib.Common.OptionsTool.GenericLabelRow<string> _lbBankAccountName;
        private Lib.Common.OptionsTool.GenericLabelRow<string> _lbBankSortCode;
        private Lib.Common.OptionsTool.GenericLabelRow<string> _lbBankAccountNumber;

        // Other

        private OptionalExtrasMenuItem _pageOptionalExtras;

        // Internal

        public Lib.Common.OptionsTool.LHSGroup[] Groups { get; internal set; }

        // Internal

        private string _currency;
        /// <summary>
        /// Source for pricing rows, template ids, payment type, default tax year and optional
        /// extras. Nothing here writes to it; CalQuoteOptions returns a new object instead.
        /// </summary>
        private QuoteOptions _quoteOptions;
        /// <summary>
        /// Source for all HMRC rows: the division's default year in the first constructor, the
        /// page's own year in the second.
        /// </summary>
        private HMRCYear _hmrcYear;
        private RPGlobalInfoPage _globalInfoPage;
        private CompanySettingsPage _companySettingsPage;
        private bool _canEditCompanyOptions;
        /// <summary>
        /// The three actions are set only by the division-level constructor and are wired to
        /// buttons only when IsDivisionLevel holds, so at page level they stay null without being
        /// called.
        /// </summary>
        private Action _actionCopyCompanyToDivision;
        private Action _actionCopyDivisionToCompany;
        private Action _actionResetCompany;
        /// <summary>
        /// The report and guidance callbacks are set only by the page-level constructor and used
        /// only by the page-level document menus.
        /// </summary>
        private Func<string, string> _yourSolutionsReport;
        private Func<string, string> _customSolutionReport;
        private Func<string, string> _softwareGuidance;
        /// <summary>
        /// Called with 0 to 3, one index per detailed-working button.
        /// </summary>
        private Func<int, string> _detailedWorking;
        /// <summary>
        /// Copied into Enabled on every row made by CreateLabelRow and on the template and payment
        /// rows.
        /// </summary>
        private bool _editable;
        /// <summary>
        /// Null at division level; IsDivisionLevel is defined entirely by this field.
        /// </summary>
        private IllustrationPage _page;
        /// <summary>
        /// Set only by the division-level constructor; read only through AccountantDetails, which
        /// is called only at division level.
        /// </summary>
        private IApplicationInterface _aI;

        // Defaults

        internal Options(IApplicationInterface AI, RPGlobalInfoPage globalInfoPage, CompanySettingsPage companySettingsPage, HMRCPage hmrcPage, RPDivisionSettingsPage divisionSettingPage, string currency, bool canEditCompanyOptions, Action actionCopyCompanyToDivision, Action actionCopyDivisionToCompany, Action actionResetCompany)
        {
            // Division-level constructor: _page is left null, so IsDivisionLevel is true for
            // everything built afterwards.
            _aI = AI;
            // Every row starts editable here; GeneratePages then disables the HMRC rows apart from
            // the tax year.
            _editable = true;

            _globalInfoPage = globalInfoPage;
            _companySettingsPage = companySettingsPage;
            _currency = currency;
            _quoteOptions = divisionSettingPage.QuoteOptions;
            // DefaultTaxYearIndex must be a valid index into HMRCYears, or construction fails
            // before any row exists.
            _hmrcYear = hmrcPage.HMRCYears[_quoteOptions.DefaultTaxYearIndex];
            _canEditCompanyOptions = canEditCompanyOptions;

            _actionCopyCompanyToDivision = actionCopyCompanyToDivision;
            _actionCopyDivisionToCompany = actionCopyDivisionToCompany;
            _actionResetCompany = actionResetCompany;

            // LoadPages reads every field assigned above, so it has to be the last step.
            LoadPages();
        }

        /// <summary>
        /// Page-level constructor: _aI and the copy/reset actions remain null, which the
        /// division-only menus would need but never get built here.
        /// </summary>
        internal Options(RPGlobalInfoPage globalInfoPage, CompanySettingsPage companySettingsPage, IllustrationPage page, string currency, Func<string, string> yourSolutionsReport, Func<string, string> customSolutionReport, Func<string, string> softwareGuidance, Func<int, string> detailedWorking)
        {
            // Setting _page first matters, since the next lines read from it and IsDivisionLevel
            // becomes false.
            _page = page;

            _globalInfoPage = globalInfoPage;
            _companySettingsPage = companySettingsPage;
            _currency = currency;
            // QuoteOptions and HMRCYear come from the page itself, not from division settings.
            _quoteOptions = _page.QuoteOptions;
            _hmrcYear = _page.HMRCYear;
            // Rows on an accepted quote are built disabled, so the page is read-only.
            _editable = _page.QuoteNotAccepted;
            _yourSolutionsReport = yourSolutionsReport;
            _customSolutionReport = customSolutionReport;
            _softwareGuidance = softwareGuidance;
            _detailedWorking = detailedWorking;

            // Builds the rows and menu from the fields set above.
            LoadPages();
        }

        // Logic

        private void LoadPages()
        {
            // Makes one select option per tax year string and marks the one whose index equals
            // DefaultTaxYearIndex. For example, with three years and index 1, only the second
            // option is selected; an index outside 0 to Length-1 leaves none selected.
            Lib.Common.OptionsTool.SelectRowOption[] taxYears = new Lib.Common.OptionsTool.SelectRowOption[_globalInfoPage.TaxYears.Length];
            for (int i = 0; i < _globalInfoPage.TaxYears.Length; i++)
            {
                string localCurrent = _globalInfoPage.TaxYears[i];
                Lib.Common.OptionsTool.SelectRowOption option = new Lib.Common.OptionsTool.SelectRowOption(localCurrent, i == _quoteOptions.DefaultTaxYearIndex);
                taxYears[i] = option;
            }

            // HMRC
            TaxYear = new Lib.Common.OptionsTool.SelectRow("Year", taxYears) { Enabled = IsDivisionLevel };
            // The third argument of CreateLabelRow marks rates, which are shown as percentages;
            // bands, allowances and limits stay as currency amounts.
            VAT = CreateLabelRow("VAT rate", _hmrcYear.VAT, true);
            ITPA = CreateLabelRow("Personal allowance", _hmrcYear.ITPA, false);
            ITHighBand = CreateLabelRow("Higher rate tax band", _hmrcYear.ITHighBand, false);
            ITAddBand = CreateLabelRow("Additional rate tax band", _hmrcYear.ITAddBand, false);
            AllAdd = CreateLabelRow("Allowance adjustment limit", _hmrcYear.AllAdd, false);
            ITBasic = CreateLabelRow("Basic rate of tax", _hmrcYear.ITBasic, true);
            ITHigher = CreateLabelRow("Higher rate of tax", _hmrcYear.ITHigher, true);
            ITAdd = CreateLabelRow("Additional rate of tax", _hmrcYear.ITAdd, true);

            // The dividend allowance and basic-rate dividend rows exist only when _hmrcYear.Year
            // exactly matches one of the two listed strings.
            if (new string[] { "2016-17", "2017-18" }.Contains(_hmrcYear.Year))
            {
                DivAll = CreateLabelRow("Dividend allowance", _hmrcYear.DivAll, false);
                BRDivs = CreateLabelRow("Basic rate tax on dividends", _hmrcYear.BRDivs, true);
            }
            else
            {
                // For any other year both stay null; GeneratePages and CalHMRCYear test for null
                // to leave them out.
                DivAll = null;
                BRDivs = null;
            }

            CTDivs = CreateLabelRow("Higher rate tax on dividends", _hmrcYear.CTDivs, true);
            ARDivs = CreateLabelRow("Additional rate tax on dividends", _hmrcYear.ARDivs, true);
            // This row is never added to a menu group, so unless other code changes it,
            // CalHMRCYear returns the value it was loaded with.
            ITCumHR = CreateLabelRow("Cumulative tax to higher rate", _hmrcYear.ITCumHR, false);
            ITLoan = CreateLabelRow("Charge on interest free loan accounts", _hmrcYear.ITLoan, true);
            CTSmall = CreateLabelRow("Small companies rate", _hmrcYear.CTSmall, true);
            CTFull = CreateLabelRow("Full rate", _hmrcYear.CTFull, true);
            CTProfitSmall = CreateLabelRow("Profit limit", _hmrcYear.CTProfitSmall, false);
            CTProfitBig = CreateLabelRow("Marginal relieft to", _hmrcYear.CTProfitBig, false);
            CTMargFrac = CreateLabelRow("Small companies fraction", _hmrcYear.CTMargFrac, true);
            CTCredit = CreateLabelRow("Tax credit on dividends", _hmrcYear.CTCredit, true);
            MRTaxRate = CreateLabelRow("Tax rate for marginal band", _hmrcYear.MRTaxRate, true);
            EESprimary = CreateLabelRow("Class 1 EES primary threshold", _hmrcYear.EESprimary, false);
            EESupper = CreateLabelRow("Class 1 EES upper earnings", _hmrcYear.EESupper, false);
            EEShigher = CreateLabelRow("Class 1 EES higher rate", _hmrcYear.EEShigher, true);
            EESrate = CreateLabelRow("Class 1 EES rate", _hmrcYear.EESrate, true);
            ERSlower = CreateLabelRow("Class 1 ERS lower earnings", _hmrcYear.ERSlower, false);
            ERSrate = CreateLabelRow("Class 1 ERS rate", _hmrcYear.ERSrate, true);
           
            // Web Pages
            SmallCoMin = CreateLabelRow("Minimum price", _quoteOptions.SmallCoMin, false);
            // Small company pricing: minimum and maximum are currency amounts, while the three
            // rates are scaled, so a stored 0.15 shows as 15 with "%".
            SmallCoMin = CreateLabelRow("Minimum price", _quoteOptions.SmallCoMin, false);
            SmallCoMax = CreateLabelRow("Maximum price", _quoteOptions.SmallCoMax, false);
            SmallCoValue = CreateLabelRow("Value rate", _quoteOptions.SmallCoValue, true);
            SmallCoStd = CreateLabelRow("Standard rate", _quoteOptions.SmallCoStd, true);
            SmallCoPrem = CreateLabelRow("Premium rate", _quoteOptions.SmallCoPrem, true);

            // Large company pricing follows the same split: price limits in currency, service
            // rates in percent.
            BigCoMin = CreateLabelRow("Minimum price", _quoteOptions.BigCoMin, false);
            BigCoMax = CreateLabelRow("Maximum price (exl. advanced)", _quoteOptions.BigCoMax, false);
            Preplusmax = CreateLabelRow("Maximum price (advanced only)", _quoteOptions.Preplusmax, false);
            BigCoPrem = CreateLabelRow("Premium rate", _quoteOptions.BigCoPrem, true);
            BigCoPremPlus = CreateLabelRow("Premium plus rate", _quoteOptions.BigCoPremPlus, true);
            BigCoAdd = CreateLabelRow("Advanced rate", _quoteOptions.BigCoAdd, true);

            // Alpha index settings mix both kinds: the minimum contribution is a currency amount
            // and the other four are percentages.
            AlchemyCo = CreateLabelRow("Company cost", _quoteOptions.AlchemyCo, true);
            AlchemyCoFin = CreateLabelRow("Cost of finance", _quoteOptions.AlchemyCoFin, true);
            AlchemyInd = CreateLabelRow("Individual fees", _quoteOptions.AlchemyInd, true);
            MinAlchemyCon = CreateLabelRow("Minimum contribution", _quoteOptions.MinAlchemyCon, false);
            PerContractVal = CreateLabelRow("Percent of contract value", _quoteOptions.PerContractVal, true);

            // Template rows take their Enabled state from _editable, like the numeric rows.
            _lbFPALargeDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "FPA Large Company Template", AssociatedDocumentID = _quoteOptions.FPALargeDocumentID, Enabled = _editable };
            _lbFPASmallDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "FPA Small Company Template", AssociatedDocumentID = _quoteOptions.FPASmallDocumentID, Enabled = _editable };
            _lbRPAdvancedDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Advanced Service Sheet Template", AssociatedDocumentID = _quoteOptions.RPAdvancedDocumentID, Enabled = _editable };
            _lbRPPremiumPlusDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Premium Plus Service Sheet Template", AssociatedDocumentID = _quoteOptions.RPPremiumPlusDocumentID, Enabled = _editable };
            _lbRPPremiumDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Premium Service Sheet Template", AssociatedDocumentID = _quoteOptions.RPPremiumDocumentID, Enabled = _editable };
            _lbRPPremiumSmallDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Premium Service Sheet - Small Company Template", AssociatedDocumentID = _quoteOptions.RPPremiumSmallDocumentID, Enabled = _editable };
            _lbRPStandardDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Standard Service Sheet Template", AssociatedDocumentID = _quoteOptions.RPStandardDocumentID, Enabled = _editable };
            _lbRPValueDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Value Service Sheet Template", AssociatedDocumentID = _quoteOptions.RPValueDocumentID, Enabled = _editable };
            _lbRPShowWorkingsDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Available Solutions Report Template", AssociatedDocumentID = _quoteOptions.RPShowWorkingsDocumentID, Enabled = _editable };
            _lbRPYourResultsDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Personalised Solution Report Template", AssociatedDocumentID = _quoteOptions.RPYourResultsDocumentID, Enabled = _editable };
            _lbAlphaIndexFirstDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - AlphaIndex First Template", AssociatedDocumentID = _quoteOptions.AlphaIndexFirstDocumentID, Enabled = _editable };
            _lbAlphaIndexSecondDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - AlphaIndex Second Template", AssociatedDocumentID = _quoteOptions.AlphaIndexSecondDocumentID, Enabled = _editable };
            _lbAlphaIndexThirdDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - AlphaIndex Third Template", AssociatedDocumentID = _quoteOptions.AlphaIndexThirdDocumentID, Enabled = _editable };
            _lbBonusFirstDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Bonus First Template", AssociatedDocumentID = _quoteOptions.BonusFirstDocumentID, Enabled = _editable };
            _lbBonusSecondDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Bonus Second Template", AssociatedDocumentID = _quoteOptions.BonusSecondDocumentID, Enabled = _editable };
            _lbBonusThirdDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Bonus Third Template", AssociatedDocumentID = _quoteOptions.BonusThirdDocumentID, Enabled = _editable };
            _lbDividendFirstDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Dividend First Template", AssociatedDocumentID = _quoteOptions.DividendFirstDocumentID, Enabled = _editable };
            _lbDividendSecondDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Dividend Second Template", AssociatedDocumentID = _quoteOptions.DividendSecondDocumentID, Enabled = _editable };
            _lbDividendThirdDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Dividend Third Template", AssociatedDocumentID = _quoteOptions.DividendThirdDocumentID, Enabled = _editable };
            _lbInterestFirstDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Interest First Template", AssociatedDocumentID = _quoteOptions.InterestFirstDocumentID, Enabled = _editable };
            _lbInterestSecondDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Interest Second Template", AssociatedDocumentID = _quoteOptions.InterestSecondDocumentID, Enabled = _editable };
            _lbInterestThirdDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Working - Interest Third Template", AssociatedDocumentID = _quoteOptions.InterestThirdDocumentID, Enabled = _editable }; 
            // The flag is true only when PaymentType is DirectDebit, so any other value loads as
            // false. The two strings label the two choices. CalQuoteOptions maps true back to
            // DirectDebit and false to StandingOrder.
            _lbPaymentType = new Lib.Common.OptionsTool.GenericLabelRow<bool, string, string>("Payment Type", _quoteOptions.PaymentType == PaymentTypeId.DirectDebit, "Standing Order", "Direct Debit") { Enabled = _editable };
            _lbDirectDebitDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Direct Debit Template", AssociatedDocumentID = _quoteOptions.DirectDebitDocumentID, Enabled = _editable };
            _lbStandingOrderDocumentID = new Lib.Common.OptionsTool.LabelRow { Label = "Standing Order Template", AssociatedDocumentID = _quoteOptions.StandingOrderDocumentID, Enabled = _editable };
            
            // Bank rows use the division-level flag, not _editable, so they stay read-only on any
            // page even while its quote is not accepted.
            bool bankEditable = IsDivisionLevel;
            // The flag is passed in the third argument; AccountantDetails passes false in the same
            // position.
            _lbBankName = new Lib.Common.OptionsTool.GenericLabelRow<string>("Bank Name", _companySettingsPage.BankName, bankEditable, false);
            _lbBankAddress = new Lib.Common.OptionsTool.GenericLabelRow<string>("Bank Address", _companySettingsPage.BankAddress, bankEditable, false);
            _lbBankAccountName = new Lib.Common.OptionsTool.GenericLabelRow<string>("Account Name", _companySettingsPage.BankAccountName, bankEditable, false);
            _lbBankSortCode = new Lib.Common.OptionsTool.GenericLabelRow<string>("Sort Code", _companySettingsPage.BankSortCode, bankEditable, false);
            _lbBankAccountNumber = new Lib.Common.OptionsTool.GenericLabelRow<string>("Account Number", _companySettingsPage.BankAccountNumber, bankEditable, false);

            // GeneratePages refers to the row fields directly, so every row must exist before it
            // runs.
            GeneratePages();
        }

        /// <summary>
        /// True only for the division-level constructor. It chooses which menus are built and which
        /// rows can be edited.
        /// </summary>
        private bool IsDivisionLevel
        {
            get
            {
                return _page == null;
            }
        }

        /// <summary>
        /// Scales rates for display and picks the suffix that the Cal methods later test. For
        /// example, 0.2 with isPercent becomes 20 with "%", and 12570 without it stays 12570 with
        /// the currency string.
        /// </summary>
        private Lib.Common.OptionsTool.GenericLabelRow<double, string> CreateLabelRow(string label, double value, bool isPercent)
        {
            // Enabled comes from _editable at creation, so the state is fixed when the row is
            // built; GeneratePages may override it afterwards.
            Lib.Common.OptionsTool.GenericLabelRow<double, string> row = new Lib.Common.OptionsTool.GenericLabelRow<double, string>(label, value * (isPercent ? 100 : 1), isPercent ? "%" : _currency) { Enabled = _editable };
            return row;
        }

        /// <summary>
        /// Convert the source data into the layout for a left-hand-side menu
        /// </summary>
        private void GeneratePages()
        {
            // HMRC

            LHSWithRowsMenuItem taxes = new LHSWithRowsMenuItem
                ("HMRC",
                    new LHSMenuGroup("General", TaxYear, VAT),
                    new LHSMenuGroup("Income Tax",
                        new Lib.Common.OptionsTool.LabelRow[] { ITPA, ITHighBand, ITAddBand, AllAdd, ITBasic, ITHigher, ITAdd }
                            .Concat(DivAll == null ? new Lib.Common.OptionsTool.LabelRow[0] : new Lib.Common.OptionsTool.LabelRow[] { DivAll })
                            .Concat(BRDivs == null ? new Lib.Common.OptionsTool.LabelRow[0] : new Lib.Common.OptionsTool.LabelRow[] { BRDivs })
                            .Concat(new Lib.Common.OptionsTool.LabelRow[] { CTDivs, ARDivs, ITLoan }).ToArray()),
                    new LHSMenuGroup("Corporation Tax",
                        CTSmall, CTFull, CTProfitSmall, CTProfitBig, CTMargFrac, CTCredit, MRTaxRate),
                    new LHSMenuGroup("National Insurance",
                        EESprimary, EESupper, EEShigher, EESrate, ERSlower, ERSrate)
                );
            // At division level every row in every HMRC group is disabled, since tax figures are
            // edited through the year choice rather than one by one.
            if (IsDivisionLevel)
            {
                foreach (LHSMenuGroup g in taxes.Groups)
                {
                    foreach (Lib.Common.OptionsTool.LabelRow r in g.Rows) 
                        r.Enabled = false;
                }
                // Re-enabled after the loop, so the year stays selectable whatever the loop did to
                // the General group's rows.
                TaxYear.Enabled = true;
            }

            // Payment
            LHSWithRowsMenuItem payment = new LHSWithRowsMenuItem("Payment Type", _lbPaymentType, _lbDirectDebitDocumentID, _lbStandingOrderDocumentID);

            // Web pages

            LHSWithRowsMenuItem smallCoPricingOptions = new LHSWithRowsMenuItem("Pricing Small Company", SmallCoMin, SmallCoMax, SmallCoValue, SmallCoStd, SmallCoPrem);
            // The maximum price for advanced only is listed between the general maximum and the
            // service rates.
            LHSWithRowsMenuItem largeCoPricingOptions = new LHSWithRowsMenuItem("Pricing Large Company", BigCoMin, BigCoMax, Preplusmax, BigCoPrem, BigCoPremPlus, BigCoAdd);
            LHSWithRowsMenuItem alphaIndexOptions = new LHSWithRowsMenuItem("Alpha Index Trades", AlchemyCo, AlchemyCoFin, AlchemyInd, MinAlchemyCon, PerContractVal);
            // The template menu order differs from the field order: alpha index templates come
            // last, after the interest templates. This affects display only.
            LHSWithRowsMenuItem editTemplatesOptions = new LHSWithRowsMenuItem("Edit Templates",
                _lbFPALargeDocumentID, _lbFPASmallDocumentID, _lbRPAdvancedDocumentID,
                 _lbRPPremiumPlusDocumentID, _lbRPPremiumDocumentID, _lbRPPremiumSmallDocumentID,
                 _lbRPStandardDocumentID, _lbRPValueDocumentID, _lbRPShowWorkingsDocumentID,
                 _lbRPYourResultsDocumentID,  _lbBonusFirstDocumentID, _lbBonusSecondDocumentID,
                 _lbBonusThirdDocumentID, _lbDividendFirstDocumentID, _lbDividendSecondDocumentID,
                 _lbDividendThirdDocumentID, _lbInterestFirstDocumentID, _lbInterestSecondDocumentID,
                 _lbInterestThirdDocumentID, _lbAlphaIndexFirstDocumentID, _lbAlphaIndexSecondDocumentID,
                 _lbAlphaIndexThirdDocumentID);

            // Kept in a field because CalQuoteOptions reads the edited sections back from this
            // same object.
            _pageOptionalExtras = ConvertOptionalExtrasMenuItem(_quoteOptions.OptionsExtraCategories);
            
            LHSWithRowsMenuItem bankDetails = new LHSWithRowsMenuItem("Edit Bank Details", _lbBankName, _lbBankAddress, _lbBankAccountName, _lbBankSortCode, _lbBankAccountNumber);

            // Menu order is fixed by insertion: HMRC, payment, the three pricing menus, templates,
            // bank, then the optional context-specific entries.
            List<LHSMenuItem> items = new List<LHSMenuItem>();
            items.Add(taxes);
            items.Add(payment);
            items.Add(smallCoPricingOptions);
            items.Add(largeCoPricingOptions);
            items.Add(alphaIndexOptions);
            items.Add(editTemplatesOptions);
            items.Add(bankDetails);

            // Only division level has an application interface to read the accountant's company
            // and division details from.
            if (IsDivisionLevel)
            {
                LHSWithRowsMenuItem accountantDetails = new LHSWithRowsMenuItem("Accountant Details", AccountantDetails(_aI));
                items.Add(accountantDetails);
            }
            // Optional extras are added in both settings and always sit before the buttons or
            // document menus.
            items.Add(_pageOptionalExtras);

            // Buttons to do copy actions
            if (IsDivisionLevel)
            {
                // The buttons call the stored reset and copy actions; these exist only at division
                // level, which is why the buttons are added only here.
                LHSMultipleButtonsMenuItem buttonsRestorePage = new LHSMultipleButtonsMenuItem("Restore Options", new LHSMultipleButtonsMenuItemElement("Restore RP Defaults", "Restore the default prices and other Optional Extras as recommended by GARMETRO", _actionResetCompany));
                LHSMultipleButtonsMenuItem buttonsCopyPage = new LHSMultipleButtonsMenuItem("Copy Options", new LHSMultipleButtonsMenuItemElement("Copy RP Company Options To Division", "Copy the price and other Optional Extras from your Company to your Division", _actionCopyCompanyToDivision), new LHSMultipleButtonsMenuItemElement("Copy RP Division Options To Company", "Copy the price and other Optional Extras from your Division to your Company", _actionCopyDivisionToCompany));
                items.Add(buttonsRestorePage);
                items.Add(buttonsCopyPage);
            }

            // Client menus
            else
            {
                // Each lambda passes its own title, picked by the same index, to its report
                // callback, so the first title goes to the first callback and so on.
                string[] titles = new string[] { "Available Solutions Report", "Personalised Solution Report", "Software Guidance" };

                LHSDocumentMenuItem documentPage1 = new LHSDocumentMenuItem
                    ("Reports and Guidance", string.Empty,
                        titles,
                        new Func<string>[] { () => { return _yourSolutionsReport.Invoke(titles[0]); }, () => { return _customSolutionReport.Invoke(titles[1]); }, () => { return _softwareGuidance.Invoke(titles[2]); }
                    }
                );
                // The button labels and the DoShow methods are in the same order, so the button at
                // index n asks for detailed working n.
                LHSDocumentMenuItem documentPage2 = new LHSDocumentMenuItem
                    ("Detailed workings", "Press the appropriate button to generate a detailed working sheet for the data entered",
                        new string[] { "Bonus", "Dividend", "Interest", "Alpha Index Trades" }, new Func<string>[] { DoShowBonus, DoShowDividend, DoShowInterest, DoShowAlphaIndex }
                    );
                items.Add(documentPage1);
                items.Add(documentPage2);
            }

            // Every menu item goes into one group; Groups is replaced as a whole rather than added
            // to.
            Groups = new LHSGroup[] { new LHSGroup(items.ToArray()) };
        }

        /// <summary>
        /// Each DoShow method fixes one index for _detailedWorking: 0 for bonus, 1 dividend, 2
        /// interest, 3 alpha index, matching the button order.
        /// </summary>
        private string DoShowBonus()
        {
            return _detailedWorking.Invoke(0);
        }
        private string DoShowDividend()
        {
            return _detailedWorking.Invoke(1);
        }
        private string DoShowInterest()
        {
            return _detailedWorking.Invoke(2);
        }
        private string DoShowAlphaIndex()
        {
            return _detailedWorking.Invoke(3);
        }

        // Calculate outputs

        internal QuoteOptions CalQuoteOptions()
        {
            // Builds a new object from the rows' current values; _quoteOptions itself is not
            // changed.
            QuoteOptions qo = new QuoteOptions();
            // Every option is checked, so if several are selected the last one wins. If none is
            // selected, DefaultTaxYearIndex keeps whatever a new QuoteOptions gives it.
            for (int i = 0; i < TaxYear.Options.Length; i++)
            {
                Lib.Common.OptionsTool.SelectRowOption o = TaxYear.Options[i];
                if (o.Selected)
                {
                    qo.DefaultTaxYearIndex = i;
                }
            }
            // Divides by 100 only when the suffix is "%": 12.5 with "%" becomes 0.125, while 5000
            // with the currency stays 5000.
            qo.SmallCoMin = SmallCoMin.Value / (SmallCoMin.Value2 == "%" ? 100 : 1);
            qo.SmallCoMin = SmallCoMin.Value / (SmallCoMin.Value2 == "%" ? 100 : 1);
            qo.SmallCoMax = SmallCoMax.Value / (SmallCoMax.Value2 == "%" ? 100 : 1);
            qo.SmallCoValue = SmallCoValue.Value / (SmallCoValue.Value2 == "%" ? 100 : 1);
            qo.SmallCoStd = SmallCoStd.Value / (SmallCoStd.Value2 == "%" ? 100 : 1);
            qo.SmallCoPrem = SmallCoPrem.Value / (SmallCoPrem.Value2 == "%" ? 100 : 1);
            qo.BigCoMin = BigCoMin.Value / (BigCoMin.Value2 == "%" ? 100 : 1);
            qo.BigCoMax = BigCoMax.Value / (BigCoMax.Value2 == "%" ? 100 : 1);
            qo.Preplusmax = Preplusmax.Value / (Preplusmax.Value2 == "%" ? 100 : 1);
            qo.BigCoPrem = BigCoPrem.Value / (BigCoPrem.Value2 == "%" ? 100 : 1);
            qo.BigCoPremPlus = BigCoPremPlus.Value / (BigCoPremPlus.Value2 == "%" ? 100 : 1);
            qo.BigCoAdd = BigCoAdd.Value / (BigCoAdd.Value2 == "%" ? 100 : 1);
            qo.AlchemyCo = AlchemyCo.Value / (AlchemyCo.Value2 == "%" ? 100 : 1);
            qo.AlchemyCoFin = AlchemyCoFin.Value / (AlchemyCoFin.Value2 == "%" ? 100 : 1);
            qo.AlchemyInd = AlchemyInd.Value / (AlchemyInd.Value2 == "%" ? 100 : 1);
            qo.MinAlchemyCon = MinAlchemyCon.Value / (MinAlchemyCon.Value2 == "%" ? 100 : 1);
            qo.PerContractVal = PerContractVal.Value / (PerContractVal.Value2 == "%" ? 100 : 1);
            // Template ids are copied from the rows, so a document picked through a row replaces
            // the loaded id.
            qo.FPALargeDocumentID = _lbFPALargeDocumentID.AssociatedDocumentID.Value;
            qo.FPASmallDocumentID = _lbFPASmallDocumentID.AssociatedDocumentID.Value;
            qo.RPAdvancedDocumentID = _lbRPAdvancedDocumentID.AssociatedDocumentID.Value;
            qo.RPPremiumPlusDocumentID = _lbRPPremiumPlusDocumentID.AssociatedDocumentID.Value;
            qo.RPPremiumDocumentID = _lbRPPremiumDocumentID.AssociatedDocumentID.Value;
            qo.RPPremiumSmallDocumentID = _lbRPPremiumSmallDocumentID.AssociatedDocumentID.Value;
            qo.RPStandardDocumentID = _lbRPStandardDocumentID.AssociatedDocumentID.Value;
            qo.RPValueDocumentID = _lbRPValueDocumentID.AssociatedDocumentID.Value;
            qo.RPShowWorkingsDocumentID = _lbRPShowWorkingsDocumentID.AssociatedDocumentID.Value;
            qo.RPYourResultsDocumentID = _lbRPYourResultsDocumentID.AssociatedDocumentID.Value;
            qo.AlphaIndexFirstDocumentID = _lbAlphaIndexFirstDocumentID.AssociatedDocumentID.Value;
            qo.AlphaIndexSecondDocumentID = _lbAlphaIndexSecondDocumentID.AssociatedDocumentID.Value;
            qo.AlphaIndexThirdDocumentID = _lbAlphaIndexThirdDocumentID.AssociatedDocumentID.Value;
            qo.BonusFirstDocumentID = _lbBonusFirstDocumentID.AssociatedDocumentID.Value;
            qo.BonusSecondDocumentID = _lbBonusSecondDocumentID.AssociatedDocumentID.Value;
            qo.BonusThirdDocumentID = _lbBonusThirdDocumentID.AssociatedDocumentID.Value;
            qo.DividendFirstDocumentID = _lbDividendFirstDocumentID.AssociatedDocumentID.Value;
            qo.DividendSecondDocumentID = _lbDividendSecondDocumentID.AssociatedDocumentID.Value;
            qo.DividendThirdDocumentID = _lbDividendThirdDocumentID.AssociatedDocumentID.Value;
            qo.InterestFirstDocumentID = _lbInterestFirstDocumentID.AssociatedDocumentID.Value;
            qo.InterestSecondDocumentID = _lbInterestSecondDocumentID.AssociatedDocumentID.Value;
            qo.InterestThirdDocumentID = _lbInterestThirdDocumentID.AssociatedDocumentID.Value;
            qo.DirectDebitDocumentID = _lbDirectDebitDocumentID.AssociatedDocumentID.Value;
            qo.StandingOrderDocumentID = _lbStandingOrderDocumentID.AssociatedDocumentID.Value;
            // The reverse of the mapping made on load: true gives DirectDebit and false gives
            // StandingOrder.
            qo.PaymentType = _lbPaymentType.Value ? PaymentTypeId.DirectDebit : PaymentTypeId.StandingOrder;
            // Rebuilt from the menu item's sections, so categories and items come back in display
            // order with Order renumbered from zero.
            qo.OptionsExtraCategories = ConvertOptionExtraCategories(_pageOptionalExtras);
            return qo;
        }

        /// <summary>
        /// Builds a new HMRCYear from the rows, undoing the percent scaling the same way
        /// CalQuoteOptions does.
        /// </summary>
        internal HMRCYear CalHMRCYear()
        {
            HMRCYear hy = new HMRCYear();
            hy.ITPA = ITPA.Value / (ITPA.Value2 == "%" ? 100 : 1);
            hy.ITHighBand = ITHighBand.Value / (ITHighBand.Value2 == "%" ? 100 : 1);
            hy.ITAddBand = ITAddBand.Value / (ITAddBand.Value2 == "%" ? 100 : 1);
            hy.AllAdd = AllAdd.Value / (AllAdd.Value2 == "%" ? 100 : 1);
            hy.ITBasic = ITBasic.Value / (ITBasic.Value2 == "%" ? 100 : 1);
            hy.ITHigher = ITHigher.Value / (ITHigher.Value2 == "%" ? 100 : 1);
            hy.ITAdd = ITAdd.Value / (ITAdd.Value2 == "%" ? 100 : 1);
            // When the loaded year has no dividend allowance or basic-rate dividend rows, these
            // two fields keep their defaults from a new HMRCYear.
            if (DivAll != null) hy.DivAll = DivAll.Value / (DivAll.Value2 == "%" ? 100 : 1);
            if (BRDivs != null) hy.BRDivs = BRDivs.Value / (BRDivs.Value2 == "%" ? 100 : 1);
            hy.CTDivs = CTDivs.Value / (CTDivs.Value2 == "%" ? 100 : 1);
            hy.ARDivs = ARDivs.Value / (ARDivs.Value2 == "%" ? 100 : 1);
            hy.ITCumHR = ITCumHR.Value / (ITCumHR.Value2 == "%" ? 100 : 1);
            hy.ITLoan = ITLoan.Value / (ITLoan.Value2 == "%" ? 100 : 1);
            hy.CTSmall = CTSmall.Value / (CTSmall.Value2 == "%" ? 100 : 1);
            hy.CTFull = CTFull.Value / (CTFull.Value2 == "%" ? 100 : 1);
            hy.CTProfitSmall = CTProfitSmall.Value / (CTProfitSmall.Value2 == "%" ? 100 : 1);
            hy.CTProfitBig = CTProfitBig.Value / (CTProfitBig.Value2 == "%" ? 100 : 1);
            hy.CTMargFrac = CTMargFrac.Value / (CTMargFrac.Value2 == "%" ? 100 : 1);
            hy.CTCredit = CTCredit.Value / (CTCredit.Value2 == "%" ? 100 : 1);
            hy.MRTaxRate = MRTaxRate.Value / (MRTaxRate.Value2 == "%" ? 100 : 1);
            hy.EESprimary = EESprimary.Value / (EESprimary.Value2 == "%" ? 100 : 1);
            hy.EESupper = EESupper.Value / (EESupper.Value2 == "%" ? 100 : 1);
            hy.EEShigher = EEShigher.Value / (EEShigher.Value2 == "%" ? 100 : 1);
            hy.EESrate = EESrate.Value / (EESrate.Value2 == "%" ? 100 : 1);
            hy.ERSlower = ERSlower.Value / (ERSlower.Value2 == "%" ? 100 : 1);
            hy.ERSrate = ERSrate.Value / (ERSrate.Value2 == "%" ? 100 : 1);
            // VAT was loaded as a percentage, so a displayed 20 with "%" returns as 0.2.
            hy.VAT = VAT.Value / (VAT.Value2 == "%" ? 100 : 1);
            return hy;
        }

        /// <summary>
        /// Bank rows hold plain strings, so their values are returned without any conversion.
        /// </summary>
        internal BankDetailsModel CalBankDetails()
        {
            return new BankDetailsModel { BankName = _lbBankName.Value, BankAddress = _lbBankAddress.Value, BankAccountName = _lbBankAccountName.Value, BankAccountNumber = _lbBankAccountNumber.Value, BankSortCode = _lbBankSortCode.Value };
        }

        /// <summary>
        /// Builds read-only rows from the user's company and division details; aI must not be null,
        /// so this is called only at division level.
        /// </summary>
        internal Lib.Common.OptionsTool.LabelRow[] AccountantDetails(IApplicationInterface aI)
        {
            return new Lib.Common.OptionsTool.LabelRow[] { new Lib.Common.OptionsTool.GenericLabelRow<string>("Company Name", aI.UserCompanyName, false, false), new Lib.Common.OptionsTool.GenericLabelRow<string>("Division Name", aI.UserDivisionName, false, false), new Lib.Common.OptionsTool.GenericLabelRow<string>("Division Address", aI.UserDivisionAddress, false, false), new Lib.Common.OptionsTool.GenericLabelRow<string>("Phone Number", aI.UserDivisionWorkTelephone, false, false) };
        }

        // Private functions

        private OptionalExtrasMenuItem ConvertOptionalExtrasMenuItem(OptionsExtraCategory[] categories)
        {
            // Categories are sorted by Order, and the items inside each category by their own
            // Order. OrderBy is stable, so equal Order values keep their source order. Each
            // category's Items must be non-null, because OrderBy throws on a null source.
            OptionalExtrasMenuItem menuItem = new OptionalExtrasMenuItem("Optional Extras");
            // A null categories array leaves Sections however the new menu item starts out.
            if (categories != null)
            {
                menuItem.Sections =
                    (from category in categories.OrderBy(category => category.Order)
                     select new OptionalExtraSection
                     {
                         Title = category.Title,
                         Rows = (from item in category.Items.OrderBy(item => item.Order)
                                 select new OptionalExtraRow
                                 {
                                     Title = item.Title,
                                     Price = item.Price,
                                     Selected = item.Selected
                                 }).ToArray()
                     }).ToArray();
            }
            return menuItem;
        }

        /// <summary>
        /// The reverse of ConvertOptionalExtrasMenuItem: Order is taken from position, not kept.
        /// For example, categories loaded with Order 5, 2 and 9 are shown as 2, 5, 9 and written
        /// back as 0, 1, 2.
        /// </summary>
        private OptionsExtraCategory[] ConvertOptionExtraCategories(OptionalExtrasMenuItem menuItem)
        {
            OptionalExtraSection[] sections = menuItem.Sections;
            // Null sections give an empty array rather than null, so the caller always gets an
            // array.
            OptionsExtraCategory[] categories = new OptionsExtraCategory[sections == null ? 0 : sections.Length];
            if (sections != null)
            {
                for (int cateogoryIndex = 0; cateogoryIndex < sections.Length; cateogoryIndex++)
                {
                    OptionalExtraSection section = sections[cateogoryIndex];
                    // Each section's Rows must be non-null, because its Length is read before any
                    // row is converted.
                    OptionsExtraItem[] items = new OptionsExtraItem[section.Rows.Length];
                    for (int itemIndex = 0; itemIndex < items.Length; itemIndex++)
                    {
                        OptionalExtraRow row = section.Rows[itemIndex];
                        OptionsExtraItem item = new OptionsExtraItem
                        {
                            Title = row.Title,
                            Price = row.Price,
                            Order = itemIndex,
                            Selected = row.Selected
                        };
                        items[itemIndex] = item;
                    }
                    OptionsExtraCategory category = new OptionsExtraCategory
                    {
                        Title = section.Title,
                        Order = cateogoryIndex,
                        Items = items
                    };
                    categories[cateogoryIndex] = category;
                }
            }
            // Categories keep the order in which the menu item holds its sections.
            return categories;
        }
    }
}
