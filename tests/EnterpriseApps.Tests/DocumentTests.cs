/*
 * Builds documents from small Word templates written to a temporary folder and checks what comes
 * out. PDFTool turns a list of templates and their replacement fields into one .docx or .pdf, and
 * the text is read back with the OpenXML SDK or ProgramHost.PdfText. The proposal test puts a real
 * ProposalModeViewController in a window with DirectDebitGenerator behind it. It clicks through
 * generating, signing, mailing and opening, then checks the arguments the window hands over and
 * the PDF that the module's own field replacer makes from them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AF.Common;
using App.ITP.Common.ProposalMode;
using App.ITP.OSX;
using DocumentFormat.OpenXml.Packaging;
using Lib.Common.PDF;
using Lib.Common.PDF.Chart;
using Lib.OSX;
using Lib.OSX.AppCore;
using Lib.OSX.PDF;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.WebKit;
using Xunit;
using Align = Lib.Common.PDF.TableReplacementFieldSectionCell.CellAlignment;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace EnterpriseApps.Tests
{
	public class DocumentTests : IDisposable
	{
		/// <summary>
		/// xUnit builds one instance per test, so each test gets its own folder and never sees
		/// another test's templates; Dispose deletes the folder with everything in it.
		/// </summary>
		readonly string _folder = Path.Combine(Path.GetTempPath(), "documents-" + Guid.NewGuid().ToString("N"));

		public DocumentTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		[Fact]
		public void WordOutputHoldsEachSectionInPlaceOfItsTagInOrder()
		{
			// The third argument picks Word output here and PDF in the next test, as the
			// extensions checked show.
			var path = new PDFTool().CreateDocument("Report-" + Guid.NewGuid().ToString("N"), Templates(), true);

			Assert.EndsWith(".docx", path);
			string text;
			using (var document = WordprocessingDocument.Open(path, false))
			{
				var body = document.MainDocumentPart.Document.Body;
				text = Flatten(body);
				var cells = body.Descendants<W.TableCell>().ToList();
				// Cells come row by row: the header row Item, Price, then Audit, £1,200, as set in
				// Templates.
				Assert.Equal(new[] { "Item", "Price", "Audit", "£1,200" }, cells.Select(c => c.InnerText));
				Assert.Equal(W.JustificationValues.Right, cells[1].Descendants<W.Justification>().First().Val.Value);
				Assert.Equal(W.JustificationValues.Center, cells[2].Descendants<W.Justification>().First().Val.Value);
				// Color(80, 129, 63, ...) becomes 50813F, because 80, 129 and 63 are 0x50, 0x81
				// and 0x3F.
				Assert.Equal("50813F", cells[2].Descendants<W.Color>().First().Val.Value);
				Assert.True(cells[0].Descendants<W.Bold>().Any());
			}
			Assert.DoesNotMatch("<[A-Za-z]+>", text);
			// The two [image] marks are the logo and the chart, and the RTF notes come out as
			// plain text; the page break falls just before Terms, the only field built with true.
			AssertInOrder(text, "Dear Acme Ltd,", "Our proposal", "We will look after your accounts.", "Notes", "Rich notes from RTF",
				"Item", "Price", "Audit", "£1,200", "[image]", "[image]", "\f", "Terms", "Payment is due monthly.", "Yours sincerely",
				"Direct debit for Acme Ltd");
		}

		[Fact]
		public void PdfOutputMergesThePagesOfEveryTemplateWithTheirText()
		{
			var path = new PDFTool().CreateDocument("Report-" + Guid.NewGuid().ToString("N"), Templates(), false);

			Assert.EndsWith(".pdf", path);
			var text = ProgramHost.PdfText(path);
			Assert.DoesNotMatch("<[A-Za-z]+>", text);
			// Only the text of both templates is checked here; images and the page break are not
			// looked for.
			AssertInOrder(text, "Dear Acme Ltd,", "Our proposal", "We will look after your accounts.", "Rich notes from RTF", "Item", "Price", "Audit", "£1,200",
				"Terms", "Payment is due monthly.", "Yours sincerely", "Direct debit for Acme Ltd");
		}

		[Fact]
		public void ProposalWindowShowsTheDocumentAndHandsTheSignedBankDetailsToTheGenerator()
		{
			ProgramHost.StartLoggedIn();
			var window = new NSWindow(new RectangleF(0, 0, 1024, 700), NSWindowStyle.Titled, NSBackingStore.Buffered, false);
			var generator = new DirectDebitGenerator(Template("debit.docx", "Account <BankAccountName>", "Sort code <sortco> number <accnumber>", "<BankNameAddress>", "<signature>"));
			var proposal = new ProposalModeViewController(generator);
			// UI is set after the view controller exists and before Generate is clicked, because
			// GenerateDocument asks it for the PDF tool.
			generator.UI = proposal;
			proposal.View.Frame = window.ContentView.Bounds;
			window.ContentView.AddSubview(proposal.View);
			window.MakeKeyAndOrderFront(null);
			proposal.Begin("Proposal", true, new Lib.Common.OptionsTool.LHSMenuGroup[0], groups => groups);
			Assert.True(ProgramHost.PumpUntil(() => proposal.Title == "Proposal"));

			Click(ProgramHost.Get<CAButton>(proposal, "BtnGenerate"));
			var modal = window.ContentView.Subviews.OfType<DocumentModalView>().Single();
			var webView = ProgramHost.Get<WebView>(modal, "WebView");
			Assert.True(ProgramHost.PumpUntil(() => generator.Paths.Count == 1 && webView.MainFrameUrl == generator.Paths[0]));
			// The first Generate comes before any signing, so all five bank values are empty
			// strings and there is no signature.
			Assert.Equal(new[] { "", "", "", "", "" }, generator.Calls[0].Take(5));
			Assert.Null(generator.Calls[0][5]);

			var buttons = ProgramHost.Get<CAButton[]>(ProgramHost.Get<HeaderButtonsView>(modal, "HeaderView"), "_rightHeaderButtons");
			Click(buttons[0]);
			var popup = window.ContentView.Subviews.OfType<DocumentProposalSignPopupView>().Single();
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldNameOfHolder"), "Jane Smith");
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldBankBuidingSocietyName"), "Northern Bank");
			// The window hands on 123456 and 12345678 (checked below): the separators are dropped,
			// the sort code is cut to six digits and the account number to eight.
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldBranchSortCode"), "12-34-56-78");
			Type(ProgramHost.Get<NSTextField>(popup, "TextFieldBankBuidingSocietyAccountNumber"), "1234.5678.9");
			// The address is a text view, not a field, so Type does not apply and its Value is set
			// directly.
			ProgramHost.Get<NSTextView>(popup, "TextFieldBankBuidingSocietyAdress").Value = "1 High Street, Leeds";
			Click(ProgramHost.Get<CAButton[]>(ProgramHost.Get<HeaderButtonsView>(popup, "HeaderView"), "_rightHeaderButtons")[0]);

			Assert.True(ProgramHost.PumpUntil(() => generator.Paths.Count == 2 && webView.MainFrameUrl == generator.Paths[1]));
			Assert.Null(popup.Superview);
			// The values arrive in GenerateDocument's parameter order: bank name, address, holder,
			// sort code, account number, then the signature image.
			Assert.Equal(new[] { "Northern Bank", "1 High Street, Leeds", "Jane Smith", "123456", "12345678" }, generator.Calls[1].Take(5));
			Assert.IsType<OSXImage>(generator.Calls[1][5]);
			var text = ProgramHost.PdfText(generator.Paths[1]);
			AssertInOrder(text, "Account Jane Smith", "Sort code 123456 number 12345678", "1 High Street, Leeds");
			// The only image in the PDF is the signature that replaces <signature>.
			Assert.Equal(1, ProgramHost.PdfImageCount(generator.Paths[1]));

			var output = new StringWriter();
			var console = Console.Out;
			var input = Console.In;
			Console.SetOut(output);
			// Any read from standard input reaches its end at once instead of waiting.
			Console.SetIn(new StringReader(string.Empty));
			try
			{
				buttons = ProgramHost.Get<CAButton[]>(ProgramHost.Get<HeaderButtonsView>(modal, "HeaderView"), "_rightHeaderButtons");
				Click(buttons[1]);
				Click(buttons[2]);
			}
			finally
			{
				// Restored in finally, so a failing click does not leave the console redirected
				// for the tests that follow.
				Console.SetOut(console);
				Console.SetIn(input);
			}
			// Between them, the second and third header buttons print an AppleScript that mails
			// the signed PDF and an OpenFile line for it.
			Assert.Contains("tell application \"Mail\"", output.ToString());
			Assert.Contains("make new attachment with properties {file name:\"" + generator.Paths[1] + "\"}", output.ToString());
			Assert.Contains("OpenFile: " + generator.Paths[1], output.ToString());
		}

		/// <summary>
		/// The direct debit form of the ITP module, filled by the module's own field replacer with what the proposal
		/// window hands on.
		/// </summary>
		class DirectDebitGenerator : IProposalModeController
		{
			readonly string _template;
			/// <summary>
			/// One entry per GenerateDocument call, in call order, at the same index as its
			/// document in Paths.
			/// </summary>
			public readonly List<object[]> Calls = new List<object[]>();
			public readonly List<string> Paths = new List<string>();

			public DirectDebitGenerator(string template)
			{
				_template = template;
			}

			public IProposalModeUserInterface UI { get; set; }

			public string GenerateDocument(string bankName, string bankAddress, string bankAccountName, string bankSortCode, string bankAccountNumber, IImage signature, out string error)
			{
				// The replacer method is static and not public, so it is reached by reflection; it
				// receives the address, holder, sort code, account number and signature, but not
				// the bank name.
				var replacer = typeof(IProposalModeController).Assembly.GetType("App.ITP.Common.ProposalMode.ProposalModeControllerFieldReplacer");
				var fields = (ReplacementField[])replacer.GetMethod("GetDirectDebitReplacementFields", BindingFlags.NonPublic | BindingFlags.Static)
					.Invoke(null, new object[] { bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature });
				// UI must be set before the first call, or this throws.
				var path = UI.CreatePDFTool().CreateDocument("Proposal-" + Guid.NewGuid().ToString("N"), new[] { new TemplateDocument(_template, fields) }, false);
				Calls.Add(new object[] { bankName, bankAddress, bankAccountName, bankSortCode, bankAccountNumber, signature });
				Paths.Add(path);
				// The error is always null, so the window never sees a failed generation from this
				// generator.
				error = null;
				return path;
			}

			public void ShowMenu()
			{
			}

			public void ShowDashboard()
			{
			}
		}

		TemplateDocument[] Templates()
		{
			// Two rows of two cells: a bold header and one priced line, with the Audit cell
			// centred and coloured.
			var table = new TableReplacementFieldSection(2, 2);
			table[0, 0] = new TableReplacementFieldSectionCell("Item", true, Align.Left);
			table[0, 1] = new TableReplacementFieldSectionCell("Price", true, Align.Right);
			table[1, 0] = new TableReplacementFieldSectionCell("Audit", false, Align.Center, new Lib.Common.PDF.Color(80, 129, 63, 1));
			table[1, 1] = new TableReplacementFieldSectionCell("£1,200", false, Align.Right);
			var chart = new ChartData
			{
				Labels = new[] { "2015", "2016", "2017" },
				LegendEntries = new[] { new LegendEntry { Name = "Tax", Values = new[] { 1200.0, 900, 1500 } } }
			};
			// The same field object serves both templates, so each one gets Acme Ltd.
			var name = new ReplacementField("<ClientName>", false, new ParaReplacementFieldSection("", "Acme Ltd"));
			return new[]
			{
				new TemplateDocument(Template("first.docx", "Dear <ClientName>,", "<Intro>", "<Notes>", "<Prices>", "<Logo>", "<Chart>", "<Terms>", "Yours sincerely"), new[]
				{
					name,
					new ReplacementField("<Intro>", false, new ParaReplacementFieldSection("Our proposal", "We will look after your accounts.")),
					new ReplacementField("<Notes>", false, new ParaReplacementFieldSection("Notes", @"{\rtf1\ansi\deff0 {\b Rich} notes from RTF\par}")),
					new ReplacementField("<Prices>", false, table),
					new ReplacementField("<Logo>", false, new ImageReplacementFieldSection(new OSXImage(new NSImage(NSData.FromArray(Png(40, 20)))))),
					new ReplacementField("<Chart>", false, new ChartReplacementFieldSection(chart, ChartShapeType.Column)),
					new ReplacementField("<Terms>", true, new ParaReplacementFieldSection("Terms", "Payment is due monthly.")),
				}),
				new TemplateDocument(Template("second.docx", "Direct debit for <ClientName>"), new[] { name }),
			};
		}

		string Template(string name, params string[] paragraphs)
		{
			var path = Path.Combine(_folder, name);
			using (var document = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
			{
				// Each string becomes one paragraph with a single run, so every tag sits whole in
				// one run; Preserve keeps leading and trailing spaces.
				document.AddMainDocumentPart().Document = new W.Document(new W.Body(paragraphs.Select(p => new W.Paragraph(new W.Run(new W.Text(p) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })))));
			}
			return path;
		}

		static byte[] Png(int width, int height)
		{
			// A plain red image of the given size, encoded as PNG; the logo uses 40 by 20.
			using (var bitmap = new Bitmap(width, height))
			using (var stream = new MemoryStream())
			{
				using (var graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(System.Drawing.Color.Red);
				}
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// The body's text with "[image]" for each drawing and "\f" for each page break, in document order.
		/// </summary>
		static string Flatten(W.Body body)
		{
			var text = new StringBuilder();
			// Descendants walks in document order and visits a parent before its children, so each
			// paragraph's newline comes before its text: paragraphs A and B give \nA\nB. Breaks
			// other than page breaks, including plain line breaks with no type, add nothing.
			foreach (var element in body.Descendants())
			{
				if (element is W.Text)
					text.Append(((W.Text)element).Text);
				else if (element is W.Drawing)
					text.Append("[image]");
				else if (element is W.Break && ((W.Break)element).Type != null && ((W.Break)element).Type.Value == W.BreakValues.Page)
					text.Append('\f');
				else if (element is W.Paragraph)
					text.Append('\n');
			}
			return text.ToString();
		}

		/// <summary>
		/// Each part follows the one before in the text, spaces left out of both.
		/// </summary>
		static void AssertInOrder(string text, params string[] parts)
		{
			var index = 0;
			// Spaces are removed from the text and from every part, so differences in spacing
			// between runs or in extracted PDF text do not matter.
			text = text.Replace(" ", string.Empty);
			foreach (var part in parts.Select(p => p.Replace(" ", string.Empty)))
			{
				var found = text.IndexOf(part, index, StringComparison.Ordinal);
				Assert.True(found >= 0, string.Format("\"{0}\" not found in order in: {1}", part, text));
				// The next search starts after this match, so a part listed twice, such as
				// [image], needs two occurrences.
				index = found + part.Length;
			}
		}

		/// <summary>
		/// Presses and releases the mouse on the button once it shows in a window, laid out.
		/// </summary>
		static void Click(NSView button)
		{
			Assert.True(ProgramHost.PumpUntil(() => button.Window != null && !button.Frame.IsEmpty));
			// ConvertPointToView with null gives the centre in window base coordinates, the space
			// an event location is given in.
			var centre = button.ConvertPointToView(new PointF(button.Bounds.Width / 2, button.Bounds.Height / 2), null);
			button.MouseDown(new NSEvent(NSEventType.LeftMouseDown, centre));
			button.MouseUp(new NSEvent(NSEventType.LeftMouseUp, centre));
		}

		static void Type(NSTextField field, string text)
		{
			field.StringValue = text;
			// Setting StringValue from code posts no change notification in AppKit, so the
			// control's text-did-change handling is called by hand with such a notification, as
			// typing would.
			field.TextDidChange(NSNotification.FromName("NSControlTextDidChangeNotification", field));
		}
	}
}
