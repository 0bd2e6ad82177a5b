/*
 * A data holder for bank details and a signature image. The constructor sets every string to empty
 * and the image to null, so a fresh instance fills the form with blank fields.
 */
using AF.Common;

namespace Lib.OSX
{
    public class DocumentProposalSignViewModel
    {
        public DocumentProposalSignViewModel() {
            BankName = string.Empty;
            BankAddress = string.Empty;
            BankAccountName = string.Empty;
            BankAccountSortCode = string.Empty;
            BankAccountNumber = string.Empty;
            ImageSignature = null;
        }

        public string BankName { get; set; }

        public string BankAddress { get; set; }

        public string BankAccountName { get; set; }

        public string BankAccountSortCode { get; set; }

        public string BankAccountNumber { get; set; }

        public IImage ImageSignature { get; set; }
    }
}
