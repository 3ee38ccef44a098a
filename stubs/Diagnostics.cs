// Stand-in for the maker's logging library: writes each message with its level to standard output.
using System;

namespace Daldarix.Common.Base.Diagnostics {
	public interface ILog {
		void Debug(string message);
		void Info(string message);
		void Error(string message);
		void Error(string message, Exception exception);
	}

	public static class LogManager {
		public static ILog GetLogger() {
			return new ConsoleLog();
		}

		private class ConsoleLog : ILog {
			public void Debug(string message) { Write("DEBUG", message); }
			public void Info(string message) { Write("INFO", message); }
			public void Error(string message) { Write("ERROR", message); }
			public void Error(string message, Exception exception) { Write("ERROR", message + exception); }

			private static void Write(string level, string message) {
				Console.WriteLine(level + " " + message);
			}
		}
	}
}
