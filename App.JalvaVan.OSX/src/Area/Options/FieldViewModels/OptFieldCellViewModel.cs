/*
 * Cell-level option field model that adds no behaviour and only forwards constructor arguments to
 * the base, leaving the label empty.
 */
using System;

namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public class OptFieldCellViewModel : OptFieldViewModel
    {
        public OptFieldCellViewModel()
        {
        }

        public OptFieldCellViewModel(object value,
            Func<object, object> transferValueFunc = null,
            Func<object, bool> validateFunc = null,
            bool readOnly = false, bool isEnabled = true)
            : base(value, transferValueFunc, validateFunc, readOnly, isEnabled)
        {
        }

        /// <summary>
        /// Read-only is derived from isEnabled, so a disabled cell is also read-only and
        /// SetInputValue ignores input; no validation function is set.
        /// </summary>
        public OptFieldCellViewModel(object value,
            Func<object, object> transferValueFunc, bool isEnabled)
            : base(value, transferValueFunc, null, !isEnabled, isEnabled)
        {
        }
    }
}
