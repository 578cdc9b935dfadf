/*
 * Extension methods that map a Source's Type onto add-in enums by name: the value's ToString text
 * is parsed with Enum.TryParse, so a value converts only when the target enum has a member of the
 * same name.
 */
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Request;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Helpers;
using System;

namespace Symenex.DocumentAnalysis.AddIn.UI.Api
{
	public static class ExtensionsEnumConverters
	{
		public static ReferenceType GetReferenceType(this Source source)
		{
			ReferenceType type;
			if (!Enum.TryParse(source.Type.ToString(), out type))
			{
				return ReferenceType.Unknown;
			}
			return type;
		}

		/// <summary>
		/// Unlike GetReferenceType, a name with no match falls back to AbbreviationDefinition
		/// rather than an unknown value.
		/// </summary>
		public static AbbreviationResultType GetAbbreviationType(this Source source)
		{
			AbbreviationResultType type;
			if (!Enum.TryParse(source.Type.ToString(), out type))
			{
				return AbbreviationResultType.AbbreviationDefinition;
			}
			return type;
		}

		/// <summary>
		/// True only for the two reference kinds whose names mark an invalid field code.
		/// </summary>
		public static bool IsReferenceInFieldCode(this Source source)
		{
			var type = source.GetReferenceType();
			return type == ReferenceType.SourceAutoWithInvalidFieldCode || type == ReferenceType.SourceTypedWithInvalidFieldCode;
		}
	}
}
