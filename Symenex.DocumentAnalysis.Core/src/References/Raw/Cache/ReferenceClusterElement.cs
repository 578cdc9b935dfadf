/*
 * Wraps one piece of a reference cluster: either a run of keyword tokens or a parsed Reference
 * together with its tokens. Elements sit in a LinkedList, and each keeps its own node in
 * ElementNode, so the static helpers can walk to neighbours of a chosen type. The boolean flags
 * are set from outside to record position facts such as range starts and neighbouring references.
 * Debug and text output come from Description, which TokensAsText caches after its first read.
 */
namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	#region Using Directives

		using System.Collections.Generic;
		using System.Diagnostics;
		using Symenex.Common;
		using Symenex.DocumentAnalysis.Core.Common;
		using ICategoryNames = Symenex.NaturalLanguageProcessor.TokenCategory;
		using Symenex.DocumentAnalysis.Core.Common.Plus;
		using Symenex.NaturalLanguageProcessor;

	#endregion

	[DebuggerDisplay("{Description}")]
	public class ReferenceClusterElement
	{
		#region Variables

			private List<ISequentialTokenPlus> _tokens;
			private string _tokensAsText;

			public enum ElementType
			{
				Unknown,
				Keyword,
				Reference,
			}

		#endregion

		#region Constructors

		/// <summary>
		/// tokens must not be null, because List.AddRange throws ArgumentNullException on null. The
		/// items are copied into this element's own list, so later changes to the caller's list are
		/// not seen here.
		/// </summary>
		public ReferenceClusterElement(List<ISequentialTokenPlus> tokens)
		{
			Tokens.AddRange(tokens);
			Type = ElementType.Keyword;
		}

		/// <summary>
		/// A null reference, or one with no tokens, is accepted. Type is still Reference and Tokens
		/// stays empty.
		/// </summary>
		public ReferenceClusterElement(Reference reference)
		{
			Reference = reference;
			Type = ElementType.Reference;

			if ((reference?.Tokens != null) && (reference.Tokens.Count > 0))
			{
				Tokens.AddRange(reference.Tokens);
			}
		}

		#endregion

		#region Properties

			/// <summary>
			/// Keyword elements show their combined token text and Reference elements show
			/// Reference.Description. Unknown elements, and Reference elements whose Reference is
			/// null, give "Unknown".
			/// </summary>
			protected string									Description
			{
            	get
            	{
					var result = "Unknown";

					switch (Type)
					{
						case ElementType.Keyword:
							result = TokenHelper.GetCombinedText(Tokens);
							break;

							case ElementType.Reference:
							result = (Reference != null) ? Reference.Description : result;
							break;
					}

					return result;
				}
			}

            public LinkedListNode<ReferenceClusterElement>		ElementNode { get; set; }
            public Reference									Reference { get; protected set; }
            public bool											HasReferenceIndicatorText { get; set; }
            public bool											PrecededByReferenceIndicatorText { get; set; }
            public bool											PrecededByReference { get; set; }
            public bool											FollowedByReference { get; set; }
            public bool											RangeEnd { get; set; }
            public bool											RangeIndicator { get; set; }
            public bool											RangeStart { get; set; }
            public ElementType									Type { get; protected set; }

			public List<ISequentialTokenPlus> Tokens
			{
            	get { return _tokens ?? (_tokens = new List<ISequentialTokenPlus>()); }
            	set
				{
					_tokens = value;
					_tokensAsText = null;
				}
			}

			/// <summary>
			/// Only the Tokens setter clears the cached text. Adding to the existing list in place
			/// keeps the earlier text.
			/// </summary>
			public string TokensAsText
			{
            	get { return _tokensAsText ?? (_tokensAsText = Description); }
			}

			public ReferenceSearchRequest SearchRequest		{ get; set; }

		#endregion

		#region Methods

		#region Item Type

		/// <summary>
		/// True only for exactly one token that is punctuation. Two punctuation tokens such as "."
		/// and ")" give false.
		/// </summary>
		public bool IsPunctuation()
		{
			return (Tokens.Count == 1) && StringHelper.IsPunctuation(Tokens[0].Text);
		}

		/// <summary>
		/// An empty token list gives false.
		/// </summary>
		public bool StartsWithPunctuation()
		{
			return (Tokens.Count > 0) && StringHelper.IsPunctuation(Tokens[0].Text);
		}

		/// <summary>
		/// An empty token list gives false.
		/// </summary>
		public bool EndsWithPunctuation()
		{
			return (Tokens.Count > 0) && StringHelper.IsPunctuation(Tokens[Tokens.Count - 1].Text);
		}

		#endregion

		#region Categories

		/// <summary>
		/// Stops at the first token that carries the separator category. An empty list gives false.
		/// </summary>
		public bool HasClusterSeparatorKeyword()
		{
			foreach (var token in Tokens)
			{
				if (token.HasCategory(ICategoryNames.ReferenceClusterSeparatorKeyword))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Every token must pass token.HasCategory(categories). A null set gives false, but a
		/// non-null set with no tokens gives true because the loop never runs.
		/// </summary>
		public bool HasCategory(HashSet<string> categories)
		{
			var result = false;

			if (categories != null)
			{
				result = true;
				foreach (var token in Tokens)
				{
					if (!token.HasCategory(categories))
					{
						return false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// This applies the same all-tokens rule to one category name. A null or empty name gives
		/// false, and a non-empty name with no tokens gives true.
		/// </summary>
		public bool HasCategory(string category)
		{
			var result = false;

			if (!string.IsNullOrEmpty(category))
			{
				result = true;
				foreach (var token in Tokens)
				{
					if (!token.HasCategory(category))
					{
						return false;
					}
				}
			}
			return result;
		}

		#endregion

		/// <summary>
		/// The walk starts at the node after the given one, so the given element never matches
		/// itself. Returns the first later element of elementType, or null when the node is null or
		/// no such element follows.
		/// </summary>
		public static ReferenceClusterElement GetNextMatchingType(LinkedListNode<ReferenceClusterElement> referenceClusterElementNode, ElementType elementType)
		{
			if (referenceClusterElementNode != null)
			{
				var next = referenceClusterElementNode.Next;

				for ( ; next != null; next = next.Next)
				{
					if (next.Value.Type == elementType)
					{
						break;
					}
				}
				if (next != null)
				{
					return next.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Mirrors GetNextMatchingType, walking toward the list head from the node before the given
		/// one.
		/// </summary>
		public static ReferenceClusterElement GetPreviousMatchingType(LinkedListNode<ReferenceClusterElement> referenceClusterElementNode, ElementType elementType)
		{
			if (referenceClusterElementNode != null)
			{
				var previous = referenceClusterElementNode.Previous;

				for ( ; previous != null; previous = previous.Previous)
				{
					if (previous.Value.Type == elementType)
					{
						break;
					}
				}
				if (previous != null)
				{
					return previous.Value;
				}
			}
			return null;
		}

		#endregion
	}
}
