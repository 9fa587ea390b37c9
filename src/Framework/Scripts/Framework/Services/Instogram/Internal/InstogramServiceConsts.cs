using BrataRen.Framework.Services.Instogram;

namespace BrataRen.Framework.Http {
	// Configuration of the Instogram service, filled from the "InstogramService" and "ctx/common" contexts.
	public static class InstogramServiceConsts {

		public class InstogramServiceConfig {
			public float USER_HTTP_TIME_OUT_LIMIT_SECOND = 10f;
			public string SECRET_KEY = string.Empty;
			public ReportReason[] USER_REPORT_REASONS = new ReportReason[0];
			public int USER_REPORT_TIME_LIMIT_SECONDS = 0;
		}

		public static InstogramServiceConfig Config { get; } = new InstogramServiceConfig();
	}
}
