/*
 * Drives the whole program through ProgramHost: each test logs in, reaches private fields by name
 * with ProgramHost.Get, presses icons and links with synthetic events, and pumps the main loop
 * until a condition holds or a timeout passes. The constructor swaps standard output for a
 * StringWriter and Dispose puts it back. xUnit builds a new instance for each test, so each test
 * reads only its own OpenUrl lines.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using AF.Common;
using App.Dashboard.Common;
using App.Dashboard.OSX;
using DORNEVAN.Dashboard;
using DORNEVAN.OSX;
using MonoMac.AppKit;
using MonoMac.WebKit;
using Xunit;

namespace EnterpriseApps.Tests
{
	/// <summary>
	/// The dashboard after login, and the small modules its icons open; what the stand-in workspace
	/// opens is read back from standard output.
	/// </summary>
	public class DashboardTests : IDisposable
	{
		const string BenchMarkId = "93312129-15f9-4ce5-a837-e864e4a76a74";
		const string ItpId = "ac3aeb9f-64e5-4b96-979f-6edb3df6d217";
		const string TuId = "1e7f6ff2-555d-4060-b101-416c705e057d";
		const string NoticeLink = "https://www.garmetro.example/notices/training";

		/// <summary>
		/// Kept so Dispose can put standard output back; without that, tests run later in the
		/// process would keep writing into this instance's writer.
		/// </summary>
		readonly TextWriter _console = Console.Out;
		readonly StringWriter _output = new StringWriter();

		public DashboardTests()
		{
			// The synchronized wrapper puts every write behind one lock, so lines written from
			// other threads while the loop is pumped do not interleave inside the StringWriter.
			Console.SetOut(TextWriter.Synchronized(_output));
		}

		public void Dispose()
		{
			Console.SetOut(_console);
		}

		[Theory]
		[InlineData("demo@example.com", "demo", null)]
		[InlineData("viewer@example.com", "viewer", ItpId)]
		public void EveryModuleHasAnIconWithTheEditionsOfTheUsersFeatures(string email, string password, string onlyAvailable)
		{
			var platform = StartDashboard(email, password);

			// The first application is the dashboard itself (MainWindow reads its controller from
			// Applications[0]), so the icons must match the remaining applications in the same
			// order.
			var modules = Framework(platform).Applications.Skip(1).Select(a => a.AppId).ToArray();
			var icons = Icons(platform);
			Assert.Equal(13, icons.Length);
			Assert.Equal(modules, icons.Select(i => Info(i).Application.AppId));
			foreach (var icon in icons)
			{
				var edition = Info(icon).Editions.Single();
				// With the viewer row, only the icon whose AppId is ItpId has an available
				// edition; with the null row, every edition must be available.
				Assert.Equal(onlyAvailable == null || Info(icon).Application.AppId == new Guid(onlyAvailable), edition.Available);
				Assert.NotNull(((Lib.OSX.OSXImage)edition.Icon).Image);
			}
		}

		[Fact]
		public void HoveringAnIconShowsItsEditionAndAClickOnAnUnavailableModuleOpensNothing()
		{
			var platform = StartDashboard("viewer@example.com", "viewer");
			var benchMark = Icon(platform, BenchMarkId);

			// A null event is enough for the icon to ask the shared PopoverController to show its
			// popover.
			benchMark.MouseEntered(null);
			Assert.True(PopoverController.Instance.CheckShown(benchMark));
			var popover = ProgramHost.Get<NSPopover>(PopoverController.Instance, "popoverWindow");
			// Single throws unless the popover holds exactly one PopupView containing exactly one
			// PopOutView, whose text field carries the hovered module's text.
			var item = popover.ContentViewController.View.Subviews.OfType<PopupView>().Single().Subviews.OfType<PopOutView>().Single();
			Assert.Equal("Access your GARMETRO BenchMark software", ProgramHost.Get<NSTextField>(item, "_textField").StringValue);

			foreach (var icon in Icons(platform).Where(i => !Info(i).Editions.Any(e => e.Available)))
			{
				Click(icon);
			}
			Assert.False(PopoverController.Instance.CheckShown(benchMark));
			// The condition never holds, so this pumps the loop for the whole timeout of 1, giving
			// any posted open time to print before the check.
			ProgramHost.PumpUntil(() => false, 1);
			Assert.DoesNotContain("OpenUrl:", _output.ToString());
		}

		[Fact]
		public void AClickOnEachSmallModuleOpensItsAddress()
		{
			var platform = StartDashboard("demo@example.com", "demo");
			// Addresses that carry the session hold it data-escaped, so the expected strings are
			// built from the escaped token.
			var token = Uri.EscapeDataString(Framework(platform).UserSessionToken);
			var expected = new[]
			{
				new[] { BenchMarkId, "https://benchmark.garmetro.example/login?session=" + token },
				new[] { "d64d21dd-19de-4073-b64c-c3fbf73250d7", "https://contoso.example" },
				new[] { "5942282d-754c-4468-aed9-7b9327ae7945", "https://scheduling.example/schedule.php" },
				new[] { "d39a37d3-47d7-4b9a-9045-d27b8fd232b9", "https://ontrack.example/account/login?session=" + token },
				new[] { "fb0df19b-6314-4aa5-927a-8c39642fcd8a", "http://www.vendor.example/software-downloads" },
				new[] { "c09bc4c6-75cf-4265-ac92-c1f1cbe88f14", "https://sstw.garmetro.example/account/link?session=" + token },
				new[] { "218959c5-b757-498f-8bf0-2dc9b59c2892", "https://pelbevel.garmetro.example/account/logon?token=" + token },
				new[] { "89539382-f9db-4452-856d-089430e38a35", "http://www.members-portal.example/member-training" },
				// The demo user's division is 1 and DalreVik feature 4 is the rating.
				new[] { "99f13ecb-0410-400d-803e-85560224894b", "http://guide.example/GARMETROHome.aspx?strRating=4&customerId=1" },
				new[] { "ff6bda04-1c5a-4a89-ba70-de3c475232b5", "http://garmetro.example/whats-new-from-garmetro" },
			};

			foreach (var module in expected)
			{
				var line = "OpenUrl: " + module[1];
				Click(Icon(platform, module[0]));
				// Each click waits up to 10 for its own line before the next click, so the order
				// checked below is the order of the clicks.
				Assert.True(ProgramHost.PumpUntil(() => _output.ToString().Contains(line), 10), "Not opened: " + module[1]);
			}
			// Exactly these lines in this order: a module opened twice or any extra open fails
			// here.
			Assert.Equal(expected.Select(m => "OpenUrl: " + m[1]), OpenedUrls());

			// Without its page, a module shown again fails as on its first start, and the program goes on.
			platform.FileDelete("s/1/917792e7-423d-4d20-b814-052c19461704/appglobalinfo");
			Click(Icon(platform, "218959c5-b757-498f-8bf0-2dc9b59c2892"));
			ProgramHost.PumpUntil(() => false, 1);
			// The count is unchanged, so the second click opened no address.
			Assert.Equal(expected.Length, OpenedUrls().Length);
		}

		[Fact]
		public void AMovedIconIsInTheSamePlaceAfterLoggingOutAndInAgain()
		{
			var platform = StartDashboard("demo@example.com", "demo");
			var icon = Icon(platform, BenchMarkId);
			var before = icon.Frame;

			// Dragged to the left of the ellipse, the icon stops on its outline at that height.
			NSApplication.SharedApplication.PostEvent(new NSEvent(NSEventType.LeftMouseDragged, new PointF(20, 315)), false);
			NSApplication.SharedApplication.PostEvent(new NSEvent(NSEventType.LeftMouseUp, new PointF(20, 315)), false);
			icon.MouseDown(new NSEvent(NSEventType.LeftMouseDown, new PointF(before.X + 50, before.Y + 50)));
			var moved = icon.Frame;
			Assert.NotEqual(before, moved);
			// The pointer is at x 20, but the centre lands near x 160 at height 315; Y is compared
			// after rounding to one decimal place.
			Assert.InRange(moved.X + 50, 155, 165);
			Assert.Equal(315, moved.Y + 50, 1);

			var centre = ProgramHost.Get<CenterView>(MainWindow(platform), "_centerView");
			// The centre view has a single button, and pressing it logs out: the login window
			// shows and the dashboard window goes away.
			centre.Subviews.OfType<NSButton>().Single().PerformClick(null);
			var login = ProgramHost.LoginWindow(platform);
			Assert.True(ProgramHost.PumpUntil(() => login.Window.IsVisible));
			Assert.Empty(DashboardWindows());
			Assert.Empty(OpenedUrls());

			ProgramHost.Login(login, "demo@example.com", "demo");
			Assert.True(ProgramHost.PumpUntil(() => DashboardWindows().Length == 1));
			Assert.Equal(13, Icons(platform).Length);
			// The frame is the one the drag left, not the starting one, so the position outlives
			// the session.
			Assert.Equal(moved, Icon(platform, BenchMarkId).Frame);
		}

		[Fact]
		public void TheNoticesShowAndTheirLinkOpensInTheBrowser()
		{
			var platform = StartDashboard("demo@example.com", "demo");
			var web = ProgramHost.Get<WebView>(MainWindow(platform), "_browserView");
			// The stub WebView keeps the HTML given to LoadHtmlString, so the notices can be read
			// back as text.
			var notices = web.Html;
			Assert.Contains("href=\"" + NoticeLink + "\"", notices);

			web.ClickLink(NoticeLink);
			Assert.Equal(new[] { "OpenUrl: " + NoticeLink }, OpenedUrls());
			// The stub WebView sets Html to null on any navigation it goes ahead with, so
			// unchanged HTML shows that the program's policy delegate ignored the click and opened
			// the link elsewhere.
			Assert.Equal(notices, web.Html);
		}

		[Fact]
		public void TheSilentSyncBringsNoticesChangedOnTheServerToThePanel()
		{
			var platform = StartDashboard("demo@example.com", "demo");
			var web = ProgramHost.Get<WebView>(MainWindow(platform), "_browserView");
			var html = "<p>Office closed on Friday " + Guid.NewGuid().ToString("N") + ". <a href=\"" + NoticeLink + "\">Details</a></p>";

			// Someone else changes the notices on the server meanwhile.
			var notesType = typeof(App.Dashboard.Common.Application).Assembly.GetType("App.Dashboard.Common.NotificationsPage");
			var notes = (Page)Activator.CreateInstance(notesType, true);
			notesType.GetProperty("HTML").SetValue(notes, html);
			var service = new AFCoreLib.ApplicationFramework(false);
			var page = new AFCoreLib.ApplicationFrameworkService.PageDTO { Path = "1/917792e7-423d-4d20-b814-052c19461704/1/dashboardnotes", Content = notes.Serialise() };
			service.SynchronisePhase2(service.Login("viewer@example.com", "viewer").Token, new[] { page }, new int[0], new int[0]);
			Assert.NotEqual(html, web.Html);

			// Ten minutes later.
			ProgramHost.Get<System.Threading.Timer>(Framework(platform).Applications[0], "_syncTimer").Change(0, System.Threading.Timeout.Infinite);
			Assert.True(ProgramHost.PumpUntil(() => web.Html == html));
		}

		[Fact]
		public void AUserWithDashboardFeatureOneGoesStraightToTimesUp()
		{
			var platform = ProgramHost.Start();
			var login = ProgramHost.LoginWindow(platform);
			Assert.True(ProgramHost.PumpUntil(() => login.Window.IsVisible));
			ProgramHost.Login(login, "tu@example.com", "tu");

			// Applications stays null until the login has been handled.
			Assert.True(ProgramHost.PumpUntil(() => Framework(platform).Applications != null));
			var tu = Framework(platform).Applications.Single(a => a.AppId == new Guid(TuId));
			Assert.True(ProgramHost.PumpUntil(() => TuWindowShows(tu)));
			Assert.Empty(DashboardWindows());
		}

		static bool TuWindowShows(IApplication tu)
		{
			// The controller is null until the module builds its window, so this is true only once
			// that window exists and is visible.
			var controller = ProgramHost.Get<NSWindowController>(tu.UI, "_mainWindowController");
			return controller != null && controller.Window.IsVisible;
		}

		/// <summary>
		/// Logs in and waits for the dashboard's first silent sync, which brings the notices.
		/// </summary>
		static OSXPlatform StartDashboard(string email, string password)
		{
			var platform = ProgramHost.StartLoggedIn(email, password);
			var web = ProgramHost.Get<WebView>(MainWindow(platform), "_browserView");
			// The notices arrive only with the first silent sync and the HTML stays empty until
			// then; the tests that read the panel rely on this wait.
			Assert.True(ProgramHost.PumpUntil(() => !string.IsNullOrEmpty(web.Html)), "No notices");
			return platform;
		}

		static AppFw Framework(OSXPlatform platform)
		{
			return ProgramHost.Get<AppFw>(platform, "_aF");
		}

		static MainWindowController MainWindow(OSXPlatform platform)
		{
			return ProgramHost.Get<MainWindowController>(Framework(platform).Applications[0].UI, "_mainWindowController");
		}

		static AppView[] Icons(OSXPlatform platform)
		{
			return ProgramHost.Get<CenterView>(MainWindow(platform), "_centerView").Subviews.OfType<AppView>().ToArray();
		}

		static AppView Icon(OSXPlatform platform, string appId)
		{
			return Icons(platform).Single(i => Info(i).Application.AppId == new Guid(appId));
		}

		static ApplicationInfo Info(AppView icon)
		{
			return ProgramHost.Get<ApplicationInfo>(icon, "_appInfo");
		}

		static NSWindow[] DashboardWindows()
		{
			// Dashboard windows are told apart by their title; hidden ones do not count.
			return NSApplication.SharedApplication.Windows.Where(w => w.IsVisible && w.Title == "GARMETRO Apps").ToArray();
		}

		/// <summary>
		/// A mouse down and up on the icon, without a drag between.
		/// </summary>
		static void Click(AppView icon)
		{
			var centre = new PointF(icon.Frame.X + 50, icon.Frame.Y + 50);
			// The release is queued before MouseDown, so the press ends without a drag and counts
			// as a click.
			NSApplication.SharedApplication.PostEvent(new NSEvent(NSEventType.LeftMouseUp, centre), false);
			icon.MouseDown(new NSEvent(NSEventType.LeftMouseDown, centre));
		}

		string[] OpenedUrls()
		{
			// Output is split on \n and any trailing \r is removed, so either line ending gives
			// the same list.
			return _output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("OpenUrl: ")).ToArray();
		}
	}
}
