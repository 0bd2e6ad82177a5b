/*
 * Shows text inside a bordered rectangle. The container's layer gets a white background and a thin
 * border that is black, or disabled grey when read-only. An invalid state on the text field is
 * drawn on the container instead. The field's enabled state, selectability and colour follow the
 * read-only flag.
 */
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using MonoMac.CoreGraphics;
using Lib.OSX;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX.Area.Options
{
    [MonoMac.Foundation.Register("OptTextFieldRectCellView")]
    public  class OptTextFieldRectCellView : OptTextCellView
    {
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The text field's superview must be a CAVerticalCenterControlPanel, or this cast
            // throws.
            var vCenter = (CAVerticalCenterControlPanel) TextField.Superview;
            vCenter.Padding = 3;
            SetupNormalBorder();
        }

        protected override void SetupViewValidState(NSView view, bool value)
        {
            // When a view becomes valid, the normal border is restored instead of calling the
            // base.
            if (!value)
            {
                if (TextField == view)
                {
                    // The invalid styling goes on the surrounding rectangle, not on the text field
                    // itself.
                    base.SetupViewValidState(ViewRectangleContainer, false);
                }
                else
                {
                    base.SetupViewValidState(view,false);
                }
            }
            else
            {
                SetupNormalBorder();
            }
        }

        public override void UpdateModelToView()
        {
            base.UpdateModelToView();
            if (ViewModel == null)
                return;
            TextField.Enabled = !ViewModel.IsReadOnly;
            TextField.Selectable = !ViewModel.IsReadOnly;
            TextField.TextColor = !ViewModel.IsReadOnly ? NSColor.Text : NSColor.DisabledControlText;
        }

        #region Outlets

        [MonoMac.Foundation.Outlet]
        MonoMac.AppKit.NSView ViewRectangleContainer { get; set; }

        #endregion

        private void SetupNormalBorder()
        {
            var layer = ViewRectangleContainer.Layer;
            // A view without a layer gets no styling; ViewDidMoveToWindow tries again later.
            if (layer==null)
                return;
            layer.BackgroundColor = new CGColor(1f, 1f, 1f);
            layer.BorderWidth = 0.5f;
            var color = new CGColor(0f, 0f, 0f);
            if (ViewModel != null && ViewModel.IsReadOnly)
            {
                color = NSColor.DisabledControlText.CGColor;
            }
            layer.BorderColor = color;
        }

        public override void ViewDidMoveToWindow()
        {
            base.ViewDidMoveToWindow();
            // Runs again once the view is in a window, when the layer may exist and the view
            // model's read-only state can colour the border.
            SetupNormalBorder();
        }

        private void ReleaseDesignerOutlets()
        {
            if (ViewRectangleContainer != null)
            {
                ViewRectangleContainer.Dispose();
                ViewRectangleContainer = null;
            }
        }

    }
}
