/*
 * Drives the ITP application end to end through its macOS view controllers, pumping the main loop
 * between steps. It also checks the tax calculators and service level pricing directly. Every UI
 * test starts from OpenNewIllustration, which logs in, creates a client with a unique name and
 * opens a new illustration; EnterFigures builds on it to fill in the data entry screen. Wait,
 * Press, Click and Type then move from screen to screen in the order the app shows them, because
 * Wait only succeeds once the main window's root view controller has the expected type. Controls
 * and state are fetched from controllers by the member names passed to ProgramHost.Get.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using AF.Common;
using App.ITP.Common.Externals;
using App.ITP.Common.Internals;
using App.ITP.Common.Pages;
using App.ITP.Common.TaxCalculations;
using App.ITP.OSX;
using Lib.Common.Externals;
using Lib.Common.Pages;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.WebKit;
using Xunit;

namespace EnterpriseApps.Tests
{
	public class ItpTests
	{
		/// <summary>
		/// The application id that OpenNewIllustration looks up among the platform's applications;
		/// exactly one application must carry it.
		/// </summary>
		static readonly Guid ItpId = new Guid("AC3AEB9F-64E5-4B96-979F-6EDB3DF6D217");

		[Fact]
		public void NewClientAndIllustrationOpenTheMenuAndTheDashboardButtonGoesBack()
		{
			AppFw af;
			var itp = OpenNewIllustration("Partnership", out af);
			var menu = Wait<IllustrationMenuModeViewController>(itp);
			// The four menu cells must carry these titles in this order, and the proposal label
			// must read as asserted.
			Assert.Equal(new[] { "Data Entry", "Results", "Summary", "Pricing" }, new[] { "Cell1", "Cell2", "Cell3", "Cell4" }.Select(c => ProgramHost.Get<MenuCellView>(menu, c).Title));
			Assert.Equal("Proposal", Label(menu, "TextFieldProposal"));
			Press(Header(menu), ButtonTypeEnum.Dashboard);
			// The Dashboard header button has to bring back a key window with this exact title.
			Assert.True(ProgramHost.PumpUntil(() => NSApplication.SharedApplication.KeyWindow != null && NSApplication.SharedApplication.KeyWindow.Title == "GARMETRO Apps"));
		}

		[Fact]
		public void BusinessFiguresAndTwoPartnersShowInTheResultsAndTheSummaryAndFullExtractionEmptiesTheCompany()
		{
			// The default figures are 200,000 turnover, 50,000 cost of sales and 30,000 overheads,
			// which give the 120,000 net profit asserted below. It is split 60/40, with a required
			// income of 30,000 for the first partner.
			var itp = EnterFigures(60, 40, 30000);
			var entry = Wait<DataEntryModeViewController>(itp);
			Assert.Equal("£120,000", Label(entry, "TfNetProfit"));
			Press(Header(entry), null, "Results");
			var results = Wait<ResultsModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(results, "_results") != null));
			var totals = new List<int>();
			// Each of the three right-hand buttons shows one route. Its total tax must equal the
			// sum of its six tax labels within 2, which allows for each label being rounded on its
			// own.
			for (int i = 1; i <= 3; i++)
			{
				Click(ProgramHost.Get<NSView>(results, "BtnRight" + i));
				Assert.Equal("200,000", Label(results, "LbValTurnover"));
				var parts = new[] { "LbValCorporationTax", "LBValIncometax", "LbValClassIEES", "LbValClassIERS", "LbValClassII", "LbValClassIV" }.Sum(l => Number(Label(results, l)));
				totals.Add(Number(Label(results, "LbValTotalTax")));
				Assert.InRange(totals.Last(), parts - 2, parts + 2);
			}
			Assert.Equal(new[] { "Partnership", "Limited Company - Salary Route", "Limited Company - Dividend Route" }, ProgramHost.Get<Result[]>(results, "_results").Select(r => r.Title));
			Press(Header(results), null, "Summary");
			var summary = Wait<SummaryModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(summary, "_summary") != null));
			// The totals collected from buttons 1 to 3 must match the summary's Sole, Salary and
			// Dividend labels in that order.
			Assert.Equal(totals, new[] { "Sole", "Salary", "Dividend" }.Select(r => Number(Label(summary, "Lb" + r + "TotalTax"))));
			// Your route may never cost more than the cheapest of the three routes.
			Assert.True(Number(Label(summary, "LbYourRouteTotalTax")) <= totals.Min());
			Assert.True(Number(Label(summary, "LbSalaryLeftInCompany")) > 0);
			// Console input is set before the salary button is clicked, so that any read of the
			// console during the click gets this line.
			Console.SetIn(new StringReader("1\n"));
			Click(ProgramHost.Get<NSView>(summary, "BtnSalary"));
			Assert.True(ProgramHost.PumpUntil(() => Number(Label(summary, "LbSalaryLeftInCompany")) == 0));
			Assert.True(Number(Label(summary, "LbSalaryNetInPocket")) > 23567);
		}

		[Fact]
		public void YourRouteIsTheCheapestSliderStepWhenNoStepIsAsCheapAsTheDividendRoute()
		{
			// Figures of 185,000, 42,500 and 27,500 give a net profit of 115,000, split 70/30 with
			// required incomes of 40,000 and 25,000. In this case the best step (22,583) costs
			// more than the dividend route (22,430), and the summary still shows that step as your
			// route.
			var itp = EnterFigures(70, 30, 40000, null, new[] { 185000, 42500, 27500 }, 25000);
			Press(Header(Wait<DataEntryModeViewController>(itp)), null, "Summary");
			var summary = Wait<SummaryModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(summary, "_summary") != null));
			Assert.Equal(22430, Number(Label(summary, "LbDividendTotalTax")));
			Assert.Equal(22583, Number(Label(summary, "LbYourRouteTotalTax")));
		}

		[Fact]
		public void PricingPricesTheChosenServiceLevelFromTheSaving()
		{
			// All the profit goes to the first of the two partners, and neither partner has a
			// required income.
			var itp = EnterFigures(100, 0, 0);
			Press(Header(Wait<DataEntryModeViewController>(itp)), ButtonTypeEnum.HomePage);
			Click(ProgramHost.Get<NSView>(Wait<IllustrationMenuModeViewController>(itp), "Cell4"));
			var pricing = Wait<PricingModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(pricing, "_serviceLevels") != null));
			// The saving that pricing is based on is read from the pricing controller's field, so
			// that the expected price can be worked out below.
			var saved = ProgramHost.Get<float>(ProgramHost.Get<object>(pricing, "_controller"), "_savedAmount");
			Assert.True(saved > 0);
			Click(ProgramHost.Get<NSView>(pricing, "sw4Star"));
			Assert.True(ProgramHost.Get<CASwitchView>(pricing, "sw4Star").On);
			// The price is twenty percent of the saving, rounded to the nearest ten, with a floor
			// of 1,000. For example, a saving of 12,345 gives 2,469, which rounds to 2,470 and is
			// shown as "2,470".
			var price = Math.Max(1000, Math.Round(saved * 0.2 / 10) * 10);
			Assert.Contains("4 star incorporation service is £" + price.ToString("#,0"), Label(pricing, "LbStar2"));
			// Leaving pricing and opening it again from Cell4 must keep the 4 star switch on.
			Press(Header(pricing), ButtonTypeEnum.Back);
			Click(ProgramHost.Get<NSView>(Wait<IllustrationMenuModeViewController>(itp), "Cell4"));
			pricing = Wait<PricingModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(pricing, "_serviceLevels") != null));
			Assert.True(ProgramHost.Get<CASwitchView>(pricing, "sw4Star").On);
		}

		[Fact]
		public void OptionsChangeARateThatTheNextResultsUse()
		{
			var itp = EnterFigures(100, 0, 0);
			Press(Header(Wait<DataEntryModeViewController>(itp)), null, "Results");
			// The dividend route's corporation tax under the seeded rates, taken as the baseline.
			var before = DividendRouteCorporationTax(itp);
			Press(Header(Wait<ResultsModeViewController>(itp)), ButtonTypeEnum.Back);
			Press(Header(Wait<IllustrationMenuModeViewController>(itp)), ButtonTypeEnum.Options);
			var options = Wait<ITPModifyOptionsMode>(itp);
			// Selecting the HMRC entry of the options menu fills the detail table with its fields;
			// the row of each field is found by its title.
			ProgramHost.Get<NSTableView>(options, "TableViewMenu").SelectRow(options.MenuItems.Select(m => m.Item1).ToList().IndexOf("HMRC"), false);
			var detail = ProgramHost.Get<NSTableView>(options, "TableViewDetail");
			var fields = ProgramHost.Get<CellFieldsTableViewSource>(options, "TbSourceDetails").Fields;
			foreach (var title in new[] { "Small companies rate", "Full corporation tax rate" })
			{
				// Within each field's row, the text field showing 20 holds the rate; typing 30
				// into it raises that rate by half.
				Type(Descendants(detail.GetView(0, Array.FindIndex(fields, f => f.Title == title), true)).OfType<NSTextField>().First(t => t.StringValue == "20"), "30");
			}
			Press(Header(options), ButtonTypeEnum.Forward);
			Click(ProgramHost.Get<NSView>(Wait<IllustrationMenuModeViewController>(itp), "Cell2"));
			// Results reached again from the menu must use the new rates, so the tax is 30/20 of
			// the earlier figure within 1; for example, 19,000 before gives 28,500.
			Assert.InRange(DividendRouteCorporationTax(itp), before * 1.5 - 1, before * 1.5 + 1);
		}

		[Fact]
		public void AnIllustrationIsDuplicatedAndDeleted()
		{
			AppFw af;
			var itp = OpenNewIllustration("Sole Trader", out af);
			// Back from the new illustration leads to the quote list, which must hold just that
			// one illustration.
			Press(Header(Wait<IllustrationMenuModeViewController>(itp)), ButtonTypeEnum.Back);
			var quotes = QuoteList(itp, 1);
			Tick(quotes);
			ProgramHost.Get<NSButton>(quotes, "ButtonDuplicateSelected").PerformClick(null);
			CATableView popup = null;
			// The duplicate button opens a popup table whose source has the type name used here.
			// Clicking its first row carries out the duplication, and after that the root
			// controller changes.
			Assert.True(ProgramHost.PumpUntil(() => (popup = Descendants(quotes.View.Window.ContentView).OfType<CATableView>().FirstOrDefault(t => t.Source != null && t.Source.GetType().Name == "DeepTableViewController")) != null));
			ClickRow(popup, 0);
			Assert.True(ProgramHost.PumpUntil(() => Root(itp) != quotes));
			// The list then holds two illustrations, and deleting the ticked one must leave one.
			quotes = QuoteList(itp, 2);
			Tick(quotes);
			ProgramHost.Get<NSButton>(quotes, "ButtonDeleteSelected").PerformClick(null);
			QuoteList(itp, 1);
		}

		[Fact]
		public void UploadedTemplatesComeBackFilledInTheShortReportAndTheSignedProposalWithTheGoodwillEntered()
		{
			// This hook runs before the application is activated, so the templates already exist
			// when the illustration needs them. Tokens in angle brackets are replaced by the app,
			// as the PDF checks below show, and the template files are deleted once they are
			// uploaded.
			var itp = EnterFigures(60, 40, 30000, af =>
			{
				var report = ProgramHost.Template("Report for <BusinessName>", "Net profit <NetProfit>", "Goodwill saving <GWSaving>");
				var form = ProgramHost.Template("Pay from <bankaccountname> sort code <sortco> account <accnumber>", "<signature>");
				Assert.NotNull(af.UploadTemplateDocument(30101, report));
				Assert.NotNull(af.UploadTemplateDocument(30103, report));
				Assert.NotNull(af.UploadTemplateDocument(30104, form));
				var goodwill = ProgramHost.Template("Goodwill for <BusinessName>", "<GWTable>");
				Assert.NotNull(af.UploadTemplateDocument(30110, goodwill));
				File.Delete(goodwill);
				File.Delete(report);
				File.Delete(form);
			});
			var entry = Wait<DataEntryModeViewController>(itp);
			Type(Text(entry, "TfEstimateOfGoodWill"), "100000");
			var project = ProgramHost.Get<InternalProject>(ProgramHost.Get<object>(itp, "_itpIllustrationPage"), "Project");
			// The goodwill typed into data entry must reach the illustration's project.
			Assert.True(project.GWill == 100000);
			Press(Header(entry), ButtonTypeEnum.HomePage);
			Click(ProgramHost.Get<NSView>(Wait<IllustrationMenuModeViewController>(itp), "Cell4"));
			var pricing = Wait<PricingModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(pricing, "_serviceLevels") != null));
			Click(ProgramHost.Get<NSView>(pricing, "sw4Star"));
			Press(Header(pricing), ButtonTypeEnum.Back);
			var menu = Wait<IllustrationMenuModeViewController>(itp);
			var aI = ProgramHost.Get<IApplicationInterface>(itp, "_aI");
			// All four uploaded templates have to be cached before any document is generated from
			// them.
			Assert.True(ProgramHost.PumpUntil(() => new[] { 30101, 30103, 30104, 30110 }.All(id => aI.GetCachedDocumentFile(id) != null)));

			Click(ProgramHost.Get<NSView>(menu, "BtnShortReport"));
			string path;
			int images;
			var modal = ShownDocument(out path);
			// PdfText removes spaces, which is why the expected strings run their words together.
			var text = PdfText(path, out images);
			Assert.Contains("ReportforSmithJoinery", text);
			Assert.Contains("Netprofit£120,000", text);
			Press(Header(modal), ButtonTypeEnum.Back);

			// The goodwill report's table leaves blank rows between its figures.
			Press(Header(menu), ButtonTypeEnum.Options);
			var options = Wait<ITPModifyOptionsMode>(itp);
			ProgramHost.Get<NSTableView>(options, "TableViewMenu").SelectRow(options.MenuItems.Select(m => m.Item1).ToList().IndexOf("Goodwill Report"), false);
			// Row 1 of the goodwill report's detail table holds a visible button, and pressing it
			// shows the report. The report's text must start with the heading and the entered
			// goodwill, and must go on to the capital gains tax part.
			Descendants(ProgramHost.Get<NSTableView>(options, "TableViewDetail").GetView(0, 1, true)).OfType<BNSButton>().First(b => !b.Hidden).MouseDown(new NSEvent(NSEventType.LeftMouseDown, PointF.Empty));
			modal = ShownDocument(out path);
			Assert.Matches("^GoodwillforSmithJoineryUsingavalueforGoodwillof£100,000.*CapitalGainsTax", PdfText(path, out images));
			Press(Header(modal), ButtonTypeEnum.Back);
			Press(Header(options), ButtonTypeEnum.Forward);
			menu = Wait<IllustrationMenuModeViewController>(itp);

			Click(ProgramHost.Get<NSView>(menu, "PanelViewProposal"));
			var proposal = Wait<ProposalModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => proposal.Title.StartsWith("Proposal")));
			// The generate button shows the unsigned proposal; its file is deleted because only
			// the signed one is checked.
			Click(ProgramHost.Get<NSView>(proposal, "BtnGenerate"));
			modal = ShownDocument(out path);
			File.Delete(path);
			// The document's first right header button opens the signing popup. Filling in its
			// bank fields and pressing the popup's own first right header button produces the
			// signed document.
			Click(ProgramHost.Get<CAButton[]>(Header(modal), "_rightHeaderButtons")[0]);
			var popup = Descendants(NSApplication.SharedApplication.KeyWindow.ContentView).OfType<DocumentProposalSignPopupView>().Single();
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldNameOfHolder"), "Jane Smith");
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldBankBuidingSocietyName"), "Northern Bank");
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldBranchSortCode"), "12-34-56");
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldBankBuidingSocietyAccountNumber"), "1234.5678");
			Click(ProgramHost.Get<CAButton[]>(Header(popup), "_rightHeaderButtons")[0]);
			modal = ShownDocument(out path);
			text = PdfText(path, out images);
			var hmrc = ProgramHost.Get<HMRCYear>(ProgramHost.Get<object>(itp, "_itpIllustrationPage"), "HMRC");
			// The expected goodwill saving is worked out with the illustration's own calculator,
			// tax year and partners, selling the 100,000 of goodwill to a new limited company.
			var saving = ProgramHost.Get<ITaxCalculator>(itp, "TaxCalculator").GoodwillSavings(project.Partners, IllustrationOptions.PlanningOptionsOnGoodwill.SellGoodwillToNewLimitedCompany, false, false, 100000, hmrc);
			Assert.Contains("ReportforSmithJoinery", text);
			Assert.Contains("Goodwillsaving£" + saving.ToString("#,##0.00"), text);
			// The sort code and account number come back without their dash and dot, and the
			// signed document draws exactly one image.
			Assert.Contains("PayfromJaneSmithsortcode123456account12345678", text);
			Assert.Equal(1, images);

			Press(Header(modal), ButtonTypeEnum.Back);
			Press(Header(proposal), ButtonTypeEnum.Back);
			menu = Wait<IllustrationMenuModeViewController>(itp);
			var panel = ProgramHost.Get<NSView>(menu, "AcceptedPanelView");
			var accepted = ProgramHost.Get<NSTextField>(menu, "LBIllustrationAcceptStt");
			var date = DateTime.Now.ToString("dd MMMM yyyy");
			// Once the proposal is signed, the accepted panel must give today's date in the dd
			// MMMM yyyy form, whether the date prompt is committed or backed out of.
			Assert.Equal(date, ProgramHost.AnswerAcceptedDate(panel, accepted, "Commit"));
			Assert.Equal(date, ProgramHost.AnswerAcceptedDate(panel, accepted, "Back"));
		}

		/// <summary>
		/// The first row's shares add up to 90, and the second row asks for 130,000 out of a
		/// 120,000 profit. The third row passes both checks and reaches the results.
		/// </summary>
		[Theory]
		[InlineData(60, 30, 0, "Partners percentages must add up to 100%!")]
		[InlineData(60, 40, 130000, "In the long-term you can't draw out more that your profits")]
		[InlineData(60, 40, 50000, null)]
		public void DataEntryChecksTheSharesAndTheRequiredIncomeBeforeLeaving(int first, int second, int requiredIncome, string message)
		{
			var itp = EnterFigures(first, second, requiredIncome);
			// Console output is captured so that the warning text can be searched. It is put back
			// in the finally block, even when the press throws.
			var output = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(output);
			Console.SetIn(new StringReader("2\n"));
			try
			{
				Press(Header(Wait<DataEntryModeViewController>(itp)), null, "Results");
				// The short limit lets rejected rows give up quickly; whether the press succeeded
				// is judged afterwards from the root controller.
				ProgramHost.PumpUntil(() => Root(itp) is ResultsModeViewController, 2);
			}
			finally
			{
				Console.SetOut(stdout);
			}
			Assert.Equal(message == null, Root(itp) is ResultsModeViewController);
			if (message != null)
			{
				Assert.Contains(message, output.ToString());
			}
		}

		[Fact]
		public void DeletingTheSelectedFirstPartnerLeavesTheOtherPartnersFigures()
		{
			// The first partner gets 30,000 and the second 25,000. Once the selected first partner
			// is deleted, the partner left must keep its 25,000.
			var entry = Wait<DataEntryModeViewController>(EnterFigures(60, 40, 30000, null, null, 25000));
			ProgramHost.Get<NSTableView>(entry, "TablePartners").SelectRow(0, false);
			entry.DeletePartner(0);
			// This condition never holds, so PumpUntil keeps the main loop running for the whole
			// limit and queued work can finish.
			ProgramHost.PumpUntil(() => false, 1);
			Assert.Equal(25000, ProgramHost.Get<Project>(entry, "_project").Partners.Single().RequiredIncome.Value);
		}

		[Fact]
		public void ARequiredIncomeTypedInTheSummaryIsTakenAsTyped()
		{
			var itp = EnterFigures(60, 40, 30000, null, null, 20000);
			Press(Header(Wait<DataEntryModeViewController>(itp)), null, "Summary");
			var summary = Wait<SummaryModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(summary, "_summary") != null));
			var stepper = ProgramHost.Get<CAStepper>(summary, "StepperRequireIncome");
			// Typing 0 and then 40,000, ending the edit each time, must leave exactly the typed
			// 40,000 in the summary input.
			foreach (var typed in new[] { "0", "40000" })
			{
				stepper.TextFieldValue.StringValue = typed;
				stepper.TextFieldValue.TextDidEndEditing(null);
				ProgramHost.PumpUntil(() => false, 1);
			}
			Assert.Equal(40000, ProgramHost.Get<SummaryInput>(summary, "_input").RequiredIncome);
		}

		[Theory]
		[InlineData("2015-16")]
		[InlineData("2016-17")]
		public void ALossLeavesNoCashAndSalariesDividendsAndGainsBearAllTheirTax(string year)
		{
			ITaxCalculator calculator;
			var hmrc = Year(year, out calculator);
			var sole = new ClientPage { TradingEntity = "Sole Trader" };
			// 50,000 turnover less 40,000 cost of sales and 20,000 overheads makes the 10,000
			// loss, so the default route must leave nothing or less in pocket.
			var loss = new InternalProject { Turn = 50000, COS = 40000, Ohds = 20000, NetProfit = -10000, Partners = new[] { new InternalPartner { ProfitPer = 100 } } };
			Assert.True(ProgramHost.Get<int>(calculator.CalculateDefaultRoute(loss, sole, hmrc), "NetInPocket") <= 0);

			var project = Project(72000, 100);
			var basis = calculator.CalculateDefaultRoute(project, sole, hmrc);
			Assert.True(calculator.CalculateSalaryRoute(project, basis, hmrc, 50).ClassIERS.Value > 0);
			var dividend = calculator.CalculateDividendRoute(project, basis, hmrc, 50);
			// Net in pocket on the dividend route is remuneration plus dividends, both taken as
			// positive, less income tax and employee class 1; it must match within 2.
			var pocket = Math.Abs(dividend.DirectorsRemuneration.Value) + Math.Abs(dividend.Dividends.Value) - dividend.IncomeTax.Value - dividend.ClassIEES.Value;
			Assert.InRange(ProgramHost.Get<int>(dividend, "NetInPocket"), pocket - 2, pocket + 2);

			// Dividing each gains tax by its rate gives back the gain taxed at that rate, and the
			// two parts must add up to 20,000 to three decimal places.
			var gain = calculator.CapitalGainsTax(false, 20000, 20000, hmrc) / hmrc.CGTRate + calculator.HigherCapitalGains(false, 20000, 20000, hmrc) / hmrc.HighCGT;
			Assert.Equal(20000, gain, 3);
		}

		[Theory]
		[InlineData("2014-15")]
		[InlineData("2015-16")]
		[InlineData("2016-17")]
		public void APartnershipPaysWhatItsPartnersWouldAsSoleTradersAndEachRouteAddsUpItsTaxes(string year)
		{
			ITaxCalculator calculator;
			var hmrc = Year(year, out calculator);
			var client = new ClientPage { TradingEntity = "Partnership" };
			// 60% and 40% of 120,000 are 72,000 and 48,000. So the partnership's tax must equal
			// the taxes of the two single-partner projects together, within 1.
			var partnership = calculator.CalculateDefaultRoute(Project(120000, 60, 40), client, hmrc);
			var first = calculator.CalculateDefaultRoute(Project(72000, 100), client, hmrc);
			var second = calculator.CalculateDefaultRoute(Project(48000, 100), client, hmrc);
			Assert.InRange(partnership.TotalTax.Value, first.TotalTax.Value + second.TotalTax.Value - 1, first.TotalTax.Value + second.TotalTax.Value + 1);
			// The default route's total is income tax plus class 2 plus class 4.
			Assert.Equal(first.IncomeTax.Value + first.ClassII.Value + first.ClassIV.Value, first.TotalTax.Value, 1.0);
			Assert.True(first.TotalTax.Value > second.TotalTax.Value);
			foreach (var project in new[] { Project(72000, 100), Project(120000, 60, 40) })
			{
				var basis = calculator.CalculateDefaultRoute(project, client, hmrc);
				var salary = calculator.CalculateSalaryRoute(project, basis, hmrc, 50);
				var dividend = calculator.CalculateDividendRoute(project, basis, hmrc, 50);
				foreach (var route in new[] { salary, dividend })
				{
					// Each company route's total is corporation tax plus income tax plus both
					// class 1 parts.
					Assert.Equal(route.CorporationTax.Value + route.IncomeTax.Value + route.ClassIEES.Value + route.ClassIERS.Value, route.TotalTax.Value, 1.0);
				}
				Assert.True(salary.IncomeTax.Value > 0 && dividend.CorporationTax.Value > 0);
			}
		}

		[Theory]
		[InlineData("2015-16")]
		[InlineData("2016-17")]
		public void GoodwillSavesTaxOnlyWhenThereIsGoodwillAndReliefLowersItsGainsTax(string year)
		{
			ITaxCalculator calculator;
			var hmrc = Year(year, out calculator);
			var partners = Project(120000, 60, 40).Partners;
			// No goodwill saves nothing, while 100,000 of goodwill must save something; passing
			// true as CGTGoodwill's second argument must lower the gains tax.
			Assert.Equal(0, calculator.GoodwillSavings(partners, IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning, false, true, 0, hmrc));
			Assert.True(calculator.GoodwillSavings(partners, IllustrationOptions.PlanningOptionsOnGoodwill.AdvancedPlanning, false, true, 100000, hmrc) > 0);
			Assert.True(calculator.CGTGoodwill(partners, true, 100000, hmrc) < calculator.CGTGoodwill(partners, false, 100000, hmrc));
		}

		/// <summary>
		/// The rows work out like this. 10% of 10,000 is 1,000, above the 500 minimum. 10% of 1,000
		/// is 100, so the 500 minimum applies. 10% of 12,355 is 1,235.5, which rounds to the ten
		/// 1,240. The last row differs from the first only by the flag and expects 500 more.
		/// </summary>
		[Theory]
		[InlineData(10000, 500, 10, false, 1000)]
		[InlineData(1000, 500, 10, false, 500)]
		[InlineData(12355, 0, 10, false, 1240)]
		[InlineData(10000, 500, 10, true, 1500)]
		public void AServiceLevelIsAShareOfTheSavingRoundedToTensWithAMinimum(float saved, double minimum, double percentage, bool solicitor, float expected)
		{
			// ServiceLevel is built through its single non-public nine-parameter constructor.
			var level = (ServiceLevel)typeof(ServiceLevel).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single(c => c.GetParameters().Length == 9)
				.Invoke(new object[] { "4 star", true, saved, minimum, percentage, solicitor, 500.0, 2.0, null });
			Assert.Equal(expected, level.Price);
		}

		/// <summary>
		/// Returns the named tax year from the seeded hmrc.pag under ProgramHost.Folder. Through
		/// out it also returns the calculator that the global lookup table pairs with that year;
		/// the year must appear exactly once in each.
		/// </summary>
		static HMRCYear Year(string year, out ITaxCalculator calculator)
		{
			calculator = new ITPGlobalInfoPage().LookupTable.Single(t => t.Year == year).TaxCalculator;
			var page = Page.Deserialise<HMRCPage>(File.ReadAllBytes(Path.Combine(ProgramHost.Folder, "seed", "1", "hmrc.pag")));
			return page.HMRCYears.Single(y => y.Year == year);
		}

		/// <summary>
		/// Turnover less 50,000 cost of sales and 30,000 overheads equals the net profit, so 72,000
		/// gives a turnover of 152,000. Each share becomes a partner whose required income is
		/// netProfit × share / 200, half of its profit: 120,000 at 60 gives 36,000.
		/// </summary>
		static InternalProject Project(int netProfit, params int[] shares)
		{
			return new InternalProject
			{
				Turn = netProfit + 80000, COS = 50000, Ohds = 30000, NetProfit = netProfit,
				Partners = shares.Select(s => new InternalPartner { ProfitPer = s, RIncome = netProfit * s / 200, Spshares = true }).ToArray()
			};
		}

		static int DividendRouteCorporationTax(IApplication itp)
		{
			var results = Wait<ResultsModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(results, "_results") != null));
			// Button 3 shows the dividend route, whose corporation tax label is returned as a
			// number.
			Click(ProgramHost.Get<NSView>(results, "BtnRight3"));
			return Number(Label(results, "LbValCorporationTax"));
		}

		/// <summary>
		/// The document overlay of the key window, once it shows a file that exists.
		/// </summary>
		static DocumentModalView ShownDocument(out string path)
		{
			DocumentModalView modal = null;
			string url = null;
			// Pumps for up to 60 until the key window holds exactly one document overlay whose web
			// view points at an existing file. SingleOrDefault throws if two overlays are shown.
			Assert.True(ProgramHost.PumpUntil(() => (modal = Descendants(NSApplication.SharedApplication.KeyWindow.ContentView).OfType<DocumentModalView>().SingleOrDefault()) != null
				&& File.Exists(url = ProgramHost.Get<WebView>(modal, "WebView").MainFrameUrl), 60));
			path = url;
			return modal;
		}

		/// <summary>
		/// The text the PDF's pages draw, without spaces, and how many images they draw.
		/// </summary>
		static string PdfText(string path, out int images)
		{
			images = ProgramHost.PdfImageCount(path);
			return ProgramHost.PdfText(path).Replace(" ", "");
		}

		static App.ITP.Common.Application EnterFigures(int firstShare, int secondShare, int requiredIncome, Action<AppFw> beforeStart = null,
			int[] figures = null, int secondRequiredIncome = 0)
		{
			AppFw af;
			// beforeStart is passed through and runs before the application is activated.
			var itp = OpenNewIllustration("Partnership", out af, beforeStart);
			Click(ProgramHost.Get<NSView>(Wait<IllustrationMenuModeViewController>(itp), "Cell1"));
			var entry = Wait<DataEntryModeViewController>(itp);
			// Typing is held back until the data entry controller has its update provider.
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(entry, "_updateProvider") != null));
			figures = figures ?? new[] { 200000, 50000, 30000 };
			Type(Text(entry, "TfTurnover"), figures[0].ToString());
			Type(Text(entry, "TfCostOfSales"), figures[1].ToString());
			Type(Text(entry, "TfOverhead"), figures[2].ToString());
			// Adding a partner must give two rows. The first partner's share and income are typed
			// before row 1 is selected, so those values go to the first partner.
			Click(ProgramHost.Get<NSView>(entry, "BtnAddPartner"));
			var partners = ProgramHost.Get<NSTableView>(entry, "TablePartners");
			Assert.Equal(2, partners.RowCount);
			Type(Text(entry, "LbValInfoProfit"), firstShare.ToString());
			Type(Text(entry, "LbValInfoRequiredIncome"), requiredIncome.ToString());
			partners.SelectRow(1, false);
			Type(Text(entry, "LbValInfoProfit"), secondShare.ToString());
			// A second required income is typed only when it is positive; otherwise the second
			// partner keeps whatever it had.
			if (secondRequiredIncome > 0)
			{
				Type(Text(entry, "LbValInfoRequiredIncome"), secondRequiredIncome.ToString());
			}
			return itp;
		}

		static App.ITP.OSX.QuoteSelectionModeViewController QuoteList(IApplication itp, int count)
		{
			var quotes = Wait<App.ITP.OSX.QuoteSelectionModeViewController>(itp);
			// Waits until the view models exist and number exactly count.
			Assert.True(ProgramHost.PumpUntil(() => ViewModels(quotes) != null && ViewModels(quotes).Cast<object>().Count() == count));
			return quotes;
		}

		static IEnumerable ViewModels(object quotes)
		{
			return ProgramHost.Get<IEnumerable>(quotes, "_viewModels");
		}

		static void Tick(object quotes)
		{
			var row = ViewModels(quotes).Cast<object>().First();
			// The first view model is ticked through reflection on its IsTicked property.
			row.GetType().GetProperty("IsTicked").SetValue(row, true);
		}

		static int Number(string text)
		{
			// Keeps only the digits and makes the value negative when the text has a parenthesis:
			// "£120,000" gives 120000, "(1,234)" gives -1234, and text with no digits gives 0.
			var digits = new string(text.Where(char.IsDigit).ToArray());
			var value = digits.Length == 0 ? 0 : int.Parse(digits);
			return text.Contains("(") ? -value : value;
		}

		static IEnumerable<NSView> Descendants(NSView view)
		{
			// Depth first, each view before its subviews; a null view gives an empty sequence.
			return view == null ? new NSView[0] : new[] { view }.Concat(view.Subviews.SelectMany(Descendants));
		}

		static App.ITP.Common.Application OpenNewIllustration(string tradingEntity, out AppFw af, Action<AppFw> beforeStart = null)
		{
			// Each call starts its own logged-in platform, and the hook sees the platform's AppFw
			// before the application is activated.
			var platform = ProgramHost.StartLoggedIn();
			af = ProgramHost.Get<AppFw>(platform, "_aF");
			if (beforeStart != null)
			{
				beforeStart(af);
			}
			var itp = (App.ITP.Common.Application)af.Applications.Single(a => a.AppId == ItpId);
			af.ActivateApplication(itp);
			var clients = Wait<App.ITP.OSX.ClientSelectionModeViewController>(itp);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(clients, "_itemFactory") != null));
			Press(Header(clients), ButtonTypeEnum.Add);
			var edit = ProgramHost.Get<AddEditClientViewController>(clients, "_editViewController");
			var fields = ProgramHost.Get<ViewModelField[]>(edit, "_fields");
			// A name of its own, so that clients other tests synced to the service do not show in the filtered list.
			var name = "Pat Smith " + Guid.NewGuid().ToString("N").Substring(0, 8);
			Set(fields, "Contact Name", name);
			Set(fields, "Business Name", "Smith Joinery");
			Set(fields, "Postcode", "EX1 1AA");
			Set(fields, "Trading Entity", tradingEntity);
			// The nullable cast makes the value fit the field's DateTime property when Set falls
			// back to it.
			Set(fields, "Year End", (DateTime?)DateTime.Today);
			Click(ProgramHost.Get<NSView>(edit, "ButtonCommit"));
			var table = ProgramHost.Get<CATableView>(clients, "TableView");
			var filter = ProgramHost.Get<NSTextField>(clients, "TextFieldFilterText");
			filter.StringValue = name;
			// Setting StringValue alone does not filter, so the change notification is raised by
			// hand; exactly one row must match the unique name.
			filter.TextDidChange(null);
			Assert.True(ProgramHost.PumpUntil(() => table.RowCount == 1));
			ClickRow(table, 0);
			var quotes = Wait<App.ITP.OSX.QuoteSelectionModeViewController>(itp);
			// The Add button is pressed only after the quote list has its item function; it opens
			// the illustration menu.
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(quotes, "_itemFunc") != null));
			Press(Header(quotes), ButtonTypeEnum.Add);
			Wait<IllustrationMenuModeViewController>(itp);
			return itp;
		}

		static T Wait<T>(IApplication itp) where T : class
		{
			// On failure, the message names the root controller that was shown instead.
			Assert.True(ProgramHost.PumpUntil(() => Root(itp) is T), "no " + typeof(T).Name + " but " + Root(itp));
			return (T)(object)Root(itp);
		}

		static string Label(object owner, string name)
		{
			return ProgramHost.Get<NSTextField>(owner, name).StringValue;
		}

		static NSTextField Text(object owner, string name)
		{
			return ProgramHost.Get<TextFieldWithHint>(owner, name).GetTextField();
		}

		static void Type(NSTextField field, string text)
		{
			field.StringValue = text;
			// The change notification makes the controls' edit handlers run as they would after
			// real typing.
			field.TextDidChange(NSNotification.FromName("NSControlTextDidChangeNotification", field));
		}

		static void Set(ViewModelField[] fields, string title, object value)
		{
			var field = fields.Single(f => f.Title == title);
			(field.GetType().GetProperty("Value") ?? field.GetType().GetProperty("DateTime")).SetValue(field, value);
		}

		static HeaderButtonsView Header(object owner)
		{
			return ProgramHost.Get<HeaderButtonsView>(owner, "HeaderView");
		}

		static void Press(HeaderButtonsView header, ButtonTypeEnum? type, string tooltip = null)
		{
			// With a type, buttons match on the resource key that a fresh view model of that type
			// gets; otherwise they match on the tooltip. Left buttons are searched before right
			// ones, and the press fails the test if neither side has a match.
			Func<HeaderButtonViewModel, bool> match = m => type.HasValue ? m.ResourceKey == new HeaderButtonViewModel(type.Value, null).ResourceKey : m.Tooltip == tooltip;
			var i = Array.FindIndex(header.LeftHeaderButtonViewModels ?? new HeaderButtonViewModel[0], m => match(m));
			if (i >= 0)
			{
				Click(header.LeftButtonAtIndex(i));
				return;
			}
			i = Array.FindIndex(header.RightHeaderButtonViewModels ?? new HeaderButtonViewModel[0], m => match(m));
			Assert.True(i >= 0, "no header button " + (type.HasValue ? type.ToString() : tooltip));
			Click(header.RightButtonAtIndex(i));
		}

		static void Click(NSView view)
		{
			// Views with no size get 20 by 20, so that their centre falls inside them; the centre
			// is converted to window coordinates for the events.
			if (view.Bounds.Width <= 0 || view.Bounds.Height <= 0)
			{
				view.Frame = new RectangleF(view.Frame.Location, new SizeF(20, 20));
			}
			var point = view.ConvertPointToView(new PointF(view.Bounds.Width / 2, view.Bounds.Height / 2), null);
			view.MouseDown(new NSEvent(NSEventType.LeftMouseDown, point));
			// A CACocoaButton gets only the mouse down; every other view also gets the mouse up.
			if (!(view is CACocoaButton))
			{
				view.MouseUp(new NSEvent(NSEventType.LeftMouseUp, point));
			}
		}

		static void ClickRow(NSTableView table, int row)
		{
			var rect = table.RectForRow(row);
			// Presses at x 0 in the vertical middle of the row; no mouse up is sent.
			table.MouseDown(new NSEvent(NSEventType.LeftMouseDown, table.ConvertPointToView(new PointF(0, rect.Y + rect.Height / 2), null)));
		}

		static CANibViewController Root(IApplication itp)
		{
			var w = ProgramHost.Get<ITPMainWindowController>(itp.UI, "_mainWindowController");
			// Null when the UI has no main window controller yet, which lets Wait keep pumping.
			return w == null ? null : w.RootViewController;
		}
	}
}
