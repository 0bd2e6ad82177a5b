/*
 * Edits a YourTax project shown as pages of set items with two bottom panels. The first page holds
 * the first set's fields with the description inserted, then a service levels section; the other
 * sets become further pages through ApplySets. Pages after the first are open only while at least
 * one service level is selected. Edits from the description and discount panels and payment method
 * changes go through PersistChanges, which hands the project to the controller and rebuilds the
 * screen from the project it returns. The bottom-left area switches between description and
 * discount for the selected set item, the bottom-right between price and payment.
 */
using Lib.Common.Modes;
using Lib.OSX;
using App.JalvaVan.Common.Externals;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System;
using System.Linq;
using System.Threading.Tasks;
using App.JalvaVan.Common.ModifyYourTaxMode;
using System.Collections.Generic;

namespace App.JalvaVan.OSX {
    public class YourTaxModeViewController : SetItemsCommonModifyProjectviewController, IModifyYourTaxModeUserInterface {
        #region Fields

        /// <summary>
        /// The project on screen; replaced by whatever the controller returns on each persist.
        /// </summary>
        YourTax _project;

        DescriptionPanelViewController _descriptionPanelController;
        DiscountPanelViewController _discountPanelController;
        PricePanelViewController _pricePanelController;
        PaymentMethodPanelViewController _paymentPanelController;

        /// <summary>
        /// Callbacks that compute price panel values from the project; each may be null, and
        /// ShowPricePanelIfNeed then uses 0, hidden, or an empty string.
        /// </summary>
        Func<YourTax, double> _totalProvider;
        Func<YourTax, bool> _tagLineVisibleProvider;
        Func<YourTax, string> _investmentLineProvider;
        string _tagLine;
        string _salesTaxSuffix;
        string _currencySymbol;
        /// <summary>
        /// Passed to the payment panel's Populate together with the current payment method.
        /// </summary>
        bool _panelEditable;

        #endregion

        #region Constructors

        public YourTaxModeViewController(IModifyYourTaxModeController controller) {
            Controller = controller;
        }

        #endregion

        #region Properties

        public IModifyYourTaxModeController Controller { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// The panel controllers are created once here; description and discount edits call
        /// PersistChanges, and the payment panel reports the chosen method to
        /// HandlePaymentPanelSelectionChanged.
        /// </summary>
        protected override void Intialize() {
            base.Intialize();
            _descriptionPanelController = new DescriptionPanelViewController(Lib.OSX.WeakSubscription.Weak.WeakAction(PersistChanges));
            _discountPanelController = new DiscountPanelViewController(Lib.OSX.WeakSubscription.Weak.WeakAction(PersistChanges));
            _paymentPanelController = new PaymentMethodPanelViewController(Lib.OSX.WeakSubscription.Weak.WeakAction<PaymentMethodPanelViewController.PaymentMethod>(HandlePaymentPanelSelectionChanged));
            _pricePanelController = new PricePanelViewController();
        }

        public override void AwakeFromNib() {
            base.AwakeFromNib();
            // Both bottom panels start hidden with their navigation buttons off until a project
            // and a selection fill them.
            this.HiddenBottomLeftPanel = true;
            this.HiddenBottomRightPanel = true;
            this.UpdateBottomLeftNavigateButtons(false, false);
            this.UpdateBottomRightNavigateButtons(false, false);
        }

        /// <summary>
        /// Back hands the current project to the controller as the finished edit.
        /// </summary>
        void GoBack() {
            Controller.ModifyComplete(_project);
        }

        void ShowDashboard() {
            Controller.ShowDashboard();
        }

        public bool CanOpenOptionalExtras {
            get {
                if (_project == null) {
                    return false;
                }
                return _project.ServiceLevels.Any(sl => sl.Selected);
            }
        }

        /// <summary>
        /// Same rule as CanOpenOptionalExtras: true only when a project exists and any service
        /// level is selected.
        /// </summary>
        public bool CanNavigateNextPage {
            get {
                if (_project == null) {
                    return false;
                }
                return _project.ServiceLevels.Any(sl => sl.Selected);
            }
        }

        /// <summary>
        /// True only when the selected field's Tag is a SetItem that is itself selected.
        /// </summary>
        public bool CanShowDiscountPanel {
            get {
                if (SelectedField == null) {
                    return false;
                }
                // A selected field whose Tag is not a SetItem cannot show a discount.
                var setItem = SelectedField.Tag as SetItem;
                return setItem != null && setItem.Selected;
            }
        }

        #endregion

        #region IModifyYourTaxModeUserInterface members

        /// <summary>
        /// Display strings and providers are stored before ApplyProject, because the price panel it
        /// may show reads them.
        /// </summary>
        public void Begin(string title,
            string salesTaxSuffix,
            string currencySymbol,
            string tagLine,
            bool showDashboard,
            YourTax project,
            bool panelEditable,
            Func<YourTax, double> totalProvider,
            Func<YourTax, bool> tagLineVisibleProvider,
            Func<YourTax, string> investmentLineProvider) {
            DebugUtils.WriteLine("{0} - {1}", this.GetType(), panelEditable);
            this.Title = title;
            _currencySymbol = currencySymbol;
            _totalProvider = totalProvider;
            _salesTaxSuffix = salesTaxSuffix;
            _tagLine = tagLine;
            _tagLineVisibleProvider = tagLineVisibleProvider;
            _investmentLineProvider = investmentLineProvider;
            _panelEditable = panelEditable;
            if (showDashboard) {
                HeaderView.LeftHeaderButtonViewModels = new[]{
                    new HeaderButtonViewModel(ButtonTypeEnum.Dasboard, Lib.OSX.WeakSubscription.Weak.WeakAction(ShowDashboard), true),
                    new HeaderButtonViewModel(ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction(GoBack), true),
                };
            }
            else {
                HeaderView.LeftHeaderButtonViewModels = new[]{
                    new HeaderButtonViewModel(ButtonTypeEnum.Back, Lib.OSX.WeakSubscription.Weak.WeakAction(GoBack), true),
                };
            }
            ApplyProject(project);
        }

        /// <summary>
        /// Returns the same SetItem instance it received. Off the main thread, the popup is shown
        /// through the main thread and the calling thread blocks on completion until the popup's
        /// task has finished.
        /// </summary>
        public SetItem GetSetItemChoice(SetItem setItem) {
            if (NSThread.IsMain) {
                var tcs = new TaskCompletionSource<object>();
                try {
                    FieldsItemSetHelper.ShowEditorPopup(View.Window, setItem);
                }
                finally {
                    tcs.TrySetResult(null);
                }
                tcs.Task.Wait();
                return setItem;
            }

            var completion = new TaskCompletionSource<object>();
            this.BeginInvokeOnMainThread(async () => {
                await FieldsItemSetHelper.ShowEditorPopup(View.Window, setItem);
                completion.TrySetResult(null);
            });
            completion.Task.Wait();
            return setItem;
        }

        /// <summary>
        /// Resolves tcs with null after the popup's task finishes, or with the exception it throws.
        /// </summary>
        async void RunTask(TaskCompletionSource<object> tcs, SetItem setItem) {
            try {
                await FieldsItemSetHelper.ShowEditorPopup(View.Window, setItem);
                tcs.TrySetResult(null);
            }
            catch (Exception ex) {
                tcs.TrySetException(ex);
            }

        }
        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds pages, page items, navigation buttons and the bottom-right panel from the given
        /// project, which must not be null.
        /// </summary>
        void ApplyProject(YourTax project) {
            _project = project;

            // Sets after the first become the later pages; the first set is shown by
            // GetFirstPageFields instead.
            ApplySets(project.YourTaxSets.Skip(1).ToArray());

            // Each set gets a page item whose enabled flag follows CanNavigateNextPage, but the
            // first is always enabled; three sets with no service level selected give true, false,
            // false.
            var items = project.YourTaxSets.Select(s => new PageItem() {
                Enabled = CanNavigateNextPage,
                Title = s.Title,
            }).ToList();
            if (items.Any()) {
                items.First().Enabled = true;
            }
            PageControlContent.PageItems = items;
            // Keeps the index at most PageCount - 1, e.g. index 4 with PageCount 3 gives 2. When
            // the index stays the same ShowPage is called directly so the page shows the new
            // project; otherwise the new Index is assigned.
            var toIndex = Math.Min(PageControlContent.Index, PageCount - 1);
            if (PageControlContent.Index == toIndex) {
                ShowPage(toIndex);
            }
            else {
                PageControlContent.Index = toIndex;
            }
            // Without a selected service level the view is sent back to the first page.
            if (!CanNavigateNextPage) {
                PageIndex = 0;
            }
            
            UpdateContentNavigateButtons(PageIndex);

            // Whichever bottom-right panel is attached stays: payment if its view is in a
            // superview, else the price panel, which is refilled with the new total.
            if (_paymentPanelController.View.Superview != null) {
                ShowPaymentPanelIfNeed();
            }
            else {
                ShowPricePanelIfNeed();
            }
        }

        /// <summary>
        /// Needs a project with at least one set. If the first set yields A, B, C, the result is A,
        /// description, B, C, "Service Levels", then one field per service level.
        /// </summary>
        protected override ViewModelField[] GetFirstPageFields() {
            var firstSetFields = FieldsItemSetHelper.CreateFields(_project.YourTaxSets[0]);
            var serviceLevelFields = FieldsItemSetHelper.CreateFields(_project.ServiceLevels);
            var tmps = new List<ViewModelField>();
            var descriptionField = FieldsItemSetHelper.CreateField(_project.Description);
            tmps.AddRange(firstSetFields);
            tmps.Insert(1, descriptionField);
            tmps.Add(new SectionField() { Title = "Service Levels" });
            tmps.AddRange(serviceLevelFields);
            return tmps.ToArray();
        }

        /// <summary>
        /// The controller's result replaces _project, so panels and pages always show the returned
        /// project, not the edited one.
        /// </summary>
        public override void PersistChanges() {
            var result = Controller.ModifyReturn(_project);
            ApplyProject(result);
        }

        /// <summary>
        /// No selection hides the bottom-left panel; the discount panel stays only if it is already
        /// shown and still allowed, otherwise the description panel is shown.
        /// </summary>
        protected override void OnContentSelectedFieldChanged() {
            if (SelectedField == null) {
                this.SetHiddenBottomLeftPanel(true);
            }
            else if (CanShowDiscountPanel && _discountPanelController.View.Superview != null) {
                ShowDiscountPanelIfNeed();
            }
            else {
                ShowDescriptionPanelIfNeed();
            }
        }

        /// <summary>
        /// Any page other than 0 is refused until a service level is selected; otherwise the base
        /// class decides.
        /// </summary>
        protected override bool CanChangeContentToPageIndex(int oldIndex, int newIndex) {
            if (newIndex != 0 && !CanNavigateNextPage) {
                return false;
            }
            return base.CanChangeContentToPageIndex(oldIndex, newIndex);
        }

        /// <summary>
        /// On the left the description panel is first and the discount panel second, so previous
        /// and next only move between these two.
        /// </summary>
        protected override void ShowPreviousBottomLeftPanel() {
            if (_discountPanelController.View.Superview != null) {
                ShowDescriptionPanelIfNeed();
            }
        }

        protected override void ShowNextBottomLeftPanel() {
            if (_descriptionPanelController.View.Superview != null) {
                ShowDiscountPanelIfNeed();
            }
        }

        /// <summary>
        /// On the right the price panel is first and the payment panel second.
        /// </summary>
        protected override void ShowPreviousBottomRightPanel() {
            if (_paymentPanelController.View.Superview != null) {
                ShowPricePanelIfNeed();
            }
        }

        protected override void ShowNextBottomRightPanel() {
            if (_pricePanelController.View.Superview != null) {
                ShowPaymentPanelIfNeed();
            }
        }

        /// <summary>
        /// Monthly sets MonthlyNotUpFront to true and UpFront to false; persisting then reapplies
        /// the project and refills the payment panel.
        /// </summary>
        void HandlePaymentPanelSelectionChanged(PaymentMethodPanelViewController.PaymentMethod paymentMethod) {
            if (_project == null) {
                return;
            }
            _project.MonthlyNotUpFront = paymentMethod == PaymentMethodPanelViewController.PaymentMethod.Monthly;
            PersistChanges();
        }

        void ShowDescriptionPanelIfNeed() {
            // The panel is hidden when nothing is selected or the selected field is not a set
            // item, e.g. a section row.
            if (SelectedField == null || !(SelectedField.Tag is SetItem)) {
                this.SetHiddenBottomLeftPanel(true);
                return;
            }
            this.HiddenBottomLeftPanel = false;
            SetItem setItem = SelectedField.Tag as SetItem;
            _descriptionPanelController.Populate(setItem);
            this.ShowViewInBottomLeft(_descriptionPanelController.View);
            // As the first left panel, back is off and next is on only when the discount panel may
            // be shown.
            this.UpdateBottomLeftNavigateButtons(false, CanShowDiscountPanel);
        }

        void ShowDiscountPanelIfNeed() {
            if (SelectedField == null || !(SelectedField.Tag is SetItem)) {
                this.SetHiddenBottomLeftPanel(true);
                return;
            }
            this.HiddenBottomLeftPanel = false;
            SetItem setItem = SelectedField.Tag as SetItem;
            _discountPanelController.Populate(setItem, _currencySymbol);
            this.ShowViewInBottomLeft(_discountPanelController.View);
            // As the second left panel, back is on and next is off.
            this.UpdateBottomLeftNavigateButtons(true, false);
        }

        void ShowPaymentPanelIfNeed() {
            // With no project the bottom-right area is emptied and hidden.
            if (_project == null) {
                this.RemoveAllBottomRightViews();
                this.HiddenBottomRightPanel = true;
                return;
            }
            HiddenBottomRightPanel = false;
            // MonthlyNotUpFront maps true to Monthly and false to UpFront.
            var p = _project.MonthlyNotUpFront ? PaymentMethodPanelViewController.PaymentMethod.Monthly : PaymentMethodPanelViewController.PaymentMethod.UpFront;
            _paymentPanelController.Populate(p, _panelEditable);
            this.ShowViewInBottomRight(_paymentPanelController.View);
            this.UpdateBottomRightNavigateButtons(true, false);
        }

        void ShowPricePanelIfNeed() {
            if (_project == null) {
                this.RemoveAllBottomRightViews();
                this.HiddenBottomRightPanel = true;
                return;
            }
            this.HiddenBottomRightPanel = false;
            // The calculate button is hidden; null providers give a price of 0, a hidden tag line
            // and an empty investment line.
            PricePanelViewController.ViewModel viewModel = new PricePanelViewController.ViewModel() {
                CurrencySymbol = _currencySymbol,
                DisplayCalculateButton = false,
                Price = _totalProvider != null ? _totalProvider(_project) : 0,
                TagLine = _tagLine,
                TagLineVisible = _tagLineVisibleProvider != null && _tagLineVisibleProvider(_project),
                InvestmentLine = _investmentLineProvider != null ? _investmentLineProvider(_project) : string.Empty,
                SalesTaxSuffix = _salesTaxSuffix,
            };
            _pricePanelController.Populate(viewModel);
            this.ShowViewInBottomRight(_pricePanelController.View);
            // As the first right panel, back is off and next is on.
            this.UpdateBottomRightNavigateButtons(false, true);
        }

        #endregion
    }
}
