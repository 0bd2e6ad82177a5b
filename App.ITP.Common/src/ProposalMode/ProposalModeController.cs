/*
 * Drives the proposal screen for one client illustration: it opens the UI, keeps the
 * optional-extras menu in sync with the saved illustration, and builds the proposal PDF. Execute
 * hands UpdateProvider to the UI both as the source of the first menu and as the callback for
 * later menu changes. Each change is written back to the illustration page through AI.PageWrite.
 * GenerateDocument checks that the cached templates and a service level are present. It then fills
 * the proposal template and one payment template with fields from
 * ProposalModeControllerFieldReplacer and merges them into one PDF. After that it stamps and saves
 * the completion date on the same page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AF.Common;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;

using Lib.Common.Externals;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.Common.Pages;
using Lib.Common.PDF;

namespace App.ITP.Common.ProposalMode
{
    internal class ProposalModeController : CalculateTaxModeController<IProposalModeUserInterface>, IProposalModeController
    {
        /// <summary>
        /// Outcome passed to the completion callback when the user leaves this mode; Menu is its
        /// only value and is sent by ShowMenu.
        /// </summary>
        public enum ChangeModeResult
        {
            Menu
        }

        private readonly ClientPage _clientPage;
        private readonly CountryInfoPage _countryInfoPage;
        private readonly CompanySettingsPage _companySettingsPage;
        /// <summary>
        /// Callback supplied by the creator to hand control back; this controller only ever calls
        /// it with ChangeModeResult.Menu.
        /// </summary>
        private readonly Action<ChangeModeResult> _complete;
        private readonly ITPIllustrationPage _illustrationPage;

        public ProposalModeController(IApplication application, IApplicationInterface aI, ClientPage clientPage, CountryInfoPage countryInfoPage, CompanySettingsPage companySettingsPage, ITPIllustrationPage illustrationPage, ITaxCalculator taxCalculator, Action<ChangeModeResult> complete) : base(application, aI, taxCalculator)
        {
            _clientPage = clientPage;
            _complete = complete;
            _illustrationPage = illustrationPage;
            _countryInfoPage = countryInfoPage;
            _companySettingsPage = companySettingsPage;
        }

        public override void Execute()
        {
            // The title joins the client title and the illustration date, and editing is allowed
            // only when the illustration is not read-only. UpdateProvider(null) builds the first
            // menu from the saved options without writing anything. UpdateProvider itself is
            // passed so that later menu edits flow back through it.
            UI.Begin("Proposal - " + _clientPage.UITitle + " - " + _illustrationPage.UIIllustrationDate, !_illustrationPage.ReadOnly, UpdateProvider(null), UpdateProvider);
        }

        public string GenerateDocument(string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature, out string error)
        {
            // Each check below returns null with a message in error before any PDF is built or the
            // page is saved, so a failed call leaves ProposalCompletedDate unchanged.
            var cachedDocUrl = AI.GetCachedDocumentFile(_illustrationPage.Options.FPADocumentID);

            if (string.IsNullOrEmpty(cachedDocUrl))
            {
                error = "The Proposal document is not currently cached!";
                return null;
            }

            // A price below 1, for example 0 when nothing is picked, is treated as no service
            // level chosen.
            if (_illustrationPage.SelectedServiceLevelPrice < 1)
            {
                error = "Please select a Service level in Pricing screen before you generate a Proposal!";
                return null;
            }

            TemplateDocument standingOrOrDirectDocument;

            // True picks the direct debit template and false the standing order one; only the
            // standing order fields are built from the tax calculator and the page data.
            if (_illustrationPage.Options.StandingOrderOrDirectDebit)
            {
                var cachedDocUrl2 = AI.GetCachedDocumentFile(_illustrationPage.Options.DirectDebitDocumentID);

                if (string.IsNullOrEmpty(cachedDocUrl2))
                {
                    error = "The Direct Debit document is not currently cached!";
                    return null;
                }

                standingOrOrDirectDocument = new TemplateDocument(cachedDocUrl2, ProposalModeControllerFieldReplacer.GetDirectDebitReplacementFields(bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature));
            }
            else
            {
                var cachedDocUrl2 = AI.GetCachedDocumentFile(_illustrationPage.Options.StandingOrderDocumentID);

                if (string.IsNullOrEmpty(cachedDocUrl2))
                {
                    error = "The Standing Order document is not currently cached!";
                    return null;
                }

                standingOrOrDirectDocument = new TemplateDocument(cachedDocUrl2, ProposalModeControllerFieldReplacer.GetStandingOrderReplacementFields(AI, _companySettingsPage, _countryInfoPage, _illustrationPage, _illustrationPage.HMRC, TaxCalculator, bankName, bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature));
            }

            error = string.Empty;

            var pdfTool = UI.CreatePDFTool();

            // The proposal template comes first and the payment template second in one PDF named
            // "Proposal"; the optional extras that UpdateProvider saved feed the proposal fields.
            var pdfUrl = pdfTool.CreateDocument("Proposal", new[] { new TemplateDocument(cachedDocUrl, ProposalModeControllerFieldReplacer.GetProposalReplacementFields(AI, _illustrationPage, _illustrationPage.HMRC, _countryInfoPage, _clientPage, TaxCalculator, signature, _illustrationPage.Options.OptionalExtraGroups)), standingOrOrDirectDocument }, false);

            // The date is stamped and saved only after CreateDocument returns, so it marks a
            // proposal that was actually generated.
            _illustrationPage.ProposalCompletedDate = DateTime.Now;
            AI.PageWrite(Application, _illustrationPage.Path, _illustrationPage, _illustrationPage.Summary);

            return pdfUrl;
        }

        public void ShowMenu()
        {
            _complete(ChangeModeResult.Menu);
        }

        public void ShowDashboard()
        {
            // Switches to the first entry of AI.Applications.
            AI.ActivateApplication(AI.Applications[0]);
        }

        private LHSMenuGroup[] UpdateProvider(LHSMenuGroup[] lhsMenuGroups)
        {
            // Saving happens only when the page is editable and the UI handed back groups; with
            // null, as in the first call, the method just rebuilds the menu.
            if (!_illustrationPage.ReadOnly && lhsMenuGroups != null)
            {
                List<OptionalExtraGroup> extraGroups = new List<OptionalExtraGroup>();

                foreach (var lhsMenuGroup in lhsMenuGroups)
                {
                    // Each group's first title becomes the group name; First throws if a group has
                    // no titles.
                    var extraGroup = new OptionalExtraGroup(lhsMenuGroup.Titles.First(), null);

                    List<OptionalExtra> extras = new List<OptionalExtra>();

                    foreach (var row in lhsMenuGroup.Rows)
                    {
                        // Rows without a tag are skipped. Rows built by the return statement below
                        // carry their OptionalExtra as the tag and are GenericLabelRow<bool>,
                        // which is what both casts rely on.
                        if (row.Tag != null)
                        {
                            var optionalExtra = (OptionalExtra)row.Tag;
                            optionalExtra.Selected = ((GenericLabelRow<bool>)row).Value;
                            extras.Add(optionalExtra);
                        }
                    }

                    extraGroup.Items = extras.ToArray();
                    extraGroups.Add(extraGroup);
                }

                // Replaces the whole stored group list, so any group not in the menu drops out;
                // the page is then written.
                _illustrationPage.Options.OptionalExtraGroups = extraGroups.ToArray();
                AI.PageWrite(Application, _illustrationPage.Path, _illustrationPage, _illustrationPage.Summary);
            }

            // Each extra becomes a checkbox row labelled with its name, the currency symbol and
            // its price. For example, name Payroll, symbol £ and price 50 give "Payroll (£ 50)".
            // Rows are editable only when the page is not read-only, and they keep the extra as
            // their tag for the next call.
            return _illustrationPage.Options.OptionalExtraGroups.Select(group => new LHSMenuGroup(group.Name, group.Items.Select(extra => new GenericLabelRow<bool>(extra.Name + " (" + _countryInfoPage.CurrencySymbol + " " + extra.Price + ")", extra.Selected, !_illustrationPage.ReadOnly, false, extra)).ToArray())).ToArray();
        }

    }
}
