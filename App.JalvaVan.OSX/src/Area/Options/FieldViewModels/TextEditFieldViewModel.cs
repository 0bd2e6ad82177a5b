/*
 * Text input field model that adds a maximum length and an optional integer-only rule on top of
 * the base validation delegate.
 */
using Lib.OSX;
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class TextEditFieldViewModel : OptFieldViewModel
    {
        public TextEditFieldViewModel(string label, object value,
            bool isNumeric = false, int maxLength = int.MaxValue)
            : base(label, value, null, null, false, true)
        {
            this.IsNumeric = isNumeric;
            this.MaxLength = maxLength;
        }
        /// <summary>
        /// The delegates are set after chaining because the chained constructor passes null for
        /// both to the base.
        /// </summary>
        public TextEditFieldViewModel(string label, object value,
            Func<object, object> transferFunc, Func<object, bool> validFunc = null,
            bool isNumeric = false, int maxLength = int.MaxValue)
            : this(label, value, isNumeric, maxLength)
        {
            this.TransferValueFunc = transferFunc;
            this.ValidateFunc = validFunc;
        }

        public bool IsNumeric { get; set; }
        public int MaxLength { get; set; }

        public override bool Validate(object inputValue)
        {
            //if is numeric but not valid, ignore inputs.
            if (!base.Validate(inputValue))
            {
                return false;
            }
            // Null fails even when ValidateFunc accepted it, because the checks below need text.
            if (inputValue == null)
            {
                return false;
            }
            // Input must be a string here; any other type makes this cast throw
            // InvalidCastException.
            var text = (string)inputValue;
            // Example: with MaxLength 4, "12345" of length 5 fails; the default int.MaxValue
            // imposes no limit.
            if (text.Length > MaxLength)
            {
                return false;
            }
            if (IsNumeric)
            {
                return ConvertUtils.CanConvertToInt(text);
            }
            return true;
        }
    }
}
