namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Category label field view model.
	/// </summary>
	public class CategoryLabelFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CategoryLabelFieldViewModel"/>  class.
		/// </summary>
		/// <param name="label">Label.</param>
		public CategoryLabelFieldViewModel (string label)
		{
			// A category is only a heading; it carries no value or change callback.
			Label = label;
		}
	}
}
