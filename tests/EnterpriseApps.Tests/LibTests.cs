/*
 * Checks the shared UI libraries: the client and quote lists, options rows, the numeric field view
 * and the document picker. Some tests log in and drive ITP through the framework, some build one
 * controller and view directly, and two need only InitMainThread. Clicks are sent either as
 * synthesized mouse events or through PerformClick. Text is set and then the field's change and
 * end-editing handlers are called by hand. PumpUntil waits for asynchronous results. Outlets and
 * private fields are read by name through ProgramHost.Get, so renaming one breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using AF.Common;
using Lib.Common.DocPicker;
using Lib.Common.Modes;
using Lib.Common.OptionsTool;
using Lib.Common.Pages;
using Lib.Common.Selection;
using Lib.OSX;
using Lib.OSX.AppCore;
using MonoMac.AppKit;
using Xunit;

namespace EnterpriseApps.Tests
{
	/// <summary>
	/// The shared libraries' jobs: the client list as ITP shows it, the quote list, the options rows,
	/// the field views and the document picker.
	/// </summary>
	public class LibTests
	{
		static readonly Guid ItpId = new Guid("AC3AEB9F-64E5-4B96-979F-6EDB3DF6D217");

		static T Pump<T>(Func<T> get) where T : class
		{
			T value = null;
			// The value is assigned inside the condition, so the last non-null result is the one
			// returned; on timeout the message names the awaited type.
			Assert.True(ProgramHost.PumpUntil(() => (value = get()) != null), "Timed out waiting for " + typeof(T).Name);
			return value;
		}

		static AppFw StartLoggedIn(out IApplication itp)
		{
			var aF = ProgramHost.Get<AppFw>(ProgramHost.StartLoggedIn(), "_aF");
			// Single throws if the id is missing from the user's applications or appears twice.
			itp = aF.Applications.Single(a => a.AppId == ItpId);
			return aF;
		}

		/// <summary>
		/// Logs in, activates ITP through the framework as the dashboard does and waits for its
		/// client list to begin.
		/// </summary>
		static CANibWindowController StartItp(out AppFw aF, out IApplication itp)
		{
			aF = StartLoggedIn(out itp);
			// Copied to a local because an out parameter cannot be captured by a lambda.
			var app = itp;
			aF.ActivateApplication(itp);
			// Each wait depends on the one before: the window controller, then a client list as
			// its root, then the list's loaded _addEditSchema.
			var window = Pump(() => ProgramHost.Get<CANibWindowController>(app.UI, "_mainWindowController"));
			var clients = Pump(() => window.RootViewController as ClientSelectionModeViewController);
			Pump(() => ProgramHost.Get<object>(clients, "_addEditSchema"));
			// The list shows clients only when searched for or when "show all" is ticked.
			ProgramHost.Get<NSButton>(clients, "ButtonShowAll").PerformClick(null);
			return window;
		}

		static void Click(NSView button)
		{
			// The button's centre is converted into window coordinates (null target view), and a
			// press and release are sent there.
			var point = button.ConvertPointToView(new PointF(button.Bounds.Width / 2, button.Bounds.Height / 2), null);
			button.MouseDown(new NSEvent(NSEventType.LeftMouseDown, point));
			button.MouseUp(new NSEvent(NSEventType.LeftMouseUp, point));
		}

		/// <summary>
		/// Presses the header button with the tooltip given (one per button type).
		/// </summary>
		static void ClickHeader(HeaderButtonsView header, string tooltip)
		{
			// A header placed by constraints gets its size as AppKit's layout would give it (the stand-in solves none).
			if (header.Frame.Width == 0)
			{
				// Any nonzero size lets the header lay out its buttons before one is looked up by
				// index.
				header.SetFrameSize(new SizeF(800, 62));
			}
			// Right buttons take precedence, and a null right list counts as empty. Left buttons
			// are searched only when no right button has the tooltip.
			var right = Array.FindIndex(header.RightHeaderButtonViewModels ?? new HeaderButtonViewModel[0], b => b.Tooltip == tooltip);
			Click(right >= 0 ? header.RightButtonAtIndex(right) : header.LeftButtonAtIndex(Array.FindIndex(header.LeftHeaderButtonViewModels, b => b.Tooltip == tooltip)));
		}

		static void ClickHeader(object owner, string tooltip)
		{
			ClickHeader(ProgramHost.Get<HeaderButtonsView>(owner, "HeaderView"), tooltip);
		}

		static void ClickRow(NSTableView table, int row)
		{
			var rect = table.RectForRow(row);
			// Only a press is sent, 5 points in from the row's left edge at its vertical middle.
			table.MouseDown(new NSEvent(NSEventType.LeftMouseDown, table.ConvertPointToView(new PointF(rect.X + 5, rect.Y + rect.Height / 2), null)));
		}

		static void Type(NSTextField field, string text)
		{
			// Setting StringValue in code sends no editing notifications, so the change and
			// end-editing handlers are called by hand to make the field act on the text.
			field.StringValue = text;
			field.TextDidChange(null);
			field.TextDidEndEditing(null);
		}

		static void Tick(NSView cell, string checkbox)
		{
			ProgramHost.Get<NSButton>(cell, checkbox).PerformClick(null);
		}

		/// <summary>
		/// The client pages with this name (the service keeps what earlier tests synchronised).
		/// </summary>
		static ClientPage[] Clients(AppFw aF, IApplication itp, string name)
		{
			// Reads every client page of ITP and filters by name, so repeated names give several
			// pages.
			return ClientPage.GetPagePaths(aF, itp).Select(p => aF.PageRead<ClientPage>(itp, p)).Where(c => c.Name == name).ToArray();
		}

		static string NewName(string first)
		{
			// Eight hex characters of a new GUID, e.g. "Jo 3f9a1c2b", keep names apart across runs
			// against the same service.
			return first + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>
		/// The row whose name cell shows the name, or -1.
		/// </summary>
		static int Row(NSTableView table, string name)
		{
			// Column 0 of each row is made if needed. A row matches when either its normal or its
			// editing name field shows the name, and FindIndex gives -1 when no row does.
			return Enumerable.Range(0, table.RowCount).Select(i => table.GetView(0, i, true)).ToList()
				.FindIndex(v => new[] { "TextFieldNormalName", "TextFieldEdittingName" }.Any(f => ProgramHost.Get<NSTextField>(v, f).StringValue == name));
		}

		/// <summary>
		/// Fills the editor's rows the way the user types them: 0 contact name, 7 postcode, 10 trading
		/// entity (a combobox), then commits.
		/// </summary>
		static void FillAndCommit(AddEditClientViewController editor, string name, string postcode, string tradingEntity)
		{
			var table = ProgramHost.Get<NSTableView>(editor, "TableView");
			// Row numbers refer to the editor's table. Row 10 is a combobox, so its text sits in
			// TextFieldValue instead of TextFieldEditor.
			Type(ProgramHost.Get<NSTextField>(table.GetView(0, 0, true), "TextFieldEditor"), name);
			Type(ProgramHost.Get<NSTextField>(table.GetView(0, 7, true), "TextFieldEditor"), postcode);
			Type(ProgramHost.Get<NSTextField>(table.GetView(0, 10, true), "TextFieldValue"), tradingEntity);
			Click(ProgramHost.Get<CAButton>(editor, "ButtonCommit"));
		}

		static AddEditClientViewController OpenEditor(ClientSelectionModeViewController clients, Action open)
		{
			open();
			// The editor is taken from the list's _editViewController once open has made one.
			return Pump(() => ProgramHost.Get<AddEditClientViewController>(clients, "_editViewController"));
		}

		static ClientSelectionModeViewController AddClient(CANibWindowController window, string name)
		{
			var clients = (ClientSelectionModeViewController)window.RootViewController;
			var editor = OpenEditor(clients, () => ClickHeader(clients, "Add"));
			FillAndCommit(editor, name, "EX1 1AA", "Sole Trader");
			var table = ProgramHost.Get<CATableView>(clients, "TableView");
			// Done only when the editor has closed and the new name shows in the table.
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<object>(clients, "_editViewController") == null && Row(table, name) >= 0));
			return clients;
		}

		[Fact]
		public void AddedClientIsCheckedWrittenAndListed()
		{
			AppFw aF; IApplication itp;
			var window = StartItp(out aF, out itp);
			var clients = (ClientSelectionModeViewController)window.RootViewController;
			// StartItp ticked "show all", and the choice is kept in the user's preferences.
			Assert.True(aF.UserPreferences.ClientSelectionShowAll);
			var name = NewName("Jo");
			var editor = OpenEditor(clients, () => ClickHeader(clients, "Add"));

			// Without the postcode the country makes mandatory, the editor stays and writes nothing.
			FillAndCommit(editor, name, "", "Sole Trader");
			// Pumps for half a second on a condition that never holds, so the commit has time to
			// act; the timeout result is ignored.
			ProgramHost.PumpUntil(() => false, 0.5);
			// The same editor is still open, and no page was written.
			Assert.Same(editor, ProgramHost.Get<object>(clients, "_editViewController"));
			Assert.Empty(Clients(aF, itp, name));

			FillAndCommit(editor, name, "EX1 1AA", "Sole Trader");
			var table = ProgramHost.Get<CATableView>(clients, "TableView");
			Assert.True(ProgramHost.PumpUntil(() => Row(table, name) >= 0));
			var page = Clients(aF, itp, name).Single();
			// The country was never typed, yet the page holds United Kingdom.
			Assert.Equal(new[] { "EX1 1AA", "Sole Trader", "United Kingdom" }, new[] { page.Postcode, page.TradingEntity, page.Country });
			// Column 1 shows the client's illustration count, which is none for a new client.
			Assert.Equal("0 illustrations", ((NSTableCellView)table.GetView(1, Row(table, name), true)).TextField.StringValue);
		}

		[Fact]
		public void EditModeEditsAndDeletesTheTickedClients()
		{
			AppFw aF; IApplication itp;
			var window = StartItp(out aF, out itp);
			string first = NewName("Jo"), second = NewName("Al"), edited = NewName("Jo");
			var clients = AddClient(window, first);
			AddClient(window, second);
			var table = ProgramHost.Get<CATableView>(clients, "TableView");

			// In edit mode a row click opens the editor for that client instead of its quote list.
			ClickHeader(clients, "Edit");
			var editor = OpenEditor(clients, () => ClickRow(table, Row(table, first)));
			FillAndCommit(editor, edited, "EX2 2BB", "Partnership");
			// The edit renames the client rather than adding one: the old name has no page left
			// and the new name exactly one.
			Assert.True(ProgramHost.PumpUntil(() => Clients(aF, itp, edited).Length == 1));
			Assert.Empty(Clients(aF, itp, first));
			Assert.Equal("Partnership", Clients(aF, itp, edited)[0].TradingEntity);

			var delete = ProgramHost.Get<NSButton>(clients, "ButtonDeleteSelected");
			// Delete stays hidden until at least one row is ticked.
			Assert.True(delete.Hidden);
			Tick(table.GetView(0, Row(table, second), true), "ButtonCheckBox");
			Assert.False(delete.Hidden);
			delete.PerformClick(null);
			// The delete is checked without pumping: the page is gone at once, and the other
			// client is untouched.
			Assert.Empty(Clients(aF, itp, second));
			Assert.Single(Clients(aF, itp, edited));
			Assert.Equal(-1, Row(table, second));
		}

		[Fact]
		public void PickingAClientOpensItsQuoteListAndBackReturns()
		{
			AppFw aF; IApplication itp;
			var window = StartItp(out aF, out itp);
			var name = NewName("Jo");
			var clients = AddClient(window, name);
			// Outside edit mode a row click replaces the client list with that client's quote list
			// in the same window.
			ClickRow(ProgramHost.Get<CATableView>(clients, "TableView"), Row(ProgramHost.Get<CATableView>(clients, "TableView"), name));
			var quotes = Pump(() => window.RootViewController as QuoteSelectionModeViewController);
			Assert.Equal("Illustrations For " + name, ProgramHost.Get<HeaderButtonsView>(quotes, "HeaderView").Title);

			ClickHeader(quotes, "Back");
			Pump(() => window.RootViewController as ClientSelectionModeViewController);
		}

		[Fact]
		public void HeaderButtonsSynchroniseShowOptionsAndLogOut()
		{
			AppFw aF; IApplication itp;
			var window = StartItp(out aF, out itp);
			var name = NewName("Jo");
			var clients = AddClient(window, name);

			// Sync sends the new client to the service and shows the list again.
			ClickHeader(clients, "Sync");
			// Sync puts a new list controller in place, hence the check that the root is no longer
			// the old one.
			Assert.True(ProgramHost.PumpUntil(() => window.RootViewController != clients && window.RootViewController is ClientSelectionModeViewController));
			// Searches every file the service holds for the new name, whatever the file's format.
			Assert.Contains(Directory.GetFiles(ProgramHost.ServerDataFolder, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains(name));

			clients = (ClientSelectionModeViewController)window.RootViewController;
			// The new list must load its schema before its header is used.
			Pump(() => ProgramHost.Get<object>(clients, "_addEditSchema"));
			ClickHeader(clients, "Options");
			Pump(() => window.RootViewController as ModifyOptionsViewController);

			// Without the dashboard button the list offers log out, which ends the session.
			var controller = new ClientSelectionModeController(itp, aF, false, c => "", c => { }, false, null, null, new string[0], null);
			var view = new ClientSelectionModeViewController(controller, NSColor.White, "Details");
			controller.UI = view;
			controller.Execute();
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.Get<HeaderButtonsView>(view, "HeaderView").RightHeaderButtonViewModels.Any(b => b.Tooltip == "Log out")));
			ClickHeader(view, "Log out");
			// Logging out from the list clears the framework's token straight away.
			Assert.Null(aF.UserSessionToken);
		}

		[Fact]
		public void QuoteListGroupsByYearAndReportsOpenNewDuplicateDeleteAndBack()
		{
			IApplication itp;
			var aF = StartLoggedIn(out itp);
			var results = new List<Tuple<QuoteSelectionModeController.CompleteResult, QuotePage>>();
			// Each year is passed as the page's write comment. The list shows one heading per year
			// plus one row per quote: 2 + 3 = 5 rows.
			var items = new[] { "2024", "2025", "2025" }.Select((year, i) =>
			{
				var quote = new QuotePage { ClientId = "c" };
				aF.PageWrite(itp, "@/@/@/@/@/quote" + i, quote, year);
				return new SelectionItem<QuotePage>(quote, q => q.Summary, q => "", null, null, q => q.Summary);
			}).ToList();
			var quotes = items.Select(i => i.Item).ToArray();
			var controller = new QuoteSelectionModeController(itp, aF, "Quotes", false, items, (r, q) => results.Add(Tuple.Create(r, q)));
			var view = new QuoteSelectionModeViewController(controller, NSColor.White, "Quote");
			var window = new NSWindow();
			window.ContentView.AddSubview(view.View);
			controller.UI = view;
			controller.Execute();
			var table = ProgramHost.Get<CATableView>(view, "GroupTableView");
			// Rows: 0 heading 2024, 1 quote0, 2 heading 2025, 3 quote1, 4 quote2.
			Assert.True(ProgramHost.PumpUntil(() => table.RowCount == 5));

			// Clicking quote0 reports LoadQuote with that quote; Add then reports LoadQuote with
			// no quote.
			ClickRow(table, 1);
			ClickHeader(view, "Add");
			ClickHeader(view, "Edit");
			Tick(table.GetView(0, 3, true), "CheckboxSelected");
			// The tick still shows after a reload, so it is held by the list, not only by the
			// cell.
			table.ReloadData();
			Assert.Equal(NSCellStateValue.On, ProgramHost.Get<NSButton>(table.GetView(0, 3, true), "CheckboxSelected").State);
			// Duplicate shows with one quote ticked, reports DuplicateQuote for quote1, and hides
			// once a second row is ticked.
			Assert.False(ProgramHost.Get<NSButton>(view, "ButtonDuplicateSelected").Hidden);
			ProgramHost.Get<NSButton>(view, "ButtonDuplicateSelected").PerformClick(null);
			Tick(table.GetView(0, 4, true), "CheckboxSelected");
			Assert.True(ProgramHost.Get<NSButton>(view, "ButtonDuplicateSelected").Hidden);
			ProgramHost.Get<NSButton>(view, "ButtonDeleteSelected").PerformClick(null);
			// Deleting quote1 and quote2 also drops the 2025 heading, leaving 2 rows; the pages
			// are removed too.
			Assert.True(ProgramHost.PumpUntil(() => table.RowCount == 2));
			Assert.False(aF.PageExists(itp, "@/@/@/@/@/quote1"));
			Assert.True(aF.PageExists(itp, "@/@/@/@/@/quote0"));
			ClickHeader(view, "Back");

			// Edit and delete report nothing; only load, add, duplicate and Back reach the
			// callback.
			Assert.Equal(new[] { QuoteSelectionModeController.CompleteResult.LoadQuote, QuoteSelectionModeController.CompleteResult.LoadQuote,
				QuoteSelectionModeController.CompleteResult.DuplicateQuote, QuoteSelectionModeController.CompleteResult.ReturnToClients }, results.Select(r => r.Item1).ToArray());
			Assert.Equal(new[] { quotes[0], null, quotes[1], null }, results.Select(r => r.Item2).ToArray());
		}

		/// <summary>
		/// An options screen as the modules make one: the base view controller with saving left to
		/// the module (here it counts the saves the rows ask for).
		/// </summary>
		class OptionsScreen : ModifyOptionsViewController
		{
			/// <summary>
			/// Counts SaveAndReload calls so the test can tell which edits ask for a save.
			/// </summary>
			public int Saves;

			public OptionsScreen() : base(NSColor.White)
			{
			}

			public void Begin(params LHSGroup[] groups)
			{
				BeginUI("Options", "£", null, groups);
			}

			public override void SaveAndReload()
			{
				Saves++;
				// After counting, the selected page's data is reloaded.
				ReloadSelectedPageData();
			}

			public override void BeginChangingPage()
			{
			}
		}

		/// <summary>
		/// The main thread as the program has it (ProgramHost.Start does the same), for tests that
		/// need no login.
		/// </summary>
		static void InitMainThread()
		{
			// With the runner's synchronization context removed, work the code awaits is not
			// posted back to that context.
			System.Threading.SynchronizationContext.SetSynchronizationContext(null);
			NSApplication.Init();
		}

		static T Find<T>(NSView root) where T : NSView
		{
			// Depth-first with the root checked first; gives null when no view of type T is found.
			return root as T ?? root.Subviews.Select(Find<T>).FirstOrDefault(v => v != null);
		}

		[Fact]
		public void OptionsRowsEditedInTheViewAreHandedBack()
		{
			InitMainThread();
			// Three row kinds: a number with a "%" unit, a text, and a two-option choice starting
			// on Basic.
			var rate = new GenericLabelRow<double, string>("Rate", 5, "%");
			var note = new GenericLabelRow<string>("Note", "old");
			var plan = new SelectRow("Plan", new[] { new SelectRowOption("Basic", true), new SelectRowOption("Full", false) });
			var screen = new OptionsScreen();
			var window = new NSWindow();
			window.ContentView.AddSubview(screen.View);
			screen.Begin(new LHSGroup("Settings", new LHSWithRowsMenuItem("Prices", new LHSMenuGroup("Rows", rate, note, plan))));

			// Row 0 of the menu is the group's title; row 1 opens the page: a header, then one cell per row.
			ProgramHost.Get<NSTableView>(screen, "TableViewMenu").SelectRow(1, false);
			var detail = ProgramHost.Get<NSTableView>(screen, "TableViewDetail");
			// A header plus one cell for each of the three rows.
			Assert.Equal(4, detail.RowCount);
			// Row 1 is the rate; the note in row 2 is an NSTextView, edited through Value and
			// DidChangeText.
			Type(ProgramHost.Get<NSTextField>(detail.GetView(0, 1, true), "_txtValue"), "7.5");
			var noteText = ProgramHost.Get<NSTextView>(detail.GetView(0, 2, true), "_txtValue");
			noteText.Value = "new";
			noteText.DidChangeText();
			Assert.Equal(7.5, rate.Value);
			Assert.Equal("new", note.Value);
			// Typing writes each row's Value but asks the module for no save.
			Assert.Equal(0, screen.Saves);

			// A choice is made in the list popup; it marks the option and asks the module to save.
			ProgramHost.Get<NSButton>(detail.GetView(0, 3, true), "_btnPicker").PerformClick(null);
			// The popup is the last view added to the window's content, and its table lies
			// somewhere inside it.
			var popup = Pump(() => Find<CATableView>(window.ContentView.Subviews.Last()));
			// Row 1 of the popup is "Full".
			ClickRow(popup, 1);
			Assert.True(ProgramHost.PumpUntil(() => screen.Saves == 1));
			Assert.Equal("Full", SelectRowOption.FindSelected(plan.Options).Value);
		}

		[Theory]
		[InlineData("IncreaseValue:", 3, 4)]
		[InlineData("DecreaseValue:", 3, 2)]
		[InlineData("IncreaseValue:", 9, 9)]
		[InlineData("DecreaseValue:", 0, 0)]
		public void NumericFieldViewStepsItsFieldWithinItsBounds(string action, int value, int expected)
		{
			InitMainThread();
			// Bounds 0 to 9. The cases starting at 9 and 0 check that a step stops at the bound
			// instead of passing it.
			var field = new NumericField { MinimumValue = 0, MaximumValue = 9, Value = value };
			var view = NumericFieldView.Create();
			view.BindField(field);
			// The action string only chooses which button is pressed.
			ProgramHost.Get<NSButton>(view, action == "IncreaseValue:" ? "ButtonIncrease" : "ButtonDecrease").PerformClick(null);
			Assert.Equal(expected, field.Value);
			// The view's text follows the field's value.
			Assert.Equal(expected.ToString(), view.TextFieldValue.StringValue);
		}

		[Fact]
		public void DocumentPickerUploadsRevertsAndHandsBackTheDocumentId()
		{
			IApplication itp;
			var aF = StartLoggedIn(out itp);
			var window = NSApplication.SharedApplication.Windows.First(w => w.IsVisible);
			var tool = new DocPickerTool(window, NSColor.White);
			// Execute returns a task that completes only when the picker is left. Its result is
			// checked after Back.
			var result = new DocPickerController(aF, tool).Execute("Letter", 0, true);
			var header = Pump(() => ProgramHost.Get<HeaderButtonsView>(tool, "_headerView"));
			var error = ProgramHost.Get<NSTextField>(tool, "_lbTextError");
			Assert.True(ProgramHost.PumpUntil(() => !error.Hidden));
			// With document id 0 nothing is linked yet, so the picker opens showing this error.
			Assert.Equal("Document not linked", error.StringValue);

			var docx = ProgramHost.Template("Dear client");
			// Reports whether the header's right button with this tooltip is enabled.
			Func<string, bool> enabled = tooltip => header.RightHeaderButtonViewModels.Single(b => b.Tooltip == tooltip).Enabled;
			var input = Console.In;
			var output = Console.Out;
			var asked = new StringWriter();
			try
			{
				// The open panel and the revert question read their answers from standard input.
				Console.SetIn(new StringReader(docx + "\n" + docx + "\nYes\n"));
				Console.SetOut(asked);
				ClickHeader(header, "Upload");
				// After one upload Download is on but Revert is not; the second upload makes
				// Revert available.
				Assert.True(ProgramHost.PumpUntil(() => enabled("Download")));
				Assert.False(enabled("Revert"));
				ClickHeader(header, "Upload");
				Assert.True(ProgramHost.PumpUntil(() => enabled("Revert")));
				ClickHeader(header, "Revert");
				Assert.True(ProgramHost.PumpUntil(() => !enabled("Revert") && enabled("Download")));
			}
			finally
			{
				// Restored even when an assertion fails, so later tests use the real console
				// streams.
				Console.SetIn(input);
				Console.SetOut(output);
			}
			// The open panel writes its prompt, with the file types it accepts, to standard
			// output.
			Assert.Contains("Open panel (doc, docx)", asked.ToString());
			ClickHeader(header, "Back");
			// Back completes the task with the uploaded document's id and removes the tool's view.
			Assert.True(result.IsCompleted);
			Assert.True(result.Result > 0);
			Assert.Null(tool.Superview);
		}
	}
}
