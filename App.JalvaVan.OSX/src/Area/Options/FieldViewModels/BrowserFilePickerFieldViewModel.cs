namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Browser file picker field view model.
	/// </summary>
	public partial class BrowserFilePickerFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BrowserFilePickerFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="currentDocumentID">Current document identifier.</param>
		/// <param name="isWord">If set to <c>true</c> the Word start URI is used.</param>
		public BrowserFilePickerFieldViewModel (string label, int currentDocumentID, bool isWord)
		{
			Label = label;
			int documentID = currentDocumentID;
			if (isWord)
				StartURI = WordStartUri + documentID;
			else
				StartURI = PDFStartUri + documentID;
		}

		public static string WordStartUri {
			get;
			set;
		}

		public static string PDFStartUri {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the start URI.
		/// </summary>
		/// <value>The start URI.</value>
		public string StartURI {
			get;
			set;
		}
	}
}
