/*
 * A macOS view controller that shows up to three precomputed result sets and lets the user switch
 * between them with three buttons. AwakeFromNib, which runs once the nib's outlets are connected,
 * sets up the header navigation, the four hint buttons and the selection buttons. Begin is the
 * entry point from the mode controller: on the main thread it stores the title, currency symbol,
 * results and an optional warning hint, then PopulateViews titles the buttons and shows the first
 * result. ActionSelectButton copies one result's rows into the label and value fields. Navigation
 * and the retained-profit hint are passed back to the IResultModeController. AwakeFromNib must run
 * before Begin, because PopulateViews reads the _buttonRights array that AwakeFromNib builds.
 */
using System;
using System.Threading.Tasks;
using App.ITP.Common.Externals;
using App.ITP.Common.ResultsMode;
using Lib.Common;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.ITP.OSX
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so the nib can create
    /// it and connect its outlets.
    /// </summary>
    [Register("ResultsModeViewController")]
    public class ResultsModeViewController : CANibViewController, IResultsModeUserInterface, IModeUserInterface
    {
        /// <summary>
        /// Receives the header's navigation requests and supplies the retained-profit hint. It is
        /// set once, in the constructor.
        /// </summary>
        IResultModeController _controller;
        /// <summary>
        /// Raw symbol from Begin. ActionSelectButton wraps it in parentheses for the two currency
        /// heading fields.
        /// </summary>
        string _currencySymbol;
        /// <summary>
        /// Warning passed to Begin and shown shortly after the results appear. Null means no
        /// warning is shown.
        /// </summary>
        Hint _illegalDividendHint;
        /// <summary>
        /// Set only by Begin and null before it. Index i is shown by the selection button tagged i
        /// and, for i below 3, explained by the hint button tagged i.
        /// </summary>
        Result[] _results;

        #region Private Properties

        /// <summary>
        /// Hint button given tag 3 in AwakeFromNib. Its hint comes from the controller, not from a
        /// result.
        /// </summary>
        [Outlet]
        protected CACocoaButton BtnHintRetainedProfit { get; set; }

        /// <summary>
        /// First of the three per-result hint buttons, which get tags 0, 1 and 2 in AwakeFromNib.
        /// </summary>
        [Outlet]
        protected CACocoaButton BtnHintRight1 { get; set; }

        [Outlet]
        protected CACocoaButton BtnHintRight2 { get; set; }

        [Outlet]
        protected CACocoaButton BtnHintRight3 { get; set; }

        /// <summary>
        /// First of the three selection buttons. Each shows one result's ButtonTitle and, when
        /// clicked, selects that result.
        /// </summary>
        [Outlet]
        protected CAButton BtnRight1 { get; set; }

        [Outlet]
        protected CAButton BtnRight2 { get; set; }

        [Outlet]
        protected CAButton BtnRight3 { get; set; }

        /// <summary>
        /// Built in AwakeFromNib in the order 1, 2, 3, so a button's position, its Tag and the
        /// index of its result all agree.
        /// </summary>
        CAButton[] _buttonRights;

        [Outlet]
        protected HeaderButtonsView HeaderView { get; set; }

        [Outlet]
        protected NSTextField LbDescClass1EES { get; set; }

        [Outlet]
        protected NSTextField LbDescClassIERS { get; set; }

        [Outlet]
        protected NSTextField LbDescClassII { get; set; }

        [Outlet]
        protected NSTextField LbDescClassIV { get; set; }

        [Outlet]
        protected NSTextField LbDescCorporationTax { get; set; }

        [Outlet]
        protected NSTextField LbDescCostOfSales { get; set; }

        [Outlet]
        protected NSTextField LBDescDirectors { get; set; }

        [Outlet]
        protected NSTextField LBDescDividends { get; set; }

        [Outlet]
        protected NSTextField LBDescDrawings { get; set; }

        [Outlet]
        protected NSTextField LbDescEmployers { get; set; }

        [Outlet]
        protected NSTextField LbDescGross { get; set; }

        [Outlet]
        protected NSTextField LbDescIncomeTax { get; set; }

        [Outlet]
        protected NSTextField LbDescNationalInsurance { get; set; }

        [Outlet]
        protected NSTextField LbDescOverheads { get; set; }

        [Outlet]
        protected NSTextField LbDescRetained { get; set; }

        [Outlet]
        protected NSTextField LbDescTaxable { get; set; }

        /// <summary>
        /// ActionSelectButton sets only this field's text and opacity. No value field is paired
        /// with it.
        /// </summary>
        [Outlet]
        protected NSTextField LbDescTaxLiabilities { get; set; }

        [Outlet]
        protected NSTextField LBDescTotalTax { get; set; }

        [Outlet]
        protected NSTextField LbDescTurnover { get; set; }

        /// <summary>
        /// Shows the selected result's Title, coloured with the app tint in AwakeFromNib.
        /// </summary>
        [Outlet]
        protected NSTextField LbPartnership { get; set; }

        [Outlet]
        protected NSTextField LbValClassIEES { get; set; }

        [Outlet]
        protected NSTextField LbValClassIERS { get; set; }

        [Outlet]
        protected NSTextField LbValClassII { get; set; }

        [Outlet]
        protected NSTextField LbValClassIV { get; set; }

        [Outlet]
        protected NSTextField LbValCorporationTax { get; set; }

        [Outlet]
        protected NSTextField LbValCostOfSales { get; set; }

        /// <summary>
        /// Left and right currency headings. Both show the same parenthesised symbol.
        /// </summary>
        [Outlet]
        protected NSTextField LbValCurLeft { get; set; }

        [Outlet]
        protected NSTextField LbValCurRight { get; set; }

        [Outlet]
        protected NSTextField LBValDirectors { get; set; }

        [Outlet]
        protected NSTextField LbValDividends { get; set; }

        [Outlet]
        protected NSTextField LbValDrawings { get; set; }

        [Outlet]
        protected NSTextField LbValEmployers { get; set; }

        [Outlet]
        protected NSTextField LbValGross { get; set; }

        [Outlet]
        protected NSTextField LBValIncometax { get; set; }

        [Outlet]
        protected NSTextField LbValOverheads { get; set; }

        [Outlet]
        protected NSTextField LbValRetained { get; set; }

        [Outlet]
        protected NSTextField LbValTaxable { get; set; }

        [Outlet]
        protected NSTextField LbValTotalTax { get; set; }

        [Outlet]
        protected NSTextField LbValTurnover { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores the controller. The outlets are not yet usable here; they are used from
        /// AwakeFromNib onward.
        /// </summary>
        public ResultsModeViewController(IResultModeController controller) :
            base(typeof(ResultsModeView), null)
        {
            _controller = controller;
        }

        #endregion

        /// <summary>
        /// Adds nothing to the base initialisation; it only forwards the call.
        /// </summary>
        protected override void Intialize()
        {
            base.Intialize();
        }

        /// <summary>
        /// Hides the base View with a typed cast. The cast throws if the loaded view is not a
        /// ResultsModeView.
        /// </summary>
        public new ResultsModeView View
        {
            get { return (ResultsModeView)base.View; }
        }

        #region Public Methods

        /// <summary>
        /// Runs after the nib's outlets are connected. The header gets Dashboard and Back on the
        /// left, and on the right Summary, with an image embedded in this assembly, and Data Entry.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            this.HeaderView.BackgroundColor = Resources.Colors.APP_TINT;
            this.HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[]
            {
                new HeaderButtonViewModel(ButtonTypeEnum.Dashboard, this.ShowDardboard, true),
                new HeaderButtonViewModel(ButtonTypeEnum.Back, this.GoBack, true),

            };
            this.HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[]
            {
                new HeaderButtonViewModel("App.ITP.OSX.Resources.SummaryMenu@2x.png", this.GetType().Assembly, this.ShowSummary, "Summary"),
                new HeaderButtonViewModel(ButtonTypeEnum.Edit, this.ShowDataEntry, "Data Entry")
            };

            // The assembly whose embedded Hint.png resource styles each hint button.
            var assembly = this.GetType().Assembly;
            // Array order sets each button's Tag: 0, 1 and 2 for the per-result hints and 3 for
            // retained profit. HandleHintClicked switches on that Tag, so reordering the array
            // changes which hint each button opens.
            var hintButtons = new[] { this.BtnHintRight1, this.BtnHintRight2, this.BtnHintRight3, this.BtnHintRetainedProfit };

            for (int i = 0; i < hintButtons.Length; i++)
            {
                var button = hintButtons[i];
                button.Tag = i;
                button.StyleHintButton("App.ITP.OSX.Resources.Hint.png", assembly);
                // Attached once for each nib load, so each click raises one HandleHintClicked
                // call.
                button.Clicked += HandleHintClicked;
            }

            this.LbPartnership.TextColor = Resources.Colors.APP_TINT;

            // PopulateViews and ActionSelectButton both read this array, so it must be set before
            // Begin runs.
            _buttonRights = new[] { this.BtnRight1, this.BtnRight2, this.BtnRight3 };

            foreach (var btn in _buttonRights)
            {
                // Layer backing is switched on before the rounded style is applied. That style is
                // given a CGColor and a corner radius.
                btn.WantsLayer = true;
                btn.StyleRoundedButton(Resources.Colors.APP_TINT.CGColor, Resources.Sizes.BUTTON_RADIUS);
            }
        }

        /// <summary>
        /// Can be called from any thread. The whole update, including the field writes, is moved
        /// onto the main thread, where AppKit views must be changed and where the click handlers
        /// later read these fields.
        /// </summary>
        public void Begin(string title, string currencySymbol, Result[] results, Hint illegalDividendHint)
        {
            this.InvokeOnMainThread(() =>
            {
                this.HeaderView.Title = title;
                _illegalDividendHint = illegalDividendHint;
                _currencySymbol = currencySymbol;
                _results = results;
                PopulateViews();
            });
        }

        #endregion

        #region Private Instance Methods

        /// <summary>
        /// Pairs buttons with results up to the smaller count. For example, with two results only
        /// BtnRight1 and BtnRight2 get titles and tags; BtnRight3 keeps whatever it had. At least
        /// one result is needed, because the first result is then indexed directly.
        /// </summary>
        void PopulateViews()
        {
            for (int i = 0; i < Math.Min(_buttonRights.Length, _results.Length); i++)
            {
                var btn = _buttonRights[i];
                btn.Tag = i;
                var result = _results[i];
                btn.Title = result.ButtonTitle;
                // The handler reads the clicked button's Tag instead of capturing the loop
                // variable i, so each button selects its own index.
                btn.Clicked += (sender, e) =>
                {
                    ActionSelectButton(((CAButton)sender).Tag);
                };
            }

            // The first result is always shown first, and its button is dimmed as the current
            // choice.
            ActionSelectButton(0);

            // The delayed warning is started only when Begin received a hint.
            if (_illegalDividendHint != null)
            {
                ShowWarningWithDelay();
            }
        }

        /// <summary>
        /// Fire-and-forget: PopulateViews returns at once, and the warning appears about half a
        /// second later, over the already filled view. Because the method is async void, no caller
        /// can await it or observe an exception thrown in it.
        /// </summary>
        async void ShowWarningWithDelay()
        {
            await Task.Delay(500);
            // Reads the field after the delay, so if Begin is called again within 500 ms the newer
            // hint, or null, is the one shown. If the user has left the results meanwhile, there is
            // no window to show it on.
            if (View.Window != null)
                ShowHint(_illegalDividendHint);
        }

        /// <summary>
        /// Values are whole numbers. Formatting is handed to ViewHelper.FormatInputNoSpace, passing
        /// null as its third argument.
        /// </summary>
        private void FormatInput(NSTextField textField, int value)
        {
            ViewHelper.FormatInputNoSpace(textField, value, null);
        }

        /// <summary>
        /// Index is both the result's position and the selection button's Tag. For example, index 1
        /// shows _results[1], dims BtnRight2 to 0.5 and sets the other buttons to 1.0. A null entry
        /// leaves the previous display unchanged, and an index past the end throws.
        /// </summary>
        void ActionSelectButton(int index)
        {
            var result = _results[index];

            if (result != null)
            {
                // For example, a symbol of "£" becomes "(£)" in both heading fields.
                var curSymbol = string.Format("({0})", _currencySymbol);
                LbValCurLeft.StringValue = curSymbol;
                LbValCurRight.StringValue = curSymbol;
                LbPartnership.StringValue = result.Title;

                // Each description field takes the Label of the matching item on the result, so
                // the row captions come from the data and are not fixed in the nib.
                LbDescTurnover.StringValue = result.Turnover.Label;
                LbDescCostOfSales.StringValue = result.CostOfSales.Label;
                LbDescGross.StringValue = result.GrossProfit.Label;
                LbDescOverheads.StringValue = result.OverHeads.Label;
                LBDescDirectors.StringValue = result.DirectorsRemuneration.Label;
                LbDescEmployers.StringValue = result.EmployersNIC.Label;
                LbDescTaxable.StringValue = result.TaxableProfit.Label;
                LBDescDrawings.StringValue = result.Drawings.Label;
                LBDescDividends.StringValue = result.Dividends.Label;
                LbDescRetained.StringValue = result.RetainedProfit.Label;
                LbDescTaxLiabilities.StringValue = result.TaxLiabilites.Label;
                LbDescCorporationTax.StringValue = result.CorporationTax.Label;
                LbDescIncomeTax.StringValue = result.IncomeTax.Label;
                LbDescClass1EES.StringValue = result.ClassIEES.Label;
                LbDescClassIERS.StringValue = result.ClassIERS.Label;
                LbDescClassII.StringValue = result.ClassII.Label;
                LbDescClassIV.StringValue = result.ClassIV.Label;
                LBDescTotalTax.StringValue = result.TotalTax.Label;

                // Only the value fields go through FormatInput. The tax-liabilities row has a
                // caption but no value.
                FormatInput(LbValTurnover, result.Turnover.Value);
                FormatInput(LbValGross, result.GrossProfit.Value);
                FormatInput(LbValCostOfSales, result.CostOfSales.Value);
                FormatInput(LbValOverheads, result.OverHeads.Value);
                FormatInput(LBValDirectors, result.DirectorsRemuneration.Value);
                FormatInput(LbValEmployers, result.EmployersNIC.Value);
                FormatInput(LbValTaxable, result.TaxableProfit.Value);
                FormatInput(LbValDrawings, result.Drawings.Value);
                FormatInput(LbValDividends, result.Dividends.Value);
                FormatInput(LbValRetained, result.RetainedProfit.Value);
                FormatInput(LbValCorporationTax, result.CorporationTax.Value);
                FormatInput(LBValIncometax, result.IncomeTax.Value);
                FormatInput(LbValClassIEES, result.ClassIEES.Value);
                FormatInput(LbValClassIERS, result.ClassIERS.Value);
                FormatInput(LbValClassII, result.ClassII.Value);
                FormatInput(LbValClassIV, result.ClassIV.Value);
                FormatInput(LbValTotalTax, result.TotalTax.Value);

                // Each row's caption and value both take the item's Enabled flag: 1.0 (fully
                // opaque) when enabled and 0.5 when disabled, so disabled rows stay visible but
                // faded.
                LbDescTurnover.AlphaValue = result.Turnover.Enabled ? 1.0f : 0.5f;
                LbDescCostOfSales.AlphaValue = result.CostOfSales.Enabled ? 1.0f : 0.5f;
                LbDescGross.AlphaValue = result.GrossProfit.Enabled ? 1.0f : 0.5f;
                LbDescOverheads.AlphaValue = result.OverHeads.Enabled ? 1.0f : 0.5f;
                LBDescDirectors.AlphaValue = result.DirectorsRemuneration.Enabled ? 1.0f : 0.5f;
                LbDescEmployers.AlphaValue = result.EmployersNIC.Enabled ? 1.0f : 0.5f;
                LbDescTaxable.AlphaValue = result.TaxableProfit.Enabled ? 1.0f : 0.5f;
                LBDescDrawings.AlphaValue = result.Drawings.Enabled ? 1.0f : 0.5f;
                LBDescDividends.AlphaValue = result.Dividends.Enabled ? 1.0f : 0.5f;
                LbDescRetained.AlphaValue = result.RetainedProfit.Enabled ? 1.0f : 0.5f;
                LbDescTaxLiabilities.AlphaValue = result.TaxLiabilites.Enabled ? 1.0f : 0.5f;
                LbDescCorporationTax.AlphaValue = result.CorporationTax.Enabled ? 1.0f : 0.5f;
                LbDescIncomeTax.AlphaValue = result.IncomeTax.Enabled ? 1.0f : 0.5f;
                LbDescClass1EES.AlphaValue = result.ClassIEES.Enabled ? 1.0f : 0.5f;
                LbDescClassIERS.AlphaValue = result.ClassIERS.Enabled ? 1.0f : 0.5f;
                LbDescClassII.AlphaValue = result.ClassII.Enabled ? 1.0f : 0.5f;
                LbDescClassIV.AlphaValue = result.ClassIV.Enabled ? 1.0f : 0.5f;
                LBDescTotalTax.AlphaValue = result.TotalTax.Enabled ? 1.0f : 0.5f;

                LbValTurnover.AlphaValue = result.Turnover.Enabled ? 1.0f : 0.5f;
                LbValCostOfSales.AlphaValue = result.CostOfSales.Enabled ? 1.0f : 0.5f;
                LbValGross.AlphaValue = result.GrossProfit.Enabled ? 1.0f : 0.5f;
                LbValOverheads.AlphaValue = result.OverHeads.Enabled ? 1.0f : 0.5f;
                LBValDirectors.AlphaValue = result.DirectorsRemuneration.Enabled ? 1.0f : 0.5f;
                LbValEmployers.AlphaValue = result.EmployersNIC.Enabled ? 1.0f : 0.5f;
                LbValTaxable.AlphaValue = result.TaxableProfit.Enabled ? 1.0f : 0.5f;
                LbValDrawings.AlphaValue = result.Drawings.Enabled ? 1.0f : 0.5f;
                LbValDividends.AlphaValue = result.Dividends.Enabled ? 1.0f : 0.5f;
                LbValRetained.AlphaValue = result.RetainedProfit.Enabled ? 1.0f : 0.5f;
                LbValCorporationTax.AlphaValue = result.CorporationTax.Enabled ? 1.0f : 0.5f;
                LBValIncometax.AlphaValue = result.IncomeTax.Enabled ? 1.0f : 0.5f;
                LbValClassIEES.AlphaValue = result.ClassIEES.Enabled ? 1.0f : 0.5f;
                LbValClassIERS.AlphaValue = result.ClassIERS.Enabled ? 1.0f : 0.5f;
                LbValClassII.AlphaValue = result.ClassII.Enabled ? 1.0f : 0.5f;
                LbValClassIV.AlphaValue = result.ClassIV.Enabled ? 1.0f : 0.5f;
                LbValTotalTax.AlphaValue = result.TotalTax.Enabled ? 1.0f : 0.5f;

                // Marks the current choice by dimming its button to 0.5 and restoring every other
                // button to 1.0. This depends on PopulateViews having set each button's Tag to its
                // result index.
                foreach (var btn in _buttonRights)
                {
                    if (btn.Tag == index)
                    {
                        btn.AlphaValue = 0.5f;
                    }
                    else
                    {
                        btn.AlphaValue = 1.0f;
                    }
                }
            }
        }

        /// <summary>
        /// The sender's Tag, set in AwakeFromNib, picks the hint. Tags 0 to 2 read the matching
        /// result only if that many results exist and its Hint delegate is set. Tag 3 asks the
        /// controller. Any other case leaves hint null, and nothing opens.
        /// </summary>
        void HandleHintClicked(object sender, EventArgs e)
        {
            var button = sender as CACocoaButton;

            var hintButtonIndex = button.Tag;
            Hint hint = null;
            switch (hintButtonIndex)
            {
                case 0:
                    if (_results.Length > 0 && _results[0].Hint != null)
                    {
                        // Hint is a delegate that is invoked here, so the hint is built on demand
                        // at click time. Its result can still be null, which the check below
                        // handles.
                        hint = _results[0].Hint();
                    }
                    break;
                case 1:
                    if (_results.Length > 1 && _results[1].Hint != null)
                    {
                        hint = _results[1].Hint();
                    }
                    break;
                case 2:
                    if (_results.Length > 2 && _results[2].Hint != null)
                    {
                        hint = _results[2].Hint();
                    }
                    break;
                case 3:
                    // Does not depend on which result is selected; the controller supplies it
                    // directly.
                    hint = _controller.GetRetainedProfitHint();
                    break;
            }

            if (hint != null)
            {
                ShowHint(hint);
            }
        }

        /// <summary>
        /// Opens the hint modally on the window that holds this view, tinted with the app colour.
        /// The delayed warning path checks that Window is non-null before calling this.
        /// </summary>
        void ShowHint(Hint hint)
        {
            HintController.Shared.ShowModal(this.View.Window, Resources.Colors.APP_TINT, hint);
        }


        /// <summary>
        /// Bound to the header's Dashboard button in AwakeFromNib. It and the three navigation
        /// methods below only forward to the controller.
        /// </summary>
        void ShowDardboard()
        {
            _controller.ShowDashboard();
        }

        /// <summary>
        /// Bound to the header's Back button and leads to the controller's menu.
        /// </summary>
        void GoBack()
        {
            _controller.ShowMenu();
        }

        void ShowSummary()
        {
            _controller.ShowSummary();
        }

        void ShowDataEntry()
        {
            _controller.ShowDataEntry();
        }

        /// <summary>
        /// Disposes each connected outlet and sets it to null. The null checks make a second call
        /// harmless, but any later code that touches an outlet would hit a null reference.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (BtnHintRetainedProfit != null)
            {
                BtnHintRetainedProfit.Dispose();
                BtnHintRetainedProfit = null;
            }

            if (BtnHintRight1 != null)
            {
                BtnHintRight1.Dispose();
                BtnHintRight1 = null;
            }

            if (BtnHintRight2 != null)
            {
                BtnHintRight2.Dispose();
                BtnHintRight2 = null;
            }

            if (BtnHintRight3 != null)
            {
                BtnHintRight3.Dispose();
                BtnHintRight3 = null;
            }

            if (BtnRight1 != null)
            {
                BtnRight1.Dispose();
                BtnRight1 = null;
            }

            if (BtnRight2 != null)
            {
                BtnRight2.Dispose();
                BtnRight2 = null;
            }

            if (BtnRight3 != null)
            {
                BtnRight3.Dispose();
                BtnRight3 = null;
            }

            if (HeaderView != null)
            {
                HeaderView.Dispose();
                HeaderView = null;
            }

            if (LbDescClass1EES != null)
            {
                LbDescClass1EES.Dispose();
                LbDescClass1EES = null;
            }

            if (LbDescClassIERS != null)
            {
                LbDescClassIERS.Dispose();
                LbDescClassIERS = null;
            }

            if (LbDescClassII != null)
            {
                LbDescClassII.Dispose();
                LbDescClassII = null;
            }

            if (LbDescClassIV != null)
            {
                LbDescClassIV.Dispose();
                LbDescClassIV = null;
            }

            if (LbDescCorporationTax != null)
            {
                LbDescCorporationTax.Dispose();
                LbDescCorporationTax = null;
            }

            if (LbDescCostOfSales != null)
            {
                LbDescCostOfSales.Dispose();
                LbDescCostOfSales = null;
            }

            if (LBDescDirectors != null)
            {
                LBDescDirectors.Dispose();
                LBDescDirectors = null;
            }

            if (LBDescDividends != null)
            {
                LBDescDividends.Dispose();
                LBDescDividends = null;
            }

            if (LBDescDrawings != null)
            {
                LBDescDrawings.Dispose();
                LBDescDrawings = null;
            }

            if (LbDescEmployers != null)
            {
                LbDescEmployers.Dispose();
                LbDescEmployers = null;
            }

            if (LbDescGross != null)
            {
                LbDescGross.Dispose();
                LbDescGross = null;
            }

            if (LbDescIncomeTax != null)
            {
                LbDescIncomeTax.Dispose();
                LbDescIncomeTax = null;
            }

            if (LbDescNationalInsurance != null)
            {
                LbDescNationalInsurance.Dispose();
                LbDescNationalInsurance = null;
            }

            if (LbDescOverheads != null)
            {
                LbDescOverheads.Dispose();
                LbDescOverheads = null;
            }

            if (LbDescRetained != null)
            {
                LbDescRetained.Dispose();
                LbDescRetained = null;
            }

            if (LbDescTaxable != null)
            {
                LbDescTaxable.Dispose();
                LbDescTaxable = null;
            }

            if (LbDescTaxLiabilities != null)
            {
                LbDescTaxLiabilities.Dispose();
                LbDescTaxLiabilities = null;
            }

            if (LBDescTotalTax != null)
            {
                LBDescTotalTax.Dispose();
                LBDescTotalTax = null;
            }

            if (LbDescTurnover != null)
            {
                LbDescTurnover.Dispose();
                LbDescTurnover = null;
            }

            if (LbPartnership != null)
            {
                LbPartnership.Dispose();
                LbPartnership = null;
            }

            if (LbValClassIEES != null)
            {
                LbValClassIEES.Dispose();
                LbValClassIEES = null;
            }

            if (LbValClassIERS != null)
            {
                LbValClassIERS.Dispose();
                LbValClassIERS = null;
            }

            if (LbValClassII != null)
            {
                LbValClassII.Dispose();
                LbValClassII = null;
            }

            if (LbValClassIV != null)
            {
                LbValClassIV.Dispose();
                LbValClassIV = null;
            }

            if (LbValCorporationTax != null)
            {
                LbValCorporationTax.Dispose();
                LbValCorporationTax = null;
            }

            if (LbValCostOfSales != null)
            {
                LbValCostOfSales.Dispose();
                LbValCostOfSales = null;
            }

            if (LbValCurLeft != null)
            {
                LbValCurLeft.Dispose();
                LbValCurLeft = null;
            }

            if (LbValCurRight != null)
            {
                LbValCurRight.Dispose();
                LbValCurRight = null;
            }

            if (LBValDirectors != null)
            {
                LBValDirectors.Dispose();
                LBValDirectors = null;
            }

            if (LbValDividends != null)
            {
                LbValDividends.Dispose();
                LbValDividends = null;
            }

            if (LbValDrawings != null)
            {
                LbValDrawings.Dispose();
                LbValDrawings = null;
            }

            if (LbValEmployers != null)
            {
                LbValEmployers.Dispose();
                LbValEmployers = null;
            }

            if (LbValGross != null)
            {
                LbValGross.Dispose();
                LbValGross = null;
            }

            if (LBValIncometax != null)
            {
                LBValIncometax.Dispose();
                LBValIncometax = null;
            }

            if (LbValOverheads != null)
            {
                LbValOverheads.Dispose();
                LbValOverheads = null;
            }

            if (LbValRetained != null)
            {
                LbValRetained.Dispose();
                LbValRetained = null;
            }

            if (LbValTaxable != null)
            {
                LbValTaxable.Dispose();
                LbValTaxable = null;
            }

            if (LbValTotalTax != null)
            {
                LbValTotalTax.Dispose();
                LbValTotalTax = null;
            }

            if (LbValTurnover != null)
            {
                LbValTurnover.Dispose();
                LbValTurnover = null;
            }
        }

        #endregion
    }
}
