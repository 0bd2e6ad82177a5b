/*
 * Keeps a page field as a DateTime, written as XML text.
 */
using System;
using System.Xml;

namespace AF.Common
{
    public class DateField : Field
    {
        internal const string Name = "date";

        public DateTime Value { get; set; }

        internal override string TypeName
        {
            get { return Name; }
        }

        internal override string Text
        {
            // The round-trip form keeps the ticks and the kind.
            get { return XmlConvert.ToString(Value, XmlDateTimeSerializationMode.RoundtripKind); }
            // Parsing with the same round-trip mode restores the Kind, so a UTC value read back is
            // still UTC and is not shifted to local time.
            set { Value = XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind); }
        }
    }
}
