using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Toggle options field view model.
	/// </summary>
	public class ToggleOptionsFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToggleOptionsFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="firstOption">First option.</param>
		/// <param name="secondOption">Second option.</param>
		/// <param name="firstOptionChecked">If set to <c>true</c> first option checked.</param>
		public ToggleOptionsFieldViewModel (string label, string firstOption, string secondOption, bool firstOptionChecked, Action<bool> valueChanged)
			: base (label, firstOptionChecked)
		{
			FirstOption = firstOption;
			SecondOption = secondOption;
			ValueChanged = (s, v) => {
				if (valueChanged != null)
					valueChanged ((bool)v);
			};
		}

		/// <summary>
		/// First option
		/// </summary>
		/// <value>The first option.</value>
		public string FirstOption { get; set; }

		/// <summary>
		/// Second option
		/// </summary>
		/// <value>The second option.</value>
		public string SecondOption { get; set; }

		public override void SetInputValue (object inputValue)
		{
			// Compares boxed references, so equal bools in separate boxes still pass and re-raise
			// the change.
			if (Value == inputValue)
				return;
			base.SetInputValue ((bool)inputValue);
			// Both radio properties are raised because one stored bool drives both; true means the
			// first option.
			RaisePropertyChanged (() => FirstOptionChecked);
			RaisePropertyChanged (() => SecondOptionChecked);
		}

		/// <summary>
		/// First option checked
		/// 
		/// true for the first item is checked, false for seconed.
		/// </summary>
		/// <value><c>true</c> if first option checked; otherwise, <c>false</c>.</value>
		public bool FirstOptionChecked {
			get {
				return (bool)Value;
			}
			set {
				// like a radio
				SetInputValue (value);
			}
		}

		/// <summary>
		/// Second option checked.
		/// </summary>
		/// <value><c>true</c> if second option checked; otherwise, <c>false</c>.</value>
		public bool SecondOptionChecked {
			get {
				return !(bool)Value;
			}
			set {
				// like a radio
				SetInputValue (!value);
			}
		}
	}
}
