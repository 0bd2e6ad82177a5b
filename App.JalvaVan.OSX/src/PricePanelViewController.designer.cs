using MonoMac.Foundation;
using MonoMac.AppKit;
namespace App.JalvaVan.OSX
{
    partial class PricePanelViewController
    {
        [Outlet]
        NSButton ButtonCalculateInvertment { get; set; }

        [Outlet]
        NSTextField TextFieldInvestmentLine { get; set; }

        [Outlet]
        NSTextField TextFieldPriceValue { get; set; }

        [Outlet]
        NSTextField TextFieldTagLine { get; set; }

        [Outlet]
        NSTextField TextFieldTaxSuffix { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (ButtonCalculateInvertment != null) {
                ButtonCalculateInvertment.Dispose ();
                ButtonCalculateInvertment = null;
            }
            if (TextFieldPriceValue != null) {
                TextFieldPriceValue.Dispose ();
                TextFieldPriceValue = null;
            }
            if (TextFieldTagLine != null) {
                TextFieldTagLine.Dispose ();
                TextFieldTagLine = null;
            }
            if (TextFieldTaxSuffix != null) {
                TextFieldTaxSuffix.Dispose ();
                TextFieldTaxSuffix = null;
            }
            if (TextFieldInvestmentLine != null) {
                TextFieldInvestmentLine.Dispose ();
                TextFieldInvestmentLine = null;
            }
        }
    }
}
