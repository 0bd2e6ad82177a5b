/*
 * Option field view model that holds a DateTime value, adds a date type check to the base
 * validation, and can pass each change on to a typed callback.
 */
using System;
namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class DateOptionFieldViewModel : OptFieldViewModel
    {

        public DateOptionFieldViewModel (string label, DateTime value) : base(label, value, null, null, false, true) {
        }

        public DateOptionFieldViewModel (string label, DateTime value, Action<DateTime> valueChanged) : base(label, value, null, null, false, true) {
            // The base ValueChanged handler receives an object, so the value is cast back to
            // DateTime before the caller's delegate is invoked.
            this.ValueChanged = (s, v) => { valueChanged((DateTime) v); };
        }

        /// <summary>
        /// Input is accepted only if the base check passes and the value is a non-null DateTime.
        /// </summary>
        public override bool Validate (object inputValue) {
            if (!base.Validate (inputValue)) {
                return false;
            }
            if (inputValue == null) {
                return false;
            }
            return (inputValue is DateTime);
        }
    }
}
