/*
 * Lazily created shared holder for a flag and a document picker delegate. It only stores them, and
 * other code assigns and calls the delegate.
 */
using System;
using System.Threading.Tasks;
using MonoMac.AppKit;

namespace App.JalvaVan.OSX
{
    public class DocPicker
    {
        static DocPicker _instance;

        public DocPicker ()
        {
        }

        public static DocPicker SharedInstance{
            get {
                if (_instance == null)
                    _instance = new DocPicker ();
                return _instance;
            }
        }

        public bool NoSBInterfaceEnabled {
            get;
            set;
        }

        /// <summary>
        /// Delegate that takes a string, an int and a bool and asynchronously returns an int; it
        /// stays null until assigned.
        /// </summary>
        public Func<string, int, bool, Task<int>> DocPickerProvider { get; set; }
    }
}
