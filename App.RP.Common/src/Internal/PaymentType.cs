namespace App.RP.Common.Internal
{
    /// <summary>
    /// Values of QuoteOptions.PaymentType. The options screen stores its payment toggle as 0 for
    /// Direct Debit and 1 for Standing Order.
    /// </summary>
    internal static class PaymentTypeId
    {
        public const int DirectDebit = 0;
        public const int StandingOrder = 1;
    }

    /// <summary>
    /// The same values under the name the proposal uses.
    /// </summary>
    internal static class PaymentType
    {
        public const int DirectDebit = PaymentTypeId.DirectDebit;
        public const int StandingOrder = PaymentTypeId.StandingOrder;
    }
}
