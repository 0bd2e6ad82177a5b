/*
 * Adds nothing to its base; its type alone selects DetailFieldView in the field table.
 */
using Lib.Common;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	public class DetailFieldViewModel : OptFieldViewModel
	{
		public DetailFieldViewModel ()
		{
		}
	}
}
