/*
 * Declares the bootstrap context that the console renderer promotes at startup, extending the
 * asset bootstrap context with the services a console host needs. The attribute on each property
 * names the class that backs it. The product settings property is listed under two settings
 * interfaces, so one settings object serves both.
 */
using Daldarix.Common.Asset.Asset;
using Daldarix.Common.AppFramework.Contexts;
using Daldarix.Common.Base.Diagnostics;
using Daldarix.Common.Interfaces.Forms;
using Daldarix.Common.Interfaces.System;
using Daldarix.ObjectPanarchy.Panarchy;
using Daldarix.ObjectPanarchy.Panarchy.Attributes;
using Daldarix.Rendering.RenderExecutors;
using Daldarix.Rendering.RenderExecutors.Manage;

namespace Daldarix.Applications.OfflineRendererConsole {
	[System.Reflection.Obfuscation(Exclude = true)]
	public interface IOfflineRendererConsoleBootstrapContext : IAssetBootstrapContext {
		[Implementation(typeof(FalseSystemTrayIcon))]
		ISystemTrayIcon SystemTrayIcon { get; }

		/// <summary>
		/// Code asking for IRenderingProductSettings is served by this one object;
		/// RendererApplication relies on that to reach RenderingSettings.
		/// </summary>
		[Provides(typeof(IRenderingProductSettings))]
		[Provides(typeof(IProductSettings))]
		OfflineRendererConsoleProductSettings OfflineRendererConsoleProductSettings { get; }

		[Implementation(typeof(ConsoleUserWarnings))]
		IUserWarnings UserWarnings { get; }

		[Implementation(typeof(FakeCudaInfo))]
		ICudaInfo CudaInfo { get; }

		[Implementation(typeof(DummyDirectXInfo))]
		IDirectXInfo DirectXInfo { get; }

		/// <summary>
		/// Given a partial namespace path because Common.Interfaces.UI is not imported here.
		/// </summary>
		[Implementation(typeof(LoggingOnlyNotifications))]
		Common.Interfaces.UI.INotifications Notifications { get; }
	}
}
