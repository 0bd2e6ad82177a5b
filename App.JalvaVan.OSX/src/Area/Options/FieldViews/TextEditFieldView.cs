/*
 * Registers a text edit field view under a native name, adding nothing to its base.
 */
using MonoMac.Foundation;

namespace App.JalvaVan.OSX.Area.Options.FieldViews
{
    [Register("TextEditFieldView")]
    public class TextEditFieldView : BaseTextFieldView
	{
		public TextEditFieldView()
		{
		}
	}
}
