/*
 * Supplies the publisher name, product name and trial state for the console renderer, using the
 * command line. The constructor reads the trial option once and builds the rendering settings from
 * it. The license arrives later through SetAcquiredLicense, so License is null until that call.
 */
using Daldarix.Common.Interfaces.IO;
using Daldarix.Common.Interfaces.Licensing;
using Daldarix.Common.Interfaces.System;
using Daldarix.Rendering.ApplicationLayer;
using System;
using System.Reflection;

namespace Daldarix.Applications.OfflineRendererConsole {
    [System.Reflection.Obfuscation(Exclude = true)]
    public class OfflineRendererConsoleProductSettings : IRenderingProductSettings {
        private readonly RenderingSettings renderingSettings;

        public OfflineRendererConsoleProductSettings(ICommandLine commandLine) {

            PublisherName = "Daldarix";
            ProductName = "OfflineRendererConsole";
            ProductFlavour = String.Empty;

            // Only the presence of the option counts: any non-null result from GetOption turns
            // trial mode on, whatever value it carries.
            bool trial = commandLine.GetOption("trial") != null;
            InTrialMode = trial;

            // The same trial flag goes into the rendering settings, so InTrialMode and the
            // rendering settings agree.
            renderingSettings = new RenderingSettings(trial, Int32.MaxValue);
        }

        public void SetAcquiredLicense(ILicense acquiredLicense) {
            License = acquiredLicense;
        }

        public ILicense License { get; private set; }

        public bool InTrialMode { get; private set; }

        public string ExeName {
            // Read from the executing assembly on each access, so it follows the built assembly's
            // name rather than ProductName.
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }

        public string PublisherName { get; private set; }

        public string ProductName { get; private set; }

        public string ProductFlavour { get; private set; }

        public IRenderingSettings RenderingSettings {
            get {
                return renderingSettings;
            }
        }
    }
}
