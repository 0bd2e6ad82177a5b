/*
 * These are fixed feature switches, and only the interest switch is on; because they are consts,
 * changing one needs a rebuild of the code that reads it.
 */
namespace App.RP.Common.Externals
{
    public class Settings
    {
        public const bool InterestEnabled = true;
        public const bool EBTComboEnabled = false;
        public const bool AlchemyDEnabled = false;
        public const bool ESecuritiesEnabled = false;
    }
}
