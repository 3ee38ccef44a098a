/*
 * Process entry point: runs on a single-threaded apartment thread and returns
 * RendererApplication.Start's result as the exit code, -1 on startup failure.
 */
using System;

using Daldarix.Common.Interfaces.IO;
using Daldarix.Common.Interfaces.System;

namespace Daldarix.Applications.OfflineRendererConsole {
    public static class OfflineRendererMain {
        [STAThread]
        static public int Main(string[] args) {
            RendererApplication rendererApplication = new RendererApplication();
            return rendererApplication.Start(args);
        }
    }
}
