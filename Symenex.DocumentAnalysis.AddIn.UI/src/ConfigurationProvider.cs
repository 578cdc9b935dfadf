/*
 * Holds one static IConfiguration for the whole process. It stays null until SetConfiguration
 * runs, and each later call replaces it.
 */
using System.Configuration;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public static class ConfigurationProvider {
		public static IConfiguration Configuration { get; private set; }

		public static void SetConfiguration(IConfiguration configuration)
			=> Configuration = configuration;
	}
}
