/*
 * Carries the five bank strings that SaveOptions copies onto the company settings page.
 */
namespace App.RP.Common.Internals 
{
	internal class BankDetailsModel
	{
		public string BankAccountName { get; set; }
		public string BankAccountNumber { get; set; }
		public string BankAddress { get; set; }
		public string BankName { get; set; }
		public string BankSortCode { get; set; }
	}
}
