// Stand-in for the renderer, which is not rebuilt: RenderingExecutor checks the document and logs
// the settings it would render with. Beside it, the rendering settings and the contexts it runs in.
using System;
using System.IO;
using Daldarix.Common.Base.Diagnostics;
using Daldarix.Common.Interfaces.Contexts;
using Daldarix.Common.Interfaces.IO;
using Daldarix.Common.Interfaces.System;
using Daldarix.Raytrace.RendererApi.Mapper.Mappers;
using Daldarix.Rendering.ApplicationLayer;

namespace Daldarix.Rendering.ApplicationLayer {
	public interface IRenderingSettings {
		bool TrialMode { get; }
		int UpperLimit { get; }
		ISharedApplicationSettings SharedApplicationSettings { get; set; }
	}

	public class RenderingSettings : IRenderingSettings {
		public RenderingSettings(bool trial, int upperLimit) {
			TrialMode = trial;
			UpperLimit = upperLimit;
		}

		public bool TrialMode { get; private set; }
		public int UpperLimit { get; private set; }
		public ISharedApplicationSettings SharedApplicationSettings { get; set; }
	}
}

namespace Daldarix.Raytrace.RendererApi.Mapper.Mappers {
	public static class MaterialConverter {
		public enum LegacyMaterialDefinition { }

		public static LegacyMaterialDefinition LegacyMaterialMode { get; set; }
	}
}

namespace Daldarix.Rendering.RenderExecutors {
	public interface ICudaInfo { }

	public interface IDirectXInfo { }
}

namespace Daldarix.Rendering.RenderExecutors.Manage {
	public class FakeCudaInfo : ICudaInfo { }

	public class DummyDirectXInfo : IDirectXInfo { }
}

namespace Daldarix.Rendering.OfflineRendererApplication.Manage {
	public interface IOfflineRendererShellContext : IBootstrapBaseContext { }

	public interface IOfflineRenderingConsoleDocumentContext : IBootstrapBaseContext {
		T GetService<T>();
	}

	public class RenderingExecutor {
		private static readonly ILog Log = LogManager.GetLogger();

		private readonly ICommandLine commandLine;
		private readonly IRenderingProductSettings productSettings;

		public RenderingExecutor(ICommandLine commandLine, IRenderingProductSettings productSettings) {
			this.commandLine = commandLine;
			this.productSettings = productSettings;
		}

		public int DoOfflineRendering() {
			string document = commandLine.GetOption("document");
			if (!File.Exists(document)) {
				Log.Error("No document to render: -document=FILE must name an existing file.");
				return 1;
			}
			IRenderingSettings settings = productSettings.RenderingSettings;
			Log.Info(String.Format("Rendering {0}: trial mode {1}, upper limit {2}, legacy material mode {3}.",
				document, settings.TrialMode, settings.UpperLimit, MaterialConverter.LegacyMaterialMode));
			return 0;
		}
	}
}
