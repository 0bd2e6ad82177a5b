/*
 * Drives a macOS screen for editing a business's data entry and its list of directors or partners,
 * linking nib outlets to an IModifyEntryDataModeController. Begin stores the entry, the flags and
 * an update callback, then on the main thread enables the controls and fills them through
 * ApplyDataEntry. Field edits, adding a director, the amount toggle, renames and going back call
 * PersistChanges. It copies the UI values into the shared DataEntry, passes it through the update
 * callback, keeps the entry it returns and redraws from it. A nested table source lists the
 * directors and reports the selection through ChooseDirector, which sets the director that the
 * per-director fields edit.
 */
namespace App.RP.OSX
{
    using Common.ModifyEntryDataMode;
    using Common;
    using Common.Externals;
    using Lib.OSX;
    using WeakSubscription = Lib.OSX.WeakSubscription;
    using MonoMac.AppKit;
    using MonoMac.Foundation;
    using System;
    using Lib.OSX.AppCore;
    using Lib.Common;
    using System.Collections.Generic;

    [Register ("ModifyEntryDataModeViewController")]
    public class ModifyEntryDataModeViewController : CANibViewController, IModifyEntryDataModeUserInterface
    {
        /// <summary>
        /// Receives hint requests and navigation; it is passed in once through the constructor.
        /// </summary>
        private IModifyEntryDataModeController _controller;
        /// <summary>
        /// The entry being edited. It stays null until the main-thread block in Begin runs, and
        /// PersistChanges does nothing while it is null.
        /// </summary>
        private DataEntry _dataEntry;
        /// <summary>
        /// Called with the edited entry; its return value replaces _dataEntry, so it may hand back
        /// the same object or a new one.
        /// </summary>
        private Func<DataEntry, DataEntry> _updateProvider;
        /// <summary>
        /// Index into _dataEntry.Directors of the director whose taxable income, share percentage
        /// and salary are shown in the per-director fields.
        /// </summary>
        private int _currentDirectorIndex;
        /// <summary>
        /// Created in Intialize and bound to TableViewDirectors in AwakeFromNib; ApplyDataEntry
        /// hands it the current director array.
        /// </summary>
        private DirectorTableViewSource _directorTableSource;
        /// <summary>
        /// Set by Begin; it decides whether text fields, buttons, the switch and director cells
        /// accept input.
        /// </summary>
        private bool _editable;
        /// <summary>
        /// Set by Begin; it shows or hides the add-director button and gates the share-percentage
        /// field and director cell editing.
        /// </summary>
        private bool _allowPartnership;

        /// <summary>
        /// The base class loads ModifyEntryDataModeView; no nib name or bundle is passed.
        /// </summary>
        public ModifyEntryDataModeViewController (IModifyEntryDataModeController controller) : base (typeof (ModifyEntryDataModeView), null)
        {
            _controller = controller;
        }

        /// <summary>
        /// Read by the table source when building cells.
        /// </summary>
        public bool Editable {
            get { return _editable; }
        }

        /// <summary>
        /// Exposes the partnership flag under a director-editing name for the table source.
        /// </summary>
        public bool AllowEditDirectors {
            get { return _allowPartnership; }
        }

        /// <summary>
        /// Builds the table source before AwakeFromNib, which assigns it to the table.
        /// </summary>
        protected override void Intialize ()
        {
            base.Intialize ();
            _directorTableSource = new DirectorTableViewSource (this);
        }

        /// <summary>
        /// Wires the nib outlets: hint buttons, the add-director button, header navigation, the
        /// director table and change handlers on the numeric fields.
        /// </summary>
        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();

            // The position of each button in this array becomes its Tag, and
            // HandleButtonInfoClicked maps tags to hints by that position. Reordering this array
            // changes which hint each button shows unless the switch is changed to match.
            CACocoaButton[] infoBtns = new CACocoaButton[] {
                this.BtnAdjustToAmountInfo,
                this.BtnAmountToDistributeInfo,
                this.BtnBalanceOnDirectorLoanAccountInfo,
                this.BtnNumberOfAssCompanyInfo,
                this.BtnProfitChargeableInfo,
                this.BtnPercentageShareInfo,
                this.BtnSalaryAlreadyPaidInfo,
                this.BtnTaxableIncomeInfo,
                this.BtnHintBusinessName,
                this.BtnHintAlphaIndexTrades,
                this.BtnNumberManagersHint
            };
            
            for (int i = 0; i < infoBtns.Length; i++) {
                var btn = infoBtns[i];
                btn.Tag = i;
                StyleHelper.StyleHintButton(btn, "App.RP.OSX.Resources.ic_question_mark.png", this.GetType().Assembly);
                // Subscribed through the weak-handler helper instead of a direct delegate.
                btn.Clicked += Lib.OSX.WeakSubscription.Weak.WeakHandler(new EventHandler(HandleButtonInfoClicked));         
            }

            this.BtnAddDirector.Bordered = false;
            this.BtnAddDirector.SetImageResource("App.RP.OSX.Resources.ic_add_green.png", this.GetType().Assembly);
            this.BtnAddDirector.Clicked += HandleAddDirectorClicked;
            this.BtnAddDirector.ToolTip = "Add Director";

            // Styles the button's layer if it already has one; ViewDidMoveToWindow repeats this
            // once the view is in a window.
            SetupButtonAdjustToAmount(this.BtnAdjustToAmount);

            // The left header holds Dashboard and Back; only Back persists edits before
            // navigating.
            this.HeaderView.LeftHeaderButtonViewModels = new HeaderButtonViewModel[] { new HeaderButtonViewModel(ButtonTypeEnum.Dashboard, ShowDashboard, true), new HeaderButtonViewModel (ButtonTypeEnum.Back, GoBack, true) };

            this.HeaderView.RightHeaderButtonViewModels = new HeaderButtonViewModel[] {
                new HeaderButtonViewModel (ButtonTypeEnum.YourSolution, this.ShowYourSolution, true),
                new HeaderButtonViewModel (ButtonTypeEnum.CustomPlan, this.ShowCustomSolution, true)
            };

            this.TableViewDirectors.Source = _directorTableSource;
            // Rows are not highlighted by the table; each DirectorCellView is marked selected by
            // the table source instead.
            this.TableViewDirectors.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
          
            // Begins on the first director until the table reports a selection.
            _currentDirectorIndex = 0;
            
            // Each text change triggers a full persist and redraw, so values are saved while
            // typing, not only when editing ends.
            this.TextFieldNumberOwnerManager.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));
          
            this.TextFieldNumberOfAssCompany.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));
          
            this.TextFieldPercentageShare.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));
          
            this.TextFieldTaxableIncome.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));
          
            this.TextFieldSalaryAlreadyPaid.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));
          
            this.TextFieldProfitChargeable.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));
          
            this.TextFieldAmountToDistribute.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));
          
            this.TextFieldBalanceOnDirectorLoanAccount.Changed += WeakSubscription.Weak.WeakHandler(new EventHandler(delegate(object s, EventArgs e) {
                PersistChanges(false);
            }));

            // Label styling for the adjusted-amount toggle; its title text is set later by
            // ApplyDataEntry from GrossDistribution.
            this.BtnAdjustToAmount.TextField.Font = NSFont.LabelFontOfSize(10);
            this.BtnAdjustToAmount.TextField.TextColor = NSColor.White;
            this.BtnAdjustToAmount.Clicked += OnBtnAdjustToAmountClicked;
            this.SwitchViewAlchemyDirectIncludeFinance.TintColor = Resources.Colors.APP_TINT;
        }

        /// <summary>
        /// Chooses a hint by the sender's Tag, set from its position in the AwakeFromNib array. For
        /// example, tag 0 is BtnAdjustToAmountInfo and asks for the gross-distributions hint.
        /// </summary>
        private void HandleButtonInfoClicked (object sender, EventArgs e)
        {
            Hint hint = null;
            CACocoaButton btn = (CACocoaButton)sender;
            switch (btn.Tag) {
            case 0:
                hint = _controller.GetGrossDistributionsHint ();
                break;
            case 1:
                hint = _controller.GetAmountToDistributeHint ();
                break;
            case 2:
                hint = _controller.GetBalanceOnDirectorsLoanAccountHint ();
                break;
            case 3:
                hint = _controller.GetNumberAsAssociatedCompaniesHint ();
                break;
            case 4:
                hint = _controller.GetProfitsChargeableToCorporationTaxHint ();
                break;
            case 5:
                hint = _controller.GetPercentageOfSharesHint ();
                break;
            case 6:
                hint = _controller.GetSalaryAlreadyPaidHint ();
                break;
            case 7:
                hint = _controller.GetOtherTaxableIncomeHint ();
                break;
            case 8:
                hint = _controller.GetBusinessNameHint ();
                break;
            case 9:
                hint = _controller.GetAlphaIndexTradesHint ();
                break;
            case 10:
                hint = _controller.GetNumberOfOwnerManagersHint ();
                break;
            }

            // A tag outside 0 to 10, or a controller that returns null, shows nothing.
            if (hint != null)
                HintUIHelper.SharedInstance.ShowModal (btn, hint);
        }

        /// <summary>
        /// Rebuilds the director array one element longer, copying each existing director through
        /// the Director copy constructor and adding a default-named one. With 2 directors the new
        /// array has 3 entries and the last is named "Partner 3".
        /// </summary>
        private void HandleAddDirectorClicked (object sender, EventArgs args)
        {
            Director[] dirs = new Director[_dataEntry.Directors.Length + 1];

            for (int i = 0; i < _dataEntry.Directors.Length; i++) {
                dirs[i] = new Director (_dataEntry.Directors[i]);
            }

            dirs[_dataEntry.Directors.Length] = new Director {
                Name = "Partner " + (_dataEntry.Directors.Length + 1),
            };
                        
            _dataEntry.Directors = dirs;
            // Updates the count display to the new length before persisting; PersistChanges does
            // not read this field.
            this.TextFieldNumberOwnerManager.StringValue = dirs.Length.ToString ();
            PersistChanges (false);
        }

        /// <summary>
        /// Removes the director at index by passing that element to ArrayUtils.Remove, runs the
        /// update callback and redraws at once. Unlike PersistChanges, it reads no text fields
        /// first, so typed values not yet persisted are not copied into the entry here.
        /// </summary>
        public void DeleteDriector (int index)
        {
            Director[] dirs = ArrayUtils.Remove (_dataEntry.Directors, _dataEntry.Directors[index]);
            _dataEntry.Directors = dirs;
            _dataEntry = _updateProvider (_dataEntry);
            ApplyDataEntry ();
        }

        private void ShowYourSolution ()
        {
            _controller.ShowYourSolution ();
        }

        private void ShowCustomSolution ()
        {
            _controller.ShowCustomSolution ();
        }

        /// <summary>
        /// Saves pending field values before leaving, unlike the dashboard and solution buttons.
        /// </summary>
        private void GoBack ()
        {
            PersistChanges (false);
            _controller.ShowIllustration ();
        }

        private void ShowDashboard ()
        {
            _controller.ShowDashboard ();
        }

        /// <summary>
        /// Re-applies the layer styling once the view is attached to a window, because
        /// SetupButtonAdjustToAmount skips views that have no layer.
        /// </summary>
        public override void ViewDidMoveToWindow (NSView view)
        {
            base.ViewDidMoveToWindow (view);

            if (view.Window != null) {
                SetupButtonAdjustToAmount (this.BtnAdjustToAmount);
            }
        }

        public override void UpdateTitleView ()
        {
            base.UpdateTitleView ();
            // A null title is shown as an empty label.
            this.HeaderView.LabelTitle.StringValue = this.Title ?? string.Empty;
        }

        /// <summary>
        /// Flips between gross and adjusted distribution; the redraw after persisting updates the
        /// button title.
        /// </summary>
        private void OnBtnAdjustToAmountClicked (object sender, EventArgs e)
        {
            _dataEntry.GrossDistribution = !_dataEntry.GrossDistribution;
            PersistChanges (false);
        }

        /// <summary>
        /// Runs the alert on the main thread and waits for it, so callers on other threads can use
        /// it.
        /// </summary>
        public void ShowWarningMessage (string message)
        {
            InvokeOnMainThread (delegate {
                AlertHelper.ShowMessage (message, null);
            });
        }

        /// <summary>
        /// Title, flags and callback are stored on the calling thread, while the entry itself and
        /// all control updates are set in a later main-thread block. Until that block runs,
        /// _dataEntry keeps its previous value (null on first use), so change events persist
        /// nothing.
        /// </summary>
        public void Begin (string title, bool editable, string currencySymbol, bool allowPartnership, string partnersTitle, DataEntry dataEntry, Func<DataEntry, DataEntry> updateProvider)
        {
            this.Title = title;

            _editable = editable;
            _allowPartnership = allowPartnership;
            _updateProvider = updateProvider;
            this.BeginInvokeOnMainThread (delegate {
                _dataEntry = dataEntry;

                this.BtnAddDirector.Hidden = !_allowPartnership;
                // The share-percentage field is editable only when the screen is editable and
                // partnerships are allowed.
                ControlUtils.EnableTextField (this.TextFieldPercentageShare, _editable && _allowPartnership, false);
                this.TextFieldPartnerTitle.StringValue = partnersTitle;

                // The per-director share field and the owner-manager count are left out here; they
                // are handled just above and in ApplyDataEntry.
                NSTextField[] allTextFields = new NSTextField[] { 
                    this.TextFieldBusinessName, 
                    this.TextFieldProfitChargeable, 
                    this.TextFieldAmountToDistribute, 
                    this.TextFieldBalanceOnDirectorLoanAccount, 
                    this.TextFieldNumberOfAssCompany, 
                    this.TextFieldTaxableIncome, 
                    this.TextFieldSalaryAlreadyPaid, 
                };
              
                foreach (NSTextField tf in allTextFields) {
                    ControlUtils.EnableTextField (tf, _editable, false);
                }
            
                this.BtnAddDirector.Enabled = _editable;
                this.BtnAdjustToAmount.Enabled = _editable;

                this.SwitchViewAlchemyDirectIncludeFinance.IsEnabled = _editable;
              
                // Filled before the currency labels are set, and after the enable states so the
                // fields have their final enabled state.
                ApplyDataEntry ();

                NSTextField[] labelCurrencySymbols = new NSTextField[] {
                    LabelSalaryCurrencySymbol,
                    LabelTaxableIncomeCurrencySymbol
                };

                foreach (NSTextField tf in labelCurrencySymbols) {
                    // For example, a currency symbol "£" shows as "(£)".
                    tf.StringValue = string.Format ("({0})", currencySymbol);
                }
            });
        }

        /// <summary>
        /// Called by the table source when the selection changes. It points the per-director fields
        /// at the chosen director and loads that director's three values. The header gets "
        /// information" appended only when the name is non-empty; a null or empty name is shown as
        /// is.
        /// </summary>
        public void ChooseDirector (int indexDirector)
        {
            var dirName = _dataEntry.Directors[indexDirector].Name;
            if (!string.IsNullOrEmpty (dirName)) {
                dirName += " information";
            }
            this.TextFieldDirectorHeader.StringValue = dirName;
            // Set before the fields are filled, so a persist triggered by these text changes
            // writes into the newly chosen director.
            _currentDirectorIndex = indexDirector;
            FormatDataForInput (this.TextFieldTaxableIncome, _dataEntry.Directors [indexDirector].OtherTaxableIncome);
            FormatDataForInput (this.TextFieldPercentageShare, _dataEntry.Directors [indexDirector].PercentageOfShares);
            FormatDataForInput (this.TextFieldSalaryAlreadyPaid, _dataEntry.Directors [indexDirector].SalaryAlreadyPaid);
        }

        /// <summary>
        /// Pushes _dataEntry into every entry-level control, refreshes the table and sets the
        /// amount-toggle title. The per-director fields are refreshed when the table reselects a
        /// row, which calls ChooseDirector.
        /// </summary>
        private void ApplyDataEntry ()
        {
            this.TextFieldBusinessName.StringValue = _dataEntry.BusinessDesc ?? string.Empty;
            this.SwitchViewAlchemyDirectIncludeFinance.On = _dataEntry.AchemyDirectIncludeFinance;

            FormatDataForInput (this.TextFieldProfitChargeable, _dataEntry.ProfitChargeableToCorporateTax);
            FormatDataForInput (this.TextFieldAmountToDistribute, _dataEntry.AmountToDistribute);
            // The owner-manager count comes from the entry's own calculation and is shown
            // read-only by the next call.
            FormatDataForInput (this.TextFieldNumberOwnerManager, _dataEntry.GetNumberOfOwnerManagers ());
            FormatDataForInput (this.TextFieldBalanceOnDirectorLoanAccount, _dataEntry.BalanceOnDirectorsLoanAccount);
            FormatDataForInput (this.TextFieldNumberOfAssCompany, _dataEntry.NumberOfAssociatedCompanies);
            ControlUtils.EnableTextField (this.TextFieldNumberOwnerManager, false, true);

            _directorTableSource.Directors = _dataEntry.Directors;
            if (this.TableViewDirectors != null) {
                // Keeps the current row inside the director array. With 3 directors and no
                // selection (-1), Min(-1, 2) is -1 and Max gives 0. After a delete leaves 2
                // directors with row 4 selected, Min(4, 1) gives 1. With no directors the index is
                // 0.
                _currentDirectorIndex = Math.Max (0, Math.Min (this.TableViewDirectors.SelectedRow, _dataEntry.Directors.Length - 1));
                this.TableViewDirectors.ReloadData ();
                // Reselecting the row also makes the table source call ChooseDirector, which
                // reloads the per-director fields.
                this.TableViewDirectors.SelectRow (_currentDirectorIndex, true);
            }    

            // The title names the option the click will switch to: gross distribution shows
            // "Unadjusted Amount".
            if (_dataEntry.GrossDistribution) {
                this.BtnAdjustToAmount.Title = "Unadjusted Amount";
            } else {
                this.BtnAdjustToAmount.Title = "Adjusted Amount";
            }
        }

        /// <summary>
        /// Copies the editable controls into _dataEntry, writes the per-director fields into the
        /// current director, runs the update callback and queues a redraw. All shown callers pass
        /// false, so the director fields are always written.
        /// </summary>
        private void PersistChanges (bool isDelete)
        {
            // Returns while Begin has not supplied a callback and an entry, for example when
            // change events fire during setup.
            if (_updateProvider == null || _dataEntry == null) {
                return;
            }

            _dataEntry.BusinessDesc = this.TextFieldBusinessName.StringValue;
            _dataEntry.AchemyDirectIncludeFinance = this.SwitchViewAlchemyDirectIncludeFinance.On;
            // Values are parsed with 0 passed as the default. The loan balance is parsed as a
            // double and the other numeric fields as ints.
            _dataEntry.ProfitChargeableToCorporateTax = DisplayUtils.ParseInt (this.TextFieldProfitChargeable.StringValue, 0);
            _dataEntry.AmountToDistribute = DisplayUtils.ParseInt (this.TextFieldAmountToDistribute.StringValue, 0);
            _dataEntry.BalanceOnDirectorsLoanAccount = DisplayUtils.ParseDouble (this.TextFieldBalanceOnDirectorLoanAccount.StringValue, 0);
            _dataEntry.NumberOfAssociatedCompanies = DisplayUtils.ParseInt (this.TextFieldNumberOfAssCompany.StringValue, 0);
            // update data for director's fileds                
            if (_dataEntry.Directors != null && _currentDirectorIndex >= 0 && _currentDirectorIndex < _dataEntry.Directors.Length) {    
                // The enclosing condition already limits the index to the array bounds.
                if (_dataEntry.Directors.Length <= _currentDirectorIndex) {
                    _currentDirectorIndex--;
                }
                if (!isDelete) {
                    _dataEntry.Directors [_currentDirectorIndex].OtherTaxableIncome = DisplayUtils.ParseInt (this.TextFieldTaxableIncome.StringValue, 0);
                    // Each director field is rewritten with its parsed int, so the shown text
                    // matches what was stored.
                    this.TextFieldTaxableIncome.StringValue = _dataEntry.Directors [_currentDirectorIndex].OtherTaxableIncome.ToString ();

                    _dataEntry.Directors [_currentDirectorIndex].PercentageOfShares = DisplayUtils.ParseInt (this.TextFieldPercentageShare.StringValue, 0);
                    this.TextFieldPercentageShare.StringValue = _dataEntry.Directors [_currentDirectorIndex].PercentageOfShares.ToString ();

                    _dataEntry.Directors [_currentDirectorIndex].SalaryAlreadyPaid = DisplayUtils.ParseInt (this.TextFieldSalaryAlreadyPaid.StringValue, 0);
                    this.TextFieldSalaryAlreadyPaid.StringValue = _dataEntry.Directors [_currentDirectorIndex].SalaryAlreadyPaid.ToString ();
                }
            }
            // The callback may return another DataEntry object; later edits write into whatever it
            // returns.
            _dataEntry = _updateProvider (_dataEntry);
            // The redraw is queued, not run inline, so it happens after the current change event
            // has finished.
            this.BeginInvokeOnMainThread (ApplyDataEntry);
        }

        /// <summary>
        /// Shows a number with the currency input formatter and an empty symbol; int values are
        /// widened to double here.
        /// </summary>
        private void FormatDataForInput (NSTextField tf, double data)
        {
            tf.StringValue = Helper.FormatDoubleToCurrencyForInput (data, string.Empty);
        }

        /// <summary>
        /// Rounds and tints the button's layer; does nothing if the view has no layer.
        /// </summary>
        private static void SetupButtonAdjustToAmount (NSView view)
        {
            if (view.Layer == null) {
                return;
            }

            var layer = view.Layer;
            layer.CornerRadius = 5f;
            layer.BackgroundColor = Resources.Colors.APP_TINT_CGCOLOR;
        }

        /// <summary>
        /// Feeds the director table from the Directors list and tracks the highlighted row itself
        /// in SelectedIndex, because the table's own highlighting is turned off.
        /// </summary>
        private class DirectorTableViewSource : NSTableViewSource
        {
            private ModifyEntryDataModeViewController _controller;

            /// <summary>
            /// Row last reported as selected, or -1 before any selection; it is kept when the
            /// table's selection becomes empty.
            /// </summary>
            public int SelectedIndex = -1;

            public DirectorTableViewSource (ModifyEntryDataModeViewController controller)
            {
                _controller = controller;
            }

            public IList<Director> Directors {
                get;
                set;
            }

            public override int GetRowCount (NSTableView tableView)
            {
                // No list means an empty table, not an error.
                return Directors != null ? Directors.Count : 0;
            }

            public override NSView GetViewForItem (NSTableView tableView, NSTableColumn tableColumn, int row)
            {
                // Reuses cells by the "Cell" identifier and creates one with a back-reference to
                // the view controller when none is free.
                DirectorCellView view = (DirectorCellView)tableView.MakeView ("Cell", this);
                if (view == null) {
                    view = new DirectorCellView {
                        Identifier = "Cell",
                        Controller = _controller
                    };
                }

                // Editing is allowed only when both the screen and partnerships allow it; the last
                // argument passes the partnership flag alone.
                view.Populate (
                    Directors [row], 
                    row, 
                    _controller.Editable && _controller.AllowEditDirectors,
                    _controller.AllowEditDirectors);
                view.SetAsSelected (row == SelectedIndex);
                return view;
            }

            public override float GetRowHeight (NSTableView tableView, int row)
            {
                return 50;
            }

            /// <summary>
            /// Marks the new cell as selected and unmarks the previous one, then reports the row to
            /// the view controller. If the table's selection is cleared (-1), the previous
            /// SelectedIndex is kept and that director is chosen again.
            /// </summary>
            public override void SelectionDidChange (NSNotification notification)
            {
                var tableView = notification.Object as NSTableView;
                var selectedView = GetSelectedCellView (tableView);
                if (selectedView != null) {
                    selectedView.SetAsSelected (true);

                    if (SelectedIndex != -1) {
                        // Looks up the old row's view without creating one; a row that is not on
                        // screen returns null and is skipped.
                        var oldSelectedView = tableView.GetView (0, SelectedIndex, false) as DirectorCellView;
                        if (oldSelectedView != null && oldSelectedView != selectedView) {
                            oldSelectedView.SetAsSelected (false);
                        }
                    }
                }

                SelectedIndex = tableView.SelectedRow == -1 ? SelectedIndex : tableView.SelectedRow;
                // Guards against a stale index, for example after the list shrinks and the table
                // reloads.
                if (SelectedIndex >= 0 && SelectedIndex < tableView.RowCount) {
                    Director dir = Directors [SelectedIndex];
                    _controller.ChooseDirector (SelectedIndex);
                }
            }

            /// <summary>
            /// Returns the loaded cell view of the selected row, or null when there is no table, no
            /// selection or the row is out of range.
            /// </summary>
            private DirectorCellView GetSelectedCellView (NSTableView tableView)
            {
                if (tableView == null) {
                    return null;
                }

                var selectedRow = tableView.SelectedRow;
                if (selectedRow < 0 || selectedRow >= tableView.RowCount) {
                    return null;
                }
                
                var view = tableView.GetView (0, selectedRow, false) as DirectorCellView;
                return view;
            }
        }

        /// <summary>
        /// Updates the header while a director is renamed, without persisting.
        /// </summary>
        public void DirectorTitleChanged (Director director)
        {
            this.TextFieldDirectorHeader.StringValue = director.Name + " information";
        }

        /// <summary>
        /// Called when a rename ends: it updates the header and then persists the entry.
        /// </summary>
        public void DirectorTitleChangedFinish (Director director)
        {
            this.TextFieldDirectorHeader.StringValue = director.Name + " information";
            PersistChanges (false);
        }

        /// <summary>
        /// Outlets filled from the nib; they stay null until the nib is loaded, and
        /// ReleaseDesignerOutlets disposes them.
        /// </summary>
        [Outlet]
        CACocoaButton BtnAddDirector { get; set; }

        [Outlet]
        CAButton BtnAdjustToAmount { get; set; }

        [Outlet]
        CACocoaButton BtnAdjustToAmountInfo { get; set; }

        [Outlet]
        CACocoaButton BtnAmountToDistributeInfo { get; set; }

        [Outlet]
        CACocoaButton BtnBalanceOnDirectorLoanAccountInfo { get; set; }

        [Outlet]
        CACocoaButton BtnBusinessNameInfo { get; set; }

        [Outlet]
        CACocoaButton BtnHintAlphaIndexTrades { get; set; }

        [Outlet]
        CACocoaButton BtnHintBusinessName { get; set; }

        [Outlet]
        CACocoaButton BtnNumberManagersHint { get; set; }

        [Outlet]
        CACocoaButton BtnNumberOfAssCompanyInfo { get; set; }

        [Outlet]
        CACocoaButton BtnNumberOwnerManagerInfo { get; set; }

        [Outlet]
        CACocoaButton BtnPercentageShareInfo { get; set; }

        [Outlet]
        CACocoaButton BtnProfitChargeableInfo { get; set; }

        [Outlet]
        CACocoaButton BtnSalaryAlreadyPaidInfo { get; set; }

        [Outlet]
        CACocoaButton BtnTaxableIncomeInfo { get; set; }

        [Outlet]
        HeaderButtonsView HeaderView { get; set; }

        [Outlet]
        NSTextField LabelSalaryCurrencySymbol { get; set; }

        [Outlet]
        NSTextField LabelTaxableIncomeCurrencySymbol { get; set; }

        [Outlet]
        CASwitchView SwitchViewAlchemyDirectIncludeFinance { get; set; }

        [Outlet]
        NSTableView TableViewDirectors { get; set; }

        [Outlet]
        NSTextField TextFieldAmountToDistribute { get; set; }

        [Outlet]
        NSTextField TextFieldBalanceOnDirectorLoanAccount { get; set; }

        [Outlet]
        NSTextField TextFieldBusinessName { get; set; }

        [Outlet]
        NSTextField TextFieldDirectorHeader { get; set; }

        [Outlet]
        NSTextField TextFieldNumberOfAssCompany { get; set; }

        [Outlet]
        NSTextField TextFieldNumberOwnerManager { get; set; }

        [Outlet]
        NSTextField TextFieldPartnerTitle { get; set; }

        [Outlet]
        NSTextField TextFieldPercentageShare { get; set; }

        [Outlet]
        NSTextField TextFieldProfitChargeable { get; set; }

        [Outlet]
        NSTextField TextFieldSalaryAlreadyPaid { get; set; }

        [Outlet]
        NSTextField TextFieldTaxableIncome { get; set; }

        [Outlet]
        NSTextField TextFiledMessage { get; set; }

        /// <summary>
        /// Disposes every outlet that is set and nulls it, so a second call skips the ones already
        /// released.
        /// </summary>
        void ReleaseDesignerOutlets ()
        {
            if (TextFieldPartnerTitle != null) {
                TextFieldPartnerTitle.Dispose ();
                TextFieldPartnerTitle = null;
            }

            if (BtnAddDirector != null) {
                BtnAddDirector.Dispose ();
                BtnAddDirector = null;
            }

            if (BtnAdjustToAmount != null) {
                BtnAdjustToAmount.Dispose ();
                BtnAdjustToAmount = null;
            }

            if (BtnAdjustToAmountInfo != null) {
                BtnAdjustToAmountInfo.Dispose ();
                BtnAdjustToAmountInfo = null;
            }

            if (BtnAmountToDistributeInfo != null) {
                BtnAmountToDistributeInfo.Dispose ();
                BtnAmountToDistributeInfo = null;
            }

            if (BtnBalanceOnDirectorLoanAccountInfo != null) {
                BtnBalanceOnDirectorLoanAccountInfo.Dispose ();
                BtnBalanceOnDirectorLoanAccountInfo = null;
            }

            if (BtnBusinessNameInfo != null) {
                BtnBusinessNameInfo.Dispose ();
                BtnBusinessNameInfo = null;
            }

            if (BtnHintAlphaIndexTrades != null) {
                BtnHintAlphaIndexTrades.Dispose ();
                BtnHintAlphaIndexTrades = null;
            }

            if (BtnHintBusinessName != null) {
                BtnHintBusinessName.Dispose ();
                BtnHintBusinessName = null;
            }

            if (BtnNumberManagersHint != null) {
                BtnNumberManagersHint.Dispose ();
                BtnNumberManagersHint = null;
            }

            if (BtnNumberOfAssCompanyInfo != null) {
                BtnNumberOfAssCompanyInfo.Dispose ();
                BtnNumberOfAssCompanyInfo = null;
            }

            if (BtnNumberOwnerManagerInfo != null) {
                BtnNumberOwnerManagerInfo.Dispose ();
                BtnNumberOwnerManagerInfo = null;
            }

            if (BtnPercentageShareInfo != null) {
                BtnPercentageShareInfo.Dispose ();
                BtnPercentageShareInfo = null;
            }

            if (BtnProfitChargeableInfo != null) {
                BtnProfitChargeableInfo.Dispose ();
                BtnProfitChargeableInfo = null;
            }

            if (BtnSalaryAlreadyPaidInfo != null) {
                BtnSalaryAlreadyPaidInfo.Dispose ();
                BtnSalaryAlreadyPaidInfo = null;
            }

            if (BtnTaxableIncomeInfo != null) {
                BtnTaxableIncomeInfo.Dispose ();
                BtnTaxableIncomeInfo = null;
            }

            if (HeaderView != null) {
                HeaderView.Dispose ();
                HeaderView = null;
            }

            if (LabelSalaryCurrencySymbol != null) {
                LabelSalaryCurrencySymbol.Dispose ();
                LabelSalaryCurrencySymbol = null;
            }

            if (LabelTaxableIncomeCurrencySymbol != null) {
                LabelTaxableIncomeCurrencySymbol.Dispose ();
                LabelTaxableIncomeCurrencySymbol = null;
            }

            if (SwitchViewAlchemyDirectIncludeFinance != null) {
                SwitchViewAlchemyDirectIncludeFinance.Dispose ();
                SwitchViewAlchemyDirectIncludeFinance = null;
            }

            if (TableViewDirectors != null) {
                TableViewDirectors.Dispose ();
                TableViewDirectors = null;
            }

            if (TextFieldAmountToDistribute != null) {
                TextFieldAmountToDistribute.Dispose ();
                TextFieldAmountToDistribute = null;
            }

            if (TextFieldBalanceOnDirectorLoanAccount != null) {
                TextFieldBalanceOnDirectorLoanAccount.Dispose ();
                TextFieldBalanceOnDirectorLoanAccount = null;
            }

            if (TextFieldBusinessName != null) {
                TextFieldBusinessName.Dispose ();
                TextFieldBusinessName = null;
            }

            if (TextFieldDirectorHeader != null) {
                TextFieldDirectorHeader.Dispose ();
                TextFieldDirectorHeader = null;
            }

            if (TextFieldNumberOfAssCompany != null) {
                TextFieldNumberOfAssCompany.Dispose ();
                TextFieldNumberOfAssCompany = null;
            }

            if (TextFieldNumberOwnerManager != null) {
                TextFieldNumberOwnerManager.Dispose ();
                TextFieldNumberOwnerManager = null;
            }

            if (TextFieldPercentageShare != null) {
                TextFieldPercentageShare.Dispose ();
                TextFieldPercentageShare = null;
            }

            if (TextFieldProfitChargeable != null) {
                TextFieldProfitChargeable.Dispose ();
                TextFieldProfitChargeable = null;
            }

            if (TextFieldSalaryAlreadyPaid != null) {
                TextFieldSalaryAlreadyPaid.Dispose ();
                TextFieldSalaryAlreadyPaid = null;
            }

            if (TextFieldTaxableIncome != null) {
                TextFieldTaxableIncome.Dispose ();
                TextFieldTaxableIncome = null;
            }

            if (TextFiledMessage != null) {
                TextFiledMessage.Dispose ();
                TextFiledMessage = null;
            }
        }
    }
}
