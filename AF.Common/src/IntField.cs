/*
 * Keeps a page field as an int, written as culture-invariant XML text.
 */
using System.Xml;

namespace AF.Common
{
    public class IntField : Field
    {
        internal const string Name = "int";

        public int Value { get; set; }

        internal override string TypeName
        {
            get { return Name; }
        }

        internal override string Text
        {
            get { return XmlConvert.ToString(Value); }
            // Text that is not a whole number throws a FormatException, and one outside the Int32
            // range throws an OverflowException, so that page fails to load.
            set { Value = XmlConvert.ToInt32(value); }
        }
    }
}
