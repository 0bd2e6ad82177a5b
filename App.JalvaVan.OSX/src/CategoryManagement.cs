/*
 * Process-wide store of expanded or collapsed flags keyed by category id, reached only through
 * static methods on one lazily created instance. NewSession must run before SetValue or GetValue,
 * because those use the instance without a null check. Later calls to NewSession clear every flag
 * rather than replace the instance.
 */
using System.Collections.Generic;

namespace App.JalvaVan.OSX
{
    public class CategoryManagement
    {
        IDictionary<string, bool> _dictExpanded;

        static CategoryManagement _instance;

        CategoryManagement ()
        {
            _dictExpanded = new Dictionary<string, bool>();
                
        }
        public static void NewSession ()
        {
            if (_instance == null)
                _instance = new CategoryManagement ();
            else
                _instance.Clear ();
        }

        public static void SetValue(string catId, bool isExpaned)
        {
            _instance.SetValueInternal (catId, isExpaned);
        }

        public static bool GetValue (string catId)
        {
            return _instance.GetValueInternal (catId);
        }


        void Clear ()
        {
            _dictExpanded.Clear ();
        }

        void SetValueInternal (string catId, bool isExpaned)
        {
            _dictExpanded[catId] = isExpaned;
        }

        bool GetValueInternal (string catId)
        {
            // An unknown id is saved as collapsed (false) on its first read, so a lookup can add
            // an entry, and a null id throws from the dictionary.
            if (!_dictExpanded.ContainsKey (catId)) {
                _dictExpanded[catId] = false;
            }
            bool val = false;
            _dictExpanded.TryGetValue (catId, out val);
            return val;
        }
    }
}
