/*
 * Pattern matcher for negotiable amounts. It builds one static trigger tree from the shared
 * cardinal number, ordinal number and negotiables keyword dictionaries, each tagged with its own
 * category. Pattern matching is delegated to a single NegotiablesSequenceMatchers, which is
 * created on first use. Matches are reported under the Negotiable category. The search criteria
 * carry a set of hyphen strings plus underscore as punctuation exceptions.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.Common;

namespace Symenex.DocumentAnalysis.Core.Currency
{
    using static Symenex.NaturalLanguageProcessor.MicroDictionaries;
	/// <summary>
	///    Token Collection Matcher specific to Currency
	/// </summary>
	internal class NegotiablesMatcher : PatternMatcherBase
	{
		#region static readonly fields
		/// <summary>
		/// Static, so every instance shares one trigger tree.
		/// </summary>
		private static TextTreeNode _textTriggers;
		private static NegotiablesSequenceMatchers _matchers;

		#endregion

		#region protected properties

		protected override object LockingObject { get { return Lock; } }

		protected override TextTreeNode TextTriggers
		{
			get { return _textTriggers; }
			set { _textTriggers = value; }
		}

		protected override SequenceMatcherBase SequenceMatchers
		{
			get
			{
				// Created on first read and then reused by every instance.
				if (_matchers == null)
				{
					_matchers = new NegotiablesSequenceMatchers();
				}

				return _matchers;
			}
		}

		protected override HashSet<string> MatcherCategories
		{
			get { return MatchCategories; }
		}

		#endregion

		#region protected methods

		protected override void BuildTriggers()
		{
			var triggerCategories = new HashSet<string> { "CardinalNumber" };
			var ordinalCategories = new HashSet<string> { "OrdinalNumber" };
			var separatorCategories = new HashSet<string> { "NegotiablesKeyword" };
			// All three dictionaries merge into the same tree. Each entry gets the category set
			// passed with it, so a trigger can be told apart as a cardinal number, an ordinal
			// number or a keyword.
			MergeTriggers(CacheVersion, "CardinalNumbers", TextTriggers, Shared.CardinalNumbers, triggerCategories, true, false, true, true, true, false, EValueToList.None, false);
			MergeTriggers(CacheVersion, "OrdinaryNumbers", TextTriggers, Shared.OrdinalNumbers, ordinalCategories, true, false, true, true, true, false, EValueToList.None, false);
			MergeTriggers(CacheVersion, "NegotiablesKeywords", TextTriggers, Shared.NegotiablesKeywords, separatorCategories, true, false, true, true, true, false, EValueToList.None, false);
		}

		/// <summary>
		/// A new SearchCriteria is built on every read of this property.
		/// </summary>
		protected override SearchCriteria SearchCriteria { get { return new SearchCriteria(null, true, null, false, PunctuationIgnoredExceptions); } }
		#endregion

		/// <summary>
		/// Static, so LockingObject returns this one object for every instance.
		/// </summary>
		static readonly object Lock = new object();
		private static readonly HashSet<string> MatchCategories = new HashSet<string> { "Negotiable" };
		/// <summary>
		/// Copies the shared hyphen strings and adds underscore.
		/// </summary>
		private static readonly HashSet<string> PunctuationIgnoredExceptions = new HashSet<string>(StringHelper.HyphenStrings) { "_" };
	}
}
