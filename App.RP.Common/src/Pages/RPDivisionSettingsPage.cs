/*
 * Holds division-level settings as a page whose single stored value is a QuoteOptions object, kept
 * under the key "qo". Reads go through the base class's GetObject with the backing field passed by
 * reference. Writes only set the field and raise a dirty flag, and BeforeSerialise then pushes the
 * field into the base store and clears the flag. Static methods return three fixed page paths, and
 * DefaultMasterPage builds a page filled with the default quote settings.
 */
namespace App.RP.Common.Pages
{
    using App.RP.Common.Internal;
    using App.RP.Common.Internals;


    internal class RPDivisionSettingsPage : AF.Common.Page
    {
    	#region Constructors

        public RPDivisionSettingsPage()
        {
        }

        /// <summary>
        /// Copies the base page state, then assigns a new QuoteOptions built from the original's
        /// through the setter, so the copy starts dirty and its next BeforeSerialise stores that
        /// object under the key.
        /// </summary>
        public RPDivisionSettingsPage(RPDivisionSettingsPage original)
            : base(original)
        {
            this.QuoteOptions = new QuoteOptions(original.QuoteOptions);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Writes the object back only when the setter has run since the last write. Clearing the
        /// flag afterwards keeps later serialisations from storing it again until the property is
        /// reassigned. Changing members of the object returned by the getter does not set the flag.
        /// </summary>
        protected override void BeforeSerialise()
        {
            if (_quoteOptionsDirty)
            {
                base.SetObject(_quoteOptionsFieldKey, _quoteOptions);
                _quoteOptionsDirty = false;
            }
        }

        #endregion

        #region Properties

        public QuoteOptions QuoteOptions
        {
            // The key and the backing field are passed to GetObject together, with the field by
            // reference; the getter never changes the dirty flag.
            get { return base.GetObject<QuoteOptions>(_quoteOptionsFieldKey, ref _quoteOptions); }
            set
            {
                _quoteOptions = value;
                _quoteOptionsDirty = true;
            }
        }

        #endregion

        #region Private Data

        QuoteOptions _quoteOptions;

        const string _quoteOptionsFieldKey = "qo";
        bool _quoteOptionsDirty;

        const string _quoteOptionsFieldKeyPrefix = "qo";

        /// <summary>
        /// The three paths share the same final segment and differ only in how many "@" segments
        /// come before it; the path methods below return them unchanged.
        /// </summary>
        const string _rpMasterDivisionSettingsPagePath = @"@/@/rpdivisionsettings";
        const string _rpCompanyDivisionSettingsPagePath = @"@/@/@/@/rpdivisionsettings";
        const string _rpDivisionSettingsPagePath = @"@/@/@/@/@/rpdivisionsettings";

        #endregion
        
        #region Path Methods

        public static string GetMasterPagePath()
        {
            return _rpMasterDivisionSettingsPagePath;
        }

        public static string GetCompanyPagePath()
        {
            return _rpCompanyDivisionSettingsPagePath;
        }

        public static string GetPagePath()
        {
            return _rpDivisionSettingsPagePath;
        }

        #endregion

        #region Defaults

        /// <summary>
        /// Builds a fresh page and assigns its options through the setter, so the returned page is
        /// already marked dirty and its first serialisation stores these values. The numbers are
        /// fixed defaults with no calculation behind them here.
        /// </summary>
        internal static RPDivisionSettingsPage DefaultMasterPage()
        {
            var page = new RPDivisionSettingsPage();
            page.QuoteOptions = new QuoteOptions()
                {
                    SmallCoMin = 199,
                    SmallCoMax = 999,
                    SmallCoValue = 0.1,
                    SmallCoStd = 0.225,
                    SmallCoPrem = 0.3,

                    BigCoMin = 299,
                    BigCoMax = 1999,
                    Preplusmax = 99999,
                    BigCoPrem = 0.3,
                    BigCoPremPlus = 0.333,
                    BigCoAdd = 0.3,

                    AlchemyCo = 0.115,
                    AlchemyCoFin = 0.02,
                    AlchemyInd = 0.015,
                    MinAlchemyCon = 100000,

                    PerContractVal = 0.01,

                    FPALargeDocumentID = 25324,
                    FPASmallDocumentID = 21505,
                    RPAdvancedDocumentID = 24333,
                    RPPremiumPlusDocumentID = 24334,
                    RPPremiumDocumentID = 24335,
                    RPPremiumSmallDocumentID = 24336,
                    RPStandardDocumentID = 25326,
                    RPValueDocumentID = 24338,
                    RPShowWorkingsDocumentID = 24339,
                    RPYourResultsDocumentID = 25325,

                    DefaultTaxYearIndex = 1,

                    OptionsExtraCategories = new OptionsExtraCategory[]
                        {
                            new OptionsExtraCategory
                                {
                                    // One extra category holding six items whose Order runs from 0
                                    // to 5; the last item has a Price of 0.
                                    Title = "Other tax services",
                                    Items = new OptionsExtraItem[]
                                        {
                                            new OptionsExtraItem {Title = "General Tax Healthcheck – Using the TaxAbility checklist", Order = 0, Price = 495},
                                            new OptionsExtraItem {Title = "Inheritance Tax Healthcheck - Using our Healthcheck system", Order=1, Price=750},
                                            new OptionsExtraItem {Title = "VAT Healthcheck", Order=2, Price=495},
                                            new OptionsExtraItem {Title = "PAYE Healthcheck", Order=3, Price=495},
                                            new OptionsExtraItem {Title = "Business Tax Healthcheck", Order=4, Price=495},
                                            new OptionsExtraItem {Title = "Full company car tax planning", Order=5, Price=0},
                                        }
                                }
                        },

                    DirectDebitDocumentID = 25361,
                    StandingOrderDocumentID = 25364,

                    PaymentType = PaymentTypeId.DirectDebit
                };

            return page;
        }

        #endregion
    }
}
