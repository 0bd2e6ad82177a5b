/*
 * Row view for adding a category: it highlights while hovered and calls the view model's AddNew on
 * mouse-up. A tracking area over the bounds drives MouseEntered and MouseExited, which show the
 * add button and paint the content background with a fixed highlight colour, or hide the button
 * and clear the background. The tracking area is rebuilt on bounds, layout and window changes, and
 * only while the model is enabled.
 */
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options.FieldViews;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.CoreAnimation;
using MonoMac.Foundation;
using System;
using System.Drawing;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("CategoryAddNewView")]
    public class CategoryAddNewView : OptFieldView
	{
        /// <summary>
        /// Created on the first highlight and reused afterwards.
        /// </summary>
        private NSColor _hightLightColor;
        /// <summary>
        /// The one tracking area currently installed, kept so it can be removed before a
        /// replacement is added.
        /// </summary>
        private NSTrackingArea _trackingArea;

        public CategoryAddNewView(IntPtr ptr) : base(ptr)
        {
        }

        public CategoryAddNewView()
        {
        }

        public new CategoryAddNewViewModel ViewModel
        {
            get { return (CategoryAddNewViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        #region Override
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Starts unhighlighted so the add button stays hidden until the pointer enters.
            UpdateState(false);
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            base.MouseEntered(theEvent);
            UpdateState(true);
        }
        public override void MouseExited(NSEvent theEvent)
        {
            base.MouseExited(theEvent);
            UpdateState(false);
        }

        private void UpdateState(bool hightlight)
        {
            if (hightlight)
            {
                ButtonAdd.Hidden = false;
                if (_hightLightColor == null)
                {
                    _hightLightColor = NSColor.FromDeviceRgba(0x54 / 255f, 0xA3 / 255f, 0xAF / 255f, 1);
                }
                ((CABackgroundColorView)ContentView).BackgroundColor = _hightLightColor;
            }
            else
            {
                ButtonAdd.Hidden = true; 
                ((CABackgroundColorView)ContentView).BackgroundColor = NSColor.Clear;
            }
        }

        protected override void SetViewModel(OptFieldViewModel value)
        {
            base.SetViewModel(value);
            // IsEnabled is copied to the button only when a model is assigned; later changes to
            // the flag are not pushed here.
            this.ButtonAdd.Enabled=value.IsEnabled;
        }

        public override void ViewDidMoveToWindow()
        {
            base.ViewDidMoveToWindow();
            // A null window means the view left its window, so the tracking area is removed and no
            // hover events arrive off screen.
            if (Window == null)
            {
                if (_trackingArea != null)
                {
                    RemoveTrackingArea(_trackingArea);
                }
            }
            else
            {
                UpdateTracking();
            }
        }

        public override void Layout()
        {
            base.Layout();
            // Layout can change the size, so tracking is refreshed to match the new bounds.
            this.UpdateTracking();

            //for display
            if (!this.ViewModel.IsEnabled && this.TextFieldTitle!=null)
            {
                // Only the disabled case sets a colour here; an enabled model keeps whatever
                // colour the title already has.
                this.TextFieldTitle.TextColor = NSColor.LightGray;
            }
        }

        public override RectangleF Bounds
        {
            get
            {
                return base.Bounds;
            }
            set
            {
                base.Bounds = value;
                UpdateTracking();
            }
        }
        #endregion

        #region Tracking
        private void UpdateTracking()
        {
            // Disabled rows get no new tracking area, so they do not start highlighting on hover.
            if (!this.ViewModel.IsEnabled)
            {
                return;
            }
            // An empty rectangle would track nothing; a real size arrives later through Bounds or
            // Layout.
            if (Bounds.IsEmpty)
            {
                return;
            }
            // Removing the old area first keeps exactly one installed; otherwise each resize would
            // add another and enter and exit events would repeat.
            if (_trackingArea != null)
            {
                RemoveTrackingArea(_trackingArea);
            }
            _trackingArea = new NSTrackingArea(Bounds,
                NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveInKeyWindow, this, null);
            AddTrackingArea(_trackingArea);
        }
        #endregion

        /// <summary>
        /// The empty override keeps the press from reaching the base handling; the add action fires
        /// on mouse-up.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
        }

        public override void MouseUp(NSEvent theEvent)
        {
            if (ViewModel.IsEnabled)
            {
                AddNew();
            }
        }

        /// <summary>
        /// Also exposed to Objective-C as the AddNew: action so the add button can target it; the
        /// null check covers a click before a model is bound.
        /// </summary>
        [Action("AddNew:")]
        private void AddNew(NSObject sender = null)
        {
            if(ViewModel == null)
            {
                return;
            }
            ViewModel.AddNew();
        }

        public void UpdateTitle(string addExtraItem)
        {
            // A null title shows as empty text.
            var extraItem = addExtraItem ?? string.Empty;
            this.TextFieldTitle.StringValue = extraItem;
        }

        [Outlet]
        private NSButton ButtonAdd { get; set; }

        [Outlet]
        private NSTextField TextFieldTitle { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (ButtonAdd != null)
            {
                ButtonAdd.Dispose();
                ButtonAdd = null;
            }
            if (TextFieldTitle != null)
            {
                TextFieldTitle.Dispose();
                TextFieldTitle = null;
            }
        }
    }
}
