/*
 * Shows a CheckboxField as a checkbox button whose title is the field title, whose state is
 * IsChecked and whose enabled flag is Checkable. Clicks write back to IsChecked only while the
 * field is checkable. SetViewTitle is overridden, so the title goes to the button instead of
 * TextFieldTitle, and Field is cast directly to CheckboxField.
 */
using System;
using System.ComponentModel;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Lib.OSX
{
	[Register("CheckboxFieldView")]
	public class CheckboxFieldView : BaseFieldView
	{
		public CheckboxFieldView() {}

		[Outlet]
		public NSButton ButtonCheckBox { get; set; }

		public static CheckboxFieldView Create ()
		{
			return new CheckboxFieldView ();
		}

		#region Events

		protected override void OnFieldPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			base.OnFieldPropertyChanged (sender, e);
			// The property names are literal strings matched against what CheckboxField raises.
			if (e.PropertyName == "IsChecked") {
				this.ButtonCheckBox.State = ((CheckboxField)Field).IsChecked ? NSCellStateValue.On : NSCellStateValue.Off;
			}
			if (e.PropertyName == "Checkable") {
				this.ButtonCheckBox.Enabled = ((CheckboxField)Field).Checkable;
			}
		}

		#endregion

		protected override void OnBindField ()
		{
			base.OnBindField ();

			var field = (CheckboxField)Field;
			this.ButtonCheckBox.Enabled = field.Checkable;
			this.ButtonCheckBox.State = field.IsChecked ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		[Action("OnButtonCheckboxClicked:")]
		void OnButtonCheckboxClicked (NSObject sender)
		{
			// Casting a null Field yields null, so clicks while unbound are ignored.
			var field = (CheckboxField)Field;
			if (field == null || !field.Checkable)
				return;
			// The button has already toggled when this action runs, so its current state is the
			// new value.
			field.IsChecked = this.ButtonCheckBox.State == NSCellStateValue.On;
		}

		protected override void SetViewTitle ()
		{
			// Unlike the base version, this does not check the outlet for null.
			this.ButtonCheckBox.Title = Field.Title ?? string.Empty;
		}
	}
}
