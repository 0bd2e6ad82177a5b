/*
 * Shows an option field whose value is chosen elsewhere. The label and the current value's Text
 * are shown, and the indicator button runs the view model's Selector delegate with this view and
 * the view model. Before calling it, focus moves to the value field and the action waits 50 ms.
 * Later changes to the view model's Value refresh only the value text, through the
 * property-changed handler; the label and button state change only on a full refresh.
 */
using System;
using System.Threading.Tasks;
using MonoMac.Foundation;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("PopupSelectionFieldView")]
    public class PopupSelectionFieldView : OptFieldView
    {
        #region Constructors
        public PopupSelectionFieldView ()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// This is typed over the base ViewModel by a cast, so the base must hold a
        /// PopupSelectionFieldViewModel or null.
        /// </summary>
        public new PopupSelectionFieldViewModel ViewModel {
            get {
                return (PopupSelectionFieldViewModel)base.ViewModel;
            }

            set {
                base.ViewModel = value;
            }
        }
        #endregion

        #region Actions
        [Action ("ShowOptionSelector:")]
        async void ShowOptionSelector(NSObject sender)
        {
            var vm = ViewModel;
            if (vm == null)
                return;

            Window.MakeFirstResponder(TextFieldValue);
            TextFieldValue.BecomeFirstResponder();

            //  add a small delay before we create the next window.
            await Task.Delay(50);

            var selector = vm.Selector;
            // A null Selector means the button does nothing beyond moving focus.
            if (selector != null)
            {
                selector(this, vm);
            }
        }
        #endregion
        #region Methods
        public override void UpdateModelToView ()
        {
            base.UpdateModelToView ();

            if ( ViewModel == null )
                return;

            // As in the other field views, a null label is shown as empty text.
            TextFieldLabel.StringValue = ViewModel.Label ?? string.Empty;
            // A null Value and a Value with null Text both show empty text.
            if ( ViewModel.Value != null ) {
                TextFieldValue.StringValue = ViewModel.Value.Text ?? string.Empty;
            } else {
                TextFieldValue.StringValue = string.Empty;
            }
            BtnIndicator.Enabled = ViewModel.IsEnabled;
        }

        protected override void OnViewModelPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnViewModelPropertyChanged (sender, e);
            var vm = ViewModel;
            if ( vm == null )
                return;

            // Only the "Value" property name is handled here. Any other name changes nothing in
            // this view beyond what the base handler does.
            if ( e.PropertyName == "Value" ) {
                if ( vm.Value == null ) {
                    TextFieldValue.StringValue = string.Empty;
                } else {
                    TextFieldValue.StringValue = vm.Value.Text ?? string.Empty;
                }
            }
        }
        #endregion

        #region Outlets
        [Outlet]
        MonoMac.AppKit.NSButton BtnIndicator { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldLabel { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldValue { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (TextFieldLabel != null) {
                TextFieldLabel.Dispose ();
                TextFieldLabel = null;
            }
            if (TextFieldValue != null) {
                TextFieldValue.Dispose ();
                TextFieldValue = null;
            }
            if (BtnIndicator != null) {
                BtnIndicator.Dispose ();
                BtnIndicator = null;
            }
        }
        #endregion
    }
}
