/*
 * Adds a second and then a third typed value to GenericLabelRow<T>, each constructor passing the
 * label and first value down to its base and setting the extra values itself. The constructors
 * differ only by parameter types, so when T, T2 or T3 are the same type a call with those
 * arguments can be ambiguous and fail to compile.
 */
using AF.Common;

namespace Lib.Common.OptionsTool
{
    public class GenericLabelRow<T, T2, T3> : GenericLabelRow<T, T2>
    {
        public T3 Value3 { get; set; }
        public GenericLabelRow() : base("") { }

        public GenericLabelRow(string label) : base(label) { }
        public GenericLabelRow(string label, T value) : base(label, value) { }
        /// <summary>
        /// Leaves Value at its default and sets only Value2.
        /// </summary>
        public GenericLabelRow(string label, T2 value) : base(label) { Value2 = value; }

        /// <summary>
        /// value is a T2, so it binds to the base's (label, T2) constructor and lands in Value2;
        /// Value stays at its default.
        /// </summary>
        public GenericLabelRow(string label, T2 value, T3 value3) : base(label, value)
        {
            Value3 = value3;
        }
        public GenericLabelRow(string label, T value, T2 value2) : base(label, value)
        {
            Value2 = value2;
        }

        public GenericLabelRow(string label, T value, T2 value2, T3 value3) : base(label, value, value2)
        {
            Value3 = value3;
        }


    }

    public class GenericLabelRow<T, T2> : GenericLabelRow<T>
    {
        public T2 Value2 { get; set; }
        /// <summary>
        /// Can be set only from inside this assembly; none of these constructors assign it.
        /// </summary>
        public string SeparatorString { get; internal set; }
        public GenericLabelRow() : base("") { }
        public GenericLabelRow(string label) : base(label) { }

        public GenericLabelRow(string label, T value) : base(label, value)
        {
        }
        public GenericLabelRow(string label, T2 value) : base(label) { Value2 = value; }
        public GenericLabelRow(string label, T value, T2 value2) : base(label, value)
        {
            Value2 = value2;
        }
        public GenericLabelRow(string label, bool enabled, bool bold) : base(label, enabled, bold)
        {
        }

        public GenericLabelRow(string label, T value, T2 value2, bool enabled, bool bold) : base(label, value, enabled, bold)
        {
            Value2 = value2;
        }

        /// <summary>
        /// Chains to the five-argument form, then sets Editable, which is declared further up the
        /// hierarchy.
        /// </summary>
        public GenericLabelRow(string label, T value, T2 value2, bool enabled, bool bold, bool editable) : this(label, value, value2, enabled, bold)
        {
            Editable = editable;
        }
    }
}
