/*
 * Cell field holding an optional associated document id, a URL string and a callback for id
 * changes.
 */
using System;

namespace Lib.OSX
{
	public class EditDocumentTemplateCellField : BaseCellField
	{
		public EditDocumentTemplateCellField() : base()
		{
		}

		public int? AssociatedDocumentID { get; set; }

		public string WordPickerURL { get; set; }

		public Action<int?> ActionAssociatedDocumentIDChanged { get; set; }
	}
}
