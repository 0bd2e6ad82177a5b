/*
 * Pairs an Enabled flag with a numeric Value; a new item starts disabled with value 0, and the
 * copy constructor copies both.
 */
namespace App.RP.Common.Externals
{
    public class NumberBooleanItem
    {
        public NumberBooleanItem()
        {
        }

        public NumberBooleanItem(NumberBooleanItem original)
        {
            Enabled = original.Enabled;
            Value = original.Value;
        }

        public bool Enabled { get; set; }
        public double Value { get; set; }
    }
}
