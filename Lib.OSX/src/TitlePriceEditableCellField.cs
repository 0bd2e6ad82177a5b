/*
 * Action cell field carrying a price, a currency symbol string and a callback invoked with a new
 * price.
 */
using System;
using MonoMac.AppKit;

namespace Lib.OSX
{
	public class TitlePriceEditableCellField : BaseActionCellField
	{
		public TitlePriceEditableCellField() : base()
		{
		}

		public double Price { get; set; }

		public string CurrencySymbol { get; set; }

		public Action<double> ActionPriceChanged { get; set; }
	}
}
