/*
 * A nib content view that shows a WordDocumentPickerField's title. Its ShowDocument action opens a
 * DocumentPickerViewController popup seeded with the field's title, URL, current id and tint, then
 * writes the picked id back to the field. BindField must run first; until then the action does
 * nothing.
 */
using System;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
	[Register("WordDocumentPickerFieldView")]
    public class WordDocumentPickerFieldView : CANibContentView
    {
        public WordDocumentPickerFieldView(IntPtr handle) : base(handle)
        {
        }

		public WordDocumentPickerFieldView () : base()
		{
		}

		/// <summary>
		/// Exporting initWithCoder lets nib loading create the view through this constructor.
		/// </summary>
		[Export("initWithCoder:")]
		public WordDocumentPickerFieldView (NSCoder coder) : base(coder)
		{
		}

		public static WordDocumentPickerFieldView Create(){
			return new WordDocumentPickerFieldView ();
		}

        #region Outlets
        [Outlet]
        NSTextField TextFieldLabel { get; set; }
        #endregion

        #region Actions
        [Action("ShowDocument:")]
        async void ShowDocument(NSObject sender)
        {
            var window = Window;
            // Nothing happens until the view is in a window and has a bound field.
            if (window == null || _field == null)
            {
                return;
            }

            var controller = new DocumentPickerViewController(_field.Title, _field.WordPickerURL, _field.AssociatedDocumentID, _field.TintColor);
            controller.ShowPopup(window);
            int? selectedId = await controller.ResultAsync();

            // A null result makes Value throw InvalidOperationException. Any returned id is
            // assigned, but the field's setter ignores an unchanged one.
            _field.AssociatedDocumentID = selectedId.Value;
        }

        #endregion

        #region Methods
        public void BindField(WordDocumentPickerField documentPickerField)
        {
            _field = documentPickerField;
            // The label outlet must be connected, so this can only run after the nib has loaded.
            TextFieldLabel.StringValue = _field.Title;
        }
        #endregion

        void ReleaseDesignerOutlets()
        {
            if (TextFieldLabel != null)
            {
                TextFieldLabel.Dispose();
                TextFieldLabel = null;
            }
        }

        #region Private Members
        private WordDocumentPickerField _field;
        #endregion
    }
}
