/*
 * Holds application-wide settings in a single page at a fixed path: the list of tax years, the
 * engine names and a software guide document id. The arrays are stored as objects and written with
 * SetObject as soon as they are assigned, while the id is an int field that reads as 0 when
 * absent.
 */
using AF.Common;
using System;


namespace App.RP.Common.Pages
{
    internal class RPGlobalInfoPage : Page
    {
        const string _rpGlobalInfoPagePath = "@/@/rpglobalinfo";
        const string _taxYearsFieldKey = "taxyears";
        const string _engineNamesFieldKey = "enginename";
        const string _softwareGuideDocumentIDFieldKey = "softwareGuideDocumentID";

        string[] _taxYears;
        string[] _engineNames;

        public RPGlobalInfoPage() { }

        public RPGlobalInfoPage(RPGlobalInfoPage original) : base(original) {
            // A null array on original becomes an empty array on the copy rather than null.
            int engineNameCount = original.EngineNames != null ? original.EngineNames.Length : 0;
            int taxYearCount = original.TaxYears != null ? original.TaxYears.Length : 0;
            // New arrays are filled with Array.Copy, so changing an element in the copy leaves
            // original's arrays unchanged.
            string[] engineNames = new string[engineNameCount];
            string[] taxYears = new string[taxYearCount];
            if (original.EngineNames != null)
                Array.Copy(original.EngineNames, engineNames, engineNameCount);
            if (original.TaxYears != null)
                Array.Copy(original.TaxYears, taxYears, taxYearCount);
            EngineNames = engineNames;
            TaxYears = taxYears;
            SoftwareGuideDocumentID = original.SoftwareGuideDocumentID;
        }

        public string[] TaxYears {
            get {
                return GetObject (_taxYearsFieldKey, ref _taxYears);
            }
            set {
                _taxYears = value;
                SetObject (_taxYearsFieldKey, _taxYears);
            }
        }

        public string[] EngineNames {
            get {
                return GetObject (_engineNamesFieldKey, ref _engineNames);
            }
            set {
                _engineNames = value;
                SetObject (_engineNamesFieldKey, _engineNames);
            }
        }

        public int SoftwareGuideDocumentID {
            get {
                return DefaultValue (GetField<IntField> (_softwareGuideDocumentIDFieldKey), f => f.Value, 0);
            }
            set {
                SetField (new IntField { Key = _softwareGuideDocumentIDFieldKey, Value = value });
            }
        }

        public static string GetPagePath() {
            // Every caller gets the same constant path, so there is one global info page per
            // application.
            return _rpGlobalInfoPagePath;
        }
    }
}
