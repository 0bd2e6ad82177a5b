/*
 * Lets an option field pick a document. A refresh shows the label and enables the indicator button
 * from the view model, and the button's action gets a document id by one of two routes. When the
 * shared picker's NoSBInterfaceEnabled flag is set, the provider delegate on that shared instance
 * is awaited with the title, document id and Word-file flag. Otherwise a popup file browser is
 * shown over the window and its result is awaited. Either route passes the chosen value to the
 * view model's SetInputValue.
 */
using System;
using MonoMac.Foundation;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

// ReSharper disable once CheckNamespace
namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register ("DocumentPickerFieldView")]
    public class DocumentPickerFieldView : OptFieldView
    {
        public DocumentPickerFieldView ()
        {
        }

        /// <summary>
        /// This hides the base property with a typed cast, so a non-null base view model of another
        /// type makes the getter throw an InvalidCastException.
        /// </summary>
        public new DocumentPickerFieldViewModel ViewModel {
            get {
                return (DocumentPickerFieldViewModel)base.ViewModel;
            }

            set {
                base.ViewModel = value;
            }
        }

        public override void UpdateModelToView ()
        {
            base.UpdateModelToView ();
            var vm = ViewModel;
            if ( vm == null )
                return;

            TextFieldLabel.StringValue = ViewModel.Label ?? string.Empty;

            BtnIndicator.Enabled = ViewModel.IsEnabled;
        }

        #region Actions
        [Action ("ShowDocument:")]
        async void ShowDocument(NSObject sender)
        {
            var window = Window;
            var vm = ViewModel;
            if ( window == null || vm == null )
                return;

            // If the flag is set but no provider is assigned, the action does nothing.
            if (DocPicker.SharedInstance.NoSBInterfaceEnabled)
            {
                if (DocPicker.SharedInstance.DocPickerProvider != null)
                {
                    var docId = await DocPicker.SharedInstance.DocPickerProvider(vm.DocTitle, vm.DocumentID, vm.IsWordFile);
                    vm.SetInputValue(docId);
                }
            }
            else
            {
                //  create the view controller
                var vc = new PopupFileBrowserViewController();
                vc.ShowPopup(window);


                vc.ViewModel = new BrowserFilePickerFieldViewModel(ViewModel.DocTitle, vm.DocumentID, vm.IsWordFile);

                //  wait for them to select something
                var answer = await vc.ResultAsync();

                vc.DissmisPopup();
                // A result with no value leaves the view model unchanged. The popup is dismissed
                // before this check, so it closes either way.
                if (!answer.HasValue)
                    return;

                //  update the current view model
                vm.SetInputValue(answer.Value);
            }
        }
        #endregion

        #region Outlets
        [Outlet]
        MonoMac.AppKit.NSButton BtnIndicator { get; set; }

        [Outlet]
        MonoMac.AppKit.NSTextField TextFieldLabel { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (TextFieldLabel != null) {
                TextFieldLabel.Dispose ();
                TextFieldLabel = null;
            }
            if (BtnIndicator != null) {
                BtnIndicator.Dispose ();
                BtnIndicator = null;
            }
        }
        #endregion
    }
}
