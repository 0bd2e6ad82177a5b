/*
 * Edits the description of a SetItem in a text view, with a reset button and a popup editor. Every
 * path that produces new text goes through PersistChanges: end of editing, leaving the window,
 * reset and popup result. PersistChanges updates the text view, writes to the item only when
 * Editable allows it and the text differs, and then calls the action given to the constructor.
 */
using System;

using App.JalvaVan.Common.Externals;

using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;

namespace App.JalvaVan.OSX
{
    [Register("DescriptionPanelViewController")]
    public class DescriptionPanelViewController : CANibViewController
    {
        #region Constructors

        SetItem _item;
        /// <summary>
        /// Called after the item's Description has changed, so the owner can save it.
        /// </summary>
        private readonly Action _persistChangesAction;
        /// <summary>
        /// Non-null only while a popup is awaited; it blocks a second popup.
        /// </summary>
        private PopupTextViewController _popupEditDescription;

        public DescriptionPanelViewController(Action persistChangesAction)
            : base(typeof(DescriptionPanelView), null)
        {
            _persistChangesAction = persistChangesAction;
        }

        [Outlet]
        private NSButton ButtonResetToDefault { get; set; }

        [Outlet]
        private NSButton ButtonShowPopup { get; set; }

        [Outlet]
        private NSButton HandleButtonShowPopupClicked { get; set; }

        [Outlet]
        private NSTextView TextView { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (ButtonResetToDefault != null)
            {
                ButtonResetToDefault.Dispose();
                ButtonResetToDefault = null;
            }

            if (ButtonShowPopup != null)
            {
                ButtonShowPopup.Dispose();
                ButtonShowPopup = null;
            }

            if (HandleButtonShowPopupClicked != null)
            {
                HandleButtonShowPopupClicked.Dispose();
                HandleButtonShowPopupClicked = null;
            }

            if (TextView != null)
            {
                TextView.Dispose();
                TextView = null;
            }
        }

        #endregion

        #region Initialization

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            TextView.Font = NSFont.SystemFontOfSize(13);

            // fix button's background cannot clear in performace,  don'n know why
            ButtonResetToDefault.Bordered = true;
            ButtonShowPopup.Bordered = true;

            TextView.TextShouldBeginEditing = delegate(NSText textObject)
                {
                    return true;
                };
            TextView.TextDidEndEditing += Lib.OSX.WeakSubscription.Weak.WeakHandler(HandleTextDidEndEditing);
        }

        #endregion

        #region Content

        /// <summary>
        /// True only for a selected item in Table format; a null item gives false, which
        /// PersistChanges relies on before it touches _item.
        /// </summary>
        public bool Editable
        {
            get { return _item != null && _item.Selected && _item.Format == SetItem.SetItemFormat.Table; }
        }

        #endregion

        #region Overrides

        public override void ViewDidMoveToWindow(NSView view)
        {
            base.ViewDidMoveToWindow(view);

            // When the view leaves its window, the current text is saved.
            if (TextView != null && View.Window == null)
                PersistChanges(TextView.Value);
        }

        #endregion

        private void HandleTextDidEndEditing(object sender, EventArgs e)
        {
            if (TextView == null || _item == null)
                return;

            PersistChanges(TextView.Value);
        }

        #region Actions

        [Action("HandleButtonResetClicked:")]
        void HandleButtonResetClicked(NSObject sender)
        {
            if (_item != null)
                PersistChanges(_item.OriginalDescription);
        }

        [Action("HandleButtonViewInPopupClicked:")]
        async void HandleButtonViewInPopupClicked(NSObject sender)
        {
            if (_popupEditDescription != null)
                return;
            if (View.Window == null || _item == null)
                return;

            _popupEditDescription = new PopupTextViewController();
            // The popup starts from the text view's current text, not the item's stored value, and
            // allows editing only when Editable; the awaited result goes through PersistChanges.
            var desc = await _popupEditDescription.ShowAsync(View.Window, Resources.Colors.APP_TINT, _item.Label, TextView.Value, Editable, true);
            _popupEditDescription = null;
            PersistChanges(desc);
        }

        #endregion

        /// <summary>
        /// The caller must pass a non-null item, since item.Description is read directly. Editable
        /// is read after _item is assigned, so it reflects the new item.
        /// </summary>
        public void Populate(SetItem item)
        {
            var isNewItem = _item != item;

            _item = item;
            TextView.Editable = Editable;
            TextView.Selectable = true;
            if (isNewItem)
                TextView.Value = string.Empty;

            TextView.Value = item.Description ?? string.Empty;
        }

        internal void PersistChanges(string description)
        {
            if (TextView.Value != description)
                TextView.Value = description ?? string.Empty;

            // Example: for a non-editable item the text view still shows the given text but
            // nothing is saved; for an editable item whose Description already equals the text, no
            // save action is called.
            if (!Editable || _item.Description == description)
                return;

            _item.Description = description;
            _persistChangesAction();
        }
    }
}
