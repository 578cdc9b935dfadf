/*
 * A CitationLookupType paired with its string value; it has no behavior.
 */
using System;
namespace Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response
{
    public class CitationLookup   
    {
		public CitationLookupType Type
		{
			get;
			set;
		}

		public String Value
		{
			get;
			set;
		}
	}
}
