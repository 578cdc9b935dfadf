/*
 * Opens the forgot-password, create-account and help URLs by passing each URL to Process.Start,
 * recording a telemetry event first. Each method does nothing and records nothing when its URL is
 * null or empty.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Symenex.DocumentAnalysis.AddIn.UI.Loggers;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public class UserAssistantOnline : IUserAssistant {
		private readonly IConfiguration _config;
		private readonly IExtendedLogger _logger;

		public UserAssistantOnline(IConfiguration config) {
			_config = config;
			_logger = AddinLogger.Instance;
		}

		public void OpenForgorPassword() {
			if (string.IsNullOrEmpty(_config.ForgotPasswordUrl)) {
				return;
			}
			_logger.RecordEvent(TelemetryStrings.EventOpenForgotPassword);
			RunUrl(_config.ForgotPasswordUrl);
		}

		public void OpenCreateAccount() {
			if (string.IsNullOrEmpty(_config.CreateAccountUrl)) {
				return;
			}
			_logger.RecordEvent(TelemetryStrings.EventOpenCreateAccount);
			RunUrl(_config.CreateAccountUrl);
		}

		public void OpenHelp(string url = null) {
			// A non-empty argument wins, and null or empty falls back to the configured HelpUrl.
			// The chosen URL is also logged under the "HelpUrl" key.
			url = string.IsNullOrEmpty(url) ? _config.HelpUrl : url;

			if (string.IsNullOrEmpty(url)) {
				return;
			}

			_logger.RecordEvent(
					TelemetryStrings.EventOpenHelp,
					new Dictionary<string, string> {
						{
							"HelpUrl", url
						}
					});
			RunUrl(url);
		}

		private void RunUrl(string url) => Process.Start(url);
	}
}
