/*
 * Holds the fixed English text for the pricing choices: two sets of three options, named Large and
 * Small, where each option has a title, a longer description and a short button label. Three
 * shared captions for the tax-saving and investment figures follow. The option strings are
 * internal, so only this assembly can read them, while the three captions are public.
 */
namespace App.RP.Common.Externals
{
    public class Constants
    {
        /// <summary>
        /// Each title carries its option number in the text, so the order is fixed here: Advanced
        /// is 1, Premium Plus is 2 and Premium is 3.
        /// </summary>
        internal const string PricingLargeAdvancedTitle = "Option 1 - Advanced:";
        internal const string PricingLargePremiumPlusTitle = "Option 2 - Premium Plus:";
        internal const string PricingLargePremiumTitle = "Option 3 - Premium:";

        internal const string PricingLargeAdvancedDescription = "This is the best option for you if you want to extract cash in the most tax effective way, you are comfortable with any associated risks, and you want the highest level of support.";
        internal const string PricingLargePremiumPlusDescription = "This is the best option for you if you want to extract cash in the most tax effective way and you are comfortable with any associated risks and have signed our tax planning risk document.";
        internal const string PricingLargePremiumDescription = "Given there is risk associated with all planning, this is the best option for people who want to save tax and minimise risk using mainstream planning ideas.";

        internal const string PricingLargeAdvancedButtonTitle = "Advanced";
        internal const string PricingLargePremiumPlusButtonTitle = "Premium Plus";
        internal const string PricingLargePremiumButtonTitle = "Premium";

        /// <summary>
        /// The Small set has its own numbering, so Premium is option 1 here but option 3 in the
        /// Large set, and its description differs too.
        /// </summary>
        internal const string PricingSmallPremiumTitle = "Option 1 - Premium:";
        internal const string PricingSmallStandardTitle = "Option 2 - Standard:";
        internal const string PricingSmallValueTitle = "Option 3 - Value:";

        internal const string PricingSmallPremiumDescription = "This premium service is best suited to businesses owners who want to save the maximum amount of tax across a wider range of remuneration and employment issues.";
        internal const string PricingSmallStandardDescription = "This is our most popular option and is for people who want to save tax on extraction.";
        internal const string PricingSmallValueDescription = "This is the best option for people who want to extract cash in the simplest way but not necessarily the most tax effective.";

        internal const string PricingSmallPremiumButtonTitle = "Premium";
        internal const string PricingSmallStandardButtonTitle = "Standard";
        internal const string PricingSmallValueButtonTitle = "Value";

        /// <summary>
        /// These are public consts, so their values are compiled into any assembly that reads them,
        /// and a change to the wording needs those assemblies to be rebuilt.
        /// </summary>
        public const string PricingTaxSavingDescription = "This option could save you this amount of tax:";
        public const string PricingInvestmentAmountDescription = "Your investment in this option is just:";
        public const string PricingSmallTaxSavingDescription = "This option won’t save you any tax it but it will take away all the hassle of paperwork.";
    }
}
