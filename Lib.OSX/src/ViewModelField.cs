/*
 * Base model for every field: title, document path, bottom-line flag, format and a free Tag, with
 * PropertyChanged raised through NotifyPropertyChanged under constant names that views switch on.
 * ValidInput calls the overridable ValidInputCore and can raise IsValidChanged with the result.
 * Two optional delegates copy data from model to field and from field to model, running only when
 * set.
 */
using System;
using Lib.OSX.AppCore;

namespace Lib.OSX
{
	public class ViewModelField : NotifyPropertyChanged
	{
		public const string TitleProperty = "Title";
		public const string DocumentProperty = "Document";
		public const string IsBottomLineHiddenProperty = "IsBottomLineHidden";

		public ViewModelField()
		{
		}

		public enum FieldFormat
		{
			Enabled,
			Disabled,
			LabelOnly,
		}

		private string _title;
		private bool _isBottomLineHidden;
		private string _document;

		/// <summary>
		/// Format raises no notification.
		/// </summary>
		public FieldFormat Format { get; set; }

		public virtual string Title {
			get { return _title; }
			set {
				if (_title == value)
					return;
				_title = value; 
				RaisePropertyChanged (TitleProperty);
			}
		}

		public virtual bool IsBottomLineHidden {
			get { return _isBottomLineHidden; }
			// Unlike Title and Document, this setter raises a notification even when the value is
			// unchanged.
			set { 
				_isBottomLineHidden = value;
				RaisePropertyChanged (IsBottomLineHiddenProperty);
			}
		}

		public string Document {
			get { return _document; }
			set { 
				if (_document == value)
					return;
				_document = value;
				RaisePropertyChanged (DocumentProperty);
			}
		}

		public event EventHandler<ValidChangedEventArgs> IsValidChanged;

		public object Tag { get; set; }

		#region Model to Field

		public Action<ViewModelField> UpdateModelToFieldAction { get; set; }

		public virtual void UpdateModelToField ()
		{
			var action = UpdateModelToFieldAction;
			if (action != null) {
				action (this);
			}
		}
		#endregion

		#region Valid Input

		/// <summary>
		/// IsValidChanged fires on every call with raiseValidChanged true, whether or not validity
		/// changed; pass false to check silently.
		/// </summary>
		public bool ValidInput (bool raiseValidChanged = true)
		{
			bool valid = ValidInputCore ();
			if (raiseValidChanged) {
				if (IsValidChanged != null) {
					IsValidChanged (this, new ValidChangedEventArgs (valid));
				}
			}
			return valid;
		}

		/// <summary>
		/// The base is always valid; subclasses add their own test and combine it with this result.
		/// </summary>
		protected virtual bool ValidInputCore ()
		{
			return true;
		}

		#endregion

		#region Field to Model
		public Action<ViewModelField> UpdateFieldToModelAction { get; set; }

		public virtual void UpdateFieldToModel ()
		{
			var action = UpdateFieldToModelAction;
			if (action != null) {
				action (this);
			}
		}

		#endregion
	}
}
