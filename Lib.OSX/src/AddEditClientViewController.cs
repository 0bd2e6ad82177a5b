/*
 * A view controller for adding or editing one client record through a table of editable fields,
 * reporting the outcome as an awaitable result. Setup builds the fields from the schema items and
 * the item, hands them to the table through a field table source and listens for field value
 * changes. When the country combobox value changes, the county and postcode bound to the item are
 * recomputed, the postcode's required flag is refreshed and the county combobox rereads its value
 * from the model. Commit resolves the result with true only if every field validates; Back
 * resolves it with false.
 */
using Lib.Common.Pages;
using Lib.Common.Selection;
using MonoMac.AppKit;
using MonoMac.Foundation;
using Lib.OSX.AppCore;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel;

namespace Lib.OSX
{
    [Register("AddEditClientViewController")]
    public class AddEditClientViewController : CANibViewController
    {
        /// <summary>
        /// Resolved by whichever of commit or back succeeds first; TrySetResult turns later clicks
        /// into no-ops, so the task from WaitAsync completes exactly once.
        /// </summary>
        readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        SelectionItem<ClientPage> _selectionItem;
        IList<SelectionSchemaItem<ClientPage>> _schemas;
        /// <summary>
        /// Built in Setup from the schemas and null before it, which is why the helpers that walk
        /// it check for null or for an unset selection item first.
        /// </summary>
        ViewModelField[] _fields;

        public AddEditClientViewController(NSColor headerColor) : base(typeof(AddEditClientView), null)
        {
            HeaderBackgroundView.BackgroundColor = headerColor;
        }

        #region Designer

        [Outlet]
        CAButton ButtonBack { get; set; }
        [Outlet]
        CAButton ButtonCommit { get; set; }
        [Outlet]
        CABackgroundColorView HeaderBackgroundView { get; set; }
        [Outlet]
        NSTableView TableView { get; set; }
        [Outlet]
        NSTextField TextFieldTitle { get; set; }

        /// <summary>
        /// Disposes each outlet that is still set and clears it, so a second call finds nothing
        /// left to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (ButtonBack != null)
            {
                ButtonBack.Dispose();
                ButtonBack = null;
            }
            if (ButtonCommit != null)
            {
                ButtonCommit.Dispose();
                ButtonCommit = null;
            }
            if (TableView != null)
            {
                TableView.Dispose();
                TableView = null;
            }
            if (TextFieldTitle != null)
            {
                TextFieldTitle.Dispose();
                TextFieldTitle = null;
            }
            if (HeaderBackgroundView != null)
            {
                HeaderBackgroundView.Dispose();
                HeaderBackgroundView = null;
            }
        }

        #endregion Designer

        /// <summary>
        /// This and Schemas return what Setup received, and are null until Setup has been called.
        /// </summary>
        public SelectionItem<ClientPage> SelectionItem { get { return _selectionItem; } }

        public IList<SelectionSchemaItem<ClientPage>> Schemas { get { return _schemas; } }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            var assembly = GetType().Assembly;
            NSEdgeInsets insets = CommonResources.Sizes.INSETS_BTN_TOOLBAR;
            ButtonBack.SetImageResource("Lib.OSX.Resources.Back.png", assembly);
            ButtonCommit.SetImageResource("Lib.OSX.Resources.Done.png", assembly);

            ButtonBack.Insets = insets;
            ButtonCommit.Insets = insets;

            // Reloads only if Setup has already run; otherwise the table is filled when Setup
            // assigns its source.
            UpdateModelToView();
        }

        public AddEditClientView View { get { return (AddEditClientView)base.View; } }

        public override void ViewDidMoveToWindow(NSView view)
        {
            base.ViewDidMoveToWindow(view);
            // Handlers are removed unconditionally first so repeated window moves never attach
            // them twice, and they are attached again only while the view is in a window, which
            // leaves them detached after the view leaves.
            ButtonBack.Clicked -= OnButtonBackClicked;
            ButtonCommit.Clicked -= OnButtonCommitClicked;
            SubscribeFieldChangedEvents(false);
            if (View.Window != null)
            {
                ButtonBack.Clicked += OnButtonBackClicked;
                ButtonCommit.Clicked += OnButtonCommitClicked;
                SubscribeFieldChangedEvents(true);
            }
        }

        public override void UpdateTitleView()
        {
            base.UpdateTitleView();
            if (TextFieldTitle != null)
                TextFieldTitle.StringValue = Title ?? string.Empty;
        }

        void OnButtonCommitClicked(object sender, EventArgs e)
        {
            // Ending editing first pushes any text still being typed into its field, so validation
            // checks the latest values.
            View.Window.EndEditingFor(null);
            if (ValidInput())
                _tcs.TrySetResult(true);
        }

        void OnButtonBackClicked(object sender, EventArgs e)
        {
            _tcs.TrySetResult(false);
        }

        /// <summary>
        /// Can be awaited at any time; it completes only through a commit that passes validation or
        /// a back click.
        /// </summary>
        public Task<bool> WaitAsync()
        {
            return _tcs.Task;
        }

        bool ValidInput()
        {
            // Before Setup there is nothing to validate, so commit is refused.
            if (_selectionItem == null || TableView == null)
                return false;

            bool result = true;
            // Uses &= instead of returning early so every field runs its own validation, not only
            // the fields up to the first failure.
            foreach (var field in _fields)
                result &= field.ValidInput(true);
            return result;
        }

        void UpdateModelToView()
        {
            if (_selectionItem == null || TableView == null)
                return;

            TableView.ReloadData();
        }

        public void Setup(SelectionItem<ClientPage> selectionItem, IList<SelectionSchemaItem<ClientPage>> schemas)
        {
            _selectionItem = selectionItem;
            _schemas = schemas;
            // TableView is used directly here, so Setup needs the nib outlets to be loaded
            // already; the county and postcode are brought in line with the starting country
            // before the table gets its rows.
            _fields = FieldsSelectionSchemaHelper.CreateFields(schemas, _selectionItem.Item);
            UpdateCounty();
            TableView.Source = new FieldsTableViewSource(_fields) { DefaultRowHeight = 32 };
            // Safe to combine with the subscription in ViewDidMoveToWindow, because
            // SubscribeFieldChangedEvents removes each handler before adding it, leaving one per
            // field.
            SubscribeFieldChangedEvents(true);
        }

        public void SubscribeFieldChangedEvents(bool value)
        {
            if (_fields == null)
                return;
            foreach (var f in _fields)
            {
                f.PropertyChanged -= OnFieldPropertyChanged;
                if (value)
                    f.PropertyChanged += OnFieldPropertyChanged;
            }
        }

        void OnFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_selectionItem == null || _selectionItem.Item == null || _fields == null)
                return;
            if (e.PropertyName != "Value")
                return;
            // Senders that are not comboboxes become null and are ignored, and a combobox without
            // a country tag is turned away inside UpdateCounty.
            var comboboxField = sender as ComboboxField;
            UpdateCounty(comboboxField);
        }

        void UpdateCounty()
        {
            if (_fields == null)
                return;
            // Only the first field tagged with a country schema item is used; if there is none,
            // nothing is updated.
            var comboboxCountry = _fields.FirstOrDefault(x => x.Tag is CountrySelectionSchemaItem<ClientPage>) as ComboboxField;
            UpdateCounty(comboboxCountry);
        }

        void UpdateCounty(ComboboxField comboboxCountry)
        {
            if (comboboxCountry == null)
                return;
            var countryItem = comboboxCountry.Tag as CountrySelectionSchemaItem<ClientPage>;
            if (countryItem == null)
                return;
            string country = (string)comboboxCountry.Value;
            // An empty country selection leaves the county and postcode as they are.
            if (country == null)
                return;

            try
            {
                // After the item's county and postcode are updated for the new country, the
                // postcode field's IsRequired is set to the opposite of its schema item's
                // Optional, and the county combobox reloads from the model.
                countryItem.UpdateBoundCountyAndPostcode(_selectionItem.Item, country);
                var entryPostcode = _fields.FirstOrDefault(x => x.Tag is PostcodeSelectionSchemaItem<ClientPage>) as EntryField;
                if (entryPostcode != null)
                    entryPostcode.IsRequired = !((PostcodeSelectionSchemaItem<ClientPage>)entryPostcode.Tag).Optional;
                var comboboxCounty = _fields.FirstOrDefault(x => x.Tag is CountySelectionSchemaItem<ClientPage>) as ComboboxField;
                if (comboboxCounty == null)
                    return;
                comboboxCounty.UpdateModelToField();
            }
            catch (Exception) { }
        }
    }
}
