/*
 * Adds constructors for the browser file picker field; the one-argument form uses an empty label,
 * and both create an editable, enabled field.
 */
namespace App.JalvaVan.OSX.Area.Options.FieldViewModels
{
    public partial class BrowserFilePickerFieldViewModel : OptFieldViewModel
    {
        public BrowserFilePickerFieldViewModel(object value)
            : this(string.Empty, value)
        {
        }

        public BrowserFilePickerFieldViewModel(string label, object value) : base(label, value, null, null, false, true)
        {
        }
    }
}
