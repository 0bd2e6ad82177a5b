using MonoMac.Foundation;
using System.CodeDom.Compiler;

namespace Lib.OSX
{
	partial class DocumentPickerView
	{
		[GeneratedCode ("iOS Designer", "1.0")]
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
