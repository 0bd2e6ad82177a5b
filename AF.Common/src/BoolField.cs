/*
 * Keeps a page field as a bool, written as culture-invariant XML text.
 */
using System.Xml;

namespace AF.Common
{
    public class BoolField : Field
    {
        internal const string Name = "bool";

        public bool Value { get; set; }

        internal override string TypeName
        {
            get { return Name; }
        }

        internal override string Text
        {
            get { return XmlConvert.ToString(Value); }
            // Reading accepts "1" and "0" as well as "true" and "false"; any other text throws a
            // FormatException.
            set { Value = XmlConvert.ToBoolean(value); }
        }
    }
}
