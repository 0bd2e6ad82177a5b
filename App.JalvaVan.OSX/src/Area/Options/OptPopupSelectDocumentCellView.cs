/*
 * Image-button cell that lets the user pick a document for the field's value. On click it takes a
 * title from the view model's label, or a fallback text, and the current value as an int id. With
 * DocPicker.SharedInstance.NoSBInterfaceEnabled set, it awaits the registered DocPickerProvider.
 * Otherwise it opens a file browser popup in the cell's window, awaits the result and dismisses
 * the popup. The picked id is written back through SetInputValue.
 */
using System;
using Lib.OSX;
using App.JalvaVan.OSX.Area.Options.FieldViews;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;

namespace App.JalvaVan.OSX.Area.Options
{
    public class OptPopupSelectDocumentCellView : OptImageButtonCellView
    {
        public OptPopupSelectDocumentCellView()
        {
        }

        protected override Type GetCacheXibType()
        {
            return typeof(OptImageButtonCellView);
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            SetImageResource("App.JalvaVan.OSX.Resources.Edit2.png", null);
        }

        /// <summary>
        /// Passed unchanged to either picker.
        /// </summary>
        public bool IsWordFile { get; set; }

        protected override async void OnButtonImageClicked()
        {
            var window = Window;
            var viewModel = ViewModel;
            // A cell with no window or no view model ignores the click.
            if (window == null || viewModel == null)
            {
                return;
            }

            var title = !string.IsNullOrEmpty(viewModel.Label)
                ? viewModel.Label
                : "Select a document";

            if (DocPicker.SharedInstance.NoSBInterfaceEnabled)
            {
                // With the flag set but no provider registered, the click does nothing.
                if (DocPicker.SharedInstance.DocPickerProvider != null)
                {
                    // The cast needs Value to hold a boxed int.
                    var docID = await DocPicker.SharedInstance.DocPickerProvider(title, (int)viewModel.Value, IsWordFile);

                    viewModel.SetInputValue(docID);
                }
            }
            else
            {
                var fileBrowser = new PopupFileBrowserViewController();
                fileBrowser.ShowPopup(window);

                fileBrowser.ViewModel = new BrowserFilePickerFieldViewModel(title, (int)viewModel.Value, IsWordFile);
                var result = await fileBrowser.ResultAsync();

                fileBrowser.DissmisPopup();

                // A null result leaves the value unchanged; the popup has already been dismissed
                // by this point.
                if (result == null)
                {
                    return;
                }
                viewModel.SetInputValue(result.Value);
            }
        }

    }
}
