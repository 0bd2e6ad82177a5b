/*
 * Keeps a page field as a double, written as culture-invariant XML text.
 */
using System.Xml;

namespace AF.Common
{
    public class DoubleField : Field
    {
        internal const string Name = "double";

        public double Value { get; set; }

        internal override string TypeName
        {
            get { return Name; }
        }

        internal override string Text
        {
            get { return XmlConvert.ToString(Value); }
            set { Value = XmlConvert.ToDouble(value); }
        }
    }
}
