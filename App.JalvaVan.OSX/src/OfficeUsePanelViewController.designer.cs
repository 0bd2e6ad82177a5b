using MonoMac.Foundation;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX
{
	partial class OfficeUsePanelViewController
	{
		[Outlet]
		NSButton ButtonDiscountPercent { get; set; }

		[Outlet]
		NSButton ButtonFinalFigure { get; set; }

		[Outlet]
		NSButton ButtonFixedDiscount { get; set; }

		[Outlet]
		NSButton ButtonRunningSum { get; set; }

		[Outlet]
		NSButton ButtonShowDiscount { get; set; }

		[Outlet]
		NSTextField LabelCurrentNetTotal { get; set; }

		[Outlet]
		NSTextField LabelCurrentNetTotalCurrencySymbol { get; set; }

		[Outlet]
		NSTextField LabelValue { get; set; }

		[Outlet]
		NSTextField TextFieldCurrentNetTotalValue { get; set; }

		[Outlet]
		NSTextField TextFieldValue { get; set; }

		void ReleaseDesignerOutlets()
		{
			if (ButtonDiscountPercent != null)
			{
				ButtonDiscountPercent.Dispose();
				ButtonDiscountPercent = null;
			}

			if (ButtonFinalFigure != null)
			{
				ButtonFinalFigure.Dispose();
				ButtonFinalFigure = null;
			}

			if (ButtonFixedDiscount != null)
			{
				ButtonFixedDiscount.Dispose();
				ButtonFixedDiscount = null;
			}

			if (ButtonRunningSum != null)
			{
				ButtonRunningSum.Dispose();
				ButtonRunningSum = null;
			}

			if (LabelCurrentNetTotal != null)
			{
				LabelCurrentNetTotal.Dispose();
				LabelCurrentNetTotal = null;
			}

			if (ButtonShowDiscount != null)
			{
				ButtonShowDiscount.Dispose();
				ButtonShowDiscount = null;
			}

			if (LabelCurrentNetTotalCurrencySymbol != null)
			{
				LabelCurrentNetTotalCurrencySymbol.Dispose();
				LabelCurrentNetTotalCurrencySymbol = null;
			}

			if (LabelValue != null)
			{
				LabelValue.Dispose();
				LabelValue = null;
			}

			if (TextFieldCurrentNetTotalValue != null)
			{
				TextFieldCurrentNetTotalValue.Dispose();
				TextFieldCurrentNetTotalValue = null;
			}

			if (TextFieldValue != null)
			{
				TextFieldValue.Dispose();
				TextFieldValue = null;
			}
		}
	}
}
