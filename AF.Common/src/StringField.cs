/*
 * A Field holding a string; TypeName is "string" and Text reads and writes Value unchanged.
 */
namespace AF.Common
{
    public class StringField : Field
    {
        internal const string Name = "string";

        public string Value { get; set; }

        internal override string TypeName
        {
            get { return Name; }
        }

        internal override string Text
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
