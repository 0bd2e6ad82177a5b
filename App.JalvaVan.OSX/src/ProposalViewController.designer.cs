using Lib.OSX;
using Lib.OSX.AppCore;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.PdfKit;

namespace App.JalvaVan.OSX
{
	public partial class ProposalViewController : CANibViewController
	{
		[Outlet]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		NSProgressIndicator IndicatorLoading { get; set; }

		[Outlet]
		PdfView PdfViewerView { get; set; }

		[Outlet]
		MonoMac.AppKit.NSTextField TextFieldMessage { get; set; }

		private void ReleaseDesignerOutlets ()
		{
			if (PdfViewerView != null) {
				PdfViewerView.Dispose ();
				PdfViewerView = null;
			}

			if (IndicatorLoading != null) {
				IndicatorLoading.Dispose ();
				IndicatorLoading = null;
			}
			if (TextFieldMessage != null) {
				TextFieldMessage.Dispose ();
				TextFieldMessage = null;
			}
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}
		}
	}
}
