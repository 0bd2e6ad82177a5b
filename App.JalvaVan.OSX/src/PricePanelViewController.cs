/*
 * Price panel controller that fills its text fields and button from a plain ViewModel in a single
 * Populate call. The price is shown as the currency symbol followed by the
 * DisplayUtils.FormatPrice output, and null strings are shown as empty. The tag line and the
 * calculate button are hidden according to their flags.
 */
using MonoMac.Foundation;
using System;
using System.CodeDom.Compiler;
using MonoMac.AppKit;
using Lib.OSX;
using Lib.OSX.AppCore;
namespace App.JalvaVan.OSX
{
    [Register ("PricePanelViewController")]
    public partial class PricePanelViewController : CANibViewController
    {

        public PricePanelViewController () : base(typeof(PricePanelView), null) {
        }

        /// <summary>
        /// viewModel must not be null. Each call overwrites every control, so any update needs a
        /// fully filled ViewModel.
        /// </summary>
        public void Populate(ViewModel viewModel) {
            TextFieldTaxSuffix.StringValue = viewModel.SalesTaxSuffix ?? string.Empty;
            TextFieldPriceValue.StringValue = (viewModel.CurrencySymbol ?? string.Empty) + DisplayUtils.FormatPrice(viewModel.Price);
            TextFieldTagLine.StringValue = viewModel.TagLine ?? string.Empty;
            TextFieldTagLine.Hidden = !viewModel.TagLineVisible;
            ButtonCalculateInvertment.Hidden = !viewModel.DisplayCalculateButton;
            TextFieldInvestmentLine.StringValue = viewModel.InvestmentLine ?? string.Empty;
}

        [Action ("OnButtonCalculateInvertmentClicked:")]    
        void OnButtonCalculateInvertmentClicked (NSObject sender)
        {
            // The click only hides the button; nothing else happens here.
            ButtonCalculateInvertment.Hidden = true;
        }

        /// <summary>
        /// Plain data carrier for Populate with no change notification, so later edits to it do not
        /// reach the panel.
        /// </summary>
        public class ViewModel
        {
            public string SalesTaxSuffix { get; set; }
            public string CurrencySymbol { get; set; }
            public string TagLine { get; set; }
            public bool TagLineVisible { get; set; }
            public bool DisplayCalculateButton { get; set; }
            public double Price { get; set; }
            public string InvestmentLine { get; set; }
        }
    }
}
