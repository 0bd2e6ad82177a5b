using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

using Lib.OSX;
using Lib.OSX.AppCore;

namespace App.JalvaVan.OSX
{
	[Register ("ProposalView")]
	public partial class ProposalView : CAParentView
	{
		
	}
}
