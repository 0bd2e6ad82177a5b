using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using MonoMac.CoreImage;
using MonoMac.Foundation;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
	/// <summary>
	/// Read only field view model.
	/// </summary>
	public class ReadOnlyFieldViewModel : OptFieldViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyFieldViewModel"/> class.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="value">Value.</param>
		public ReadOnlyFieldViewModel (string label, string value)
			: base (label, value, null, null, false, true)
		{
		}
	}
}
