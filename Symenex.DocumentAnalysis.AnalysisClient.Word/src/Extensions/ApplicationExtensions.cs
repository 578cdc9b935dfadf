/*
 * Reads the Word application's major version from its version string, returning a fixed minimum
 * when the object reports deletion and -1 for any other failure.
 */
using System;
using Microsoft.Office.Interop.Word;

namespace Symenex.DocumentAnalysis.AnalysisClient.Word.Extensions
{
	public static class ApplicationExtensions
	{
		private const int LowestSupportableWordVersion = 12;
		private const string ObjectDeletedExceptionMessage = "Object has been deleted.";

		public static int GetWordVersion(this Application app)
		{
			try
			{
				// Splitting into at most two parts keeps the text before the first dot, so "16.0"
				// parses as 16; a null app skips to -1.
				var versionParts = app?.Version.Split(new[] { '.' }, 2);
				if(versionParts != null && versionParts.Length > 0 && int.TryParse(versionParts[0], out var version))
					return version;
			}
			catch (Exception e) when (e.Message.Contains(ObjectDeletedExceptionMessage))
			{
				return LowestSupportableWordVersion;
			}
			catch(Exception)
			{
				//Swallow
			}

			return -1;
		}
	}
}
