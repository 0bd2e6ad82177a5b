using System;

using MonoMac.AppKit;

namespace Lib.OSX
{
	/// <summary>
	/// Bindable on/off field. Each setter raises PropertyChanged only when the value actually
	/// changes.
	/// </summary>
	public class BooleanField : ViewModelField
	{
		public BooleanField() {	}
		
		private bool _on;

		/// <summary>
		///     Gets or sets the Boolean Value of the ViewModelField.
		/// </summary>
		/// <seealso cref="Lib.OSX.ViewModelField" />
		public bool On {
			get { return _on; }
			set {
				if (_on == value)
					return;
				
				_on = value;
				RaisePropertyChanged("On"); }
		}
			
					
		private bool _booleanHidden;
		
		/// <summary>
		///     Gets or sets if this ViewModelField is Hidden.
		/// </summary>
		/// <seealso cref="Lib.OSX.ViewModelField" />
		public bool BooleanHidden {
			get { return _booleanHidden; }
			set {
				if (_booleanHidden == value)
					return;
				
				_booleanHidden = value;
				
				RaisePropertyChanged("BooleanHidden");
			}
		}		
		
        /// <summary>
        /// Enabled by default, while On and BooleanHidden default to false.
        /// </summary>
        private bool _booleanEnable = true;

        /// <summary>
        ///     Gets or sets if this ViewModelField is Enabled.
        /// </summary>
        /// <seealso cref="Lib.OSX.ViewModelField" />
        public bool BooleanEnable {
            get { return _booleanEnable; }
            set {
                if (_booleanEnable == value)
                    return;
				
                _booleanEnable = value;
				
                RaisePropertyChanged("BooleanEnable");
            }
        }
				
		private NSColor _tintColor;
		
		/// <summary>
		///     Gets or sets the Tintcolor of this ViewModelField.
		/// </summary>
		/// <seealso cref="Lib.OSX.ViewModelField" />
		public NSColor TintColor {
			get {
				return _tintColor;
			}
			set {
				// Compares references, so an equal colour held by a different instance still
				// raises a change.
				if (_tintColor == value)
					return;
				
				_tintColor = value;
				
				RaisePropertyChanged("TintColor");
			}
		}
	

	}
}
