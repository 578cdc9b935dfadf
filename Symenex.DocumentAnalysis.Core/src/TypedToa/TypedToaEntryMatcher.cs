/*
 * Configures the shared pattern-matching base to find typed Table of Authorities entries. It
 * supplies no text triggers, the TypedToaEntry category and case- and punctuation-sensitive search
 * criteria. It also supplies a TypedToaEntrySequenceMatcher, which turns the entry patterns into
 * comparers. A class-wide lock object is exposed to the base through LockingObject.
 */
using System.Collections.Generic;

using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

using Symenex.NaturalLanguageProcessor;

using SearchContext = Symenex.DocumentAnalysis.Core.Common.SearchContext;
using SearchCriteria = Symenex.DocumentAnalysis.Core.Common.SearchCriteria;
using SearchResults = Symenex.DocumentAnalysis.Core.Common.SearchResults;

namespace Symenex.DocumentAnalysis.Core.TypedToa
{
	//identifies Typed Table of Authorities entry properties
	internal class TypedToaEntryMatcher : PatternMatcherBase
	{
		private static readonly object Lock = new object();
		#region constructors

		public TypedToaEntryMatcher()
			: base()
		{
		}

		#endregion

		#region Properties

		#region Overrides

		protected override object LockingObject
		{
			get { return Lock; }
		}

		protected override TextTreeNode TextTriggers { get; set; }

		#endregion
		#endregion

		#region MatcherBase inherited

		/// <summary>
		/// Left empty, so this matcher builds no text triggers.
		/// </summary>
		protected override void BuildTriggers()
		{
		}

		private static readonly HashSet<string> MatchCategories
			= new HashSet<string>()
				{
				"TypedToaEntry",
				};

		protected override HashSet<string> MatcherCategories
		{
			get
			{
				return MatchCategories;
			}
		}

		/// <summary>
		/// Static, so every instance shares the one sequence matcher created on first access.
		/// </summary>
		private static TypedToaEntrySequenceMatcher _matchers;

		protected override SequenceMatcherBase SequenceMatchers
		{
			get
			{
				if (_matchers == null)
				{
					_matchers = new TypedToaEntrySequenceMatcher();
				}
				return _matchers;
			}
		}

		protected override SearchCriteria SearchCriteria
		{
			// A new criteria object is built on each read.
			get
			{
				// Search with attention to case and to punctuation.
				return new SearchCriteria(
					null,
					true,
					null, false);
			}
		}

		#endregion
	}
}
