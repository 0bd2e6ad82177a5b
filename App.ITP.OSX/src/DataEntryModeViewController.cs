/*
 * Drives the macOS data-entry screen for a project: once the nib loads, it styles the header and
 * hint buttons and hooks every editable field to PersistChanges. Begin must run after
 * AwakeFromNib, because it uses the partners table source created there; it stores the project and
 * the update callback, then fills the project fields and the panel of the selected partner. Each
 * edit copies the whole screen back into the project, passes it through the update callback, keeps
 * the returned project and repaints from it. Adding, deleting, renaming and choosing partners
 * change the Partners array and _selectedPartner, which the table source and the partner panel
 * share. Header buttons forward navigation to the controller and show any message it returns.
 */
using System;
using System.Linq;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.CoreGraphics;
using App.ITP.Common.DataEntryMode;
using App.ITP.Common.Externals;
using Lib.Common.Modes;
using Lib.OSX.AppCore;
using Lib.OSX;
using static App.ITP.OSX.Resources;

namespace App.ITP.OSX {
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name, so the nib can create it
    /// and connect the outlets below.
    /// </summary>
    [Register ("DataEntryModeViewController")]
    public class DataEntryModeViewController : CANibViewController, IDataEntryModeUserInterface, IModeUserInterface {
        #region Fields
        /// <summary>
        /// Receives the navigation requests from the header buttons; each request answers through
        /// out parameters that CheckResponse turns into dialogs.
        /// </summary>
        IDataEntryModeController _controller;
        /// <summary>
        /// Used only to format the read-only net profit field.
        /// </summary>
        string _currencySymbol;
        /// <summary>
        /// Set by Begin; _partnerInformationTitle is a format string whose argument {0} is filled
        /// with the partner's name.
        /// </summary>
        string _title, _partnersTitle, _partnerInformationTitle;
        /// <summary>
        /// The project being edited; it is replaced by whatever the update callback returns after
        /// each save or rename.
        /// </summary>
        Project _project;
        /// <summary>
        /// Called with the edited project after every save and rename; its return value becomes the
        /// new _project, so values the screen does not edit, such as net profit, are shown from it.
        /// </summary>
        Func<Project, Project> _updateProvider;
        /// <summary>
        /// Created in AwakeFromNib and handed the Partners array each time the project is
        /// repainted.
        /// </summary>
        PartnersTableViewSource _partnersTableSource;

        /// <summary>
        /// Hint for the shares-to-spouse button (tag 1); taken from the first partner in Begin and
        /// from the selected partner on each save.
        /// </summary>
        private Lib.Common.Hint ShareToSpouHint;
        /// <summary>
        /// Hint for the description button (tag 2); when it is null, Begin hides that button.
        /// </summary>
        private Lib.Common.Hint DescriptionHint;
        /// <summary>
        /// Index in _project.Partners of the partner shown in the panel. It survives between Begin
        /// calls and is clamped there.
        /// </summary>
        int _selectedPartner;
        /// <summary>
        /// Permissions passed to Begin; they decide whether the add button is visible and whether
        /// the table allows editing and deleting.
        /// </summary>
        bool _partnerAddEnabled, _partnerEditEnabled, _partnerDeleteEnabled;

        #endregion

        #region Constructors
        /// <summary>
        /// The base class receives the view type, and the View property below casts to that same
        /// type.
        /// </summary>
        public DataEntryModeViewController (IDataEntryModeController controller)
            : base (typeof (DataEntryModeView)) {
            this._controller = controller;
        }

        protected override void Intialize () {
            base.Intialize ();
        }
        #endregion

        /// <summary>
        /// Hides the base property so callers get the typed view; the cast throws if the loaded
        /// view is of another type.
        /// </summary>
        public new DataEntryModeView View {
            get { return (DataEntryModeView)base.View; }
        }

        #region CANibViewController 
        /// <summary>
        /// Runs once the nib's outlets are connected, so every outlet used here and in the later
        /// methods is set from this point on.
        /// </summary>
        public override void AwakeFromNib () {
            base.AwakeFromNib ();

            // Each view model pairs a button with the handler it runs on click; all four go
            // through the controller and CheckResponse.
            HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] {
                new HeaderButtonViewModel(ButtonTypeEnum.Back, () => ShowDardboard (), true),
                new HeaderButtonViewModel(ButtonTypeEnum.HomePage, () => GoBack (), true),
            };

            HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[] {
                new HeaderButtonViewModel("App.ITP.OSX.Resources.ResultsMenu@2x.png", GetType().Assembly, () => ShowResultMenu (), "Results", true),
                new HeaderButtonViewModel("App.ITP.OSX.Resources.SummaryMenu@2x.png", GetType().Assembly, () => ShowSummaryMenu (), "Summary", true)
            };
            HeaderView.BackgroundColor = Colors.APP_TINT;

            // White level 0 with alpha 0.5 gives a half-transparent black divider.
            ViewMiddleLine.BackgroundColor = NSColor.FromWhite (0, 0.5f);

            // The array position becomes the button's Tag, and HandleButtonInfoClicked switches on
            // that tag: 0 is the incorporation date, 1 is shares to spouse, 2 is the description.
            // Reordering this array changes which hint each button opens.
            var hintButtons = new CACocoaButton[] { BtnEstimateDate, btnSharesToSpouHint, btnDescriptionHint };

            for (int i = 0; i < hintButtons.Length; i++) {
                var button = hintButtons [i];
                button.Tag = i;
                StyleHelper.StyleHintButton (button, "App.ITP.OSX.Resources.Hint.png", GetType ().Assembly);
                button.Clicked += HandleButtonInfoClicked;
            }
            // Every field and switch saves on change, so the project is updated after each edit
            // and no save step is needed before switching partners or leaving the screen.
            this.TfTurnover.OnChange += (sender, e) => PersistChanges();
            this.TfCostOfSales.OnChange += (sender, e) => PersistChanges();
            this.TfOverhead.OnChange += (sender, e) => PersistChanges();
            this.TfNetProfit.Changed += (sender, e) => PersistChanges();
            this.TfEstimateOfGoodWill.OnChange += (sender, e) => PersistChanges();
            this.tfDescription.Changed += (sender, e) => PersistChanges();
            this.LbValInfoProfit.OnChange += (sender, e) => PersistChanges();
            this.LbValInfoFirstCall.OnChange += (sender, e) => PersistChanges();
            this.LbValInfoRequiredIncome.OnChange += (sender, e) => PersistChanges();
            this.LbValInfoOtherIncome.OnChange += (sender, e) => PersistChanges();
            this.SwSharedToSpouse.OnChanged += (sender, e) => PersistChanges();
            this.LbValInfoSpouseOtherIncome.OnChange += (sender, e) => PersistChanges();
            this.LbValInfoDividendToSpouse.OnChange += (sender, e) => PersistChanges();
            this.LbValInfoPotentialCarBIK.OnChange += (sender, e) => PersistChanges();
            this.LbValInfoEstimatedRunningCosts.OnChange += (sender, e) => PersistChanges();
            this.LbValInfoEstimatedBusiness.OnChange += (sender, e) => PersistChanges();
            this.SwCarOwnedCompany.OnChanged += (sender, e) => PersistChanges();

            // The table source gets this controller; the partner rows, their editing and their
            // deletion are handled through it.
            _partnersTableSource = new PartnersTableViewSource (this);
            TablePartners.Source = _partnersTableSource;
            // The highlight style is None; the selected row is set in code through SelectRow.
            TablePartners.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;

            StyleHelper.StyleHintButton (BtnAddPartner, "App.ITP.OSX.Resources.ic_add_red-32.png", GetType ().Assembly);

            this.LbPartnersTitle.TextColor = Colors.APP_TINT;
            this.LbPartnerInfoTitle.TextColor = Colors.APP_TINT;
            this.SwSharedToSpouse.TintColor = Colors.APP_TINT;
            this.SwCarOwnedCompany.TintColor = Colors.APP_TINT;
            this.LbNetprofit.TextColor = Colors.APP_TINT;
            this.TfNetProfit.TextColor = Colors.APP_TINT;
        }

        #endregion

        #region IDataEntryModeUserInterface implementation
        /// <summary>
        /// Entry point from the mode's controller. It keeps every argument in a field for later
        /// repaints, then does the view work inside InvokeOnMainThread because it touches AppKit
        /// controls.
        /// </summary>
        public void Begin (string currencySymbol, string title, string partnersTitle, string partnerInformationTitle,
                           bool partnerAddEnabled, bool partnerEditEnabled, bool partnerDeleteEnabled,
                           Project project, Func<Project, Project> updateProvider) {
            _currencySymbol = currencySymbol;
            _title = title;
            _partnersTitle = partnersTitle;
            _partnerInformationTitle = partnerInformationTitle;
            _project = project;
            _partnerAddEnabled = partnerAddEnabled;
            _partnerEditEnabled = partnerEditEnabled;
            _partnerDeleteEnabled = partnerDeleteEnabled;
            _updateProvider = updateProvider;
            // This line reads project.Description, so project must not be null. The hint button is
            // shown or hidden on the main thread, depending on whether this project has a
            // description hint.
            this.DescriptionHint = project.Description.Hint;
            InvokeOnMainThread (() => {
                this.btnDescriptionHint.Hidden = this.DescriptionHint == null;
                PopulateView ();
                // Partners is handed to the table source here and again in PopulateProject, so the
                // table always shows the current array.
                _partnersTableSource.Partners = _project.Partners;
                if (_project.Partners != null && _project.Partners.Length > 0) 
                {
                    // The first partner's hint is used until a save replaces it with the selected
                    // partner's hint.
                    this.ShareToSpouHint = _project.Partners[0].SharesToSpouse.Hint;
                }
                BtnAddPartner.Hidden = !_partnerAddEnabled;
                // The handler is added on each call to Begin.
                BtnAddPartner.Clicked += HandleBtnAddPartnerClicked;
                // Edit and delete rights are passed to the table source; only the add button is
                // controlled directly here.
                _partnersTableSource.Editabled = _partnerEditEnabled;
                _partnersTableSource.CanDelete = _partnerDeleteEnabled;
                TablePartners.ReloadData ();
                // The index is clamped to the last partner. For example, with 2 partners and a
                // stored index of 5, the result is 1. With no partners no row is selected.
                _selectedPartner = Math.Max (0, Math.Min (_project.Partners.Length - 1, _selectedPartner));
                // The row is selected and the panel filled only when there is at least one
                // partner; otherwise the panel keeps whatever it showed before.
                if (_project.Partners.Length > 0) {
                    TablePartners.SelectRow (_selectedPartner, true);
                    PopulatePartner ();
                }
            });
        }

        /// <summary>
        /// Sets the two titles that do not come from the project, then the project fields.
        /// </summary>
        void PopulateView () {
            HeaderView.Title = _title;
            LbPartnersTitle.StringValue = _partnersTitle;

            PopulateProject ();
        }

        /// <summary>
        /// Copies each project field's label, value, hint and enabled flag into its control, and
        /// chains the Tab order across the screen. PersistChanges calls this after every save to
        /// show the project that the update callback returned.
        /// </summary>
        void PopulateProject () {
            LbTurnover.StringValue = _project.Turnover.Label;
            LbCostOfSales.StringValue = _project.CostOfSales.Label;
            LbOverhead.StringValue = _project.Overheads.Label;
            LbNetprofit.StringValue = _project.NetProfit.Label;
            LbEstimateofGoodwill.StringValue = _project.EstimateOfGoodwill.Label;
            LbEstimateDate.StringValue = _project.EstimatedDateOfIncorporation.Label;

            // Enabled before FillData, so the value is formatted as it is filled in.
            TfTurnover.EnableFormat = true;
            TfTurnover.FillData (_project.Turnover.Value.ToString (), _project.Turnover.Hint, View.Window, Colors.APP_TINT);
            TfTurnover.Enabled = _project.Turnover.Enabled;
            // Tab order runs description, turnover, cost of sales, overheads, goodwill, then into
            // the partner panel, and from business mileage back to description.
            TfTurnover.SetNextKeyView (this.TfCostOfSales.GetTextField ());

            // A null description is shown as an empty field, so a save afterwards writes an empty
            // string, not null.
            this.tfDescription.StringValue = _project.Description.Value == null ? string.Empty : _project.Description.Value;
            this.tfDescription.Enabled = _project.Description.Enabled;
            this.tfDescription.NextKeyView = this.TfTurnover.GetTextField ();

            TfCostOfSales.EnableFormat = true;
            TfCostOfSales.FillData (_project.CostOfSales.Value.ToString (), _project.CostOfSales.Hint, View.Window, Colors.APP_TINT);
            TfCostOfSales.Enabled = _project.CostOfSales.Enabled;
            TfCostOfSales.SetNextKeyView (this.TfOverhead.GetTextField ());

            TfOverhead.EnableFormat = true;
            TfOverhead.FillData (_project.Overheads.Value.ToString (), _project.Overheads.Hint, View.Window, Colors.APP_TINT);
            TfOverhead.Enabled = _project.Overheads.Enabled;
            TfOverhead.SetNextKeyView (this.TfEstimateOfGoodWill.GetTextField ());

            // Net profit is only displayed here; PersistChanges never reads it back, so its value
            // always comes from the project.
            TfNetProfit.StringValue = ViewHelper.FormatPriceNoZeorSpace(_project.NetProfit.Value, _currencySymbol);
           
            TfEstimateOfGoodWill.EnableFormat = true;
            TfEstimateOfGoodWill.FillData (_project.EstimateOfGoodwill.Value.ToString (), _project.EstimateOfGoodwill.Hint, View.Window, Colors.APP_TINT);
            TfEstimateOfGoodWill.Enabled = _project.EstimateOfGoodwill.Enabled;
            TfEstimateOfGoodWill.SetNextKeyView (this.LbValInfoProfit.GetTextField ());

            this.dpEstimateDate.Value = _project.EstimatedDateOfIncorporation.Value;
            this.dpEstimateDate.Enabled = _project.EstimatedDateOfIncorporation.Enabled;

            // The update callback may return a new project, so the table source is given its
            // Partners again.
            _partnersTableSource.Partners = _project.Partners;

            // Refreshing the project also refreshes the selected partner's panel.
            PopulatePartner ();
        }

        /// <summary>
        /// Fills the partner panel from _project.Partners[_selectedPartner]. The whole body sits in
        /// a try block: with no partners the index throws and with null Partners the access throws,
        /// and in either case only the stack trace is written and later controls are left
        /// unchanged.
        /// </summary>
        void PopulatePartner () {
            try {
                var color = Colors.APP_TINT;
                var p = _project.Partners [_selectedPartner];
                // FillData gets the value as text plus the field's hint, the window and the tint
                // colour, in the same form used for the project fields.
                LbValInfoProfit.FillData (p.Profit.Value.ToString (), p.Profit.Hint, View.Window, color);
                LbValInfoProfit.Enabled = p.Profit.Enabled;
                LbValInfoProfit.SetNextKeyView (this.LbValInfoFirstCall.GetTextField ());

                LbValInfoFirstCall.FillData (p.FirstCall.Value.ToString (), p.FirstCall.Hint, View.Window, color);
				LbValInfoFirstCall.EnableFormat = true;
                LbValInfoFirstCall.Enabled = p.FirstCall.Enabled;
                LbValInfoFirstCall.SetNextKeyView (this.LbValInfoRequiredIncome.GetTextField ());

                LbValInfoRequiredIncome.FillData (p.RequiredIncome.Value.ToString (), p.RequiredIncome.Hint, View.Window, color);
				LbValInfoRequiredIncome.EnableFormat = true;
                LbValInfoRequiredIncome.Enabled = p.RequiredIncome.Enabled;
                LbValInfoRequiredIncome.SetNextKeyView (this.LbValInfoOtherIncome.GetTextField ());

                LbValInfoOtherIncome.FillData (p.OtherIncome.Value.ToString (), p.OtherIncome.Hint, View.Window, color);
				LbValInfoOtherIncome.EnableFormat = true;
                LbValInfoOtherIncome.Enabled = p.OtherIncome.Enabled;
                LbValInfoOtherIncome.SetNextKeyView (this.LbValInfoSpouseOtherIncome.GetTextField ());

                // The switches take a bool value and use IsEnabled, not the Enabled of the text
                // fields.
                SwSharedToSpouse.On = p.SharesToSpouse.Value;
                SwSharedToSpouse.IsEnabled = p.SharesToSpouse.Enabled;

                LbValInfoSpouseOtherIncome.FillData (p.SpouseOtherIncome.Value.ToString (), p.SpouseOtherIncome.Hint, View.Window, color);
				LbValInfoSpouseOtherIncome.EnableFormat = true;
                LbValInfoSpouseOtherIncome.Enabled = p.SpouseOtherIncome.Enabled;
                LbValInfoSpouseOtherIncome.SetNextKeyView (this.LbValInfoDividendToSpouse.GetTextField ());

                LbValInfoDividendToSpouse.FillData (p.DividendToSpouse.Value.ToString (), p.DividendToSpouse.Hint, View.Window, color);
                LbValInfoDividendToSpouse.Enabled = p.DividendToSpouse.Enabled;
                LbValInfoDividendToSpouse.SetNextKeyView (this.LbValInfoPotentialCarBIK.GetTextField ());

                LbValInfoPotentialCarBIK.FillData (p.PotentialCarBIK.Value.ToString (), p.PotentialCarBIK.Hint, View.Window, color);
				LbValInfoPotentialCarBIK.EnableFormat = true;
                LbValInfoPotentialCarBIK.Enabled = p.PotentialCarBIK.Enabled;
                LbValInfoPotentialCarBIK.SetNextKeyView (this.LbValInfoEstimatedRunningCosts.GetTextField ());

                LbValInfoEstimatedRunningCosts.FillData (p.EstimatedRunningCosts.Value.ToString (), p.EstimatedRunningCosts.Hint, View.Window, color);
				LbValInfoEstimatedRunningCosts.EnableFormat = true;
                LbValInfoEstimatedRunningCosts.Enabled = p.EstimatedRunningCosts.Enabled;
                LbValInfoEstimatedRunningCosts.SetNextKeyView (this.LbValInfoEstimatedBusiness.GetTextField ());

                LbValInfoEstimatedBusiness.FillData (p.EstimatedBusinessMileage.Value.ToString (), p.EstimatedBusinessMileage.Hint, View.Window, color);
				LbValInfoEstimatedBusiness.EnableFormat = true;
                LbValInfoEstimatedBusiness.Enabled = p.EstimatedBusinessMileage.Enabled;
                // Closes the Tab cycle by returning to the description field at the top of the
                // screen.
                LbValInfoEstimatedBusiness.SetNextKeyView (this.tfDescription);

                SwCarOwnedCompany.On = p.CarOwned.Value;
                SwCarOwnedCompany.IsEnabled = p.CarOwned.Enabled;

                // For example, a title of "Partner {0}" with the name "Anna" shows "Partner Anna";
                // a title with a bad placeholder throws here and is caught below.
                LbPartnerInfoTitle.StringValue = string.Format (_partnerInformationTitle, p.Name);
            }catch(Exception ex) {
                DebugUtils.WriteLine (ex.StackTrace);
            }
            
        }

        /// <summary>
        /// Switches the panel to another partner without saving first; the edits of the previous
        /// partner were already saved by the change handlers. The reload lets the table redraw for
        /// the new selection.
        /// </summary>
        public void ChooseDirector (int selectedIndex) {
            _selectedPartner = selectedIndex;
            PopulatePartner ();
            TablePartners.ReloadData ();
        }

        /// <summary>
        /// Removes one partner and moves the selection so the panel still shows a partner that
        /// exists. Example: with 3 partners, selection 2 and index 2 deleted, the last row is gone,
        /// so 2 stays 2 after the Min with the new length 2 and then drops to 1. With selection 2
        /// and index 0 deleted, the selection moves to 1 and stays on the same partner.
        /// </summary>
        public void DeletePartner (int selectedIndex) {
            var deletedLastRow = false;
            // The flag is computed before removal, while Length still counts the deleted row.
            if (selectedIndex == _project.Partners.Length - 1) {
                deletedLastRow = true;
            }
            var partners = _project.Partners.ToList ();
            partners.RemoveAt (selectedIndex);
            // The list copy is written back as a new array, and the table source is given that
            // array.
            _project.Partners = partners.ToArray ();
            _partnersTableSource.Partners = _project.Partners;
            // Deleting a row above the selected one moves the selected partner up one place.
            if (selectedIndex < _selectedPartner) {
                _selectedPartner--;
            }
            // Caps the index at the new partner count.
            _selectedPartner = Math.Min (_project.Partners.Length, _selectedPartner);
            // When the last row was deleted, the index steps back onto the new last row, unless it
            // is already 0.
            if (deletedLastRow && _selectedPartner > 0) {
                _selectedPartner--;
            }
            TablePartners.SelectRow (_selectedPartner, true);
            // The partner panel is refreshed first, so saving writes the newly selected partner's
            // own values back into it.
            PopulatePartner ();
            PersistChanges ();
            TablePartners.ReloadData ();
        }

        /// <summary>
        /// Renames one partner and passes the project through the update callback, without reading
        /// the other panel fields. Partner must be a reference type for this list assignment to
        /// compile, so the same objects in the project's array are renamed.
        /// </summary>
        public void UpdatePartnerName (int selectedIndex, string newName) {
            var partners = _project.Partners.ToList ();
            partners [selectedIndex].Name = newName;
            _project.Partners = partners.ToArray ();
            _project = _updateProvider (_project);
            // Only the title is updated; the panel is not refilled.
            UpdatePartnerTitleInView (newName);
        }

        void UpdatePartnerTitleInView (string newName) {
            LbPartnerInfoTitle.StringValue = string.Format (_partnerInformationTitle, newName);
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Appends a default Partner at the end and saves. The Min with the new length cannot lower
        /// an index that was valid, so the same partner stays selected. Example: 2 partners with
        /// selection 1 become 3 partners, and Min(3, 1) keeps 1.
        /// </summary>
        void HandleBtnAddPartnerClicked (object sender, EventArgs e) {
            var partners = _project.Partners.ToList ();
            partners.Add (new Partner ());
            _project.Partners = partners.ToArray ();
            // PersistChanges first writes the panel into the partner at _selectedPartner, then
            // repaints from the returned project, before the table is reloaded.
            PersistChanges ();
            TablePartners.ReloadData ();
            _selectedPartner = Math.Min (_project.Partners.Length, _selectedPartner);
            TablePartners.SelectRow (_selectedPartner, true);
        }

        /// <summary>
        /// Formats a text field with the given value using the helper's no-space variant.
        /// </summary>
        void FormatInput (NSTextField textField, int value) {  
            ViewHelper.FormatInputNoSpace(textField, value, null);
        }

        /// <summary>
        /// Copies every editable control into _project, then passes it through the update callback
        /// and repaints from the result. Each field is read with DisplayUtils.ParseInt, with 0 as
        /// the second argument.
        /// </summary>
        void PersistChanges () {
            _project.Turnover.Value = DisplayUtils.ParseInt (TfTurnover.Value, 0);
            _project.CostOfSales.Value = DisplayUtils.ParseInt (TfCostOfSales.Value, 0);
            _project.Overheads.Value = DisplayUtils.ParseInt (TfOverhead.Value, 0);
            _project.EstimateOfGoodwill.Value = DisplayUtils.ParseInt (TfEstimateOfGoodWill.Value, 0);
            _project.EstimatedDateOfIncorporation.Value = this.dpEstimateDate.Value;
            _project.Description.Value = this.tfDescription.StringValue;

            // Partner fields are written only when _selectedPartner is a valid index, so with no
            // partners only the project fields are saved.
            if (_project.Partners.Length > _selectedPartner) {
                var p = _project.Partners [_selectedPartner];
                p.Profit.Value = DisplayUtils.ParseInt (LbValInfoProfit.Value, 0);
                p.FirstCall.Value = DisplayUtils.ParseInt (LbValInfoFirstCall.Value, 0);
                p.RequiredIncome.Value = DisplayUtils.ParseInt (LbValInfoRequiredIncome.Value, 0);
                p.OtherIncome.Value = DisplayUtils.ParseInt (LbValInfoOtherIncome.Value, 0);

                p.SharesToSpouse.Value = SwSharedToSpouse.On;
                // Updates the hint that button tag 1 opens to the hint of the partner being saved.
                this.ShareToSpouHint = p.SharesToSpouse.Hint;

                p.SpouseOtherIncome.Value = DisplayUtils.ParseInt (LbValInfoSpouseOtherIncome.Value, 0);
                p.DividendToSpouse.Value = DisplayUtils.ParseInt (LbValInfoDividendToSpouse.Value, 0);
                p.PotentialCarBIK.Value = DisplayUtils.ParseInt (LbValInfoPotentialCarBIK.Value, 0);
                p.EstimatedRunningCosts.Value = DisplayUtils.ParseInt (LbValInfoEstimatedRunningCosts.Value, 0);
                p.EstimatedBusinessMileage.Value = DisplayUtils.ParseInt (LbValInfoEstimatedBusiness.Value, 0);
                p.CarOwned.Value = SwCarOwnedCompany.On;
            }
            // The returned project replaces the one edited above; later edits and repaints use it.
            _project = _updateProvider (_project);
            // Repaints on the main thread, because this method runs from control events and from
            // the partner actions.
            InvokeOnMainThread (() => {
                PopulateProject ();
            });
        }

        /// <summary>
        /// The four navigation handlers share one pattern. The controller sets errorString and
        /// responseAction through out. CheckResponse shows nothing when errorString is empty, a
        /// plain message when there is no callback, and otherwise a confirm dialog that reports the
        /// user's choice to the callback.
        /// </summary>
        private void ShowDardboard () {
            string errorString = string.Empty;
            Action<bool> responseAction = null;
            _controller.ShowDashboard (out errorString, out responseAction);
            CheckResponse (errorString, responseAction);
        }

        void GoBack () {
            string errorString = string.Empty;
            Action<bool> responseAction = null;
            _controller.ShowMenu (out errorString, out responseAction);
            CheckResponse (errorString, responseAction);
        }

        void ShowResultMenu () {
            string errorString = string.Empty;
            Action<bool> responseAction = null;
            _controller.ShowResults (out errorString, out responseAction);
            CheckResponse (errorString, responseAction);
        }

        void ShowSummaryMenu () {
            string errorString = string.Empty;
            Action<bool> responseAction = null;
            _controller.ShowSummary (out errorString, out responseAction);
            CheckResponse (errorString, responseAction);
        }

        /// <summary>
        /// Maps the clicked button's Tag, set in AwakeFromNib, to a hint. An unknown tag or a null
        /// hint shows nothing.
        /// </summary>
        void HandleButtonInfoClicked (object sender, EventArgs e) {
            Lib.Common.Hint hint = null;
            var btn = sender as CACocoaButton;
            switch (btn.Tag) {
                case 0: {
                    // The date hint is read from the current project on each click, unlike the
                    // other two, which come from fields.
                    hint = _project.EstimatedDateOfIncorporation.Hint;
                    break;
                }
                case 1: {
                    hint = this.ShareToSpouHint;
                    break;
                }
                case 2: {
                    hint = this.DescriptionHint;
                    break;
                }
            }
            if (hint != null) {
                // Shows the hint as a modal over this view's window.
                HintController.Shared.ShowModal (this.View.Window, Colors.APP_TINT, hint);
            }
        }

        /// <summary>
        /// A null or empty errorString means the navigation needs no message.
        /// </summary>
        private void CheckResponse (string errorString, Action<bool> responseAction) {
            if (!string.IsNullOrEmpty (errorString)) {
                if (responseAction == null) {
                    AlertHelper.ShowMessage (errorString);
                } else {
                    // The dialog passes the user's choice to responseAction, so that callback
                    // decides whether the navigation goes on.
                    AlertHelper.ShowAlertConfirm ("Warning!", errorString, responseAction);
                }
            }
        }
        #endregion

        #region Outlets
        /// <summary>
        /// Outlets are connected from the nib when it loads; they are null before AwakeFromNib and
        /// after ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        CACocoaButton BtnAddPartner { get; set; }

        [Outlet]
        CACocoaButton btnDescriptionHint { get; set; }

        [Outlet]
        CACocoaButton BtnEstimateDate { get; set; }

        [Outlet]
        CACocoaButton BtnHintCommenef { get; set; }

        [Outlet]
        CACocoaButton BtnHintEntrepreneur { get; set; }

        [Outlet]
        CACocoaButton BtnHintEstimateOfGoodWill { get; set; }

        [Outlet]
        CACocoaButton BtnHintPartnerInfo { get; set; }

        [Outlet]
        CACocoaButton BtnHintUsefullEconomic { get; set; }

        [Outlet]
        CACocoaButton btnNetProfitHint { get; set; }

        [Outlet]
        CACocoaButton btnSharesToSpouHint { get; set; }

        [Outlet]
        DateFieldSingleView dpEstimateDate { get; set; }

        [Outlet]
        HeaderButtonsView HeaderView { get; set; }

        [Outlet]
        NSTextField LbCommenef { get; set; }

        [Outlet]
        NSTextField LbCostOfSales { get; set; }

        [Outlet]
        NSTextField LbEntrepreneur { get; set; }

        [Outlet]
        NSTextField LbEstimateDate { get; set; }

        [Outlet]
        NSTextField LbEstimateofGoodwill { get; set; }

        [Outlet]
        NSTextField LbNetprofit { get; set; }

        [Outlet]
        NSTextField LbOverhead { get; set; }

        [Outlet]
        NSTextField LbPartnerInfoTitle { get; set; }

        [Outlet]
        NSTextField LbPartnersTitle { get; set; }

        [Outlet]
        NSTextField LbTurnover { get; set; }

        [Outlet]
        NSTextField LbUsefullEconomic { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoDividendToSpouse { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoEstimatedBusiness { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoEstimatedRunningCosts { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoFirstCall { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoOtherIncome { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoPotentialCarBIK { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoProfit { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoRequiredIncome { get; set; }

        [Outlet]
        TextFieldWithHint LbValInfoSpouseOtherIncome { get; set; }

        [Outlet]
        NSScrollView ScrollPartnerInfo { get; set; }

        [Outlet]
        NSScrollView scrollViewPartnerInfor { get; set; }

        [Outlet]
        CASwitchView SwCarOwnedCompany { get; set; }

        [Outlet]
        CASwitchView SwCommenef { get; set; }

        [Outlet]
        CASwitchView SwEntrpreneur { get; set; }

        [Outlet]
        CASwitchView SwSharedToSpouse { get; set; }

        [Outlet]
        NSTableView TablePartners { get; set; }

        [Outlet]
        TextFieldWithHint TfCostOfSales { get; set; }

        [Outlet]
        NSTextField tfDescription { get; set; }

        [Outlet]
        TextFieldWithHint TfEstimateOfGoodWill { get; set; }

        [Outlet]
        NSTextField TfNetProfit { get; set; }

        [Outlet]
        TextFieldWithHint TfOverhead { get; set; }

        [Outlet]
        TextFieldWithHint TfTurnover { get; set; }

        [Outlet]
        NSTextField TfUsefullEconomic { get; set; }

        [Outlet]
        CABackgroundColorView ViewMiddleLine { get; set; }

        /// <summary>
        /// Disposes each connected outlet and sets it to null. The null checks let this run again,
        /// or with outlets that were never connected, without error.
        /// </summary>
        void ReleaseDesignerOutlets () {
            if (btnDescriptionHint != null) {
                btnDescriptionHint.Dispose ();
                btnDescriptionHint = null;
            }

            if (BtnAddPartner != null) {
                BtnAddPartner.Dispose ();
                BtnAddPartner = null;
            }

            if (BtnEstimateDate != null) {
                BtnEstimateDate.Dispose ();
                BtnEstimateDate = null;
            }

            if (BtnHintCommenef != null) {
                BtnHintCommenef.Dispose ();
                BtnHintCommenef = null;
            }

            if (BtnHintEntrepreneur != null) {
                BtnHintEntrepreneur.Dispose ();
                BtnHintEntrepreneur = null;
            }

            if (BtnHintEstimateOfGoodWill != null) {
                BtnHintEstimateOfGoodWill.Dispose ();
                BtnHintEstimateOfGoodWill = null;
            }

            if (BtnHintPartnerInfo != null) {
                BtnHintPartnerInfo.Dispose ();
                BtnHintPartnerInfo = null;
            }

            if (BtnHintUsefullEconomic != null) {
                BtnHintUsefullEconomic.Dispose ();
                BtnHintUsefullEconomic = null;
            }

            if (btnNetProfitHint != null) {
                btnNetProfitHint.Dispose ();
                btnNetProfitHint = null;
            }

            if (btnSharesToSpouHint != null) {
                btnSharesToSpouHint.Dispose ();
                btnSharesToSpouHint = null;
            }

            if (dpEstimateDate != null) {
                dpEstimateDate.Dispose ();
                dpEstimateDate = null;
            }

            if (HeaderView != null) {
                HeaderView.Dispose ();
                HeaderView = null;
            }

            if (LbCommenef != null) {
                LbCommenef.Dispose ();
                LbCommenef = null;
            }

            if (LbCostOfSales != null) {
                LbCostOfSales.Dispose ();
                LbCostOfSales = null;
            }

            if (LbEntrepreneur != null) {
                LbEntrepreneur.Dispose ();
                LbEntrepreneur = null;
            }

            if (LbEstimateDate != null) {
                LbEstimateDate.Dispose ();
                LbEstimateDate = null;
            }

            if (LbEstimateofGoodwill != null) {
                LbEstimateofGoodwill.Dispose ();
                LbEstimateofGoodwill = null;
            }

            if (LbNetprofit != null) {
                LbNetprofit.Dispose ();
                LbNetprofit = null;
            }

            if (LbOverhead != null) {
                LbOverhead.Dispose ();
                LbOverhead = null;
            }

            if (LbPartnerInfoTitle != null) {
                LbPartnerInfoTitle.Dispose ();
                LbPartnerInfoTitle = null;
            }

            if (LbPartnersTitle != null) {
                LbPartnersTitle.Dispose ();
                LbPartnersTitle = null;
            }

            if (LbTurnover != null) {
                LbTurnover.Dispose ();
                LbTurnover = null;
            }

            if (LbUsefullEconomic != null) {
                LbUsefullEconomic.Dispose ();
                LbUsefullEconomic = null;
            }

            if (LbValInfoDividendToSpouse != null) {
                LbValInfoDividendToSpouse.Dispose ();
                LbValInfoDividendToSpouse = null;
            }

            if (LbValInfoEstimatedBusiness != null) {
                LbValInfoEstimatedBusiness.Dispose ();
                LbValInfoEstimatedBusiness = null;
            }

            if (LbValInfoEstimatedRunningCosts != null) {
                LbValInfoEstimatedRunningCosts.Dispose ();
                LbValInfoEstimatedRunningCosts = null;
            }

            if (LbValInfoFirstCall != null) {
                LbValInfoFirstCall.Dispose ();
                LbValInfoFirstCall = null;
            }

            if (LbValInfoOtherIncome != null) {
                LbValInfoOtherIncome.Dispose ();
                LbValInfoOtherIncome = null;
            }

            if (LbValInfoPotentialCarBIK != null) {
                LbValInfoPotentialCarBIK.Dispose ();
                LbValInfoPotentialCarBIK = null;
            }

            if (LbValInfoProfit != null) {
                LbValInfoProfit.Dispose ();
                LbValInfoProfit = null;
            }

            if (LbValInfoRequiredIncome != null) {
                LbValInfoRequiredIncome.Dispose ();
                LbValInfoRequiredIncome = null;
            }

            if (LbValInfoSpouseOtherIncome != null) {
                LbValInfoSpouseOtherIncome.Dispose ();
                LbValInfoSpouseOtherIncome = null;
            }

            if (ScrollPartnerInfo != null) {
                ScrollPartnerInfo.Dispose ();
                ScrollPartnerInfo = null;
            }

            if (scrollViewPartnerInfor != null) {
                scrollViewPartnerInfor.Dispose ();
                scrollViewPartnerInfor = null;
            }

            if (SwCarOwnedCompany != null) {
                SwCarOwnedCompany.Dispose ();
                SwCarOwnedCompany = null;
            }

            if (SwCommenef != null) {
                SwCommenef.Dispose ();
                SwCommenef = null;
            }

            if (SwEntrpreneur != null) {
                SwEntrpreneur.Dispose ();
                SwEntrpreneur = null;
            }

            if (SwSharedToSpouse != null) {
                SwSharedToSpouse.Dispose ();
                SwSharedToSpouse = null;
            }

            // The table is disposed here, but the partners source it uses is held separately in
            // _partnersTableSource.
            if (TablePartners != null) {
                TablePartners.Dispose ();
                TablePartners = null;
            }

            if (TfCostOfSales != null) {
                TfCostOfSales.Dispose ();
                TfCostOfSales = null;
            }

            if (tfDescription != null) {
                tfDescription.Dispose ();
                tfDescription = null;
            }

            if (TfEstimateOfGoodWill != null) {
                TfEstimateOfGoodWill.Dispose ();
                TfEstimateOfGoodWill = null;
            }

            if (TfNetProfit != null) {
                TfNetProfit.Dispose ();
                TfNetProfit = null;
            }

            if (TfOverhead != null) {
                TfOverhead.Dispose ();
                TfOverhead = null;
            }

            if (TfTurnover != null) {
                TfTurnover.Dispose ();
                TfTurnover = null;
            }

            if (TfUsefullEconomic != null) {
                TfUsefullEconomic.Dispose ();
                TfUsefullEconomic = null;
            }

            if (ViewMiddleLine != null) {
                ViewMiddleLine.Dispose ();
                ViewMiddleLine = null;
            }
        }
        #endregion
    }
}
