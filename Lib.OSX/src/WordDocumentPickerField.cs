/*
 * A view-model field that carries a picker URL, a tint colour and the chosen document id. Only the
 * id raises a change notification, and only when its value changes.
 */
using MonoMac.AppKit;

namespace Lib.OSX
{
    public class WordDocumentPickerField : ViewModelField
    {
        /// <summary>
        /// Starts at 0 until a document id is assigned.
        /// </summary>
        private int _associatedDocumentID;
        public WordDocumentPickerField()
        {
        }

        public string WordPickerURL { get; set; }

        public int AssociatedDocumentID
        {
            get { return _associatedDocumentID; }
            set
            {
                if (_associatedDocumentID == value)
                {
                    return;
                }
                _associatedDocumentID = value;
                RaisePropertyChanged("AssociatedDocumentID");
            }
        }

        public NSColor TintColor { get; set; }
    }
}
