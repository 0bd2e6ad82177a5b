using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Toggle button field view model.
	/// </summary>
	public class ToggleButtonFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToggleButtonFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="isChecked">If set to <c>true</c> is checked.</param>
		public ToggleButtonFieldViewModel (string label, bool isChecked, Action<bool> valueChanged = null, bool animated = false)
			: base (label, isChecked)
		{
			// Without a callback the constructor returns early, so Animated stays false even if
			// requested.
			if (valueChanged == null)
				return;
			ValueChanged = (s, v) => {
				valueChanged ((bool)v);
			};
			Animated = animated;

			// Don't need to manage sync IsChecked to Value property.
			// Since we have a convention to sync property from one to another by it's names 
			// in window's data context, given binded field model correct modify this property.

			if (animated)
				Console.WriteLine (string.Empty);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ToggleButtonFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="isCheckedFun">Provides whether it is checked.</param>
		public ToggleButtonFieldViewModel (string label, Func<bool> isCheckedFun, Action<bool> valueChanged = null, bool animated = false)
			: base ((object)label, null)
		{
			if (valueChanged != null) {
				ValueChanged = (s, v) => {
					valueChanged ((bool)v);
				};
			}
			if (isCheckedFun != null) {
				// Here the checked state is read from the function each time, so it follows
				// external data instead of a stored value.
				GetValueFunc = () => {
					return isCheckedFun ();
				};
			}
			Animated = animated;

			// Don't need to manage sync IsChecked to Value property.
			// Since we have a convention to sync property from one to another by it's names 
			// in window's data context, given binded field model correct modify this property.
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ToggleButtonFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="isChecked">If set to <c>true</c> is checked.</param>
		public ToggleButtonFieldViewModel (string label, bool isChecked, Action<ToggleButtonFieldViewModel, bool> valueChanged = null, bool animated = false)
			: base (label, isChecked)
		{
			if (valueChanged == null)
				return;
			ValueChanged = (s, v) => {
				// This overload also passes the field itself, so the handler can adjust the same
				// toggle.
				valueChanged ((ToggleButtonFieldViewModel)s, (bool)v);
			};
			Animated = animated;
		}

		/// <summary>
		/// animated
		/// </summary>
		/// <value>is animated</value>
		public bool Animated { get; set; }

		/// <summary>
		/// IsChecked
		/// </summary>
		public bool Value {
			get {
				// The cast throws if the base value is null, as it is when built from a function
				// that was null.
				return (bool)base.Value;
			}
		}
	}
}
