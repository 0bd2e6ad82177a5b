/*
 * Keeps a page's QuoteOptions object under the "qo" key and writes it back only after it has been
 * replaced. The setter marks the object dirty, and BeforeSerialise then stores it with SetObject
 * and clears the flag, so reads alone never cause a write. Three static methods return the page
 * path for the master, company and plain levels.
 */
using System;
using AF.Common;

using App.JalvaVan.Common.Internals;

namespace App.JalvaVan.Common.Pages
{
    internal class TUDivisionSettingsPage : Page
    {
        private const String _quoteOptionsFieldKeyPrefix = "qo";

        // Local members
        QuoteOptions _quoteOptions = null;
        bool _quoteOptionsDirty = false;

        /// <summary>
        /// The getter passes the backing field by ref to GetObject together with the "qo" key.
        /// </summary>
        public QuoteOptions QuoteOptions { get { return GetObject( _quoteOptionsFieldKeyPrefix, ref _quoteOptions ); } set { _quoteOptions = value; _quoteOptionsDirty = true; } } 

        private const String _tuMasterDivisionSettingsPagePath = "@/@/tudivisionsettings";
        private const String _tuCompanyDivisionSettingsPagePath = "@/@/@/@/tudivisionsettings";
        private const String _tuDivisionSettingsPagePath = "@/@/@/@/@/tudivisionsettings";
        
            public static String GetMasterPagePath() { return _tuMasterDivisionSettingsPagePath; }
        public static String GetCompanyPagePath() { return _tuCompanyDivisionSettingsPagePath; }
        public static String GetPagePath() { return _tuDivisionSettingsPagePath; }

        public TUDivisionSettingsPage() { }
        public TUDivisionSettingsPage( TUDivisionSettingsPage original ) : base( original ) 
        {
            // Assigning through the setter rather than the field marks the copy dirty, so its
            // deep-copied options are stored on the copy's first serialise.
            QuoteOptions = ( QuoteOptions ) Application.DeepCopy( original.QuoteOptions ) ;
         }

        protected override void BeforeSerialise()
        {
            if( _quoteOptionsDirty)
            {
                SetObject( _quoteOptionsFieldKeyPrefix, _quoteOptions ) ;
                // Clearing the flag means a later serialise with no new assignment skips
                // SetObject.
                _quoteOptionsDirty = false ;
            }
        }
    }
}
