/*
 * Runs the built app under mono with redirected streams and checks that its combined stdout and
 * stderr contain the launch and licence markers and that it exited nonzero.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EnterpriseApps.Tests
{
	public class StartTests
	{
		[Fact]
		public void ProgramStartsFromMainMenuAndStopsAtTheLicenceRefusal()
		{
			var exe = Path.Combine(ProgramHost.Folder, "GarmetroApps.exe");
			var info = new ProcessStartInfo("mono", "\"" + exe + "\"")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				RedirectStandardInput = true,
			};
			using (var process = Process.Start(info))
			{
				// Closing stdin makes any read for input see end of stream instead of waiting.
				process.StandardInput.Close();
				// Both streams drain concurrently before the wait, so a full pipe buffer cannot
				// stall the child.
				var output = process.StandardOutput.ReadToEndAsync();
				var error = process.StandardError.ReadToEndAsync();
				Assert.True(process.WaitForExit(60000));
				var all = output.Result + error.Result;

				Assert.NotEqual(0, process.ExitCode);
				Assert.Contains("AppDelegate.DidFinishLaunching", all);
				Assert.Contains("License.SetLicense", all);
			}
		}
	}
}
