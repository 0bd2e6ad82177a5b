using System.Linq;
using DORNEVAN.OSX;
using MonoMac.AppKit;
using Xunit;

namespace EnterpriseApps.Tests
{
	public class FrameworkTests
	{
		static LoginWindowController LoginWindow(OSXPlatform platform)
		{
			return ProgramHost.Get<LoginWindowController>(platform, "_loginWindowController");
		}

		static void Login(LoginWindowController login, string email, string password)
		{
			ProgramHost.Get<NSTextField>(login, "TextFieldUserName").StringValue = email;
			ProgramHost.Get<NSSecureTextField>(login, "TextFieldPassword").StringValue = password;
			ProgramHost.Get<NSButton>(login, "ButtonLogin").PerformClick(null);
		}

		[Fact]
		public void WrongPasswordShowsTheErrorAndTheRightOneOpensTheDashboard()
		{
			var platform = ProgramHost.Start();
			var login = LoginWindow(platform);
			Assert.True(ProgramHost.PumpUntil(() => login.Window.IsVisible));

			var error = ProgramHost.Get<NSImageView>(login, "ImageViewErrorMessage");
			Login(login, "demo@example.com", "wrong");
			Assert.True(ProgramHost.PumpUntil(() => !error.Hidden));
			Assert.True(login.Window.IsVisible);

			Login(login, "demo@example.com", "demo");
			Assert.True(ProgramHost.PumpUntil(() => !login.Window.IsVisible));
			Assert.True(error.Hidden);
			Assert.True(ProgramHost.PumpUntil(() => NSApplication.SharedApplication.Windows.Any(w => w.IsVisible && w.Title == "GARMETRO Apps")));
		}
	}
}
