using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using AF.Common;
using App.RP.Common.Externals;
using App.RP.Common.Pages;
using App.RP.OSX;
using Lib.Common.Pages;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.WebKit;
using Xunit;
using ClientList = App.RP.OSX.ClientSelectionModeViewController;
using IllustrationList = App.RP.OSX.QuoteSelectionModeViewController;

namespace EnterpriseApps.Tests
{
	public class RpTests
	{
		static readonly Guid RpId = new Guid("499EC31B-0C10-4B71-99BD-75A4ED589936");
		static readonly Assembly RpCommon = typeof(IllustrationPage).Assembly;

		#region The program, as the user drives it

		/// <summary>
		/// Logs in, uploads a template for the proposal and its Direct Debit and Standing Order forms
		/// (the ids the division options name), then opens RP as the dashboard would.
		/// </summary>
		static CANibWindowController StartRp()
		{
			var platform = ProgramHost.StartLoggedIn();
			var aF = ProgramHost.Get<AppFw>(platform, "_aF");
			var template = ProgramHost.Template("Proposal for <BusinessName>", "Account <BankAccountName> <accnumber> <sortco>",
				"Pay to <accountantbanksortcode> <accountantbankaccountnumber>", "<signature>");
			foreach (var id in new[] { 25324, 21505, 25361, 25364 })
			{
				Assert.NotNull(aF.UploadTemplateDocument(id, template));
			}
			var rp = aF.Applications.Single(a => a.AppId == RpId);
			aF.ActivateApplication(rp);
			CANibWindowController window = null;
			Assert.True(ProgramHost.PumpUntil(() => (window = ProgramHost.Get<CANibWindowController>(rp.UI, "_mainWindowController")) != null
				&& window.RootViewController is ClientList, 60));
			return window;
		}

		/// <summary>
		/// Adds a limited company client, opens it, starts a new illustration and types the
		/// company's figures with two directors on the data entry screen.
		/// </summary>
		static ModifyEntryDataModeViewController NewIllustration(CANibWindowController window, string profit = "300000", string distribute = "200000", string secondShare = "50")
		{
			var clients = Screen<ClientList>(window);
			Header(clients, "Add");
			AddEditClientViewController editor = null;
			Assert.True(ProgramHost.PumpUntil(() => (editor = ProgramHost.Get<AddEditClientViewController>(clients, "_editViewController")) != null));
			var fields = ProgramHost.Get<ViewModelField[]>(editor, "_fields");
			// A name of its own, so that clients other tests synced to the service do not show in the filtered list.
			var name = "Ann Owner " + Guid.NewGuid().ToString("N").Substring(0, 8);
			((EntryField)fields.First(f => f.Title == "Contact Name")).Value = name;
			((EntryField)fields.First(f => f.Title == "Postcode")).Value = "EX1 1AA";
			((ComboboxField)fields.First(f => f.Title == "Trading Entity")).Value = "Limited Company";
			Click(ProgramHost.Get<CAButton>(editor, "ButtonCommit"));
			var filter = ProgramHost.Get<NSTextField>(clients, "TextFieldFilterText");
			filter.StringValue = name;
			filter.TextDidChange(null);
			var table = ProgramHost.Get<CATableView>(clients, "TableView");
			Assert.True(ProgramHost.PumpUntil(() => table.RowCount == 1));
			var row = table.RectForRow(0);
			Click(table, new PointF(row.X + 5, row.Y + row.Height / 2));
			Header(Screen<IllustrationList>(window), "Add");
			Click(ProgramHost.Get<MenuCellView>(Screen<ShowIllustrationModeViewController>(window), "Cell1"));
			var entry = Screen<ModifyEntryDataModeViewController>(window);
			Type(entry, "TextFieldProfitChargeable", profit);
			Type(entry, "TextFieldAmountToDistribute", distribute);
			Type(entry, "TextFieldBalanceOnDirectorLoanAccount", "100000");
			Type(entry, "TextFieldPercentageShare", "50");
			Click(ProgramHost.Get<NSView>(entry, "BtnAddDirector"));
			var directors = ProgramHost.Get<NSTableView>(entry, "TableViewDirectors");
			Assert.True(ProgramHost.PumpUntil(() => directors.RowCount == 2 && Text(entry, "TextFieldNumberOwnerManager") == "2"));
			directors.SelectRow(1, false);
			Type(entry, "TextFieldPercentageShare", secondShare);
			ProgramHost.PumpUntil(() => false, 0.2);
			return entry;
		}

		static T Screen<T>(CANibWindowController window) where T : class
		{
			T screen = null;
			Assert.True(ProgramHost.PumpUntil(() => (screen = window.RootViewController as T) != null), typeof(T).Name + " not shown");
			ProgramHost.PumpUntil(() => false, 0.2);
			return screen;
		}

		/// <summary>
		/// The document window over the screen, once it has its file.
		/// </summary>
		static DocumentModalView ShownDocument(CANibWindowController window, double seconds = 30)
		{
			DocumentModalView modal = null;
			Assert.True(ProgramHost.PumpUntil(() => (modal = window.Window.ContentView.Subviews.OfType<DocumentModalView>().FirstOrDefault()) != null
				&& ProgramHost.Get<string>(modal, "_filePath") != null, seconds));
			return modal;
		}

		static void Click(NSView view, PointF? at = null)
		{
			var point = view.ConvertPointToView(at ?? new PointF(view.Bounds.Width / 2, view.Bounds.Height / 2), null);
			view.MouseDown(new NSEvent(NSEventType.LeftMouseDown, point));
			view.MouseUp(new NSEvent(NSEventType.LeftMouseUp, point));
		}

		static void Header(object screen, string tooltip)
		{
			var header = ProgramHost.Get<HeaderButtonsView>(screen, screen is RPModifyOptionsMode ? "HeaderButtonsView" : "HeaderView");
			var buttons = (header.LeftHeaderButtonViewModels ?? new HeaderButtonViewModel[0]).Concat(header.RightHeaderButtonViewModels ?? new HeaderButtonViewModel[0]);
			buttons.Single(b => b.Tooltip == tooltip).PerformAction();
		}

		static void Type(object screen, string field, string text)
		{
			var textField = ProgramHost.Get<NSTextField>(screen, field);
			textField.StringValue = text;
			textField.TextDidChange(NSNotification.FromName("NSControlTextDidChangeNotification", textField));
			textField.TextDidEndEditing(NSNotification.FromName("NSControlTextDidEndEditingNotification", textField));
		}

		static string Text(object screen, string field)
		{
			return ProgramHost.Get<NSTextField>(screen, field).StringValue;
		}

		static double Amount(object screen, string field)
		{
			double value;
			return double.TryParse(new string(Text(screen, field).Where(c => char.IsDigit(c) || c == '-' || c == '.').ToArray()), out value) ? value : 0;
		}

		static string AllText(NSView view)
		{
			return (view is NSTextField ? ((NSTextField)view).StringValue + "|" : "") + string.Concat(view.Subviews.Select(AllText));
		}

		/// <summary>
		/// Picks the page in the options' left-hand menu and presses the button of its row with the title.
		/// </summary>
		static BaseCellField PressOptionsRow(RPModifyOptionsMode options, string page, string title)
		{
			ProgramHost.Get<NSTableView>(options, "TableViewMenu").SelectRow(options.MenuItems.Select(m => m.Item1).ToList().IndexOf(page), false);
			var fields = ProgramHost.Get<CellFieldsTableViewSource>(options, "TbSourceDetails").Fields;
			var row = ProgramHost.Get<NSTableView>(options, "TableViewDetail").GetView(0, Array.FindIndex(fields, f => f.Title == title), true);
			ProgramHost.Descendants(row).OfType<BNSButton>().First(b => !b.Hidden).MouseDown(new NSEvent(NSEventType.LeftMouseDown, PointF.Empty));
			return fields.First(f => f.Title == title);
		}

		/// <summary>
		/// Runs the action with the program's standard output captured (the stand-in's alerts print there).
		/// </summary>
		static string Output(Action action)
		{
			var old = Console.Out;
			var writer = new StringWriter();
			Console.SetOut(writer);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(old);
			}
			return writer.ToString();
		}

		#endregion

		#region The modes

		[Fact]
		public void NewIllustrationWithTwoDirectorsShowsItsAvailableSolutions()
		{
			var window = StartRp();
			var entry = NewIllustration(window);
			ShowYourSolutionModeViewController solutions = null;
			var alerts = Output(() =>
			{
				Header(entry, "Your Solutions");
				solutions = Screen<ShowYourSolutionModeViewController>(window);
			});

			Assert.Contains("The Interest strategy has been removed", alerts);
			var shown = AllText((NSView)ProgramHost.Get<NSScrollView>(solutions, "ScrollViewBody").DocumentView);
			Assert.Contains("Bonus", shown);
			Assert.Contains("Dividend", shown);
			Assert.Contains("Alpha Index Trades", shown);
		}

		[Fact]
		public void CustomSolutionRecalculatesAndBestTaxAndBestNetReturnAMixNoWorseThanTheStart()
		{
			var window = StartRp();
			Header(NewIllustration(window), "Custom Solution");
			var custom = Screen<ShowCustomSolutionModeViewController>(window);
			Assert.Equal(200000, Amount(custom, "LabelBonusRoute"));
			var allBonusNet = Amount(custom, "LabelNetAmountRecieved");

			Type(custom, "TextFieldDividendRoute", "80000");
			Assert.True(ProgramHost.PumpUntil(() => Amount(custom, "LabelBonusRoute") == 120000));
			Assert.NotEqual(allBonusNet, Amount(custom, "LabelNetAmountRecieved"));

			ProgramHost.Get<NSTableView>(custom, "TableViewBestResult").SelectRow(1, false);
			foreach (var search in new[] { "ButtonBestTaxResult", "ButtonBestNetResult" })
			{
				var startSaving = Amount(custom, "LabelPotentialTaxSaving");
				var startNet = Amount(custom, "LabelNetAmountRecieved");
				var button = ProgramHost.Get<CAButton>(custom, search);
				Click(button);
				Assert.True(ProgramHost.PumpUntil(() => button.Tag == 1 && !button.Hidden && Text(custom, "LabelProgress").StartsWith("Checked all"), 60));
				ProgramHost.PumpUntil(() => false, 0.3);

				if (search == "ButtonBestTaxResult")
					Assert.True(Amount(custom, "LabelPotentialTaxSaving") >= startSaving);
				else
					Assert.True(Amount(custom, "LabelNetAmountRecieved") >= startNet);
				var routes = new[] { Amount(custom, "LabelBonusRoute"), Amount(custom, "TextFieldDividendRoute"), Amount(custom, "TextFieldInterestRoute"), Amount(custom, "TextFieldAlchemyDirect") };
				Assert.True(routes.Count(r => r > 0) >= 2, search + " gave no mix");
				Assert.Equal(200000, routes.Sum());
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PricesFollowAndTheProposalComesBackFilledWithTheBankDetails(bool standingOrder)
		{
			var window = StartRp();
			Header(NewIllustration(window), "Your Solutions");
			Header(Screen<ShowYourSolutionModeViewController>(window), "Pricing");
			var prices = Screen<ShowPricesModeViewController>(window);
			Assert.Contains("Advanced", Text(prices, "op1Title"));
			Assert.NotEqual("-", Text(prices, "LblAdvancedInvestion"));
			Click(ProgramHost.Get<NSView>(prices, "SwitchAdvanced"));
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<CASwitchView>(prices, "SwitchAdvanced").On));

			Header(prices, "Back");
			if (standingOrder)
			{
				Header(Screen<ShowIllustrationModeViewController>(window), "Options");
				var options = Screen<RPModifyOptionsMode>(window);
				ProgramHost.Get<NSTableView>(options, "TableViewMenu").SelectRow(options.MenuItems.Select(m => m.Item1).ToList().IndexOf("Payment Type"), false);
				Click(ProgramHost.Descendants(ProgramHost.Get<NSTableView>(options, "TableViewDetail").GetView(0, 0, true)).OfType<CASwitchView>().Single());
				Header(options, "Back");
			}
			Click(ProgramHost.Get<NSView>(Screen<ShowIllustrationModeViewController>(window), "ProposalPanelView"));
			var proposal = Screen<ShowProposalModeViewController>(window);
			Click(ProgramHost.Get<NSView>(proposal, "BtnGenerate"));
			var modal = ShownDocument(window, 60);
			Header(modal, "Sign");
			DocumentProposalSignPopupView sign = null;
			Assert.True(ProgramHost.PumpUntil(() => (sign = window.Window.ContentView.Subviews.OfType<DocumentProposalSignPopupView>().FirstOrDefault()) != null));
			Type(sign, "TextFieldNameOfHolder", "Owner Ltd");
			Type(sign, "TextFieldBankBuidingSocietyAccountNumber", "12345678");
			Type(sign, "TextFieldBranchSortCode", "11-22-33");
			Header(sign, "Commit");

			var pdf = "";
			Assert.True(ProgramHost.PumpUntil(() =>
			{
				try { return (pdf = string.Concat(ProgramHost.PdfContents(ProgramHost.Get<string>(modal, "_filePath")))).Contains("12345678"); }
				catch (IOException) { return false; }
			}, 60));
			Assert.Contains("(Ann) Tj", pdf);
			Assert.Contains("(112233) Tj", pdf);
			Assert.DoesNotContain("<accnumber>)", pdf.Substring(pdf.IndexOf("12345678") - 200));
			Assert.Matches(@"/\w+\s+Do\b", pdf.Substring(pdf.IndexOf("12345678")));
			// The Standing Order form pays to the company's own bank details, as the service seeds them.
			Assert.Equal(standingOrder, pdf.Contains("(40-50-60) Tj") && pdf.Contains("(87654321) Tj"));

			Header(modal, "Back");
			Header(Screen<ShowProposalModeViewController>(window), "Back");
			var menu = Screen<ShowIllustrationModeViewController>(window);
			var panel = ProgramHost.Get<NSView>(menu, "AcceptedPanelView");
			var accepted = ProgramHost.Get<NSTextField>(menu, "AcceptedDescriptionTextField");
			var date = DateTime.Now.ToString("dd MMMM yyyy");
			Assert.Equal(date, ProgramHost.AnswerAcceptedDate(panel, accepted, "Commit"));
			Assert.Equal(date, ProgramHost.AnswerAcceptedDate(panel, accepted, "Back"));
		}

		[Fact]
		public void ATemplateLinkedInTheOptionsComesBackFilledInTheDetailedWorkings()
		{
			var window = StartRp();
			Header(NewIllustration(window), "Back");
			Header(Screen<ShowIllustrationModeViewController>(window), "Options");
			var options = Screen<RPModifyOptionsMode>(window);
			var aI = ProgramHost.Get<IApplicationInterface>(ProgramHost.Get<object>(options, "_controller"), "AI");
			var template = ProgramHost.Template("Workings for <BusinessName> <Formulas13E6> <FormulasC11>", "<TableSummary>");
			var id = aI.UploadTemplateDocument(0, template).DocumentId;
			foreach (var part in new[] { "First", "Second", "Third" })
			{
				var cell = (EditDocumentTemplateCellField)PressOptionsRow(options, "Edit Templates", "Working - Bonus " + part + " Template");
				WebView picker = null;
				Assert.True(ProgramHost.PumpUntil(() => (picker = ProgramHost.Descendants(window.Window.ContentView).OfType<WebView>().FirstOrDefault()) != null));
				picker.ClickLink(new Uri(picker.MainFrameUrl).GetLeftPart(UriPartial.Authority) + "/document/link/" + id);
				Assert.True(ProgramHost.PumpUntil(() => cell.AssociatedDocumentID == id && picker.Window == null));
			}
			Header(options, "Back");
			Assert.True(ProgramHost.PumpUntil(() => aI.GetCachedDocumentFile(id) != null));
			Header(Screen<ShowIllustrationModeViewController>(window), "Options");
			options = Screen<RPModifyOptionsMode>(window);
			PressOptionsRow(options, "Detailed workings", "Bonus");
			var modal = ShownDocument(window, 60);

			// An opening page with the company's figures, a page per director with the bonus (half each), a closing page with the summary table (its first cell left unset).
			var words = ProgramHost.PdfText(ProgramHost.Get<string>(modal, "_filePath"));
			Assert.Matches(@"^Workings for Ann Owner [0-9a-f]{8} 300,000 <FormulasC11> <TableSummary> Workings for Ann Owner [0-9a-f]{8} <Formulas13E6> (\d{2,3},\d{3}) <TableSummary> Workings for Ann Owner [0-9a-f]{8} <Formulas13E6> \1 <TableSummary> Workings for Ann Owner [0-9a-f]{8} <Formulas13E6> <FormulasC11> Extra income tax .* Totals for all business owners [\d,]+ [\d,]+ [\d,]+$", words);
		}

		[Fact]
		public void OptionsShowTheSoftwareGuidanceAndHaveAWayBackFromTheIllustrationAndFromTheClientList()
		{
			var window = StartRp();
			Header(NewIllustration(window), "Back");
			Header(Screen<ShowIllustrationModeViewController>(window), "Options");
			var options = Screen<RPModifyOptionsMode>(window);
			// The guide the service seeds (30301), a PDF, shows as it is.
			var aI = ProgramHost.Get<IApplicationInterface>(ProgramHost.Get<object>(options, "_controller"), "AI");
			Assert.True(ProgramHost.PumpUntil(() => aI.GetCachedDocumentFile(30301) != null));
			PressOptionsRow(options, "Reports and Guidance", "Software Guidance");
			var modal = ShownDocument(window);
			Assert.StartsWith("RP software guidance Enter the company's figures", ProgramHost.PdfText(ProgramHost.Get<string>(modal, "_filePath")));
			Header(options, "Back");
			Header(Screen<ShowIllustrationModeViewController>(window), "Back");
			Header(Screen<IllustrationList>(window), "Back");
			Header(Screen<ClientList>(window), "Options");
			Header(Screen<RPModifyOptionsMode>(window), "Back");
			Screen<ClientList>(window);
		}

		[Theory]
		[InlineData("60", "300000", "200000", "The directors you have entered are currently sharing 110%")]
		[InlineData("50", "300000", "400000", "You can't distribute more than the profits.")]
		[InlineData("50", "30000", "20000", "Profits under £40,000.")]
		public void EntryDataChecksStopTheWayOn(string secondShare, string profit, string distribute, string warning)
		{
			var window = StartRp();
			var entry = NewIllustration(window, profit, distribute, secondShare);
			var alerts = Output(() =>
			{
				Header(entry, "Your Solutions");
				ProgramHost.PumpUntil(() => false, 0.5);
			});

			Assert.Contains(warning, alerts);
			Assert.Same(entry, window.RootViewController);
		}

		[Fact]
		public void AProfitUnder40000IsKeptAfterItsWarning()
		{
			var window = StartRp();
			var entry = NewIllustration(window, "30000", "20000");
			Output(() => Header(entry, "Your Solutions"));
			var alerts = Output(() =>
			{
				Header(entry, "Your Solutions");
				ProgramHost.PumpUntil(() => false, 0.5);
			});

			Assert.Contains("Profits under £40,000.", alerts);
			Assert.DoesNotContain("You can't distribute more than the profits.", alerts);
		}

		#endregion

		#region The rules, on the program's engines

		static object Engine(int taxYearIndex)
		{
			var factory = RpCommon.GetType("App.RP.Common.RemunerationCalculations.RemunerationFactory");
			return factory.GetMethod("SharedRemunerationCalculations", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { "RPEngine" + (taxYearIndex + 1) });
		}

		static T Call<T>(object engine, string method, params object[] args)
		{
			var contract = RpCommon.GetType("App.RP.Common.RemunerationCalculations." + (method == "SolutionFormulas" ? "ICustomSolutionStrategy" : "IRemunerationCalculations"));
			return (T)contract.GetMethods().First(m => m.Name == method).Invoke(engine, args);
		}

		/// <summary>
		/// A new illustration as the program makes one, from the seeded division options and the
		/// HMRC year at that index, for a company with two directors.
		/// </summary>
		static IllustrationPage Illustration(int taxYearIndex, double profit, double distribute, double loan)
		{
			var seed = Path.Combine(ProgramHost.Folder, "seed", "1");
			var settingsType = RpCommon.GetType("App.RP.Common.Pages.RPDivisionSettingsPage");
			var settings = typeof(Page).GetMethod("Deserialise").MakeGenericMethod(settingsType).Invoke(null, new object[] { File.ReadAllBytes(Path.Combine(seed, RpId.ToString(), "rpdivisionsettings.pag")) });
			var hmrc = Page.Deserialise<HMRCPage>(File.ReadAllBytes(Path.Combine(seed, "hmrc.pag")));
			var options = settingsType.GetProperty("QuoteOptions").GetValue(settings);
			var page = (IllustrationPage)Activator.CreateInstance(typeof(IllustrationPage), BindingFlags.Instance | BindingFlags.NonPublic, null,
				new object[] { "client", options, hmrc.HMRCYears[taxYearIndex], false }, null);
			page.DataEntry = new DataEntry
			{
				BusinessDesc = "Owner Ltd",
				ProfitChargeableToCorporateTax = profit,
				AmountToDistribute = distribute,
				BalanceOnDirectorsLoanAccount = loan,
				Directors = new[] { new Director { Name = "Ann", PercentageOfShares = 50 }, new Director { Name = "Bob", PercentageOfShares = 50 } }
			};
			return page;
		}

		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		public void EachEngineGivesFiveSolutionsAndRecalculatesTheCustomOne(int taxYearIndex)
		{
			var page = Illustration(taxYearIndex, 300000, 200000, 10000000);
			var engine = Engine(taxYearIndex);

			var solutions = Call<IList<Solution>>(engine, "YourSolutionsFormulas", page);
			Assert.Equal(5, solutions.Count);
			Assert.Equal(5, solutions.Select(s => s.Title).Distinct().Count());
			Assert.All(solutions.Skip(1), s => Assert.True(s.NetAmountRecieved > 0 && s.NetAmountRecieved <= 200000, s.Title));
			Assert.Equal(0, solutions[0].PotentialTaxSaving);

			var strategy = Call<object>(engine, "GetCustomSolutionStrategy");
			var allBonus = Call<Solution>(strategy, "SolutionFormulas", page);
			Assert.Equal(200000, allBonus.LessBonus + allBonus.LessEmployersNIC, 0);
			page.DividendRoute = new NumberBooleanItem { Value = 80000 };
			var mixed = Call<Solution>(strategy, "SolutionFormulas", page);
			Assert.True(mixed.LessBonus < allBonus.LessBonus);
			Assert.NotEqual(allBonus.NetAmountRecieved, mixed.NetAmountRecieved);
			Assert.Equal(solutions[1].NetAmountRecieved, allBonus.NetAmountRecieved, 0);
		}

		[Theory]
		[InlineData(0, 200000, true, false)]
		[InlineData(100000, 200000, true, false)]
		[InlineData(10000000, 200000, false, false)]
		[InlineData(10000000, 50000, false, true)]
		public void InterestNeedsALoanThatCoversItAndAlphaNeedsTheMinimum(double loan, double distribute, bool interestRemoved, bool alphaRemoved)
		{
			foreach (var taxYearIndex in new[] { 1, 2 })
			{
				var page = Illustration(taxYearIndex, 300000, distribute, loan);
				var engine = Engine(taxYearIndex);
				var solutions = Call<IList<Solution>>(engine, "YourSolutionsFormulas", page);
				var args = new object[] { page, null };
				Assert.Equal(interestRemoved, Call<bool>(engine, "CheckRemoveInterest", args));
				args = new object[] { page, solutions[4].ThirdPartyPersonalFees, solutions[4].LessHedgeFundTrade, null };
				Assert.Equal(alphaRemoved, Call<bool>(engine, "CheckRemoveHedgeFund", args));
			}
		}

		[Theory]
		[InlineData(200000, true, "Advanced", "Premium Plus", "Premium")]
		[InlineData(50000, false, "Premium", "Standard", "Value")]
		public void PriceTiersFollowTheSizeOfTheDistribution(double distribute, bool large, string first, string second, string third)
		{
			var page = Illustration(2, 300000, distribute, 10000000);
			var args = new object[] { page, true, false };
			var prices = Call<IList<PriceOption>>(Engine(2), "Pricing", args);

			Assert.Equal(large, (bool)args[2]);
			Assert.Equal(3, prices.Count);
			Assert.Contains(first, prices[0].Title);
			Assert.Contains(second, prices[1].Title);
			Assert.Contains(third, prices[2].Title);
			Assert.All(prices, p => Assert.True(p.AmountInvestment > 0));
		}

		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		public void ABonusThatKeepsPayUnderTheEmployersThresholdBearsNoEmployersNIC(int taxYearIndex)
		{
			var page = Illustration(taxYearIndex, 300000, 2000, 10000000);
			foreach (var director in page.DataEntry.Directors)
				director.SalaryAlreadyPaid = 5000;

			var solutions = Call<IList<Solution>>(Engine(taxYearIndex), "YourSolutionsFormulas", page);
			Assert.Equal(0, solutions[1].LessEmployersNIC);
		}

		[Fact]
		public void ADividendWithinTheDividendAllowanceBearsNoExtraTax()
		{
			var page = Illustration(2, 300000, 10000, 10000000);
			foreach (var director in page.DataEntry.Directors)
				director.SalaryAlreadyPaid = 41000;

			var solutions = Call<IList<Solution>>(Engine(2), "YourSolutionsFormulas", page);
			Assert.Equal(8000, solutions[2].LessDividend);
			Assert.Equal(0, solutions[2].AdditionalPersonalTax);
		}

		[Theory]
		[InlineData(0)]
		[InlineData(1)]
		[InlineData(2)]
		public void NothingToDistributeGivesEveryRateAsANumber(int taxYearIndex)
		{
			var page = Illustration(taxYearIndex, 300000, 0, 10000000);

			var solutions = Call<IList<Solution>>(Engine(taxYearIndex), "YourSolutionsFormulas", page);
			Assert.All(solutions, s => Assert.Equal(0, s.EffectiveTaxRateOnExtractionIncludingFees));
		}

		#endregion
	}
}
