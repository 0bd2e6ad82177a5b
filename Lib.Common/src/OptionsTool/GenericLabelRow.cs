/*
 * A label row that also carries a typed Value and a Hint. Each overload passes label, enabled,
 * bold and editable on to the base LabelRow, then sets Value and Tag.
 */
using AF.Common;

namespace Lib.Common.OptionsTool
{
    public class GenericLabelRow<T> : LabelRow
    {
        public Hint Hint { get; set; }
        
        public T Value { get; set; }

        public GenericLabelRow()
        {
        }

        public GenericLabelRow(string label)
            : base(label)
        {
        }

        public GenericLabelRow(string label, T value)
            : this(label)
        {
            // Value is set only after the chained label constructor returns.
            Value = value;
        }

        public GenericLabelRow(string label, bool enabled, bool bold)
            : base(label, enabled, bold)
        {
        }

        public GenericLabelRow(string label, bool enabled, bool bold, bool editable)
            : base(label, enabled, bold, editable)
        {
        }

        public GenericLabelRow(string label, T value, bool enabled, bool bold)
            : this(label, enabled, bold)
        {
            Value = value;
        }

        /// <summary>
        /// Chains through the value overload, so Value is set first and Tag last.
        /// </summary>
        public GenericLabelRow(string label, T value, bool enabled, bool bold, object tag)
            : this(label, value, enabled, bold)
        {
            Tag = tag;
        }

        public GenericLabelRow(string label, T value, bool enabled, bool bold, bool editable)
            : this(label, enabled, bold, editable)
        {
            Value = value;
        }

        /// <summary>
        /// Named form: isInput sets Editable and isEnabled sets Enabled; a multiline row is shown
        /// as any other.
        /// </summary>
        public GenericLabelRow(string label, T value, bool isInput, bool isEnabled, bool multiline = false, object tag = null)
            : this(label, value, isEnabled, false, isInput)
        {
            // This overload always passes false for bold, so a row built through it is never bold.
            Tag = tag;
        }
    }
}
