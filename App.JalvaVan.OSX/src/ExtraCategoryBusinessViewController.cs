/*
 * Shows a list of on/off extras choices in a table and sends every edit back to the caller. Begin
 * queues its work onto the main thread, where it stores the choices and the update callback,
 * builds the header buttons and turns the choices into table fields under an "Options Extras"
 * section row. The controller listens to each field's PropertyChanged; any change except RowHeight
 * passes the whole choices array to the callback. If the callback throws, the user is told the
 * options could not be saved, or the debugger breaks, and the screen goes back to the quote
 * through the controller.
 */
using App.JalvaVan.Common.Externals;
using App.JalvaVan.Common.ShowExtrasMode;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace App.JalvaVan.OSX {
    [Register("ExtraCategoryBusinessViewController")]
    public class ExtraCategoryBusinessViewController : CANibViewController, IShowExtrasModeUserInterface {
        /// <summary>
        /// The array given to Begin; the fields are built from it, and this same array is what
        /// _updateProvider receives after each change.
        /// </summary>
        BooleanSetItem[] _choices;
        Action<BooleanSetItem[]> _updateProvider;
        IShowExtrasModeController _controller;
        /// <summary>
        /// Fields that currently have OnFieldPropertyChanged attached; kept so that handler can be
        /// removed before they are replaced.
        /// </summary>
        ViewModelField[] _fields = null;
        /// <summary>
        /// One source object for the controller's whole life; only its Fields are swapped, so it
        /// can be attached to the table once in AwakeFromNib.
        /// </summary>
        readonly FieldsTableViewSource _source = new FieldsTableViewSource();

        public ExtraCategoryBusinessViewController(IShowExtrasModeController controller)
            : base(typeof(ExtraCategoryBusinessView)) {
            _controller = controller;
        }

        #region Properties

        public new ExtraCategoryBusinessView View {
            get { return (ExtraCategoryBusinessView)base.View; }
        }

        [Outlet]
        CAButton ButtonBack { get; set; }

        [Outlet]
        CAButton ButtonMenu { get; set; }

        [Outlet]
        HeaderButtonsView HeaderView { get; set; }

        [Outlet]
        NSTableView Tableview { get; set; }

        #endregion

        #region Overrides

        public override void AwakeFromNib() {
            base.AwakeFromNib();
            // Cocoa connects outlets before AwakeFromNib, so Tableview is usable here; fields set
            // earlier by Begin are already in _source and show once it is attached.
            this.Tableview.Source = _source;
            this.Tableview.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;
            this.Title = "Choose Options Extras Category";
        }

        public override void UpdateTitleView() {
            base.UpdateTitleView();
            // Title may be null, so an empty string is used for the label instead.
            HeaderView.LabelTitle.StringValue = Title ?? string.Empty;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Back goes to the quote screen via the controller; with no controller both navigation
        /// helpers do nothing.
        /// </summary>
        void GoBack() {
            if (_controller == null) {
                return;
            }
            _controller.ShowQuote();
        }

        void ShowDardboard() {
            if (_controller == null) {
                return;
            }
            _controller.ShowDashboard();
        }

        #endregion

        #region IShowExtrasModeUserInterface members

        public void Begin(BooleanSetItem[] choices,
            bool showDashboard,
            Action<BooleanSetItem[]> updateProvider) {
            // The UI work is queued to the main thread, so Begin returns before the choices are
            // stored or the table is reloaded.
            this.BeginInvokeOnMainThread(() => BeginImpl(choices, showDashboard, updateProvider));
        }

        void BeginImpl(BooleanSetItem[] choices,
            bool showDashboard,
            Action<BooleanSetItem[]> updateProvider) {
            _choices = choices;
            _updateProvider = updateProvider;
            // With the dashboard option the header shows a dashboard button before the back
            // button; otherwise only the back button.
            if (showDashboard) {
                HeaderView.LeftHeaderButtonViewModels = new[]{
                    new HeaderButtonViewModel(ButtonTypeEnum.Dasboard, Lib.OSX.WeakSubscription.Weak.WeakAction(ShowDardboard), true),
                    new HeaderButtonViewModel(ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction(GoBack), true),
                };
            } else {
                HeaderView.LeftHeaderButtonViewModels = new[]{
                    new HeaderButtonViewModel(ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction(GoBack), true),
                };
            }
            UpdateTableFields();

        }

        /// <summary>
        /// Called with false before _fields is replaced and with true after, so each field has the
        /// handler attached at most once from this controller.
        /// </summary>
        void SubcrideFieldsEvents(bool enable) {
            if (_fields == null) {
                return;
            }
            foreach (var f in _fields) {
                if (enable) {
                    f.PropertyChanged += OnFieldPropertyChanged;
                } else {
                    f.PropertyChanged -= OnFieldPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Null choices empty the table. Otherwise the rows are a section header followed by one
        /// field per generated field, so three fields give four rows.
        /// </summary>
        void UpdateTableFields() {
            if (_choices == null) {
                SetFieldTableViewSource(null);
                return;
            }

            var fields = FieldsItemSetHelper.CreateFields(_choices);
            var tmps = new List<ViewModelField>(new[]{
                new SectionField("Options Extras")
            });
            tmps.AddRange(fields);
            SetFieldTableViewSource(tmps.ToArray());
        }

        /// <summary>
        /// The order unsubscribe, assign, subscribe keeps old fields from still triggering saves.
        /// The reload is skipped while the outlet is not yet connected.
        /// </summary>
        void SetFieldTableViewSource(ViewModelField[] fields) {
            SubcrideFieldsEvents(false);
            _fields = fields;
            SubcrideFieldsEvents(true);
            _source.Fields = fields;
            if (Tableview != null) {
                Tableview.ReloadData();
            }
        }

        void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // RowHeight changes are ignored so they never trigger a save.
            if (e.PropertyName == "RowHeight") {
                return;
            }
            if (_updateProvider == null) {
                return;
            }
            try {
                // The whole choices array is passed, not the single changed field.
                _updateProvider(_choices);
            }
            catch (Exception e1) {
                // With a debugger attached the failure breaks into it; otherwise an alert is shown
                // in this view's window. Both paths then leave the screen via GoBack.
                if (System.Diagnostics.Debugger.IsAttached) {
                    System.Diagnostics.Debugger.Break();
                } else {
                    AlertHelper.ShowMessage("Can not save options", View.Window);
                }
                GoBack();

            }
        }
        #endregion

        /// <summary>
        /// Each outlet is disposed and set to null, so null checks such as the one in
        /// SetFieldTableViewSource skip it afterwards.
        /// </summary>
        void ReleaseDesignerOutlets() {
            if (ButtonBack != null) {
                ButtonBack.Dispose();
                ButtonBack = null;
            }
            if (ButtonMenu != null) {
                ButtonMenu.Dispose();
                ButtonMenu = null;
            }
            if (Tableview != null) {
                Tableview.Dispose();
                Tableview = null;
            }
            if (HeaderView != null) {
                HeaderView.Dispose();
                HeaderView = null;
            }
        }
    }
}
