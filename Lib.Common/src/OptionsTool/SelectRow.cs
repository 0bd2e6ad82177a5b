/*
 * Label row holding a select option list; assigning Options makes sure a non-empty list has a
 * selected option.
 */
using AF.Common;
using System.Linq;

namespace Lib.Common.OptionsTool
{
    /// <summary>
    /// Select list LabelRow
    /// </summary>
    public class SelectRow : LabelRow
    {
        private SelectRowOption[] _options;
        public Hint Hint { get; set; }
        public SelectRowOption[] Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
                // A non-empty array with nothing selected gets its first option marked selected,
                // changing the passed objects; null or empty arrays are stored as given. Example:
                // [A, B] both unselected leaves A selected.
                if (_options != null && _options.Length > 0 && !_options.Any(option => option.Selected))
                    _options[0].Selected = true;
            }
        }

        public SelectRow(string label) : this(label, null) { }
        public SelectRow(string label, SelectRowOption[] options) : base(label)
        {
            Options = options;
        }
    }
}
