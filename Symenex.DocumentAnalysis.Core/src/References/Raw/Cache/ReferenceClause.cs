using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;
using ReferenceCategories = Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    #region Reference Clause

    /// <summary>
    ///   A reference clause may look like this 'or any other document that is designated'. This clause is basically
    ///   described as what may follow the document, agreement, etc., and define it. In this example 'or any other 
    ///   document that is designated'.
    ///  
    /// <see cref="ReferenceClauses" />
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DescriptionFromTokens} {Clause}")]
    public class ReferenceClause : TokenGroup<ISequentialTokenPlus>
    {
        #region Constants

        /// <summary>
        ///   Constant representing a reference clause that cannot be identified.
        /// </summary>
        public const string ClauseNotAvailable = "Unknown";

        #endregion // Constants

        #region Fields

        /// <summary>
        ///   Field for <see cref="Clause" /> property.
        /// </summary>
        private string _clause;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// List of document defintions. A document defeinition is basically what the document is called. For 
        /// example 'the document the parties reference' where <see cref="ClausesCleaned"/> contain 'document'.
        /// </summary>
        public List<List<ISequentialTokenPlus>> Clauses { get; protected set; }        

        /// <summary>
        /// List of document definitions determined after the removal of stylized tokens from <see cref="Clauses"/> property.
        /// </summary>
        public List<List<ISequentialTokenPlus>> ClausesCleaned { get; protected set; }
        
        /// <summary>
        /// The reference clause description based on the combined text of all tokens in 
        /// <see cref="Clauses"/> property. Will be <see cref="ClauseNotAvailable"/> if there are no tokens.
        /// </summary>
        public string Clause
        {
            get { return _clause; }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tokens">List of reference clause tokens.</param>
        public ReferenceClause(List<ISequentialTokenPlus> tokens) : 
            base(tokens)
        {
            Initialize();
        }

        #endregion // Constructor

        #region Static Methods

        /// <summary>
        /// Method invoked by <see cref="ReferenceCommon.GetTokenListMeetingRequirements"/> to find the tokens that
        /// start a definition.
        /// </summary>
        /// <param name="token">Token being test to see if it's the start of definition of a document.</param>
        /// <returns>True is the token is the start of the definition of a document.</returns>
        public static bool IsReferenceClause(ISequentialTokenPlus token)
        {
            // A null token is treated as not starting a clause rather than throwing, since this is
            // passed as a predicate over raw token lists.
            if (token != null && token.HasCategories(ReferenceCategories.ReferenceClause))
            {
                return true;
            }

            return false;
        }
        #endregion // Static Methods

        #region Private Methods

        /// <summary>
        /// Initialize object.
        /// </summary>
        protected void Initialize()
        {
            // The clause starts as the not-available marker so it stays defined when no clause
            // tokens are found or the helper returns null.
            _clause = ClauseNotAvailable;

            Clauses = ReferenceCommon.GetTokenListMeetingRequirements(Tokens, IsReferenceClause);
            if (Clauses != null)
            {
                // ClausesCleaned is only built when Clauses is non-null, so both properties stay
                // null together when the helper finds nothing.
                ClausesCleaned = new List<List<ISequentialTokenPlus>>();
                foreach (List<ISequentialTokenPlus> tokens in Clauses)
                {
                    List<ISequentialTokenPlus> cleanTokens = ReferenceCommon.GetStylizedTokensOnly(tokens);
                    if (cleanTokens == null || cleanTokens.Count == 0)
                    {
                        // When stripping stylized tokens leaves nothing, the raw clause is kept so
                        // ClausesCleaned always has one entry per entry in Clauses, in the same
                        // order.
                        ClausesCleaned.Add(tokens);
                    }
                    else
                    {
                        ClausesCleaned.Add(cleanTokens);
                    }
                }

                if (Clauses.Count > 0)
                {
                    // The description joins the uncleaned tokens of every clause in order, so
                    // stylized tokens still appear in Clause even though ClausesCleaned drops
                    // them.
                    _clause = TokenHelper.GetCombinedText(GetAllTokens(Clauses));
                }
            }
        }

        /// <summary>
        /// Get all tokens from a list of list of tokens.
        /// </summary>
        private static List<ISequentialTokenPlus> GetAllTokens(List<List<ISequentialTokenPlus>> tokenLists)
        {
            if (tokenLists == null)
            {
                return null;
            }

            List<ISequentialTokenPlus> allTokens = new List<ISequentialTokenPlus>();
            foreach (List<ISequentialTokenPlus> tokenList in tokenLists)
            {
                // Null inner lists are skipped, so a gap in the list of lists does not stop the
                // flattening.
                if (tokenList != null)
                {
                    foreach (ISequentialTokenPlus token in tokenList)
                    {
                        allTokens.Add(token);
                    }
                }
            }

            return allTokens;
        }

        #endregion // Private Methods
    }
    #endregion // Reference Clause

}
