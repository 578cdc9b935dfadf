/*
 * Represents a term instance as a group of sequential tokens. All of its behaviour comes from
 * TokenGroup, and the constructor only passes the token list on to it.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	#region Using Directives

		using System.Collections.Generic;
		using Symenex.Common;
		using Symenex.DocumentAnalysis.Core.Common;
		using Symenex.DocumentAnalysis.Core.Common.Plus;
		using Symenex.NaturalLanguageProcessor;

	#endregion

	public class TermInstance : TokenGroup<ISequentialTokenPlus>
	{
		#region Constructors

			#region Instantiation

				public TermInstance(List<ISequentialTokenPlus> tokens)
					: base(tokens)
				{
				}

			#endregion //End of Instantiation

		#endregion

		#region Properties
		#endregion

		#region Methods

		#endregion
	}
}
