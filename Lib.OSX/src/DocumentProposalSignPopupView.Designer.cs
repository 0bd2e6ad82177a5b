using MonoMac.Foundation;
using System.CodeDom.Compiler;

namespace Lib.OSX
{
	partial class DocumentProposalSignPopupView
	{
		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		DocumentProposalSignCanvasView CanvasView { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		HeaderButtonsView HeaderView { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		MonoMac.AppKit.NSTextField TextFieldBankBuidingSocietyAccountNumber { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		MonoMac.AppKit.NSTextView TextFieldBankBuidingSocietyAdress { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		MonoMac.AppKit.NSTextField TextFieldBankBuidingSocietyName { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		MonoMac.AppKit.NSTextField TextFieldBranchSortCode { get; set; }

		[Outlet]
		[GeneratedCode ("iOS Designer", "1.0")]
		MonoMac.AppKit.NSTextField TextFieldNameOfHolder { get; set; }

		[GeneratedCode ("iOS Designer", "1.0")]
		void ReleaseDesignerOutlets ()
		{
			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}

			if (TextFieldBankBuidingSocietyAccountNumber != null) {
				TextFieldBankBuidingSocietyAccountNumber.Dispose ();
				TextFieldBankBuidingSocietyAccountNumber = null;
			}

			if (TextFieldBankBuidingSocietyAdress != null) {
				TextFieldBankBuidingSocietyAdress.Dispose ();
				TextFieldBankBuidingSocietyAdress = null;
			}

			if (TextFieldBankBuidingSocietyName != null) {
				TextFieldBankBuidingSocietyName.Dispose ();
				TextFieldBankBuidingSocietyName = null;
			}

			if (TextFieldBranchSortCode != null) {
				TextFieldBranchSortCode.Dispose ();
				TextFieldBranchSortCode = null;
			}

			if (TextFieldNameOfHolder != null) {
				TextFieldNameOfHolder.Dispose ();
				TextFieldNameOfHolder = null;
			}

			if (CanvasView != null) {
				CanvasView.Dispose ();
				CanvasView = null;
			}
		}
	}
}
