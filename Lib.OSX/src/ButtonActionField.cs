using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
	/// <summary>
	/// Row model for a titled button with an explanatory text; the row carries no value of its
	/// own, the button runs ActionClicked.
	/// </summary>
	public class ButtonActionField : ViewModelField
	{
		public const string ButtonTitleProperty = "ButtonTitle";
		public const string DescriptionProperty = "Description";

		private string _buttonTitle;
		private string _description;

		public ButtonActionField()
		{
			TintColor = NSColor.Black;
		}

		public string ButtonTitle
		{
			get { return _buttonTitle; }
			set
			{
				if (_buttonTitle == value)
					return;
				_buttonTitle = value;
				RaisePropertyChanged(ButtonTitleProperty);
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				if (_description == value)
					return;
				_description = value;
				RaisePropertyChanged(DescriptionProperty);
			}
		}

		public NSColor TintColor { get; set; }

		/// <summary>
		/// Runs on a click while the field's Format is Enabled; nothing happens when unset.
		/// </summary>
		public Action<ButtonActionField> ActionClicked { get; set; }

		public void PerformAction()
		{
			var action = ActionClicked;
			if (action != null && Format == FieldFormat.Enabled) {
				action(this);
			}
		}
	}
}
