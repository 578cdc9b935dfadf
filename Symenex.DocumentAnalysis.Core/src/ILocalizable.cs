using System;

namespace Symenex.DocumentAnalysis.Core
{
    /// <summary>
    /// Allows the language used for analysis to be set.
    /// </summary>
    public interface ILocalizable
    {
        /// <summary>
        /// Language used for analysis; this contract puts no format on the string.
        /// </summary>
        String AnalysisLanguage { get; set; } 
    }
}
