/*
 * End-to-end tests that start the JalvaVan program logged in and drive its macOS screens as a user
 * would, then check the prices, totals, options, prints and Word proposals it produces. Each test
 * calls Open, which starts a fresh platform and waits for the client list, then usually NewQuote
 * to reach a quote menu holding the Your Business row. From there, helpers click header buttons,
 * table rows and popup lists with synthetic mouse events and type into fields. After each step
 * they pump the run loop until the next screen becomes the main window's root view controller.
 * Private fields and the division page's QuoteOptions are read by name through ProgramHost.Get and
 * reflection, so renaming those members breaks these tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using AF.Common;
using App.JalvaVan.Common.Externals;
using App.JalvaVan.OSX;
using App.JalvaVan.OSX.Area.Options;
using App.JalvaVan.OSX.Area.Options.FieldViewModels;
using App.JalvaVan.OSX.Area.Options.FieldViews;
using DocumentFormat.OpenXml.Packaging;
using DORNEVAN.OSX;
using Lib.Common.Pages;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using Xunit;
using ClientSelectionModeViewController = Lib.OSX.ClientSelectionModeViewController;
using JvApplication = App.JalvaVan.Common.Application;
using QuoteSelectionModeViewController = Lib.OSX.QuoteSelectionModeViewController;

namespace EnterpriseApps.Tests
{
	/// <summary>
	/// Monthly figures below are yearly prices divided by 12, shown to the penny in rows and
	/// rounded to the pound in the totals panel: 1000 a year gives "£ 83.33" in its row and "£83"
	/// in the total.
	/// </summary>
	public class JalvaVanTests
	{
		/// <summary>
		/// A new quote holds only the empty Your Business row, and the totals panel has no title
		/// with a zero total.
		/// </summary>
		[Fact]
		public void NewQuoteShowsItsPanelsAndTotals()
		{
			var menu = NewQuote(Open());
			Assert.Equal(new[] { new[] { "Your Business", "£ 0.00", "Monthly" } }, Rows(menu));
			Assert.Equal(new[] { "", "£0 +VAT" }, Totals(menu)[0]);
		}

		/// <summary>
		/// AnswerAcceptedDate is called with "Commit" and then "Back". Both must report today's
		/// date in "dd MMMM yyyy" form, so backing out after a commit does not clear the
		/// acceptance.
		/// </summary>
		[Fact]
		public void CancellingTheDateOfAnAcceptedQuoteKeepsItsAcceptance()
		{
			var menu = NewQuote(Open());
			var panel = ProgramHost.Get<NSView>(menu, "AcceptedPanelView");
			var accepted = Field(menu, "AcceptedDescriptionTextField");
			var date = DateTime.Now.ToString("dd MMMM yyyy");
			Assert.Equal(date, ProgramHost.AnswerAcceptedDate(panel, accepted, "Commit"));
			Assert.Equal(date, ProgramHost.AnswerAcceptedDate(panel, accepted, "Back"));
		}

		/// <summary>
		/// "1,200" is typed with its thousands separator and still gives 1200 / 12 = 100.00 a
		/// month; re-editing to 2400 gives 200.00.
		/// </summary>
		[Fact]
		public void SpecialProjectIsAddedEditedAndPricedAndTheTotalsFollow()
		{
			var app = Open();
			var menu = NewQuote(app);
			var special = AddProject<ModifySpecialProjectModeViewController>(app, menu, "Special Project");
			Type(Field(special, "TextFieldPrice"), "1,200");
			// The condition never holds, so this only pumps the run loop for 0.2 so the price can
			// recalculate.
			ProgramHost.PumpUntil(() => false, 0.2);
			Assert.Equal("£ 100.00", Field(special, "TextFieldTotalPrice").StringValue);
			Click(Header(special), ButtonTypeEnum.GoBack);

			// Going back shows the menu with the project as row 1 after Your Business. The total
			// comes into the first totals row and the second stays at zero.
			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal(new[] { "Special Project", "£ 100.00", "Monthly" }, Rows(menu)[1]);
			Assert.Equal(new[] { "Your monthly investment excluding sales tax", "£100 +VAT" }, Totals(menu)[0]);
			Assert.Equal(new[] { "", "£0 +VAT" }, Totals(menu)[1]);

			// Clicking the row reopens the same project's editor, so the new price replaces the
			// old one rather than adding a second row.
			ClickRow(ProgramHost.Get<CATableView>(menu, "TableView"), 1);
			special = WaitFor<ModifySpecialProjectModeViewController>(app);
			Type(Field(special, "TextFieldPrice"), "2400");
			Click(Header(special), ButtonTypeEnum.GoBack);
			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal("£ 200.00", Rows(menu)[1][1]);
			Assert.Equal(new[] { "Your monthly investment excluding sales tax", "£200 +VAT" }, Totals(menu)[0]);
		}

		/// <summary>
		/// The second edit uses a 20,000 loan: 0.5% is 100, below the 250 floor, so the fee becomes
		/// 250 and 250 / 12 = 20.83, shown as £21 in the total.
		/// </summary>
		[Fact]
		public void MortgageReferenceIsAddedEditedAndPricedAndTheTotalsFollow()
		{
			var app = Open();
			var menu = NewQuote(app);
			var mortgage = AddProject<ModifyMortgageReferenceModeViewController>(app, menu, "Mortgage Reference");
			// 0.5% of the loan, between the fees of 250 and 1000: 150,000 at 75% loan to value gives 750.
			Type(Field(mortgage, "TextFieldLoadAmount"), "150000");
			// Loan to value is 150000 / 200000 = 75.0%, and the 750 fee over 12 months gives
			// 62.50, rounded to £63 in the totals.
			Type(Field(mortgage, "TextFieldValueAmount"), "200000");
			Assert.Equal("75.0%", Field(mortgage, "TextFieldLoanTextValue").StringValue);
			Assert.Equal("£ 62.50", Field(mortgage, "TextFieldTotalPrice").StringValue);
			Click(Header(mortgage), ButtonTypeEnum.GoBack);

			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal(new[] { "Mortgage Reference", "£ 62.50", "Monthly" }, Rows(menu)[1]);
			Assert.Equal(new[] { "Your monthly investment excluding sales tax", "£63 +VAT" }, Totals(menu)[0]);

			ClickRow(ProgramHost.Get<CATableView>(menu, "TableView"), 1);
			mortgage = WaitFor<ModifyMortgageReferenceModeViewController>(app);
			Type(Field(mortgage, "TextFieldLoadAmount"), "20000");
			Click(Header(mortgage), ButtonTypeEnum.GoBack);
			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal(new[] { "Your monthly investment excluding sales tax", "£21 +VAT" }, Totals(menu)[0]);
		}

		/// <summary>
		/// After pricing Your Business, the extras screen is opened and closed again, and the
		/// 1000-a-year price reaches the menu as 83.33.
		/// </summary>
		[Fact]
		public void YourBusinessIsPricedAndShowsItsExtrasAndTheMenuFollows()
		{
			var app = Open();
			var business = PriceYourBusiness(app);

			var header = Header(business);
			// The extras screen is reached through the first right-hand header button, pressed
			// directly rather than by type.
			Click(header.RightButtonAtIndex(0));
			var extras = WaitFor<ExtraCategoryBusinessViewController>(app);
			var groups = ProgramHost.Get<NSTableView>(extras, "Tableview");
			Assert.NotNull(FieldCell(groups, "Optional extras"));
			Click(Header(extras), ButtonTypeEnum.Back);
			business = WaitFor<ModifyBusinessProjectViewController>(app);
			Click(Header(business), ButtonTypeEnum.Back);

			var menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal(new[] { "Your Business", "£ 83.33", "Monthly" }, Rows(menu)[0]);
			Assert.Equal(new[] { "Your monthly investment excluding sales tax", "£83 +VAT" }, Totals(menu)[0]);
		}

		/// <summary>
		/// An item from the restricted group is deep-copied into the default group, so two items
		/// share one Id. An edit to the description made through one must reach both.
		/// </summary>
		[Fact]
		public void AnEditToAnExtraItemReachesItsCopyInTheRestrictedGroup()
		{
			var app = Open();
			// A Your Tax item also shown among the optional extras, as the options keep it once stored.
			var groups = Of<OptionsExtraGroup[]>(QuoteOptions(app), "ExtraGroups");
			// Single also checks the set-up: exactly one restricted group must exist, and it must
			// hold exactly one item of that name.
			var item = groups.Single(g => g.RestrictCategories).Categories.SelectMany(c => c.Items).Single(i => i.Name == "Gift aid claim to be made");
			groups.Single(g => g.Default).Categories[0].Items = new[] { (OptionsExtraItem)JvApplication.DeepCopy(item) };
			var business = PriceYourBusiness(app);
			// Page button 1 shows the page that lists the extra items in this editor's table.
			ProgramHost.Get<CAPageControl>(business, "PageControl").PageButtons[1].PerformClick(null);
			var table = ProgramHost.Get<NSTableView>(business, "TableView");
			Switch(app, table, item.Name);
			// The row is found by comparing each row's view with the cell FieldCell returns for
			// the item's title, then clicked to load it into the description panel.
			ClickRow(table, Enumerable.Range(0, table.RowCount).Single(i => table.GetView(0, i, false) == FieldCell(table, item.Name)));
			var panel = ProgramHost.Get<DescriptionPanelViewController>(business, "_bottomLeftDescriptionController");
			// PersistChanges is non-public, so it is invoked through reflection with the new
			// description, as if the user had finished editing the panel.
			typeof(DescriptionPanelViewController).GetMethod("PersistChanges", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(panel, new object[] { "Claims for every donation" });

			// The quote page's own QuoteOptions is read, not the division page's. Every item whose
			// Id matches is collected across all groups, treating a category with no items as
			// empty.
			Func<string[]> descriptions = () => Of<OptionsExtraGroup[]>(Of<object>(ProgramHost.Get<Page>(app, "_tuQuotePage"), "QuoteOptions"), "ExtraGroups")
				.SelectMany(g => g.Categories).SelectMany(c => c.Items ?? new OptionsExtraItem[0]).Where(i => i.Id == item.Id).Select(i => i.Description).ToArray();
			// The change may arrive after a delay, so this pumps for up to 5 until every copy has
			// the new text; the assertion then also requires exactly two copies.
			ProgramHost.PumpUntil(() => descriptions().All(d => d == "Claims for every donation"), 5);
			Assert.Equal(new[] { "Claims for every donation", "Claims for every donation" }, descriptions());
		}

		/// <summary>
		/// Switching the four star service on prices Your Tax at 68.75 a month, rounded to £69 in
		/// the totals.
		/// </summary>
		[Fact]
		public void YourTaxIsAddedEditedAndPricedAndTheTotalsFollow()
		{
			var app = Open();
			var menu = NewQuote(app);
			var tax = AddProject<YourTaxModeViewController>(app, menu, "Your Tax");
			Switch(app, ProgramHost.Get<NSTableView>(tax, "TableViewContent"), "Four star tax service - our standard service");
			// The second argument becomes the failure message, so a wrong or missing price is
			// shown in the test output.
			Assert.True(ProgramHost.PumpUntil(() => Price(tax) == "£68.75"), Price(tax));
			Click(Header(tax), ButtonTypeEnum.Back);

			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal(new[] { "Your Tax", "£ 68.75", "Monthly" }, Rows(menu)[1]);
			Assert.Equal(new[] { "Your monthly investment excluding sales tax", "£69 +VAT" }, Totals(menu)[0]);
		}

		/// <summary>
		/// A 20,000 loan on a 200,000 value first costs the 250 floor, 20.83 a month. Raising the
		/// Minimum Fee option to 600 turns it into 600 / 12 = 50.00, both in the prints and in the
		/// menu after going back.
		/// </summary>
		[Fact]
		public void TheQuoteOptionsChangeAPriceThatThePrintsAndTheMenuThenUse()
		{
			var app = Open();
			var menu = NewQuote(app);
			var mortgage = AddProject<ModifyMortgageReferenceModeViewController>(app, menu, "Mortgage Reference");
			Type(Field(mortgage, "TextFieldLoadAmount"), "20000");
			Type(Field(mortgage, "TextFieldValueAmount"), "200000");
			Click(Header(mortgage), ButtonTypeEnum.GoBack);
			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal("£ 20.83", Rows(menu)[1][1]);

			Click(Header(menu), ButtonTypeEnum.Settings);
			var options = WaitFor<OptionsViewController>(app);
			// Single on the label requires exactly one Minimum Fee field on the Mortgage Reference
			// options page.
			var minimumFee = OptionsPage(options, "Mortgage Reference").OfType<BaseTextFieldView>().Single(v => v.ViewModel.Label == "Minimum Fee");
			Type(Field(minimumFee, "TextFieldValue"), "600");

			// The print templates the service seeds (30201, 30202) are filled from the options as edited.
			var af = ProgramHost.Get<AppFw>(app, "_aI");
			// Printing before both cached template files exist would fail, so this waits for both.
			Assert.True(ProgramHost.PumpUntil(() => af.GetCachedDocumentFile(30201) != null && af.GetCachedDocumentFile(30202) != null));
			var workings = Print(options, "Print Workings");
			Assert.Contains("Workings for Ann Smith", workings);
			Assert.Contains("Mortgage Reference Fee Running sum TOTAL: £600.00", workings);
			var priceLists = Print(options, "Print Price Lists");
			Assert.Contains("Price lists of Head Office", priceLists);
			Assert.Contains("Limited Company £1000.00", priceLists);
			// Placeholders in templates are written between angle brackets, as the proposal test's
			// uploads show, so no "<" left in either PDF means every placeholder was filled.
			Assert.DoesNotContain("<", workings + priceLists);
			Click(Header(options), ButtonTypeEnum.GoBack);

			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.Equal("£ 50.00", Rows(menu)[1][1]);
			Assert.Equal(new[] { "Your monthly investment excluding sales tax", "£50 +VAT" }, Totals(menu)[0]);
		}

		/// <summary>
		/// In de-DE the comma is the decimal separator and the dot groups thousands, so the
		/// proposal test is rerun there to catch number parsing or formatting that depends on the
		/// culture.
		/// </summary>
		[Fact]
		public void TheProposalIsFilledUnderACommaDecimalCulture()
		{
			var before = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Setting DefaultThreadCurrentCulture as well makes threads that have no culture of
			// their own use de-DE too, not only the test thread.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				TheProposalFillsTheUploadedTemplatesWithTheBankDetailsAndSignature();
			}
			finally
			{
				// Both are restored in finally so a failing run does not leave de-DE in force for
				// later tests.
				System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
				System.Threading.Thread.CurrentThread.CurrentCulture = before;
			}
		}

		/// <summary>
		/// Typing into the FPAText cell of the Business Types options page must write straight into
		/// the first business type of the screen's _options.
		/// </summary>
		[Fact]
		public void TheInformationRequiredForABusinessTypeIsKeptInTheOptions()
		{
			var app = Open();
			Click(Header(NewQuote(app)), ButtonTypeEnum.Settings);
			var view = WaitFor<OptionsViewController>(app);
			var cell = OptionsPage(view, "Business Types").OfType<OptTextFieldRectCellView>().First(c => c.Identifier == "FPAText");
			Type(Field(cell, "TextField"), "Last year's accounts");
			Assert.Equal("Last year's accounts", ProgramHost.Get<Options>(view, "_options").BusinessTypes[0].FPAText);
		}

		/// <summary>
		/// Two templates are uploaded, linked in the options, and filled when the proposal is
		/// built. The sign popup then adds bank details and a drawn signature, which must appear in
		/// the Word file.
		/// </summary>
		[Fact]
		public void TheProposalFillsTheUploadedTemplatesWithTheBankDetailsAndSignature()
		{
			var app = Open();
			var af = ProgramHost.Get<AppFw>(app, "_aI");
			// Each upload returns a document id. The FPA template carries a special projects
			// placeholder, and the direct debit one carries bank, sort code, account and signature
			// placeholders.
			var fpa = af.UploadTemplateDocument(0, ProgramHost.Template("Our proposal", "<SpecialProjects>")).DocumentId;
			var directDebit = af.UploadTemplateDocument(0, ProgramHost.Template("<BankNameAddress>", "<SortCo> <AccNumber>", "<Signature>")).DocumentId;
			var menu = NewQuote(app);
			var special = AddProject<ModifySpecialProjectModeViewController>(app, menu, "Special Project");
			ProgramHost.Get<CATextView>(special, "TextViewDescription").Value = "Company formation";
			Type(Field(special, "TextFieldPrice"), "1200");
			Click(Header(special), ButtonTypeEnum.GoBack);

			// The templates are linked as the document picker does once a document is chosen.
			Click(Header(WaitFor<QuoteMenuModeViewController>(app)), ButtonTypeEnum.Settings);
			var options = WaitFor<OptionsViewController>(app);
			var details = ProgramHost.Get<NSTableView>(options, "PageDetailTableView");
			// The picker is looked up by label among the detail rows' descendant views, which are
			// taken on the page already showing, since no options page is clicked here.
			Func<string, DocumentPickerFieldViewModel> picker = label => Enumerable.Range(0, details.RowCount).SelectMany(i => ProgramHost.Descendants(details.GetView(0, i, false)))
				.OfType<OptFieldView>().Select(v => v.ViewModel).OfType<DocumentPickerFieldViewModel>().First(m => m.Label == label);
			picker("Special Project FPA Template").DocumentID = fpa;
			picker("Direct Debit Template").DocumentID = directDebit;
			Click(Header(options), ButtonTypeEnum.GoBack);
			menu = WaitFor<QuoteMenuModeViewController>(app);
			Assert.True(ProgramHost.PumpUntil(() => af.GetCachedDocumentFile(fpa) != null && af.GetCachedDocumentFile(directDebit) != null));

			ProgramHost.Get<NSButton>(menu, "ButtonTotalDetail").PerformClick(null);
			var proposal = WaitFor<ProposalViewController>(app);
			// The Word file is built after the proposal screen opens, so this waits until its path
			// has been set.
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<string>(proposal, "_wordPath") != null));
			Click(Header(proposal), ButtonTypeEnum.EditSign);
			var sign = ProgramHost.Descendants(proposal.View.Window.ContentView).OfType<ProposalSignPopupView>().Single();
			Field(sign, "TextFieldBankBuidingSocietyName").StringValue = "Example Bank";
			ProgramHost.Get<NSTextView>(sign, "TextFieldBankBuidingSocietyAdress").Value = "2 Bank Street";
			Field(sign, "TextFieldBranchSortCode").StringValue = "112233";
			Field(sign, "TextFieldBankBuidingSocietyAccountNumber").StringValue = "12345678";
			var canvas = ProgramHost.Get<NSView>(sign, "CanvasView");
			// The three events draw one stroke from (10, 10) to (60, 30) in canvas coordinates,
			// converted to window coordinates as NSEvent locations expect, so a signature exists.
			canvas.MouseDown(new NSEvent(NSEventType.LeftMouseDown, canvas.ConvertPointToView(new PointF(10, 10), null)));
			canvas.MouseDragged(new NSEvent(NSEventType.LeftMouseDragged, canvas.ConvertPointToView(new PointF(60, 30), null)));
			canvas.MouseUp(new NSEvent(NSEventType.LeftMouseUp, canvas.ConvertPointToView(new PointF(60, 30), null)));
			Click(Header(sign), ButtonTypeEnum.Done);
			// WordText returns an empty string while the file can't be opened, so this keeps
			// polling until the refilled document holds the bank name.
			Assert.True(ProgramHost.PumpUntil(() => WordText(ProgramHost.Get<string>(proposal, "_wordPath")).Contains("Example Bank")));

			// An empty message field means the proposal reported no error.
			Assert.Equal("", Field(proposal, "TextFieldMessage").StringValue);
			var text = WordText(ProgramHost.Get<string>(proposal, "_wordPath"));
			Assert.Contains("Our proposal", text);
			Assert.Contains("Company formation", text);
			Assert.Contains("2 Bank Street", text);
			// The sort code typed as 112233 is written in pairs joined by dashes before the
			// account number.
			Assert.Contains("11-22-33 12345678", text);
			Assert.DoesNotContain("<", text);
			using (var document = WordprocessingDocument.Open(ProgramHost.Get<string>(proposal, "_wordPath"), false))
			{
				// The drawn signature must be embedded as at least one image part in the document.
				Assert.NotEmpty(document.MainDocumentPart.ImageParts);
			}
		}

		/// <summary>
		/// Each discount applies to the 1000-a-year Your Business price: 100 off gives 900 / 12 =
		/// 75.00, 15% off gives 850 / 12 = 70.83, and a final figure of 600 gives 50.00.
		/// </summary>
		[Theory]
		[InlineData("ButtonFixedDiscount", "100", "£ 75.00")]
		[InlineData("ButtonDiscountPercent", "15", "£ 70.83")]
		[InlineData("ButtonFinalFigure", "600", "£ 50.00")]
		public void OfficeUseDiscountsLowerTheYourBusinessPrice(string button, string value, string monthly)
		{
			var app = Open();
			var business = PriceYourBusiness(app);
			// Two presses of Next move the editor's lower pages on to the one holding the office
			// use panel.
			ProgramHost.Get<NSButton>(business, "ButtonBottomRightNext").PerformClick(null);
			ProgramHost.Get<NSButton>(business, "ButtonBottomRightNext").PerformClick(null);
			var office = ProgramHost.Get<OfficeUsePanelViewController>(business, "_officeUseViewController");
			ProgramHost.Get<NSButton>(office, button).PerformClick(null);
			// Choosing a discount button must reveal the value field before anything can be typed
			// into it.
			Assert.False(Field(office, "TextFieldValue").Hidden);
			Type(Field(office, "TextFieldValue"), value);
			ProgramHost.PumpUntil(() => false, 0.5);
			Click(Header(business), ButtonTypeEnum.Back);
			Assert.Equal(monthly, Rows(WaitFor<QuoteMenuModeViewController>(app))[0][1]);
		}

		/// <summary>
		/// A 1200 special project shows "£100" a month or "£1,200" upfront. The "excluding sales
		/// tax" wording and "+VAT" appear only when the company is registered for sales tax.
		/// </summary>
		[Theory]
		[InlineData(true, true, "Your monthly investment excluding sales tax", "£100 +VAT")]
		[InlineData(true, false, "Your upfront investment excluding sales tax", "£1,200 +VAT")]
		[InlineData(false, true, "Your monthly investment", "£100")]
		[InlineData(false, false, "Your upfront investment", "£1,200")]
		public void TotalsFollowThePaymentMethodAndShowSalesTaxOnlyWhenRegistered(bool registered, bool monthly, string line, string total)
		{
			var app = Open();
			ProgramHost.Get<CompanySettingsPage>(app, "_companySettingsPage").SalesTaxRegistered = registered;
			var menu = NewQuote(app);
			var special = AddProject<ModifySpecialProjectModeViewController>(app, menu, "Special Project");
			var payment = ProgramHost.Get<NSMatrix>(special, "MatrixRadioPayment");
			// Radio cell 1 is the monthly option and cell 0 the upfront one, matching the expected
			// lines in the inline data.
			payment.SelectCell(payment.Cells[monthly ? 1 : 0]);
			Type(Field(special, "TextFieldPrice"), "1200");
			// The editor's own investment line must already match the wording the menu totals
			// later show.
			Assert.Equal(line, Field(special, "TextFieldInvestmentLine").StringValue);
			Click(Header(special), ButtonTypeEnum.GoBack);
			Assert.Equal(new[] { line, total }, Totals(WaitFor<QuoteMenuModeViewController>(app))[0]);
		}

		/// <summary>
		/// Edits the quote options as the options screen does (its copy, then its update provider) on a
		/// quote whose Your Business uses the General business type and the Standard service level.
		/// </summary>
		[Theory]
		[InlineData("bank", "You do not have permission to modify your company settings.")]
		[InlineData("business types", "Business types must contain at least one entry.")]
		[InlineData("service level", "You cannot delete 'Standard' because it is selected within the quote.")]
		[InlineData("collection", "You cannot change the selected state of the service level collection because it is selected within the quote.")]
		[InlineData("months", null)]
		public void TheOptionsRulesRefuseEditsAgainstTheQuote(string edit, string error)
		{
			// The Standard service level and General business type come from PriceYourBusiness,
			// which the service level and collection cases rely on.
			var app = Open();
			var business = PriceYourBusiness(app);
			Click(Header(business), ButtonTypeEnum.Back);
			Click(Header(WaitFor<QuoteMenuModeViewController>(app)), ButtonTypeEnum.Settings);
			var view = WaitFor<OptionsViewController>(app);
			// The screen's options are deep-copied so each edit goes only to the update provider
			// and not into the live _options.
			var options = (Options)JvApplication.DeepCopy(ProgramHost.Get<Options>(view, "_options"));
			var collection = options.ServiceLevelsCollections.First(c => c.Selected);
			switch (edit)
			{
				case "bank": options.GeneralBankName = "Other Bank"; break;
				case "business types": options.BusinessTypes = new OptionsBusinessType[0]; break;
				case "service level": collection.ServiceLevels = collection.ServiceLevels.Where(l => l.Name != "Standard").ToArray(); break;
				case "collection":
					// Adding a second selected collection changes which collection is selected,
					// which the quote's current choice forbids.
					var other = new OptionsServiceLevelCollection { Selected = true, ServiceLevels = new[] { new OptionsServiceLevel("Premium", 0, 0, true, false) } };
					options.ServiceLevelsCollections = options.ServiceLevelsCollections.Concat(new[] { other }).ToArray();
					break;
				case "months": options.GeneralInvestmentPeriodMonths = 24; break;
			}
			// The update provider returns options whose UpdateError holds the refusal message, or
			// null when the edit is accepted.
			var result = ProgramHost.Get<Func<Options, Options>>(view, "_updateProvider")(options);
			Assert.Equal(error, result.UpdateError);
			// Every case, including "months" with no error, must come back with a 12-month
			// investment period.
			Assert.Equal(12, result.GeneralInvestmentPeriodMonths);
		}

		/// <summary>
		/// The seeded division page is version 0; versions 1 and 2 are that page, once upgraded, put back
		/// as it stood before the later steps, then read by a new start of the program.
		/// </summary>
		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		public void TheDivisionPageIsUpgradedFromEachEarlierVersion(int version)
		{
			// The id of the Bundled Items category under Your Tax is what a version 2 page lists
			// among the categories the savings item is shown in.
			var app = Open();
			var bundled = Of<OptionsExtraGroup[]>(QuoteOptions(app), "ExtraGroups").Single(g => g.Title == "Your Tax").Categories.Single(c => c.Title == "Bundled Items").Id;
			if (version > 0)
			{
				var page = ProgramHost.Get<Page>(app, "_tuDivisionSettingsPage");
				var savings = Savings(app);
				// Version 1 loses the first lookup item's Id and has no shown-in list; version 2
				// keeps the Id and stores the shown-in list as bare category ids.
				savings.LookupTableItems[0].Id = version == 1 ? null : savings.LookupTableItems[0].Id;
				savings.ShownInExtraCategoryIds = version == 2 ? new[] { bundled } : null;
				page.GetType().GetProperty("QuoteOptions").SetValue(page, QuoteOptions(app));
				page.PageVersion = version;
				// The page is written with the older version number and then read by a fresh start
				// of the platform, which runs the upgrade steps on load.
				ProgramHost.Get<AppFw>(app, "_aI").PageWrite(app, "@/@/@/@/@/tudivisionsettings", page, "Before the upgrade");
				var platform = ProgramHost.Start(true);
				// The new platform lists its applications only after loading, so activating it
				// must wait for them.
				Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<AppFw>(platform, "_aF").Applications != null));
				app = Activate(platform);
			}

			// Whatever version it starts from, the page must end at version 3 with one Your Tax
			// collection, one No accounts service level and an Id on the first lookup item.
			Assert.Equal(3, ProgramHost.Get<Page>(app, "_tuDivisionSettingsPage").PageVersion);
			var collections = Of<OptionsServiceLevelCollection[]>(QuoteOptions(app), "ServiceLevelCollections");
			Assert.Single(collections, c => c.Name == "Your Tax");
			Assert.Single(collections.SelectMany(c => c.ServiceLevels), l => l.Name == "No accounts service");
			Assert.NotNull(Savings(app).LookupTableItems[0].Id);
			var shown = Savings(app).ShownInExtraCategories;
			// After the upgrade each shown-in entry pairs a category id with an order. Version 2
			// must give its bundled id with order -1, while the others must have none, whether the
			// list is null or empty.
			Assert.Equal(version == 2 ? bundled + " -1" : "", shown == null ? "" : string.Join(",", shown.Select(o => o.ExtraCategoryId + " " + o.Order)));
		}

		/// <summary>
		/// The page's static type has no QuoteOptions member, so the property is read through
		/// reflection on its runtime type.
		/// </summary>
		static object QuoteOptions(JvApplication app)
		{
			var page = ProgramHost.Get<Page>(app, "_tuDivisionSettingsPage");
			return page.GetType().GetProperty("QuoteOptions").GetValue(page);
		}

		/// <summary>
		/// Reflective property read by name; a missing property makes GetProperty return null and
		/// the call then throws.
		/// </summary>
		static T Of<T>(object owner, string property)
		{
			return (T)owner.GetType().GetProperty(property).GetValue(owner);
		}

		/// <summary>
		/// Finds the one item named "Savings accounts" across all groups and categories, treating a
		/// null item list as empty; Single throws when there is none or more than one.
		/// </summary>
		static OptionsExtraItem Savings(JvApplication app)
		{
			return Of<OptionsExtraGroup[]>(QuoteOptions(app), "ExtraGroups").SelectMany(g => g.Categories).SelectMany(c => c.Items ?? new OptionsExtraItem[0]).Single(i => i.Name == "Savings accounts");
		}

		static JvApplication Open()
		{
			return Activate(ProgramHost.StartLoggedIn());
		}

		/// <summary>
		/// The platform must hold exactly one JvApplication. This returns only after it has been
		/// activated and shows the client list.
		/// </summary>
		static JvApplication Activate(OSXPlatform platform)
		{
			var af = ProgramHost.Get<AppFw>(platform, "_aF");
			var app = af.Applications.OfType<JvApplication>().Single();
			af.ActivateApplication(app);
			Assert.True(ProgramHost.PumpUntil(() => Root(app) is ClientSelectionModeViewController));
			return app;
		}

		/// <summary>
		/// Adds a client as the client editor's commit does, picks it, and presses Add on its quote list.
		/// </summary>
		static QuoteMenuModeViewController NewQuote(JvApplication app)
		{
			// Root must already be the client list, which Open guarantees, or the cast throws.
			var clients = (ClientSelectionModeViewController)Root(app);
			var client = new ClientPage { ClientId = Guid.NewGuid().ToString(), Name = "Ann Smith", TradingEntity = "Limited Company", YearEnd = new DateTime(2026, 3, 31) };
			// ItemAdded must come before ItemSelected so the selected client is one the list
			// already holds; a new Guid keeps each run's client distinct.
			clients.Controller.ItemAdded(client);
			clients.Controller.ItemSelected(client);
			Assert.True(ProgramHost.PumpUntil(() => Root(app) is QuoteSelectionModeViewController));
			Click(Header(Root(app)), ButtonTypeEnum.Add);
			// The menu's rows fill in after it appears, so this waits for at least one row before
			// returning.
			Assert.True(ProgramHost.PumpUntil(() => Root(app) is QuoteMenuModeViewController && Rows((QuoteMenuModeViewController)Root(app)).Length > 0));
			return (QuoteMenuModeViewController)Root(app);
		}

		/// <summary>
		/// Presses the header button of that type (found by its image) with the mouse.
		/// </summary>
		static void Click(HeaderButtonsView header, ButtonTypeEnum type)
		{
			// A throwaway view model is built only to learn the resource key of that button type's
			// image. That key is then matched against the header's buttons.
			var key = new HeaderButtonViewModel(type, () => { }).ResourceKey;
			var right = Array.FindIndex(header.RightHeaderButtonViewModels ?? new HeaderButtonViewModel[0], b => b.ResourceKey == key);
			// Right-hand buttons are searched first, treating a missing right list as empty, and
			// the left-hand ones second.
			Click(right >= 0 ? header.RightButtonAtIndex(right) : header.LeftButtonAtIndex(Array.FindIndex(header.LeftHeaderButtonViewModels, b => b.ResourceKey == key)));
		}

		static void Click(NSView button)
		{
			// The centre of the button is converted to window coordinates, since NSEvent locations
			// are window-based, and a down then up there acts as one click.
			var point = button.ConvertPointToView(new PointF(button.Bounds.Width / 2, button.Bounds.Height / 2), null);
			button.MouseDown(new NSEvent(NSEventType.LeftMouseDown, point));
			button.MouseUp(new NSEvent(NSEventType.LeftMouseUp, point));
		}

		/// <summary>
		/// Title, price and payment text of each quote menu row as its cell shows them.
		/// </summary>
		static string[][] Rows(QuoteMenuModeViewController menu)
		{
			// Only row views that are QuoteMenuModeCellView are read, so any other kind of row is
			// skipped and indices stay in table order.
			var table = ProgramHost.Get<NSTableView>(menu, "TableView");
			return Enumerable.Range(0, table.RowCount).Select(i => table.GetView(0, i, false)).OfType<QuoteMenuModeCellView>()
				.Select(c => new[] { "TextFieldTitle", "TextFieldPrice", "TextFieldPaymentDescription" }.Select(n => ProgramHost.Get<NSTextField>(c, n).StringValue).ToArray()).ToArray();
		}

		/// <summary>
		/// The popup of project types opens over the menu's window, and the chosen type's editor
		/// becomes the root.
		/// </summary>
		static T AddProject<T>(JvApplication app, QuoteMenuModeViewController menu, string type) where T : CANibViewController
		{
			Click(Header(menu), ButtonTypeEnum.Add);
			PickFromPopup(menu.View.Window, type);
			return WaitFor<T>(app);
		}

		static HeaderButtonsView Header(object owner)
		{
			return ProgramHost.Get<HeaderButtonsView>(owner, "HeaderView");
		}

		static NSTextField Field(object owner, string name)
		{
			return ProgramHost.Get<NSTextField>(owner, name);
		}

		static T WaitFor<T>(JvApplication app) where T : CANibViewController
		{
			// The failure message names both the awaited controller and the one actually showing.
			Assert.True(ProgramHost.PumpUntil(() => Root(app) is T), "Waiting for " + typeof(T).Name + ", showing " + Root(app));
			// A further 0.2 of pumping lets the new screen finish loading before it is used.
			ProgramHost.PumpUntil(() => false, 0.2);
			return (T)Root(app);
		}

		static void Type(NSTextField field, string text)
		{
			// Setting StringValue from code does not raise AppKit's editing notifications. Both
			// are called by hand so the field reacts as if the user had typed and then left it.
			field.StringValue = text;
			field.TextDidChange(null);
			field.TextDidEndEditing(null);
			ProgramHost.PumpUntil(() => false, 0.1);
		}

		static void ClickRow(NSTableView table, int row)
		{
			// The click lands 5 points in from the row's left edge, halfway down it, so it falls
			// inside the first column.
			var rect = table.RectForRow(row);
			var point = table.ConvertPointToView(new PointF(rect.X + 5, rect.Y + rect.Height / 2), null);
			table.MouseDown(new NSEvent(NSEventType.LeftMouseDown, point));
			table.MouseUp(new NSEvent(NSEventType.LeftMouseUp, point));
		}

		/// <summary>
		/// Clicks the row that shows the text in the list popup over the window.
		/// </summary>
		static void PickFromPopup(NSWindow window, string text)
		{
			// The popup is added as a subview of the window's content view; the last one added is
			// taken, so a nested list opened from an earlier one is used.
			Assert.True(ProgramHost.PumpUntil(() => window.ContentView.Subviews.OfType<PopupListSelectorView>().Any()));
			var table = ProgramHost.Descendants(window.ContentView.Subviews.OfType<PopupListSelectorView>().Last()).OfType<CATableView>().Single();
			// Exactly one row must show the text in one of its text fields, matched exactly.
			var row = Enumerable.Range(0, table.RowCount).Single(i => ProgramHost.Descendants(table.GetView(0, i, false)).OfType<NSTextField>().Any(f => f.StringValue == text));
			ClickRow(table, row);
			ProgramHost.PumpUntil(() => false, 0.2);
		}

		/// <summary>
		/// Clicks the page in the options' list; returns the views of its rows.
		/// </summary>
		static System.Collections.Generic.IEnumerable<NSView> OptionsPage(OptionsViewController options, string title)
		{
			// Clicking the page by its title swaps the detail table's rows. The rows' descendant
			// views are collected into an array at once, so later page changes don't alter the
			// result.
			var pages = ProgramHost.Get<NSTableView>(options, "ListPagesTableView");
			ClickRow(pages, Enumerable.Range(0, pages.RowCount).Single(i => ((NSTableCellView)pages.GetView(0, i, false)).TextField.StringValue == title));
			var details = ProgramHost.Get<NSTableView>(options, "PageDetailTableView");
			return Enumerable.Range(0, details.RowCount).SelectMany(i => ProgramHost.Descendants(details.GetView(0, i, false))).ToArray();
		}

		/// <summary>
		/// Presses the button of the options' print page; returns the text of the PDF its popup shows, then closes it.
		/// </summary>
		static string Print(OptionsViewController options, string page)
		{
			// The page must hold exactly one confirm field, whose button starts the print.
			ProgramHost.Get<NSButton>(OptionsPage(options, page).OfType<ConfirmActionFieldView>().Single(), "ButtonConfirm").PerformClick(null);
			PrintFilePopupView popup = null;
			// The popup is taken once it exists and its loading indicator has been hidden, which
			// marks the PDF as done or failed.
			Assert.True(ProgramHost.PumpUntil(() => (popup = ProgramHost.Descendants(options.View.Window.ContentView).OfType<PrintFilePopupView>().FirstOrDefault()) != null
				&& ProgramHost.Get<NSProgressIndicator>(popup, "IndicatorLoading").Hidden));
			// A visible error message fails the test and shows that message.
			Assert.True(Field(popup, "TextFieldErrorMessage").Hidden, Field(popup, "TextFieldErrorMessage").StringValue);
			var text = ProgramHost.PdfText(ProgramHost.Get<string>(popup, "_filePath"));
			Click(Header(popup), ButtonTypeEnum.Back);
			return text;
		}

		static string[][] Totals(QuoteMenuModeViewController menu)
		{
			// Row 0 holds the main investment line and total, and row 1 the second line seen in
			// the special project test.
			var total = ProgramHost.Get<TotalPricePanelView>(menu, "TotalPricePanelView");
			return new[]
			{
				new[] { total.FirstRowTitleLabel.StringValue, total.FirstRowValueLabel.StringValue },
				new[] { total.SecondRowTitleLabel.StringValue, total.SecondRowValueLabel.StringValue },
			};
		}

		static BaseFieldView FieldCell(NSTableView table, string title)
		{
			// Returns null when no row's field has that title.
			return Enumerable.Range(0, table.RowCount).Select(i => table.GetView(0, i, false)).OfType<BaseFieldView>().FirstOrDefault(c => c.Field != null && c.Field.Title == title);
		}

		/// <summary>
		/// Opens the option field's list and picks down the path, then waits for the page to come back.
		/// </summary>
		static void Choose(JvApplication app, NSTableView table, string title, params string[] path)
		{
			// The root is taken before opening the selector, since each level of the list opens as
			// a popup over that controller's window.
			var root = Root(app);
			ProgramHost.Get<NSButton>(FieldCell(table, title), "ButtonOptionSelector").PerformClick(null);
			// Each text picks one level of a nested list, such as "Manual records" and then
			// "Complete records".
			foreach (var text in path)
			{
				PickFromPopup(root.View.Window, text);
			}
			ProgramHost.PumpUntil(() => false, 0.5);
		}

		static void Switch(JvApplication app, NSTableView table, string title)
		{
			// Only works for a cell that is a BooleanFieldView; its switch is clicked like a mouse
			// press.
			Click(((BooleanFieldView)FieldCell(table, title)).SwitchView);
			ProgramHost.PumpUntil(() => false, 0.5);
		}

		static string Price(CANibViewController view)
		{
			// Returns null when no price panel exists. Otherwise it takes the first text in the
			// panel beginning with "£", written without the space the menu rows use, as in
			// "£83.33".
			var panel = ProgramHost.Descendants(view.View).OfType<PricePanelView>().FirstOrDefault();
			return panel == null ? null : ProgramHost.Descendants(panel).OfType<NSTextField>().Select(f => f.StringValue).FirstOrDefault(v => v.StartsWith("£"));
		}

		static string WordText(string path)
		{
			try
			{
				// Opened read-only and closed at once, so the file is not held while the program
				// rewrites it.
				using (var document = WordprocessingDocument.Open(path, false))
				{
					return document.MainDocumentPart.Document.InnerText;
				}
			}
			catch (Exception)
			{
				// Any failure to open or read, such as a file not yet written, gives an empty
				// string so polling callers just try again.
				return string.Empty;
			}
		}

		/// <summary>
		/// New quote, Your Business filled in as a limited company: 1000 a year, 83.33 a month.
		/// </summary>
		static ModifyBusinessProjectViewController PriceYourBusiness(JvApplication app)
		{
			// Row 0 of a new quote is Your Business.
			ClickRow(ProgramHost.Get<CATableView>(NewQuote(app), "TableView"), 0);
			var business = WaitFor<ModifyBusinessProjectViewController>(app);
			var page = ProgramHost.Get<NSTableView>(business, "TableView");
			// General business type, complete manual records, the widest turnover range and the
			// Standard level together give 1000 a year.
			Choose(app, page, "Business Type", "General");
			Choose(app, page, "Accounting System", "Manual records", "Complete records");
			Choose(app, page, "Turnover Range", "0 - 100000000");
			Switch(app, page, "Standard");
			// Pricing may lag behind the last choice, so this waits until the panel shows 83.33.
			Assert.True(ProgramHost.PumpUntil(() => Price(business) == "£83.33"), Price(business));
			return business;
		}

		static CANibViewController Root(JvApplication app)
		{
			// Null when the app has no main window controller yet, so the waits above simply keep
			// pumping.
			var window = ProgramHost.Get<MainWindowController>(app.UI, "_mainWindowController");
			return window == null ? null : window.RootViewController;
		}
	}
}
