using System;
using System.Linq;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Popup selection field view model.
	/// </summary>
	public class PopupSelectionFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PopupSelectionFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="options">Options.</param>
		/// <param name="selectedData">Selected data.</param>
		public PopupSelectionFieldViewModel (string label, Lib.OSX.PopupListItem[] options, object selectedData, Action<Lib.OSX.PopupListItem> valueChanged)
			: base (label, (options == null ? null : options.FirstOrDefault (x => Object.Equals (x.Value, selectedData) || (x.Value == null && selectedData == null))))
		{
			Label = label;
			Options = options;
			if (valueChanged != null) {
				ValueChanged = (sender, newValue) => {
					valueChanged ((Lib.OSX.PopupListItem)newValue);
				};
			}
		}

		Action<object, PopupSelectionFieldViewModel> _selector;

		/// <summary>
		/// Gets or sets the selector that lets the user choose an option.
		/// </summary>
		/// <value>The selector.</value>
		public Action<object, PopupSelectionFieldViewModel> Selector {
			get {
				if (_selector == null) {
					// The default selector is supplied lazily, so a field with no custom selector
					// still opens a list.
					_selector = DefaultSelector;	
				}
				return _selector;
			}
			set {
				_selector = value;
			}
		}

		/// <summary>
		/// Gets the options.
		/// </summary>
		/// <value>The options.</value>
		public Lib.OSX.PopupListItem[] Options { get; private set; }

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public new Lib.OSX.PopupListItem Value {
			get {
				return (Lib.OSX.PopupListItem)base.Value;
			}
		}

		static async void DefaultSelector (object sender, PopupSelectionFieldViewModel field)
		{
			MonoMac.AppKit.NSWindow window = null;
			var view = sender as MonoMac.AppKit.NSView;
			if (view != null)
				window = view.Window;
			// Falls back to the key window when the sender has none; with neither, nothing is
			// shown.
			if (window == null)
				window = MonoMac.AppKit.NSApplication.SharedApplication.KeyWindow;
			if (window == null)
				return;
			var options = field.Options;
			var popupListSelector = new Lib.OSX.PopupListSelectorViewController {
				Title = field.Label,
				Items = options
			};

			var selectResult = await popupListSelector.ShowAsync (window);
			// A null result means the list was dismissed, so the value stays as it was.
			if (selectResult != null)
				field.SetInputValue (selectResult);
		}
	}
}
