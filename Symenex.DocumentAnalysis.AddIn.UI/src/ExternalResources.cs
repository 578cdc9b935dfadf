/*
 * Reads localized strings from a separate resources assembly in the same folder as the executing
 * assembly. One static ResourceManager over that assembly serves every property, and each property
 * looks up the key equal to its own name.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using Path = System.IO.Path;

namespace Symenex.DocumentAnalysis.AddIn.UI {
	public class ExternalResources {
		private const string ResourcesFileName = "Symenex.DocumentAnalysis.AddIn.UI.Resources.dll";

		/// <summary>
		/// With InvariantCulture the ResourceManager reads only the neutral resources, whatever the
		/// current UI culture is.
		/// </summary>
		private static readonly CultureInfo ResourceCulture = CultureInfo.InvariantCulture;
		/// <summary>
		/// Built in the static initializer, so the assembly loads the first time any member of this
		/// type is touched. If the file is missing, that access throws TypeInitializationException
		/// and the type stays unusable afterwards.
		/// </summary>
		private static readonly ResourceManager ResMan = new ResourceManager("Symenex.DocumentAnalysis.AddIn.UI.Resources.Properties.Resources", LoadExternalResource());
		
		/// <summary>
		/// CodeBase is a file URI. LocalPath turns it into a path, its directory is combined with
		/// ResourcesFileName, and LoadFrom loads that file.
		/// </summary>
		private static Assembly LoadExternalResource() {
			// load the resources assembly that sits beside this assembly
			return Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(new System.Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), ResourcesFileName));
		}

		/// <summary>
		/// GetString returns null when the key is absent, so a renamed resource key shows up as a
		/// null message rather than as an exception.
		/// </summary>
		public static string ErrorMessageNotAuthorized {
			get {
				return ResMan.GetString("ErrorMessageNotAuthorized", ResourceCulture);
			}
		}

		public static string ErrorMessageRequestTimeout {
			get {
				return ResMan.GetString("ErrorMessageRequestTimeout", ResourceCulture);
			}
		}

		public static string ErrorMessageServicesDownAfterAnalisys {
			get {
				return ResMan.GetString("ErrorMessageServicesDownAfterAnalisys", ResourceCulture);
			}
		}

		public static string ErrorMessageUnableToReachServer {
			get {
				return ResMan.GetString("ErrorMessageUnableToReachServer", ResourceCulture);
			}
		}

		public static string LoginPageEmailRequired {
			get {
				return ResMan.GetString("LoginPageEmailRequired", ResourceCulture);
			}
		}

		public static string LoginPageEmailWrongFormat {
			get {
				return ResMan.GetString("LoginPageEmailWrongFormat", ResourceCulture);
			}
		}

		public static string LoginPagePasswordRequired {
			get {
				return ResMan.GetString("LoginPagePasswordRequired", ResourceCulture);
			}
		}

		public static string StepAssessingDocumentRiskTitle {
			get {
				return ResMan.GetString("StepAssessingDocumentRiskTitle", ResourceCulture);
			}
		}

		public static string StepCollectingDataTitle {
			get {
				return ResMan.GetString("StepCollectingDataTitle", ResourceCulture);
			}
		}

		public static string StepExaminingDocumentTitle {
			get {
				return ResMan.GetString("StepExaminingDocumentTitle", ResourceCulture);
			}
		}

		public static string StepRenderingResultsTitle {
			get {
				return ResMan.GetString("StepRenderingResultsTitle", ResourceCulture);
			}
		}
	}
}
