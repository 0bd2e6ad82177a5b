namespace Lib.OSX {
	/// <summary>
	///     A CheckboxField.
	/// </summary>
	public class CheckboxField : ViewModelField {
		/// <summary>
		///     IsChecked Property Name
		/// </summary>
		public const string IsCheckedProperty = "IsChecked";

		/// <summary>
		///     The checkable property
		/// </summary>
		public const string CheckableProperty = "Checkable";

		/// <summary>
		///     The checkbox field is checked
		/// </summary>
		private bool _isChecked;

		/// <summary>
		///     The checkbox field checkable
		/// </summary>
		private bool _isCheckable = true;

		/// <summary>
		///     Gets a value indicating whether to check.
		/// </summary>
		/// <value><c>true</c> if is checked; otherwise, <c>false</c>.</value>
		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if (_isChecked == value) {
					return;
				}
				
				_isChecked = value;
				
				RaisePropertyChanged(IsCheckedProperty);
			}
		}
		
		/// <summary>
		///     Gets or sets a value indicating whether this CheckboxField is checkable.
		/// </summary>
		/// <value><c>true</c> if checkable; otherwise, <c>false</c>.</value>
		public bool Checkable {
			get {
				return _isCheckable;
			}
			set {
				if (_isCheckable == value) {
					return;
				}
				
				_isCheckable = value;
				
				RaisePropertyChanged(CheckableProperty);
			}
		}

	}
}
