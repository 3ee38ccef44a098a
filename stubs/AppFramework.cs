// Replacement for the maker's common application framework: the bootstrap context's interfaces and
// the console implementations of them, the command line, the shared settings and the plug-in store.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Daldarix.Common.AppFramework.Contexts;
using Daldarix.Common.Interfaces.Contexts;
using Daldarix.Common.Interfaces.Forms;
using Daldarix.Common.Interfaces.IO;
using Daldarix.Common.Interfaces.System;
using Daldarix.Common.Interfaces.UI;
using Daldarix.ObjectPanarchy.Panarchy.Attributes;
using Daldarix.Rendering.ApplicationLayer;

namespace Daldarix.Common.Asset.Asset {
	public interface IAssetBootstrapContext : IBootstrapBaseContext {
		[Implementation(typeof(CommandLine))]
		ICommandLine CommandLine { get; }

		[Implementation(typeof(SharedApplicationSettings))]
		ISharedApplicationSettings SharedApplicationSettings { get; }
	}
}

namespace Daldarix.Common.Interfaces.IO {
	public interface ICommandLine {
		// The value of -name=value, "" for -name alone, null when the option is absent.
		string GetOption(string name);
	}
}

namespace Daldarix.Common.Interfaces.Licensing {
	public interface ILicense { }
}

namespace Daldarix.Common.Interfaces.System {
	public interface ISharedApplicationSettings {
		int LegacyMaterialMode { get; }
		void ReloadFromDisk();
	}

	public interface IProductSettings { }

	public interface IRenderingProductSettings : IProductSettings {
		IRenderingSettings RenderingSettings { get; }
	}
}

namespace Daldarix.Common.Interfaces.Forms {
	public interface ISystemTrayIcon { }

	public interface IUserWarnings { }
}

namespace Daldarix.Common.Interfaces.UI {
	public interface INotifications { }
}

namespace Daldarix.Common.AppFramework.Contexts {
	public class CommandLine : ICommandLine {
		public string GetOption(string name) {
			foreach (string argument in Environment.GetCommandLineArgs().Skip(1)) {
				string[] parts = argument.Split(new[] { '=' }, 2);
				if (parts[0] == "-" + name) {
					return parts.Length > 1 ? parts[1] : String.Empty;
				}
			}
			return null;
		}
	}

	public class SharedApplicationSettings : ISharedApplicationSettings {
		public int LegacyMaterialMode { get; private set; }

		public void ReloadFromDisk() {
			ConfigurationManager.RefreshSection("appSettings");
			LegacyMaterialMode = Int32.Parse(ConfigurationManager.AppSettings["LegacyMaterialMode"]);
		}
	}

	public class FalseSystemTrayIcon : ISystemTrayIcon { }

	public class ConsoleUserWarnings : IUserWarnings { }

	public class LoggingOnlyNotifications : INotifications { }
}

namespace Daldarix.Common.PlugIns {
	public static class PlugInStore {
		public static bool IgnoreNonOfflineRendererPlugins { get; set; }

		public static void DeletePluginHostLogfiles() {
			foreach (string logfile in Directory.GetFiles(Path.GetTempPath(), "PlugInHost*.log")) {
				File.Delete(logfile);
			}
		}
	}
}
