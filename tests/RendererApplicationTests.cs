/*
 * Runs the console renderer end to end, mostly as a mono child process whose standard output is
 * checked, and once in process to test the single-instance guard. Run is the shared step: it
 * checks the exit code and two log lines every run must print. The last case builds the bootstrap
 * context directly and checks which instances it hands out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Daldarix.Common.AppFramework.Contexts;
using Daldarix.Common.Interfaces.System;
using Daldarix.ObjectPanarchy.Panarchy;
using Xunit;

namespace Daldarix.Applications.OfflineRendererConsole {
	public class RendererApplicationTests {
		private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
		/// <summary>
		/// GetTempFileName creates an empty file, so this path exists and passes the renderer's
		/// File.Exists check.
		/// </summary>
		private static readonly string Document = Path.GetTempFileName();
		/// <summary>
		/// The last line the licence stub logs; every run must end with it, error exits included.
		/// </summary>
		private const string Released = "DEBUG No license was held; nothing to release.";

		private static string Run(string folder, string arguments, int exitCode) {
			var startInfo = new ProcessStartInfo("mono", Path.Combine(folder, "OfflineRendererConsole.exe") + " " + arguments) {
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			using (Process process = Process.Start(startInfo)) {
				// Reading to the end before WaitForExit keeps a full output pipe from blocking the
				// child process.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Equal(exitCode, process.ExitCode);
				Assert.Contains("DEBUG EventWaitHandle createde successfully", output);
				Assert.EndsWith(Released, output.Trim());
				return output;
			}
		}

		[Fact]
		public void RendersAnExistingDocumentOnly() {
			// 2147483647 is Int32.MaxValue; in the second run the ".missing" suffix names no file,
			// so the renderer logs an error and returns 1.
			Assert.Contains("INFO Rendering " + Document + ": trial mode False, upper limit 2147483647, legacy material mode 0.", Run(Bin, "-document=" + Document, 0));
			Assert.Contains("ERROR No document to render", Run(Bin, "-document=" + Document + ".missing", 1));
		}

		[Fact]
		public void TrialOptionCountsWhateverItsValue() {
			// GetOption gives "no" here and "" for a bare -trial, neither null, so the option's
			// presence alone is expected to turn trial mode on, in any argument order.
			Assert.Contains("trial mode True", Run(Bin, "-document=" + Document + " -trial=no", 0));
			Assert.Contains("trial mode True", Run(Bin, "-trial -document=" + Document, 0));
		}

		[Fact]
		public void LegacyMaterialModeComesFromTheConfigFile() {
			// A fresh folder gets its own config, in which value="0" becomes value="2";
			// ReloadFromDisk parses that setting with Int32.Parse.
			string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
			foreach (string file in new[] { "OfflineRendererConsole.exe", "System.Reflection.DispatchProxy.dll" }) {
				File.Copy(Path.Combine(Bin, file), Path.Combine(folder, file));
			}
			string config = File.ReadAllText(Path.Combine(Bin, "OfflineRendererConsole.exe.config"));
			File.WriteAllText(Path.Combine(folder, "OfflineRendererConsole.exe.config"), config.Replace("value=\"0\"", "value=\"2\""));
			Assert.Contains("legacy material mode 2.", Run(folder, "-document=" + Document, 0));
		}

		[Fact]
		public void SecondInstanceExitsWhileTheMutexIsHeld() {
			var output = new StringWriter();
			Console.SetOut(output);
			// Start runs in this process, so its log goes to the StringWriter set above while this
			// named mutex exists.
			using (new Mutex(false, @"Local\d65ef28a-1e3a-4f1a-82c3-005045e71450")) {
				Assert.Equal(-1, new RendererApplication().Start(new string[0]));
			}
			Assert.Contains("ERROR A previous instance of OfflineRendererConsole is still running!", output.ToString());
			Assert.EndsWith(Released, output.ToString().Trim());
		}

		[Fact]
		public void BootstrapContextSharesTheProductSettingsAndDeclaresTheConsoleImplementations() {
			var context = ContextManager.CreateStandaloneManager().PromoteDefault<IOfflineRendererConsoleBootstrapContext>();
			// Context caches one instance per declaring property, so Same passes only when one
			// property answers both requests.
			Assert.Same(context.OfflineRendererConsoleProductSettings, context.Get<IProductSettings>());
			Assert.Same(context.Get<IProductSettings>(), context.Get<IRenderingProductSettings>());
			Assert.IsType<ConsoleUserWarnings>(context.UserWarnings);
		}
	}
}
