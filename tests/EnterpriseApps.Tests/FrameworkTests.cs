using System.Linq;
using DORNEVAN.OSX;
using MonoMac.AppKit;
using Xunit;

namespace EnterpriseApps.Tests
{
	public class FrameworkTests
	{
		[Fact]
		public void WrongPasswordShowsTheErrorAndTheRightOneOpensTheDashboard()
		{
			var platform = ProgramHost.Start();
			var login = ProgramHost.LoginWindow(platform);
			Assert.True(ProgramHost.PumpUntil(() => login.Window.IsVisible));

			var error = ProgramHost.Get<NSImageView>(login, "ImageViewErrorMessage");
			ProgramHost.Login(login, "demo@example.com", "wrong");
			Assert.True(ProgramHost.PumpUntil(() => !error.Hidden));
			Assert.True(login.Window.IsVisible);

			ProgramHost.Login(login, "demo@example.com", "demo");
			Assert.True(ProgramHost.PumpUntil(() => !login.Window.IsVisible));
			Assert.True(error.Hidden);
			Assert.True(ProgramHost.PumpUntil(() => NSApplication.SharedApplication.Windows.Any(w => w.IsVisible && w.Title == "GARMETRO Apps")));
		}
	}
}
