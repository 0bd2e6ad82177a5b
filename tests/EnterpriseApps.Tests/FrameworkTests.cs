/*
 * End-to-end checks that start the whole program through ProgramHost, drive its windows by pumping
 * the main loop, and test the framework object read from the platform's "_aF" field. Framework
 * calls run on a worker task while the main loop is pumped, the same way modules call it, so any
 * UI a call raises, such as the sync conflict overlay, can appear and be answered. Results on the
 * service side are read from the files in ProgramHost.ServerDataFolder, with page content decoded
 * from store.xml. Tests that leave a start logged in end with WaitForFirstSync, so no sync from
 * that start is still writing pages when the next test begins.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using AF.Common;
using DORNEVAN.OSX;
using Lib.Common.Pages;
using MonoMac.AppKit;
using Xunit;

namespace EnterpriseApps.Tests
{
	public class FrameworkTests
	{
		/// <summary>
		/// Ids matched against IApplication.AppId to pick modules out of fw.Applications.
		/// </summary>
		static readonly Guid ItpId = new Guid("AC3AEB9F-64E5-4B96-979F-6EDB3DF6D217");
		static readonly Guid WhatsNewId = new Guid("FF6BDA04-1C5A-4A89-BA70-DE3C475232B5");

		[Fact]
		public void WrongPasswordShowsTheErrorAndTheRightOneOpensTheDashboard()
		{
			// Start with no stored session to reuse, so the program waits at the login window
			// instead of opening the dashboard.
			var platform = ProgramHost.Start();
			var login = ProgramHost.LoginWindow(platform);
			Assert.True(ProgramHost.PumpUntil(() => login.Window.IsVisible));

			// Fetched before logging in so the same view can be checked again after the good
			// password.
			var error = ProgramHost.Get<NSImageView>(login, "ImageViewErrorMessage");
			ProgramHost.Login(login, "demo@example.com", "wrong");
			// A wrong password unhides the error image and leaves the login window up.
			Assert.True(ProgramHost.PumpUntil(() => !error.Hidden));
			Assert.True(login.Window.IsVisible);

			ProgramHost.Login(login, "demo@example.com", "demo");
			// The dashboard is found only by a visible window with this title.
			Assert.True(ProgramHost.PumpUntil(() => !login.Window.IsVisible));
			Assert.True(error.Hidden);
			Assert.True(ProgramHost.PumpUntil(() => NSApplication.SharedApplication.Windows.Any(w => w.IsVisible && w.Title == "GARMETRO Apps")));
			WaitForFirstSync(Fw(platform));
		}

		[Fact]
		public void PageWrittenByAModuleReachesTheServiceAndComesBackAfterItsFileIsRemoved()
		{
			var platform = ProgramHost.StartLoggedIn();
			var fw = Fw(platform);
			var dashboard = fw.Applications[0];
			// A fresh GUID keeps the name unique, because the service keeps pages from earlier
			// tests.
			var name = "@/@/@/@/note-" + Guid.NewGuid().ToString("N");
			fw.PageWrite(dashboard, name, new CompanySettingsPage { BankName = "First Bank" }, "note");
			// The page's file path is read back from the page itself, not built from its name.
			var path = fw.PageRead<CompanySettingsPage>(dashboard, name).Path;

			// A silent sync sends the new page up; ServerContent then finds it by that path.
			Sync(fw, dashboard, true);
			Assert.Contains("First Bank", ServerContent(path));

			// With the local file gone, PageRead returns null until the next sync brings the page
			// back from the service.
			File.Delete(platform.FilePath("s/" + path));
			Assert.Null(fw.PageRead<CompanySettingsPage>(dashboard, name));
			Sync(fw, dashboard, true);
			Assert.Equal("First Bank", fw.PageRead<CompanySettingsPage>(dashboard, name).BankName);
		}

		[Theory]
		[InlineData("ButtonAction1", "Local", "Local", false)]
		[InlineData("ButtonAction2", "Server", "Server", false)]
		[InlineData("ButtonAction3", "Local", "Server", false)]
		[InlineData("ButtonKeepBoth", "Server", "Server", true)]
		public void PageChangedOnBothSidesAsksAndEachAnswerDoesWhatItSays(string button, string localAfter, string serverAfter, bool copyKept)
		{
			var platform = ProgramHost.StartLoggedIn();
			var fw = Fw(platform);
			var itp = fw.Applications.First(a => a.AppId == ItpId);
			itp.Show();
			var name = "@/@/@/@/@/conflict-" + Guid.NewGuid().ToString("N");
			fw.PageWrite(itp, name, new CompanySettingsPage { BankName = "Base" }, "base");
			var path = fw.PageRead<CompanySettingsPage>(itp, name).Path;
			var file = platform.FilePath("s/" + path);
			Sync(fw, itp, true);
			// The file's bytes after the first sync: the base that both sides later move away
			// from.
			var syncedBase = File.ReadAllBytes(file);

			// Another computer changes the page on the service; this one changes its copy of the base.
			fw.PageWrite(itp, name, new CompanySettingsPage { BankName = "Server" }, "server");
			// This sync sends "Server" to the service and leaves the local file holding it too.
			Sync(fw, itp, true);
			// Putting the old bytes back makes the local copy look like the base again, so the
			// next write is a local change against a base the service has already moved past.
			File.WriteAllBytes(file, syncedBase);
			fw.PageWrite(itp, name, new CompanySettingsPage { BankName = "Local" }, "local");

			// Not silent, so the sync stops to ask. It runs on a task because it only completes
			// after a button in the overlay is pressed on the pumped main loop.
			var sync = Task.Run(() => fw.Synchronise(itp, false, new string[0], new Guid[0]));
			SynchronizingViewController overlay = null;
			Assert.True(ProgramHost.PumpUntil(() =>
			{
				// The overlay controller exists only once the sync shows its UI, so both fields
				// are read again and null-checked on every pump.
				var syncUI = ProgramHost.Get<OSXSynchronisationUserInterface>(platform, "_synchronisationUserInterface");
				overlay = syncUI == null ? null : ProgramHost.Get<SynchronizingViewController>(syncUI, "_synchronizingVC");
				return overlay != null && !ProgramHost.Get<NSView>(overlay, "ViewHostOptions").Hidden;
			}));
			// The summaries show each side's write comment, "local" and "server", not the bank
			// names.
			Assert.Equal("local", ProgramHost.Get<NSTextField>(overlay, "TextFieldSumaryOptionSync1").StringValue);
			Assert.Equal("server", ProgramHost.Get<NSTextField>(overlay, "TextFieldSumaryOptionSync2").StringValue);
			ProgramHost.Get<NSButton>(overlay, button).PerformClick(null);
			Assert.True(ProgramHost.PumpUntil(() => sync.IsCompleted));
			sync.Wait();

			// Going by the InlineData: Action1 puts Local on both sides, Action2 puts Server on
			// both, Action3 leaves them different, and KeepBoth takes Server and keeps Local as a
			// second page.
			Assert.Equal(localAfter, fw.PageRead<CompanySettingsPage>(itp, name).BankName);
			Assert.Contains(serverAfter, ServerContent(path));
			// Any page under this name other than the original path is the kept copy, and it must
			// have reached the service as well.
			var copies = fw.PageEnumerate(itp, name).Where(p => p != path).ToArray();
			Assert.Equal(copyKept ? 1 : 0, copies.Length);
			if (copyKept)
			{
				Assert.Equal("Local", fw.PageRead<CompanySettingsPage>(itp, copies[0]).BankName);
				Assert.Contains("Local", ServerContent(copies[0]));
			}
		}

		[Fact]
		public void NextStartGoesStraightInOnTheStoredSession()
		{
			// Token from a first, logged-in start. The second start keeps its local pages, and the
			// stored session with them.
			var token = Fw(ProgramHost.StartLoggedIn()).UserSessionToken;

			var platform = ProgramHost.Start(keepLocalPages: true);
			Assert.True(ProgramHost.PumpUntil(() => NSApplication.SharedApplication.Windows.Any(w => w.IsVisible && w.Title == "GARMETRO Apps")));
			Assert.False(ProgramHost.LoginWindow(platform).Window.IsVisible);
			// The same token shows the stored session was reused rather than a new login made.
			Assert.Equal(token, Fw(platform).UserSessionToken);
			WaitForFirstSync(Fw(platform));
		}

		[Fact]
		public void AnInvalidStoredSessionShowsTheLoginWindow()
		{
			var first = ProgramHost.StartLoggedIn();
			var session = first.FilePath("u/session");
			var token = Fw(first).UserSessionToken;
			// Swaps the token inside the stored session file for a random one, so the next start
			// finds a session that does not log in.
			File.WriteAllText(session, File.ReadAllText(session).Replace(token, Guid.NewGuid().ToString("N")));

			var platform = ProgramHost.Start(keepLocalPages: true);
			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.LoginWindow(platform).Window.IsVisible));
			// Applications stays null while nobody is logged in.
			Assert.Null(Fw(platform).Applications);
		}

		[Fact]
		public void LogoutShowsTheLoginWindowAgain()
		{
			var platform = ProgramHost.StartLoggedIn();
			var dashboardWindow = NSApplication.SharedApplication.Windows.First(w => w.IsVisible && w.Title == "GARMETRO Apps");
			// The logout button is found by its action selector among all descendants of the
			// content view.
			var logout = Descendants(dashboardWindow.ContentView).OfType<NSButton>().First(b => b.Action != null && b.Action.Name == "logout:");
			logout.PerformClick(null);

			Assert.True(ProgramHost.PumpUntil(() => ProgramHost.LoginWindow(platform).Window.IsVisible));
			// Logging out deletes the stored session file and clears the token.
			Assert.False(platform.FileExists("u/session"));
			Assert.Null(Fw(platform).UserSessionToken);
		}

		[Fact]
		public void UsageRecordsReachTheService()
		{
			var platform = ProgramHost.StartLoggedIn();
			var fw = Fw(platform);
			var usage = Path.Combine(ProgramHost.ServerDataFolder, "usage.txt");
			// Counts tab-separated usage lines for this user and module with 0 in the next field.
			// Counts are compared with before, because usage.txt keeps lines from earlier tests.
			Func<int> whatsNewLines = () => File.Exists(usage) ? File.ReadAllLines(usage).Count(l => l.Contains("\tdemo@example.com\t" + WhatsNewId + "\t0\t")) : 0;
			var before = whatsNewLines();
			var whatsNew = fw.Applications.First(a => a.AppId == WhatsNewId);

			fw.ActivateApplication(whatsNew);
			// Activation alone sends nothing; the record goes out with this sync.
			Sync(fw, fw.Applications[0], true);
			Assert.Equal(before + 1, whatsNewLines());

			// What is used before logging out goes out with that session, not the next user's.
			fw.ActivateApplication(whatsNew);
			fw.Logout();
			// No sync is called here: the second record arrives through Logout itself.
			Assert.True(ProgramHost.PumpUntil(() => whatsNewLines() == before + 2));
		}

		[Fact]
		public void TemplateDocumentUploadsShowsAndReverts()
		{
			var fw = Fw(ProgramHost.StartLoggedIn());
			// Id 0 uploads a new document, and the id returned is used to replace and revert it.
			var uploaded = Worker(() => fw.UploadTemplateDocument(0, ProgramHost.Template("first")));
			Assert.True(uploaded.DocumentId > 0);
			// A first upload has nothing earlier to revert to.
			Assert.False(uploaded.CanRevert);
			Assert.Equal("first", Pdf(uploaded));

			var replaced = Worker(() => fw.UploadTemplateDocument(uploaded.DocumentId, ProgramHost.Template("second")));
			Assert.True(replaced.CanRevert);
			Assert.Equal("second", Pdf(replaced));

			// Reverting goes back one step, to "first", and leaves nothing further to revert.
			var reverted = Worker(() => fw.RevertTemplateDocument(uploaded.DocumentId));
			Assert.False(reverted.CanRevert);
			Assert.Equal("first", Pdf(reverted));
			// Fetching the document again returns the reverted content.
			Assert.Equal("first", Pdf(Worker(() => fw.GetTemplateDocumentInfo(uploaded.DocumentId))));
		}

		[Theory]
		[InlineData("demo@example.com", "demo", "99F13ECB-0410-400D-803E-85560224894B", new[] { 0, 4 })]
		[InlineData("demo@example.com", "demo", "1E7F6FF2-555D-4060-B101-416C705E057D", new[] { 0, 2, 3, 4, 5 })]
		[InlineData("viewer@example.com", "viewer", "AC3AEB9F-64E5-4B96-979F-6EDB3DF6D217", new[] { 0 })]
		[InlineData("viewer@example.com", "viewer", "99F13ECB-0410-400D-803E-85560224894B", new int[0])]
		public void EachModuleGetsTheUsersFeatureCodes(string email, string password, string appId, int[] codes)
		{
			var fw = Fw(ProgramHost.StartLoggedIn(email, password));
			// Both sides are sorted before comparing, so the order GetFeatures returns does not
			// matter; an empty array means no codes for that module.
			Assert.Equal(codes, fw.GetFeatures(fw.Applications.First(a => a.AppId == new Guid(appId))).OrderBy(c => c));
		}

		/// <summary>
		/// Logs in and waits until the dashboard's first sync is over, so no sync of this start
		/// still writes pages when the next test clears the local folder.
		/// </summary>
		static void WaitForFirstSync(AppFw fw)
		{
			// Waits until this page exists locally, then runs one more silent sync through to its
			// end.
			Assert.True(ProgramHost.PumpUntil(() => fw.PageExists(fw.Applications[0], "@/hmrc")));
			Sync(fw, fw.Applications[0], true);
		}

		static AppFw Fw(OSXPlatform platform)
		{
			return ProgramHost.Get<AppFw>(platform, "_aF");
		}

		/// <summary>
		/// Runs on a worker, as the modules call the framework, and pumps the main loop meanwhile.
		/// </summary>
		static T Worker<T>(Func<T> call)
		{
			var task = Task.Run(call);
			// Fails on a PumpUntil timeout. Result rethrows any exception from the call, wrapped
			// in an AggregateException.
			Assert.True(ProgramHost.PumpUntil(() => task.IsCompleted));
			return task.Result;
		}

		static void Sync(AppFw fw, IApplication app, bool silent)
		{
			// No extra page names or app ids are passed; returning 0 lets the Func overload of
			// Worker be used.
			Worker(() => { fw.Synchronise(app, silent, new string[0], new Guid[0]); return 0; });
		}

		/// <summary>
		/// The page's content as the stand-in service stores it.
		/// </summary>
		static string ServerContent(string path)
		{
			// Single throws if the path is missing or stored twice. Paths are compared ignoring
			// case, and Content holds base64 of UTF-8 text.
			var page = XDocument.Load(Path.Combine(ProgramHost.ServerDataFolder, "store.xml")).Descendants("StoredPage")
				.Single(p => string.Equals((string)p.Element("Path"), path, StringComparison.OrdinalIgnoreCase));
			return Encoding.UTF8.GetString(Convert.FromBase64String((string)page.Element("Content")));
		}

		static string Pdf(TemplateDocumentInfo info)
		{
			var text = ProgramHost.PdfText(info.PDFTempFilename);
			// The temp PDF is deleted once read, so each call leaves no file behind.
			File.Delete(info.PDFTempFilename);
			return text;
		}

		static System.Collections.Generic.IEnumerable<NSView> Descendants(NSView view)
		{
			// Depth-first, with each view before its own subviews; the root itself is not
			// included.
			return view.Subviews.SelectMany(v => new[] { v }.Concat(Descendants(v)));
		}
	}
}
