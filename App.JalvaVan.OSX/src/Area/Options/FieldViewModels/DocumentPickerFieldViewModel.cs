using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Document picker field view model.
	/// </summary>
	public class DocumentPickerFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentPickerFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="documentId">Document identifier.</param>
		/// <param name="isWordFile">If set to <c>true</c> is word file.</param>
		/// <param name="valueChanged">Value changed.</param>
		public DocumentPickerFieldViewModel (string label, int documentId, bool isWordFile, Action<int> valueChanged)
			: base (label, documentId)
		{
			IsWordFile = isWordFile;
			// The title starts as the label and can be changed separately.
			DocTitle = label;
			ValueChanged = (s, v) => {
				if (valueChanged != null)
					valueChanged ((int)v);
			};
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="DocumentPickerFieldViewModel"/> is word file.
		/// </summary>
		/// <value><c>true</c> if is word file; otherwise, <c>false</c>.</value>
		public bool IsWordFile {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the document ID.
		/// </summary>
		/// <value>The document ID.</value>
		public int DocumentID {
			get {
				// The stored value must be an int; a null or other type makes this cast throw.
				return (int)Value;
			}
			set {
				SetInputValue (value);
			}
		}

		public string DocTitle {
			get;
			set;
		}
	}
}
