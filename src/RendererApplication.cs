/*
 * Runs one headless rendering job. Start refuses a second instance through a named session mutex,
 * creates the context manager, sets the thread culture, promotes the bootstrap context and
 * attaches the reloaded shared settings. Launch then creates the shell context and the document
 * context, in that order because each is a child of the one before, and returns the rendering
 * executor's result. A background thread waits on a global named event and kills the process when
 * another process signals it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

using Daldarix.Common.Base.Diagnostics;
using Daldarix.Common.Interfaces.Contexts;
using Daldarix.Common.Interfaces.System;
using Daldarix.Common.Licensing.LicensingSolidworks;
using Daldarix.Common.PlugIns;
using Daldarix.ObjectPanarchy.Panarchy;
using Daldarix.Raytrace.RendererApi.Mapper.Mappers;
using Daldarix.Rendering.OfflineRendererApplication.Manage;

namespace Daldarix.Applications.OfflineRendererConsole {
	public class RendererApplication {
		private static readonly ILog Log = LogManager.GetLogger();

		private static readonly Guid AppMutexGuid = new Guid("D65EF28A-1E3A-4F1A-82C3-005045E71450");
		private static readonly Guid TerminateGuid = new Guid("ECC5F05B-5879-4610-AE58-518C7346FCA7");

		/// <summary>
		/// Held in a static field for the process lifetime, so the named mutex stays open and later
		/// instances keep seeing it.
		/// </summary>
		private static Mutex appMutex;
		private EventWaitHandle dieHandle;

		private readonly SwxLicenseController licenseController = new SwxLicenseController(null);

		private static IOfflineRenderingConsoleDocumentContext documentContext;
		private static IOfflineRendererShellContext shellContext;

		private IContextManager contextManager;
		private IBootstrapBaseContext bootContext;

		public int Start(string[] args) {
			try {
				bool mutexSuccessfulAcquiredNew;

				// initiallyOwned is false, so a second instance is detected only through
				// createdNew, which is false when the name already exists; Local\ limits the name
				// to the current session.
				appMutex = new Mutex(false, @"Local\" + AppMutexGuid.ToString(), out mutexSuccessfulAcquiredNew);

				if (!mutexSuccessfulAcquiredNew) {
					Log.Error("A previous instance of OfflineRendererConsole is still running! Exiting.");
					return -1;
				}

				try {
					contextManager = ContextManager.CreateStandaloneManager();
				}
				catch (Exception e) {
					Log.Error("An error occurred during startup: ", e);
					return -1;
				}

				// Set before the contexts are promoted, so culture-sensitive parsing and
				// formatting on this thread ignore the machine locale.
				Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
				Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

				bootContext = contextManager.PromoteDefault<IOfflineRendererConsoleBootstrapContext>();

				var applicationSettings = bootContext.Get<ISharedApplicationSettings>();
				applicationSettings.ReloadFromDisk();
				// The settings are reloaded from disk before being attached; the next line casts
				// the integer setting straight to the enum.
				bootContext.Get<IRenderingProductSettings>().RenderingSettings.SharedApplicationSettings = applicationSettings;
				MaterialConverter.LegacyMaterialMode = (MaterialConverter.LegacyMaterialDefinition)applicationSettings.LegacyMaterialMode;

				return Launch();
			}
			finally{
				// Runs on every return or exception from the try, including both early -1 exits.
				licenseController.ReleaseLicense();
			}
		}

		#region "Implementation"

		private string GetEventID() {
			// Global\ makes the event visible across sessions, so a process in another session can
			// signal this one.
			return @"Global\" + TerminateGuid;
		}

		private int Launch() {
			PlugInStore.DeletePluginHostLogfiles();

			PlugInStore.IgnoreNonOfflineRendererPlugins = true;

			shellContext = bootContext.CreateChildContext<IOfflineRendererShellContext>();

			documentContext = shellContext.CreateChildContext<IOfflineRenderingConsoleDocumentContext>();

			try {
				// Tries to open the event with only Synchronize and Modify rights; if it doesn't
				// exist yet, it is created with an access rule for authenticated users.
				if (!EventWaitHandle.TryOpenExisting(GetEventID(), EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify, out dieHandle)) {
					Log.Debug("EventWaitHandle.TryOpenExisting failed. Opening directly for current user.");
					dieHandle = CreateSharedEventWaitHandle(GetEventID());
					Log.Debug("EventWaitHandle createde successfully");
				}

				// Background thread, so it doesn't keep the process alive after rendering returns.
				var t = new Thread(ThreadProc) {
					IsBackground = true,
					Name = "Shutdown wait Thread"
				};
				t.Start();
			}
			catch (Exception ex) {
				// Setup failure is only logged; rendering still runs, just without the external
				// shutdown signal.
				Log.Error("Exception creating EventWaitHandle. Exception message: " + ex.Message + "\nStackTrace:\n" + ex.StackTrace);
			}

			RenderingExecutor renderingExecutor = documentContext.GetService<RenderingExecutor>();
			return renderingExecutor.DoOfflineRendering();
		}

		private EventWaitHandle CreateSharedEventWaitHandle(string signalName) {
			var eventWaitHandleSecurity = new EventWaitHandleSecurity();
			var eventWaitHandleAccessRule =
				new EventWaitHandleAccessRule(
					new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), //we need to add this to workaround the UAC problem
					EventWaitHandleRights.FullControl,
					AccessControlType.Allow);
			eventWaitHandleSecurity.AddAccessRule(eventWaitHandleAccessRule);
			bool bCreatedNewHandle;
			// Starts unsignalled and auto-resets. The created flag is ignored: if another process
			// made the event first, this opens that event instead.
			return new EventWaitHandle(
				false,
				EventResetMode.AutoReset,
				signalName,
				out bCreatedNewHandle,
				eventWaitHandleSecurity
				);
		}

		private void ThreadProc() {
			// Blocks until another process sets the event. Kill ends the process at once without
			// unwinding, so Start's finally block and the license release don't run on this path.
			dieHandle.WaitOne();

			dieHandle.Reset();
			Process.GetCurrentProcess().Kill();
		}

		#endregion
	}
}
