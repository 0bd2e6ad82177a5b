/*
 * Holds the rows an illustration options screen edits: price and fee rows, goodwill planning rows,
 * document template rows, bank details and optional extra groups. The parameterless constructor
 * creates every stored row with its label; the full constructor chains to it and then copies in
 * values, associated document IDs and enabled flags from an IllustrationOptions and a
 * CompanySettingsPage. The list properties regroup the stored rows into arrays or LHSMenuGroup
 * pairs on each read, and their setters match incoming rows to slots by ID. Optional extra groups
 * are the only list kept in a field, and they are normalised as they are assigned.
 */
using System.Linq;
using AF.Common;
using App.ITP.Common.Internals;
using Lib.Common;
using Lib.Common.OptionsTool;
using Lib.Common.Pages;

namespace App.ITP.Common.Internals
{
    internal class Options
    {
        /// <summary>
        /// Set only by the full constructor, before OptionalExtraGroups is assigned; it fills
        /// Value2 of defaulted extra rows and of rows made by OptionalExtraInsertAction. After the
        /// parameterless constructor it stays null.
        /// </summary>
        private readonly string _currencySymbol;
        /// <summary>
        /// Backing store for OptionalExtraGroups; null until that property is set, since the
        /// parameterless constructor leaves it alone.
        /// </summary>
        private LHSMenuGroup[] _optionalExtraGroups;

        #region Price and fees tab options and groups

        /// <summary>
        /// Each read returns a new seven-element array in a fixed order, from 5 Star capitalization
        /// through 3 Star Legal, built from the current stored rows.
        /// </summary>
        internal LabelRow[] PriceOptionsList { get { return new LabelRow[]
        {
            this.FiveStarCap, 
            this.FourStarCap, 
            this.ThreeStarCap, 
            this.Goodwill, 
            this.FiveStarLegal, 
            this.FourStarLegal, 
            this.ThreeStarLegal
        }; } set
        {
            // For each slot, takes the first row in value whose ID equals the slot row's ID, or
            // null if value has none; a duplicated ID in value resolves to its first occurrence,
            // and a null value makes FirstOrDefault throw ArgumentNullException. The lambda reads
            // row[i] while FirstOrDefault runs, before the slot is overwritten, so the ID compared
            // is the one already there.
            var row = this.PriceOptionsList;
            for (var i = 0; i < row.Length; i++)
                row[i] = value.FirstOrDefault(prow => prow.ID == row[i].ID);
        } }
        
        /// <summary>
        /// Same pattern with two rows: the goodwill planning SelectRow first, then the
        /// salary-or-dividend comparison row.
        /// </summary>
        internal LabelRow[] GoodwillPlanningOptionsList { get { return new LabelRow[]
        {
            this.PlanningOptionsOnGoodwill,
            this.CompareGoodwillWithSalaryOrDividend,
        }; } 
            set
        {
            // Matched by ID as in PriceOptionsList; a slot with no match in value becomes null.
            var row = this.GoodwillPlanningOptionsList;
            for (var i = 0; i < row.Length; i++)
                row[i] = value.FirstOrDefault(prow => prow.ID == row[i].ID);
        } }


        /// <summary>
        /// Twenty-five template rows in a fixed order, rebuilt on every read; each carries the
        /// AssociatedDocumentID set by the full constructor.
        /// </summary>
        internal LabelRow[] TemplatesList
        {
            get
            {
                return new LabelRow[]
                {
                    this.ShortReport,
                    this.LiabilityTimeline,
                    this.OptionalExtras,
                    this.WorkingsSelfEmployedFirstPart,
                    this.WorkingsSelfEmployedSecondPart,
                    this.WorkingsSelfEmployedThirdPart,
                    this.WorkingsSalaryRouteFirstPart,
                    this.WorkingsSalaryRouteSecondPart,
                    this.WorkingsSalaryRouteThirdPart,
                    this.WorkingsDividendRouteFirstPart,
                    this.WorkingsDividendRouteSecondPart,
                    this.WorkingsDividendRouteThirdPart,
                    this.WorkingsYourRouteFirstPart,
                    this.WorkingsYourRouteSecondPart,
                    this.WorkingsYourRouteThirdPart,
                    this.WorkingsGoodwillFirtsPart,
                    this.WorkingsGoodwillSecondPart,
                    this.WorkingsGoodwillThirdPart,
                    this.GoodwillReport,
                    this.LongReportBringInPartner,
                    this.LongReportNoAction,
                    this.LongReport,
                    this.FPA,
                    this.StandingOrder,
                    this.DirectDebit
                };
            }
            set
            {
                // Looks up each of the 25 slots by ID in value; value may list rows in any order,
                // and rows in it with no matching slot are ignored.
                var row = this.TemplatesList;
                for (var i = 0; i < row.Length; i++)
                    row[i] = value.FirstOrDefault(prow => prow.ID == row[i].ID);
            }
        }

        #endregion Price and fees tab

        #region Bank Details tab

        /// <summary>
        /// Splits the five bank rows into two fresh groups on each read: name and address under
        /// "Bank Details", then account name, sort code and account number under "Bank Account
        /// Details".
        /// </summary>
        internal LHSMenuGroup[] BankDetailsList
        {
            get {return new[] { new LHSMenuGroup("Bank Details", new LabelRow[] { this.BankName, this.BankAddress }),
                                new LHSMenuGroup("Bank Account Details", new LabelRow[] { this.BankAccountName, this.BankSortCode, this.BankAccountNumber })};}    
            set
            {
                LHSMenuGroup[] groups = this.BankDetailsList;

                // Flattens every group in value before the ID lookup, so a row still matches if
                // value holds it under another group or in a different order; the flattening is
                // redone for each of the five slots.
                for (int i = 0; i < groups.Length; i++)
                    for (int j = 0; j < groups[i].Rows.Length; j++)
                        groups[i].Rows[j] = value.SelectMany(group => group.Rows).FirstOrDefault(row => row.ID == groups[i].Rows[j].ID);
            }
        }
        #endregion

        #region Optional Extras Tab
        /// <summary>
        /// Unlike the other lists this one is stored, and assigning it repairs incomplete entries
        /// in place.
        /// </summary>
        internal LHSMenuGroup[] OptionalExtraGroups
        {
            // Returns the stored array itself, so changes a caller makes to its elements reach
            // this object.
            get { return this._optionalExtraGroups; }
            set
            {
                // The array is kept by reference, so the replacements below also show up in the
                // caller's own array.
                this._optionalExtraGroups = value;

                // A null assignment is stored as is and skips all repair.
                if (_optionalExtraGroups != null)
                {
                    // A group with null Rows is swapped for an empty, newly made "New Category"
                    // group wired to OptionalExtraInsertAction, which also keeps the SelectMany
                    // below from meeting null Rows. A null group element itself would throw here.
                    for (int i = 0; i < _optionalExtraGroups.Length; i++)
                        if (_optionalExtraGroups[i].Rows == null)
                            _optionalExtraGroups[i] = new LHSMenuGroup("New Category", new LabelRow[] { }, false, true, true, true, false,
                                                                       this.OptionalExtraInsertAction);

                    // Every row must be a GenericLabelRow<double, string>, as the full constructor
                    // and OptionalExtraInsertAction build them; Cast throws InvalidCastException
                    // on any other row type.
                    foreach (var row in _optionalExtraGroups.SelectMany(group => group.Rows).Cast<GenericLabelRow<double, string>>())
                    {
                        // Only rows with a null or empty label are reset; rows that already have a
                        // label keep their value and currency text.
                        if (string.IsNullOrEmpty(row.Label))
                        {
                            // Label and value are read back from a fresh OptionalExtra built with
                            // "New Item" and 0.
                            var extra = new OptionalExtra("New Item", 0);

                            row.Label = extra.Name;
                            row.Value = extra.Price;
                            // Uses _currencySymbol, so it is null when the setter runs on an
                            // object from the parameterless constructor.
                            row.Value2 = this._currencySymbol;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds four new display-only rows from the interface on each call; none is stored, so
        /// they take no part in the ID matching the list setters do.
        /// </summary>
        internal LabelRow[] AccountantDetails(IApplicationInterface aI)
        {
            return new LabelRow[]
                {
                    new GenericLabelRow<string>("Company Name", aI.UserCompanyName, isInput : false, isEnabled : false),
                    new GenericLabelRow<string>("Division Name", aI.UserDivisionName, isInput : false, isEnabled : false),
                    new GenericLabelRow<string>("Division Address", aI.UserDivisionAddress, isInput : false, isEnabled: false, multiline : false),
                    new GenericLabelRow<string>("Phone Number", aI.UserDivisionWorkTelephone, isInput : false, isEnabled : false),
                };
        }

        #region Stored Labels Rows

        /// <summary>
        /// Each stored row is created by the parameterless constructor and regrouped by the list
        /// properties; replacing one through its setter changes what those lists return on the next
        /// read.
        /// </summary>
        internal LabelRow ShortReport { get; set; }
        internal LabelRow LiabilityTimeline { get; set; }
        internal LabelRow OptionalExtras { get; set; }
        internal LabelRow WorkingsSelfEmployedFirstPart { get; set; }
        internal LabelRow WorkingsSelfEmployedSecondPart { get; set; }
        internal LabelRow WorkingsSelfEmployedThirdPart { get; set; }
        internal LabelRow WorkingsSalaryRouteFirstPart { get; set; }
        internal LabelRow WorkingsSalaryRouteSecondPart { get; set; }
        internal LabelRow WorkingsSalaryRouteThirdPart { get; set; }
        internal LabelRow WorkingsDividendRouteFirstPart { get; set; }
        internal LabelRow WorkingsDividendRouteSecondPart { get; set; }
        internal LabelRow WorkingsDividendRouteThirdPart { get; set; }
        internal LabelRow WorkingsYourRouteFirstPart { get; set; }
        internal LabelRow WorkingsYourRouteSecondPart { get; set; }
        internal LabelRow WorkingsYourRouteThirdPart { get; set; }
        internal LabelRow WorkingsGoodwillFirtsPart { get; set; }
        internal LabelRow WorkingsGoodwillSecondPart { get; set; }
        internal LabelRow WorkingsGoodwillThirdPart { get; set; }
        internal LabelRow GoodwillReport { get; set; }
        internal LabelRow LongReportBringInPartner { get; set; }
        internal LabelRow LongReportNoAction { get; set; }
        internal LabelRow LongReport { get; set; }
        internal LabelRow FPA { get; set; }
        internal LabelRow StandingOrder { get; set; }
        internal LabelRow DirectDebit { get; set; }
        /// <summary>
        /// Rows with two double values: the full constructor puts the percentage in Value and the
        /// minimum charge in Value2.
        /// </summary>
        internal GenericLabelRow<double, double> FiveStarCap { get; set; }
        internal GenericLabelRow<double, double> FourStarCap { get; set; }
        internal GenericLabelRow<double, double> ThreeStarCap { get; set; }
        internal GenericLabelRow<double, double> Goodwill { get; set; }
        internal GenericLabelRow<double, double> FiveStarLegal { get; set; }
        internal GenericLabelRow<double, double> FourStarLegal { get; set; }
        internal GenericLabelRow<double, double> ThreeStarLegal { get; set; }
        /// <summary>
        /// Holds the payment type flag; the full constructor fills and enables it, but no list
        /// property includes it.
        /// </summary>
        internal GenericLabelRow<bool, string, string> StandingOrderOrDirectDebit { get; set; }
        internal GenericLabelRow<bool, string, string> CompareGoodwillWithSalaryOrDividend { get; set; }
        /// <summary>
        /// Its option list is set in the full constructor from
        /// IllustrationOptions.PossiblePlanningOptionsOnGoodwill.
        /// </summary>
        internal SelectRow PlanningOptionsOnGoodwill { get; set; }
        internal GenericLabelRow<string> BankAccountName { get; set; }
        internal GenericLabelRow<string> BankAccountNumber { get; set; }
        internal GenericLabelRow<string> BankAddress { get; set; }
        internal GenericLabelRow<string> BankName { get; set; }
        internal GenericLabelRow<string> BankSortCode { get; set; }

        #endregion

        /// <summary>
        /// Creates every stored row with only its label, so the list getters never return null
        /// slots; values, document IDs and enabled flags are left unset here until the full
        /// constructor writes them.
        /// </summary>
        internal Options()
        {
            #region Stored Labels Rows initialization

            this.FiveStarCap = new GenericLabelRow<double, double>("5 Star capitalization");
            this.FourStarCap = new GenericLabelRow<double, double>("4 Star capitalization");
            this.ThreeStarCap = new GenericLabelRow<double, double>("3 Star capitalization");
            this.Goodwill = new GenericLabelRow<double, double>("Goodwill");
            this.FiveStarLegal = new GenericLabelRow<double, double>("5 Star Legal");
            this.FourStarLegal = new GenericLabelRow<double, double>("4 Star Legal");
            this.ThreeStarLegal = new GenericLabelRow<double, double>("3 Star Legal");

            this.StandingOrderOrDirectDebit = new GenericLabelRow<bool, string, string>("Payment Type", "Standing Order", "Direct Debit");
            // Built like the payment type row with two choice captions, and also given a Hint
            // whose text explains the comparison to the user.
            this.CompareGoodwillWithSalaryOrDividend = new GenericLabelRow<bool, string, string>("Compare goodwill sale with taking as", "Salary", "Dividend"){
            Hint = new Hint("Compare goodwill sale with taking as","If you select selling Goodwill to the new company, then the software will compare the potential saving of incurring Capital Gains Tax on the Goodwill value, as opposed to taking an equivalent amount as salary or dividend. You can choose either salary or dividend here.")};
            // Created without options; the full constructor fills them.
            this.PlanningOptionsOnGoodwill = new SelectRow("Planning options on Goodwill");

            // Template rows get only a label here; the full constructor attaches their
            // AssociatedDocumentID.
            this.ShortReport = new LabelRow("Short Report Template");
            this.LiabilityTimeline = new LabelRow("Liability Timeline Template");
            this.OptionalExtras = new LabelRow("Optional Extras Template");
            this.WorkingsSelfEmployedFirstPart = new LabelRow("Workings - Self Employed Template First Document");
            this.WorkingsSelfEmployedSecondPart = new LabelRow("Workings - Self Employed Template Second Document");
            this.WorkingsSelfEmployedThirdPart = new LabelRow("Workings - Self Employed Template Third Document");
            this.WorkingsSalaryRouteFirstPart = new LabelRow("Workings - Salary Route Template First Document");
            this.WorkingsSalaryRouteSecondPart = new LabelRow("Workings - Salary Route Template Second Document");
            this.WorkingsSalaryRouteThirdPart = new LabelRow("Workings - Salary Route Template Third Document");
            this.WorkingsDividendRouteFirstPart = new LabelRow("Workings - Dividend Route Template First Document");
            this.WorkingsDividendRouteSecondPart = new LabelRow("Workings - Dividend Route Template Second Document");
            this.WorkingsDividendRouteThirdPart = new LabelRow("Workings - Dividend Route Template Third Document");
            this.WorkingsYourRouteFirstPart = new LabelRow("Workings - Your Route Template First Document");
            this.WorkingsYourRouteSecondPart = new LabelRow("Workings - Your Route Template Second Document");
            this.WorkingsYourRouteThirdPart = new LabelRow("Workings - Your Route Template Third Document");
            this.WorkingsGoodwillFirtsPart = new LabelRow("Workings - Goodwill Template First Document");
            this.WorkingsGoodwillSecondPart = new LabelRow("Workings - Goodwill Template Second Document");
            this.WorkingsGoodwillThirdPart = new LabelRow("Workings - Goodwill Template Third Document");
            this.GoodwillReport = new LabelRow("Goodwill Report Template");
            this.LongReportBringInPartner = new LabelRow("Comprehensive Report - Bring in Partner Template");
            this.LongReportNoAction = new LabelRow("Comprehensive Report - No Action Template");
            this.LongReport = new LabelRow("Comprehensive Report Template");
            this.FPA = new LabelRow("FPA Template");
            this.StandingOrder = new LabelRow("Standing Order Template");
            this.DirectDebit = new LabelRow("Direct Debit Template");

            // Bank rows start with only a label; the full constructor copies their values from
            // CompanySettingsPage.
            this.BankAccountName = new GenericLabelRow<string>("Account Name");
            this.BankAccountNumber = new GenericLabelRow<string>("Account Number");
            this.BankAddress = new GenericLabelRow<string>("Bank Address");
            this.BankName = new GenericLabelRow<string>("Bank Name");
            this.BankSortCode = new GenericLabelRow<string>("Sort Code");

            #endregion Stored Labels Rows initialization
            
        }

        /// <summary>
        /// Chains to the parameterless constructor first so every stored row exists before values
        /// are written into it; without the chain each assignment below would hit a null row.
        /// inputRowsEnabled sets Enabled on every price, planning and template row, while bank rows
        /// use allowEditingOfBankDetails instead.
        /// </summary>
        internal Options(IllustrationOptions options, CompanySettingsPage companySettingsPage, string currencySymbol, bool allowEditingOfBankDetails, bool inputRowsEnabled)
            : this()
        {
            //Price and fees rows

            this.StandingOrderOrDirectDebit.Value = options.StandingOrderOrDirectDebit;

            // Each price row pairs a percentage in Value with a minimum charge in Value2 and the
            // ID of the document tied to it.
            this.FiveStarCap.Value = options.FiveStarCapPercentages;
            this.FiveStarCap.Value2 = options.FiveStarCapMinimumCharge;
            this.FiveStarCap.AssociatedDocumentID = options.FiveStarCapDocumentID;
            this.FiveStarCap.Enabled = inputRowsEnabled;

            this.FourStarCap.Value = options.FourStarCapPercentages;
            this.FourStarCap.Value2 = options.FourStarCapMinimumCharge;
            this.FourStarCap.AssociatedDocumentID = options.FourStarCapDocumentID;
            this.FourStarCap.Enabled = inputRowsEnabled;

            this.ThreeStarCap.Value  = options.ThreeStarCapPercentages;
            this.ThreeStarCap.Value2 = options.ThreeStarCapMinimumCharge;
            this.ThreeStarCap.AssociatedDocumentID = options.ThreeStarCapDocumentID;
            this.ThreeStarCap.Enabled = inputRowsEnabled;

            this.Goodwill.Value  = options.GoodwillPercentages;
            this.Goodwill.Value2 = options.GoodwillMinimumCharge;
            this.Goodwill.AssociatedDocumentID = options.GoodwillDocumentId;
            this.Goodwill.Enabled = inputRowsEnabled;

            this.FiveStarLegal.Value  = options.FiveStarLegalPercentages;
            this.FiveStarLegal.Value2 = options.FiveStarLegalMinimumCharge;
            this.FiveStarLegal.AssociatedDocumentID = options.FiveStarLegalDocumentID;
            this.FiveStarLegal.Enabled = inputRowsEnabled;

            this.FourStarLegal.Value  = options.FourStarLegalPercentages;
            this.FourStarLegal.Value2 = options.FourStarLegalMinimumCharge;
            this.FourStarLegal.AssociatedDocumentID = options.FourStarLegalDocumentID;
            this.FourStarLegal.Enabled = inputRowsEnabled;

            this.ThreeStarLegal.Value  = options.ThreeStarLegalPercentages;
            this.ThreeStarLegal.Value2 = options.ThreeStarLegalMinimumCharge;
            this.ThreeStarLegal.AssociatedDocumentID = options.ThreeStarLegalDocumentID;
            this.ThreeStarLegal.Enabled = inputRowsEnabled;

            this.CompareGoodwillWithSalaryOrDividend.Value = options.CompareGoodwillWithSalaryOrDividend;
            this.CompareGoodwillWithSalaryOrDividend.Enabled = inputRowsEnabled;

            // Each possible option becomes a SelectRowOption flagged as selected when it equals
            // SelectedPlanningOptionsOnGoodwill; if no option equals it, none is flagged, and
            // equal duplicates would each be flagged.
            this.PlanningOptionsOnGoodwill.Options = IllustrationOptions.PossiblePlanningOptionsOnGoodwill.Select(s => new SelectRowOption(s, s == options.SelectedPlanningOptionsOnGoodwill)).ToArray();
            this.PlanningOptionsOnGoodwill.Enabled = inputRowsEnabled;
            //Templates

            this.StandingOrderOrDirectDebit.Enabled = inputRowsEnabled;

            // Template rows receive only a document ID and the enabled flag.
            this.ShortReport.AssociatedDocumentID = options.ShortReportDocumentID;
            this.ShortReport.Enabled = inputRowsEnabled;

            this.LiabilityTimeline.AssociatedDocumentID = options.LiabilityTimelineDocumentID;
            this.LiabilityTimeline.Enabled = inputRowsEnabled;

            this.OptionalExtras.AssociatedDocumentID = options.OptionalExtrasDocumentID;
            this.OptionalExtras.Enabled = inputRowsEnabled;

            this.WorkingsSelfEmployedFirstPart.AssociatedDocumentID = options.WorkingsSelfEmployedFirstPartDocumentID;
            this.WorkingsSelfEmployedFirstPart.Enabled = inputRowsEnabled;

            this.WorkingsSelfEmployedSecondPart.AssociatedDocumentID = options.WorkingsSelfEmployedSecondPartDocumentID;
            this.WorkingsSelfEmployedSecondPart.Enabled = inputRowsEnabled;

            this.WorkingsSelfEmployedThirdPart.AssociatedDocumentID = options.WorkingsSelfEmployedThirdPartDocumentID;
            this.WorkingsSelfEmployedThirdPart.Enabled = inputRowsEnabled;

            this.WorkingsSalaryRouteFirstPart.AssociatedDocumentID = options.WorkingsSalaryRouteFirstPartDocumentID;
            this.WorkingsSalaryRouteFirstPart.Enabled = inputRowsEnabled;

            this.WorkingsSalaryRouteSecondPart.AssociatedDocumentID = options.WorkingsSalaryRouteSecondPartDocumentID;
            this.WorkingsSalaryRouteSecondPart.Enabled = inputRowsEnabled;

            this.WorkingsSalaryRouteThirdPart.AssociatedDocumentID = options.WorkingsSalaryRouteThirdPartDocumentID;
            this.WorkingsSalaryRouteThirdPart.Enabled = inputRowsEnabled;

            this.WorkingsDividendRouteFirstPart.AssociatedDocumentID = options.WorkingsDividendRouteFirstPartDocumentID;
            this.WorkingsDividendRouteFirstPart.Enabled = inputRowsEnabled;

            this.WorkingsDividendRouteSecondPart.AssociatedDocumentID = options.WorkingsDividendRouteSecondPartDocumentID;
            this.WorkingsDividendRouteSecondPart.Enabled = inputRowsEnabled;

            this.WorkingsDividendRouteThirdPart.AssociatedDocumentID = options.WorkingsDividendRouteThirdPartDocumentID;
            this.WorkingsDividendRouteThirdPart.Enabled = inputRowsEnabled;

            this.WorkingsYourRouteFirstPart.AssociatedDocumentID = options.WorkingsYourRouteFirstPartDocumentID;
            this.WorkingsYourRouteFirstPart.Enabled = inputRowsEnabled;

            this.WorkingsYourRouteSecondPart.AssociatedDocumentID = options.WorkingsYourRouteSecondPartDocumentID;
            this.WorkingsYourRouteSecondPart.Enabled = inputRowsEnabled;

            this.WorkingsYourRouteThirdPart.AssociatedDocumentID = options.WorkingsYourRouteThirdPartDocumentID;
            this.WorkingsYourRouteThirdPart.Enabled = inputRowsEnabled;

            this.WorkingsGoodwillFirtsPart.AssociatedDocumentID = options.WorkingsGoodwillFirstPartDocumentID;
            this.WorkingsGoodwillFirtsPart.Enabled = inputRowsEnabled;

            this.WorkingsGoodwillSecondPart.AssociatedDocumentID = options.WorkingsGoodwillSecondPartDocumentID;
            this.WorkingsGoodwillSecondPart.Enabled = inputRowsEnabled;

            this.WorkingsGoodwillThirdPart.AssociatedDocumentID = options.WorkingsGoodwillThirdPartDocumentID;
            this.WorkingsGoodwillThirdPart.Enabled = inputRowsEnabled;

            this.GoodwillReport.AssociatedDocumentID = options.GoodwillReportDocumentID;
            this.GoodwillReport.Enabled = inputRowsEnabled;

            this.LongReportBringInPartner.AssociatedDocumentID = options.LongReportBringInPartnerDocumentID;
            this.LongReportBringInPartner.Enabled = inputRowsEnabled;

            this.LongReportNoAction.AssociatedDocumentID = options.LongReportNoActionDocumentID;
            this.LongReportNoAction.Enabled = inputRowsEnabled;

            this.LongReport.AssociatedDocumentID = options.LongReportDocumentID;
            this.LongReport.Enabled = inputRowsEnabled;

            this.FPA.AssociatedDocumentID = options.FPADocumentID;
            this.FPA.Enabled = inputRowsEnabled;

            this.StandingOrder.AssociatedDocumentID = options.StandingOrderDocumentID;
            this.StandingOrder.Enabled = inputRowsEnabled;

            this.DirectDebit.AssociatedDocumentID = options.DirectDebitDocumentID;
            this.DirectDebit.Enabled = inputRowsEnabled;

            //Optional Extras

            this._currencySymbol = currencySymbol;

            // Runs after _currencySymbol is set so the setter's defaults get the symbol. Each
            // stored extra becomes a row with its name, price and the currency symbol, keeping the
            // extra itself in Tag; three of each group's flags take inputRowsEnabled, and each
            // group gets OptionalExtraInsertAction. Assigning through the property rather than the
            // field applies its repair of null Rows and empty labels.
            this.OptionalExtraGroups = options.OptionalExtraGroups
                .Select(group => new LHSMenuGroup(group.Name, group.Items
                        .Select(extra => new GenericLabelRow<double,string>(extra.Name, extra.Price, currencySymbol, inputRowsEnabled, false, true){Tag = extra}).ToArray(),
                        false, inputRowsEnabled, inputRowsEnabled, inputRowsEnabled, false, this.OptionalExtraInsertAction)
                    ).ToArray();

            //Bank Details

            this.BankAccountName.Value = companySettingsPage.BankAccountName;
            // Bank rows are enabled by allowEditingOfBankDetails, independent of inputRowsEnabled.
            this.BankAccountName.Enabled = allowEditingOfBankDetails;

            this.BankAccountNumber.Value = companySettingsPage.BankAccountNumber;
            this.BankAccountNumber.Enabled = allowEditingOfBankDetails;

            this.BankAddress.Value = companySettingsPage.BankAddress;
            this.BankAddress.Enabled = allowEditingOfBankDetails;

            this.BankName.Value = companySettingsPage.BankName;
            this.BankName.Enabled = allowEditingOfBankDetails;

            this.BankSortCode.Value = companySettingsPage.BankSortCode;
            this.BankSortCode.Enabled = allowEditingOfBankDetails;
        }

        /// <summary>
        /// Supplies new rows for optional extra groups: each call makes a fresh OptionalExtra named
        /// "New Item" priced 0 and wraps it in a row tagged with it, as the full constructor does
        /// for stored extras.
        /// </summary>
        LabelRow OptionalExtraInsertAction()
        {
            var extra = new OptionalExtra();
            extra.Name = "New Item";
            extra.Price = 0;
            // The currency symbol is read at call time, and the first boolean is passed as true
            // whatever inputRowsEnabled was, whereas the full constructor passes inputRowsEnabled
            // in that position.
            return new GenericLabelRow<double, string>(extra.Name, extra.Price, this._currencySymbol, true, false, true)
                {
                    Tag = extra
                };
        }
    }
}
