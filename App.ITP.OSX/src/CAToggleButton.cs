/*
 * A button registered with the Objective-C runtime that keeps a Selected flag and shows it only
 * through its own opacity.
 */
using System;
using Lib.OSX.AppCore;
using MonoMac.Foundation;

namespace App.ITP.OSX
{
    [Register("CAToggleButton")]
    public class CAToggleButton : CAButton 
    {
        public CAToggleButton()
            : base()
        {
        }
        
        // The IntPtr constructor is called by MonoMac to child classes
        public CAToggleButton(IntPtr handle)
            : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
		public CAToggleButton (NSCoder coder) : base (coder)
		{
		}

        bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;

                // Selected dims the button to half opacity (0.5) and unselected restores full
                // opacity (1); no other visual change is made here.
                this.AlphaValue = _selected ? 0.5f : 1f;
            }
        }
    }
}
