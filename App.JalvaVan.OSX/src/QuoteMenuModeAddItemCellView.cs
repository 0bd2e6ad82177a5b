/*
 * Nib-loaded cell with an add button and a title that re-raises the button's click as its own
 * OnButtonAddNewClicked event. The Enabled property toggles the button and dims the title.
 * AwakeFromNib sets Enabled to true once the outlets exist.
 */
using System;
using System.Drawing;
using System.CodeDom.Compiler;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Lib.OSX.AppCore;
namespace App.JalvaVan.OSX
{
    [Register ("QuoteMenuModeAddItemCellView")]
	public partial class QuoteMenuModeAddItemCellView : CANibContentView
    {
		public event EventHandler OnButtonAddNewClicked;

		private bool _enabled = false;
        public QuoteMenuModeAddItemCellView () {
            Initialize ();
        }

        public QuoteMenuModeAddItemCellView (RectangleF frame) : base (frame) {
            Initialize ();
        }

        public QuoteMenuModeAddItemCellView (IntPtr handle) : base (handle) {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public QuoteMenuModeAddItemCellView (NSCoder coder) : base (coder) {
            Initialize ();
        }

        void Initialize () {
        }

        public override void AwakeFromNib ()
        {
            base.AwakeFromNib ();
            Enabled = true;
            // The handler checks for subscribers on each click, so a click with no listener does
            // nothing.
            ButtonAdd.Clicked += (sender, e) => {
				if (OnButtonAddNewClicked != null) {
					OnButtonAddNewClicked(sender, e);
				}
            };
        }

		/// <summary>
		/// Outlets may be null before the nib loads, so the setter stores the flag and touches only
		/// the controls that exist. A value set earlier is overwritten by AwakeFromNib.
		/// </summary>
		public bool Enabled {
			get { return _enabled; }
			set {
				_enabled = value;
				if (ButtonAdd != null) {
					ButtonAdd.Enabled = _enabled;
				}
				if (TxtTitle != null) {
					// When disabled, the title drops to 60% opacity.
					TxtTitle.AlphaValue = _enabled ? 1.0f : 0.6f;;
				}
			}
		}
    }
}
