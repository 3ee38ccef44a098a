// Stand-in for the licence server's client. It never grants a licence, so there is none to release.
using Daldarix.Common.Base.Diagnostics;

namespace Daldarix.Common.Licensing.LicensingSolidworks {
	public class SwxLicenseController {
		private static readonly ILog Log = LogManager.GetLogger();

		public SwxLicenseController(object owner) { }

		public void ReleaseLicense() {
			Log.Debug("No license was held; nothing to release.");
		}
	}
}
