using System.Collections.Generic;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
	/// <summary>
	/// The response from the micro engine processor.
	/// </summary>
	[KnownType(typeof(TokenId))]
	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class MicroEngineResponse<T> : IMicroEngineResponse<T> where T : class, ITokenId, new()
    {
		/// <summary>
		/// Indicates if micro engine process was a success or failure.
		/// </summary>
		[DataMember]
        public bool IsSuccess { get; set; }

		/// <summary>
		/// List of MicroEngine messages that indicate progress or failure.
		/// </summary>
		[DataMember]
        public List<MicroEngineMessage> Messages { get; set; }

		/// <summary>
		/// Adds an output message.
		/// </summary>
		/// <param name="engineName">Microengine that generated the message.</param>
		/// <param name="severity">Message severity.</param>
		/// <param name="text">Message text.</param>
        public void AddMessage(string engineName, Severity severity, string text)
        {
            if (Messages == null)
                Messages = new List<MicroEngineMessage>();

            Messages.Add(new MicroEngineMessage
            {
                EngineName = engineName,
                Severity = severity,
                Message = text ?? string.Empty
            });
        }

		/// <summary>
		/// Gets or sets the input documents and the processed results, if successful.
		/// </summary>
		[DataMember]
		public List<MicroEngineDocument<T>> Documents { get; set; }

		/// <summary>
		/// A dictionary of tokens that were returned in the microengine response as the result of processing.
		/// Warning: this is calculated dynamically from the MicroEngineDocuments, so caller should not make changes
		/// to this list unless the source of the tokens are changed first.
		/// </summary>
		[IgnoreDataMember]
		public Dictionary<ITokenId, T> Tokens;

		/// <summary>
		/// A set of token IDs that are part of the results, calculated dynamically from the result lists.
		/// </summary>
		[IgnoreDataMember]
		public HashSet<ITokenId> Results;

        /// <summary>
        /// Null documents, token lists and tokens are skipped. Tokens equal under ITokenIdComparer
        /// collapse to a single entry, and the last one seen wins.
        /// </summary>
        private void RebuildTokens()
        {
			Tokens = new Dictionary<ITokenId, T>(new ITokenIdComparer());
	        if (null != Documents)
	        {
				foreach (var document in Documents)
				{
					if (null != document && null != document.Tokens)
					{
						foreach (var token in document.Tokens)
						{
							if (token != null)
							{
								Tokens[token] = token;
							}
						}
					}
				}
			}
        }

		/// <summary>
		/// Retrieves a token from the microengine processing cache, or returns null if none found.
		/// </summary>
		/// <param name="tokenId">Token ID to look up.</param>
		/// <returns>AbstractToken or null.</returns>
		public T GetToken(ITokenId tokenId)
		{
			// The cache is built once and never invalidated. If Documents changes afterwards, set
			// Tokens to null to force a rebuild.
			if (Tokens == null)
				RebuildTokens();

			T value;
			if (null != Tokens && Tokens.TryGetValue(tokenId, out value))
			{
				return value;
			}

			return null;
		}

		/// <summary>
		/// Rebuilds the set from scratch on every call. An empty set is left when Lists is null, so
		/// ResultExists returns false rather than throwing.
		/// </summary>
		public void RebuildResults()
		{
			Results = new HashSet<ITokenId>(new ITokenIdComparer());

			if (null == Lists) return;

			foreach (var rule in Lists)
			{
				ProcessResult(rule);
			}
		}

		/// <summary>
		/// Children are walked recursively before this result's own sources. Highlights and Related
		/// are never added to the set.
		/// </summary>
		private void ProcessResult(MicroEngineResult result)
		{
			if (null == result) return;

			if (null != result.Children)
			{
				foreach (var child in result.Children)
				{
					ProcessResult(child);
				}
			}

			if (null != result.Sources)
			{
				foreach (var phrase in result.Sources)
				{
					if (null != phrase && null != phrase.TokenIds)
					{
						// Phrases of one or two tokens contribute every id. Longer phrases
						// contribute only the first id, the last id and the mark, so for a
						// five-token phrase the middle three ids are not results unless one of
						// them is the mark.
						if (phrase.TokenIds.Count < 3)
						{
							foreach (var tokenId in phrase.TokenIds)
							{
								if (null != tokenId)
								{
									Results.Add(tokenId);
								}
							}
						}
						else
						{
							// Unlike the short-phrase branch, this branch does not null-check the
							// ends, so a null first or last id reaches the comparer.
							Results.Add(phrase.TokenIds[0]);
							Results.Add(phrase.TokenIds[phrase.TokenIds.Count - 1]);
							if (null != phrase.MarkTokenId)
							{
								Results.Add(phrase.MarkTokenId);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Indicates if the token ID represents part of the results for this microengine.  This property will only be true if there
		/// are results, and the token ID represents part of the results.
		/// </summary>
		public bool ResultExists(ITokenId tokenId)
		{
			// Lazily built, like Tokens. If Lists changes later, call RebuildResults to refresh
			// the set.
			if (Results == null)
				RebuildResults();

			if (null != Results && Results.Contains(tokenId))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Microengine error. If result is successful, this property is completely null.
		/// </summary>
		[DataMember]
		public List<MicroEngineResult> Issues { get; set; }

		/// <summary>
		/// List of microengine results successful or not, each list represent one particular microengine's (ie. Pattern Engine)
		/// </summary>
		[DataMember]
		public List<MicroEngineResult> Lists { get; set; }

		/// <summary>
		/// Gets or sets a dictionary of process times by micro engine title in milliseconds.
		/// </summary>
		[DataMember]
		public Dictionary<string, long> ProcessingTimeInMilliseconds { get; set; }

		/// <summary>
		/// Adds a title timing record.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="milliseconds"></param>
		public void AddProcessingTime(string title, long milliseconds)
		{
			// Repeated titles accumulate their times rather than overwrite them, e.g. 40 then 15
			// under the same title gives 55.
			if (string.IsNullOrEmpty(title)) return;
			if (null == ProcessingTimeInMilliseconds)
			{
				ProcessingTimeInMilliseconds = new Dictionary<string, long>();
			}

			if (ProcessingTimeInMilliseconds.ContainsKey(title))
			{
				ProcessingTimeInMilliseconds[title] = ProcessingTimeInMilliseconds[title] + milliseconds;
			}
			else
			{
				ProcessingTimeInMilliseconds[title] = milliseconds;
			}
		}
    }
}
