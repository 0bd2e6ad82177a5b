/*
 * One select option with a fixed value and a Selected flag that only code in this assembly can
 * change, plus helpers to select one option of an array and to find the selected one.
 */
using System.Linq;

namespace Lib.Common.OptionsTool
{
    public class SelectRowOption
    {
        public string Value { get; private set; }
        public bool Selected { get; internal set; }

        public static void SetSelectedOption(SelectRowOption[] options, SelectRowOption selected)
        {
            foreach (SelectRowOption option in options)
                option.Selected = false;
            // This pass alone sets every flag: only the option that is the same object as selected
            // ends up true, and none if it is not in the array.
            foreach (SelectRowOption option in options)
                option.Selected = option == selected;
        }

        public static SelectRowOption FindSelected(SelectRowOption[] options)
        {
            // First throws when no option is selected.
            return options.First(option => option.Selected);
        }

        public SelectRowOption(string value, bool selected)
        {
            Value = value;
            Selected = selected;
        }
    }

    public static class SelectRowOptionExtensions
    {
        public static SelectRowOption FindSelected(this SelectRowOption[] options)
        {
            return SelectRowOption.FindSelected(options);
        }
    }
}
