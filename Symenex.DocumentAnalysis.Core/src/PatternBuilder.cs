using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.NaturalLanguageProcessor;
using Symenex.DocumentAnalysis.Core.Common.Comparers;
using Symenex.DocumentAnalysis.Core.Common.Plus;

namespace Symenex.DocumentAnalysis.Core
{
    public class PatternBuilder
    {
        #region private enums and classes

        private enum ComparerType { Literal, Comparer}

        private enum TokenGroupType { Literal, Clause, Comparer, NoTabGroup, Optional }

        private class BuildContext
        {
            public BuildContext(ISequentialTokenPlus[] patternTokenArray)
            {
                PatternTokenArray = patternTokenArray;
                CurrentIndex = 0;
                BaseComparerCount = 0;
            }

            private BuildContext(ISequentialTokenPlus[] patternTokenArray, int baseComparerCount, List<string> clauseStack)
            {
                PatternTokenArray = patternTokenArray;
                CurrentIndex = 0;
                BaseComparerCount = baseComparerCount;
                // The clause stack is copied, so pushes and pops in a child context never change
                // the parent's stack.
                ClauseStack = clauseStack == null ? null : new List<string>(clauseStack);
            }

            public BuildContext CreateChildContext(ISequentialTokenPlus[] patternTokenArray, int additionalComparerCount = 0)
            {
                // BaseComparerCount accumulates down the chain of contexts so comparer positions
                // stay absolute across nested builds, for example base 2 plus 3 existing comparers
                // gives a child base of 5.
                return new BuildContext(patternTokenArray, BaseComparerCount + additionalComparerCount, ClauseStack);
            }

            public int BaseComparerCount { get; private set; }

            public bool HaveMoreTokens { get { return CurrentIndex < PatternTokenArray.Length; }}

            public ISequentialTokenPlus GetNextToken()
            {
                var nextToken = PeekNextToken();
                ++CurrentIndex;
                return nextToken;
            }

            public ISequentialTokenPlus PeekNextToken()
            {
                ISequentialTokenPlus nextToken = null;
                if (HaveMoreTokens)
                {
                    nextToken = PatternTokenArray[CurrentIndex];
                }
                return nextToken;
            }

            public ISequentialTokenPlus[] GetRemainingTokens()
            {
                ISequentialTokenPlus[] remainingTokens = null;
                if (HaveMoreTokens)
                {
                    remainingTokens = PatternTokenArray.Skip(CurrentIndex).ToArray();
                }
                // The context is left exhausted even when nothing remained, so callers'
                // HaveMoreTokens loops terminate.
                CurrentIndex = PatternTokenArray.Length;
                return remainingTokens;
            }

            public void PushClause(string clauseName)
            {
                if (ClauseStack == null) ClauseStack = new List<string>();
                ClauseStack.Add(clauseName);
            }

            public void PopClause()
            {
                // Push and pop must pair up; a pop with no matching push throws.
                if (ClauseStack.Count > 0) ClauseStack.RemoveAt(ClauseStack.Count - 1);
                else throw new ArgumentException("PatternBuilder - popping from empty clause stack");
            }

            ISequentialTokenPlus[] PatternTokenArray { get; set; }

            int CurrentIndex { get; set; }

            public List<string> ClauseStack { get; private set; }
        }

        #endregion
        #region public consts

        public const string OptionalStartIndicator = "[";
        public const string OptionalEndIndicator = "]";
        public const string LiteralStartIndicator = "<";
        public const string LiteralEndIndicator = ">";
        public const string ClauseIndicator = "@";
        public const string NoTabBeforeIndicator = "\\";


        #endregion
        #region private members

        private readonly Func<ISequentialTokenPlus, int, ITokenComparerPlus> _comparerLookupMethod;
        private readonly Func<ISequentialTokenPlus, ITokenComparerPlus> _literalComparerLookupMethod;
        private readonly Action<ITokenComparerPlus, int> _onComparerAddMethod;
        private readonly Dictionary<string, List<ISequentialTokenPlus[]>> _clauseLibrary;

        #endregion
        #region ctors

        public PatternBuilder(Func<ISequentialTokenPlus, int, ITokenComparerPlus> comparerLookupMethod,
                              Func<ISequentialTokenPlus, ITokenComparerPlus> literalComparerLookupMethod,                              
                              Action<ITokenComparerPlus, int> onComparerAddMethod,
                              Dictionary<string, List<ISequentialTokenPlus[]>> clauseLibrary)
        {
            _comparerLookupMethod = comparerLookupMethod;
            _literalComparerLookupMethod = literalComparerLookupMethod;
            _onComparerAddMethod = onComparerAddMethod;
            _clauseLibrary = clauseLibrary;
        }

        #endregion
        #region public methods

        /// <summary>
        /// Method to build a list of sequence matchers from a pattern
        /// </summary>
        /// <param name="patternTokens">TokenLinkedList containing the pattern to build</param>
        /// <param name="errorMessage">string - any error message upon return</param>
        /// <returns>List of TokenSequenceMatcher on success, null on failure</returns>
        public List<TokenSequenceMatcherPlus> Build(TokenLinkedList patternTokens, out string errorMessage)
        {
            List<TokenSequenceMatcherPlus> result = null;
            errorMessage = null;
            try
            {
                // Any exception from the recursive build becomes the error message and the result
                // stays null, so callers check the null return instead of catching.
                var buildContext = new BuildContext(patternTokens.Select(t => (ISequentialTokenPlus)t).ToArray());
                result = Build(buildContext);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            return result;
        }

        #endregion
        #region private methods

        private List<TokenSequenceMatcherPlus> Build(BuildContext buildContext)
        {
            // we enter here with a matcher which has no comparers; our job is to add the necessary comparers
            // the job should proceed incrementally - we geta token try to add a comparer, if we fail, we
            // call ourselves to handle the recursion if necessary and pass back so we can continue with what
            // hte recursion handled.  IMPORTANT we must make the matcher which is passed in to us, not the one
            // which was passed back to us -- and we just start over again from the next token
            // the return value is a list of TSVs which is designed to handle the cases of optional and  
            // multiple clauses.  HOWEVER, the handling of optional and  multiple clauses are not necessarily
            // supported by the rest of the system at this point.

            // unknown pattern - nothing is 100% sure about the result
            List<TokenSequenceMatcherPlus> result = new List<TokenSequenceMatcherPlus>();

            // we are done when we are out of tokens - build is responsible for all of its call stack
            while (buildContext.HaveMoreTokens)
            {
                // easy case - no recursion needed for this - the only built in limitation is we don't handle an optional
                // at the end of a clause -- we need to generate an array of patterns which identify the 
                // possible combinations
                if (result.Count <= 1)
                {
                    // cache the inbound TSV
                    var incomingResult = result.Count == 0 ? new TokenSequenceMatcherPlus() : result.First();

                    // see if we have one of our operators
                    var nextToken = buildContext.PeekNextToken();
                    if (nextToken != null)
                    {
                        switch (nextToken.Text)
                        {
                            case ClauseIndicator:
                                result = BuildClause(buildContext, incomingResult);
                                break;
                            case OptionalStartIndicator:
                                result = BuildOptional(buildContext, incomingResult);
                                break;
                            case LiteralStartIndicator:
                                result = BuildLiteral(buildContext, incomingResult);
                                break;
                            case NoTabBeforeIndicator:
                                result = BuildNoTabBefore(buildContext, incomingResult);
                                break;
                            default:
                                // check for the whitespace tokens
                                if (0 == String.Compare(nextToken.Text, "Space", StringComparison.OrdinalIgnoreCase))
                                {
                                    result = BuildSpace(buildContext, true, incomingResult);
                                    break;
                                }
                                else if (0 == String.Compare(nextToken.Text, "Tab", StringComparison.OrdinalIgnoreCase))
                                {
                                    result = BuildSpace(buildContext, false, incomingResult);
                                    break;
                                }
                                else
                                {
                                    // a normal pattern token - merge it into the pattern and continue
                                    var newToken = buildContext.GetNextToken();
                                    // The single matcher is rebuilt from incomingResult, which is
                                    // the same object as result's only entry, so clearing and
                                    // re-adding keeps exactly one matcher.
                                    result.Clear();
                                    
                                    var newMatcher = MergeSinglePatternTokenIntoPattern(buildContext, incomingResult, newToken, ComparerType.Comparer, null);
                                    
                                    result.Add(newMatcher);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // we have multiple choices for patterns
                    // each of these will be continued
                    var remainingTokens = buildContext.GetRemainingTokens();
                    // GetRemainingTokens returns null when no tokens are left, so this branch is
                    // entered only while HaveMoreTokens holds, which keeps the array non-null
                    // here.
                    if (remainingTokens.Length > 0)
                    {
                        var tempResult = new List<TokenSequenceMatcherPlus>();
                        foreach (var matcher in result)
                        {
                            // Merging offsets by this matcher's comparer count so comparers built
                            // from the remaining tokens get positions that continue after this
                            // matcher's own comparers.
                            var ctx = buildContext.CreateChildContext(remainingTokens);
                            tempResult.AddRange(MergePatternTokensIntoMatcher(ctx, matcher, remainingTokens, null));
                        }
                        return tempResult;
                    }
                }
            }
            return result;
        }

        private List<TokenSequenceMatcherPlus> BuildSpace(BuildContext buildContext, bool space, TokenSequenceMatcherPlus incomingResult)
        {
            // check to ensure that we got the correct call...
            var nextToken = buildContext.GetNextToken();
            if (!string.Equals(nextToken.Text, (space ? "Space" : "Tab"), StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException("PatternBuilder::BuildSpace called incorrectly");
            }
            List<TokenSequenceMatcherPlus> result = new List<TokenSequenceMatcherPlus>();

            // if we have space then we must add the whitespace requriement to the incoming result
            EnforceWhitespaceAfter(incomingResult, space);

            // get the next set of tokens and process them into the incoming results
            var remainingTokens = buildContext.GetRemainingTokens();
            if (remainingTokens != null)
            {
                // The remaining tokens are built as a whole; the whitespace-before rule is applied
                // to the first comparer of each resulting matcher, pairing with the
                // whitespace-after rule set on the incoming matcher's last comparer.
                result = MergePatternTokensIntoMatcher(buildContext, incomingResult, remainingTokens, (matcher) => EnforceWhitespaceBefore(matcher, space));
            }
            return result;
        }

        private List<TokenSequenceMatcherPlus> BuildNoTabBefore(BuildContext buildContext, TokenSequenceMatcherPlus incomingResult)
        {
            List<TokenSequenceMatcherPlus> result;
            TokenGroupType groupType;
            var nextTokenSet = NextTokenGroup(buildContext, out groupType);
            if (TokenGroupType.NoTabGroup == groupType)
            {
                // The group lies between two backslash markers; only the first comparer of each
                // built matcher is told to care about a tab before it.
                result = MergePatternTokensIntoMatcher(buildContext, incomingResult, nextTokenSet, EnforceNoTabBefore);
            }
            else
            {
                throw new ArgumentException("PatternBuilder::BuildNoTabBefore called incorrectly");
            }
            return result;
        }

        private static void EnforceWhitespaceBefore(TokenSequenceMatcherPlus matcher, bool space)
        {
            if (matcher.Comparers != null && matcher.Comparers.Count > 0)
            {
                var result = matcher.Comparers[0] as ITokenComparerPlus;
                if (result != null)
                {
                    result.MustHaveWhiteSpaceBefore();
                    if (space) result.WhiteSpaceBeforeCount++; else result.TabBeforeCount++;
                }
            }
        }
        protected static void EnforceNoTabBefore(TokenSequenceMatcherPlus matcher)
        {
            if (matcher.Comparers != null && matcher.Comparers.Count > 0)
            {
                var result = matcher.Comparers[0] as ITokenComparerPlus;
                if (result != null)
                {
                    result.CareAboutTabBefore = true;
                }
            }
        }
        protected static void EnforceWhitespaceAfter(TokenSequenceMatcherPlus matcher, bool space)
        {
            if (matcher.Comparers != null && matcher.Comparers.Count > 0)
            {
                var result = matcher.Comparers[matcher.Comparers.Count - 1] as ITokenComparerPlus;
                if (result != null)
                {
                    result.MustHaveWhiteSpaceAfter();
                    if (space) result.WhiteSpaceAfterCount++; else result.TabAfterCount++;
                }
            }
        }
 
        private List<TokenSequenceMatcherPlus> BuildClause(BuildContext buildContext, TokenSequenceMatcherPlus incomingResult)
        {
            List<TokenSequenceMatcherPlus> result = new List<TokenSequenceMatcherPlus>();
            var first = buildContext.GetNextToken();
            if (first.Text == ClauseIndicator)
            {
                // clause name is always new token
                var clauseName = buildContext.GetNextToken();
                if (clauseName != null)
                {
                    result = BuildClause(buildContext, clauseName.Text, incomingResult);
                }
            }
            else
            {
                throw new ArgumentException("PatternBuilder::BuildClause called incorrectly");
            }
             return result;
        }

        private List<TokenSequenceMatcherPlus> BuildClause(BuildContext buildContext, string clauseName, TokenSequenceMatcherPlus incomingResult)
        {
            // a clause is a series of pattern tokens which can match separately.  Sequence is important
            // for DateOfBirth - we need a special version to handle this so that we have much more control
            List<TokenSequenceMatcherPlus> result = new List<TokenSequenceMatcherPlus>();
            if (clauseName != null)
            {
                List<ISequentialTokenPlus[]> clausePatterns;
                if (_clauseLibrary.TryGetValue(clauseName, out clausePatterns))
                {
                    // get the count of the incoming result to use as the base for all clause results
                    if (incomingResult == null) incomingResult = new TokenSequenceMatcherPlus();
                    // Every clause alternative starts numbering its comparers from the incoming
                    // matcher's current count.
                    int comparerCount = incomingResult.Comparers.Count; 

                    // we loop over our clause and as soon as we can no longer match or run out of tokens, we
                    // finish (and if we have a leftover incoming element we add it to the TSV
                    buildContext.PushClause(clauseName);
                    var clauseResults = new List<TokenSequenceMatcherPlus>();
                    foreach (var clausePattern in clausePatterns)
                    {
                        var ctx = buildContext.CreateChildContext(clausePattern, comparerCount);
                        clauseResults.AddRange(Build(ctx));
                    }
                    // Reducing turns alternatives into as few matchers as possible, so a clause of
                    // simple alternatives can collapse to one comparer.
                    clauseResults = ReduceClause(clauseResults);

                    // if the incoming TSV is non-empty then we want to add it in to each of these
                    // also - if the results TSV is single element singleton array - we append its comparer directly
                    if (clauseResults.Count == 1 && clauseResults[0].Comparers.Count == 1)
                    {
                        var cmp = clauseResults[0].Comparers[0];
                        incomingResult.Comparers.Add(cmp);
                        result.Add(incomingResult);
                    }
                    else if(clauseResults.Count == 0)
                    {
                        result.Add(incomingResult);
                    }
                    else
                    {
                        result = MergeMatchersIntoMatcher(incomingResult, clauseResults, null);
                    }
                    // The pop is skipped if building the clause throws, but the exception ends the
                    // whole build, so the unbalanced stack is never reused.
                    buildContext.PopClause();
                }
                else
                {
                    throw new ArgumentException("PatternBuilder - Use of undefined clause in TSV");
                }
            }
            return result;
        }

        private List<TokenSequenceMatcherPlus> ReduceClause(List<TokenSequenceMatcherPlus> clauseMatchers)
        {
            List<TokenSequenceMatcherPlus> resultMatchers = new List<TokenSequenceMatcherPlus>();
            List<TokenSequenceMatcherPlus> reducerMap = new List<TokenSequenceMatcherPlus>();

            foreach (var matcher in clauseMatchers)
            {
                var reduced = ReduceMatcher(matcher);
                reducerMap.Add(reduced);
            }
            List<TokenSequenceMatcherPlus> singles = new List<TokenSequenceMatcherPlus>();
            foreach (var matcher in reducerMap)
            {
                if (matcher.Comparers.Count == 1)
                {
                    var comp = (ITokenComparerPlus)matcher.Comparers[0];
                    // Only plain mandatory one-comparer alternatives are pooled; optional or
                    // stacking comparers keep their own matcher because an AnyComparer would lose
                    // those flags.
                    if (comp.Optional == false && comp.StackResults == false)
                    {
                        singles.Add(matcher);
                    }
                    else
                    {
                        resultMatchers.Add(matcher);
                    }
                }
                else
                {
                    resultMatchers.Add(matcher);
                }
            }
            // Two or more pooled singles become one AnyComparer, so three single-word alternatives
            // yield one matcher instead of three.
            if (singles.Count > 1)
            {
                List<ITokenComparerPlus> comparers = new List<ITokenComparerPlus>();
                foreach(var matcher in singles)
                {
                    comparers.Add((ITokenComparerPlus)matcher.Comparers[0]);
                }
                var anyMatcher = new TokenSequenceMatcherPlus();
                anyMatcher.Comparers.Add(new AnyComparer(comparers, false));
                resultMatchers.Add(anyMatcher);
            }
            else if (singles.Count == 1)
            {
                resultMatchers.Add(singles[0]);
            }
            return resultMatchers;
        }

        private TokenSequenceMatcherPlus ReduceMatcher(TokenSequenceMatcherPlus clauseMatcher)
        {
            TokenSequenceMatcherPlus result;

            bool pureMandatory = true;
            foreach(ITokenComparerPlus comp in clauseMatcher.Comparers)
            {
                if(comp.Optional || comp.StackResults)
                {
                    pureMandatory = false;
                }
            }
            // A multi-comparer alternative is folded into one GroupComparer only when none of its
            // comparers is optional or stacking, so it can later be pooled as a single.
            if (clauseMatcher.Comparers.Count > 1 && pureMandatory)
            {
                result = new TokenSequenceMatcherPlus();
                result.Comparers.Add(new GroupComparer(clauseMatcher.Comparers.Cast<ITokenComparerPlus>().ToList(), false));
            }
            else
            {
                result = clauseMatcher;
            }
            return result;
        }

        private List<TokenSequenceMatcherPlus> BuildLiteral(BuildContext buildContext, TokenSequenceMatcherPlus incomingResult)
        {
            List<TokenSequenceMatcherPlus> result = new List<TokenSequenceMatcherPlus>();
            TokenGroupType groupType;

            var firstToken = NextTokenGroup(buildContext, out groupType);
            if (groupType == TokenGroupType.Literal)
            {
                var tsv = incomingResult;
                foreach (var t in firstToken)
                {
                    tsv = MergeSinglePatternTokenIntoPattern(buildContext, tsv, t, ComparerType.Literal, null);
                }
                result.Add(tsv);
            }
            else
            {
                throw new ArgumentException("PatternBuilder::BuildLiteral called incorrectly");
            }
            return result;
        }

        private List<TokenSequenceMatcherPlus> MergePatternTokensIntoMatcher(BuildContext buildContext, TokenSequenceMatcherPlus patternMatcher, 
                                                                             ISequentialTokenPlus[] patternTokensToMerge,
                                                                             Action<TokenSequenceMatcherPlus> actionToRunOnMergedMatcher)
        {
            // With nothing to merge, the matcher is returned as is, or null when there is no
            // matcher either.
            if (patternTokensToMerge == null || patternTokensToMerge.Length == 0)
            {
                if (patternMatcher != null)
                    return new List<TokenSequenceMatcherPlus>() { patternMatcher };
                else
                    return null;
            }
            if (patternMatcher == null) patternMatcher = new TokenSequenceMatcherPlus();
            var baseCount = patternMatcher.Comparers.Count;
            var ctx = buildContext.CreateChildContext(patternTokensToMerge, baseCount);
            var resultTSV = Build(ctx);
            return MergeMatchersIntoMatcher(patternMatcher, resultTSV, actionToRunOnMergedMatcher);
        }

        private TokenSequenceMatcherPlus MergeSinglePatternTokenIntoPattern(BuildContext buildContext, TokenSequenceMatcherPlus sequenceMatcher, ISequentialTokenPlus comparerTokenToMerge, ComparerType comparerType, Action<ITokenComparerPlus> actionToRunOnComparer)
        {
            if(comparerTokenToMerge == null) return sequenceMatcher;

            // The position passed to the lookup is the context base plus the comparers already in
            // this matcher, for example base 4 plus 2 gives 6.
            var comparerCount = buildContext.BaseComparerCount;
            if (sequenceMatcher != null) comparerCount += sequenceMatcher.Comparers.Count;
            ITokenComparerPlus tc = CreateComparer(buildContext, comparerTokenToMerge, comparerType, comparerCount);
            if (actionToRunOnComparer != null) actionToRunOnComparer(tc);
            if (sequenceMatcher == null) sequenceMatcher = new TokenSequenceMatcherPlus();
            sequenceMatcher.Comparers.Add(tc);
            return sequenceMatcher;
        }

        private List<TokenSequenceMatcherPlus> MergeMatchersIntoMatcher(TokenSequenceMatcherPlus patternMatcher, 
                                                                        List<TokenSequenceMatcherPlus> patternMatchersToMerge,
                                                                        Action<TokenSequenceMatcherPlus> actionToRunOnMergedMatcher = null)
        {
            // case zero -- the result is the same
            if (patternMatchersToMerge == null || patternMatchersToMerge.Count == 0)
            {
                if (patternMatcher != null)
                    return new List<TokenSequenceMatcherPlus>() { patternMatcher };
                else
                    return new List<TokenSequenceMatcherPlus>();
            }
            // case 1 - simple - take the optionals from incoming and add them to this matcher
            if (patternMatcher == null)
                return new List<TokenSequenceMatcherPlus>(patternMatchersToMerge);

            // this gets more complicated, we basically want to insert this incoming TSV at the start
            // of each element in tsv, and double up counts for cases where the TSV[n] was an optional
            var results = new List<TokenSequenceMatcherPlus>();
            foreach (var matcher in patternMatchersToMerge)
            {
                // first - if we have an inserter - run it
                if (actionToRunOnMergedMatcher != null) actionToRunOnMergedMatcher(matcher);

                // Each comparer of the sub-matcher is folded in one at a time;
                // GenerateCopySequenceMatchers may yield more than one matcher per input, so the
                // count can grow with each comparer, for example two inputs and a comparer that
                // doubles them give four.
                var newMatchers = new List<TokenSequenceMatcherPlus>() { patternMatcher };
                foreach (var c in matcher.Comparers)
                {
                    var tmp = newMatchers;
                    newMatchers = new List<TokenSequenceMatcherPlus>();
                    newMatchers.AddRange(TokenSequenceMatcherPlus.GenerateCopySequenceMatchers(tmp, (ITokenComparerPlus)c));
                }
                results.AddRange(newMatchers);
            }
            return results;
        }

        private ITokenComparerPlus CreateComparer(BuildContext buildContext, ISequentialTokenPlus comparerToken, ComparerType comparerType, int comparerCount)
        {
            ITokenComparerPlus comparer;
            if (ComparerType.Comparer == comparerType)
            {
                // Only non-literal comparers go through the add callback, and it receives the same
                // position used for the lookup.
                comparer = _comparerLookupMethod(comparerToken, comparerCount);
                if (comparer != null)
                {
                    _onComparerAddMethod(comparer, comparerCount);
                }
            }
            else // literal
            {
                comparer = _literalComparerLookupMethod(comparerToken);
            }

            // A lookup that yields null turns into the error message returned by Build, naming the
            // offending token text.
            if (comparer == null) 
                throw new ArgumentException($"PatternBuilder - Unexpected token in tsv: {comparerToken.Text}");

            if (buildContext.ClauseStack != null && buildContext.ClauseStack.Any())
            {
                comparer.MatchClauses = new HashSet<string>(buildContext.ClauseStack);
            }
            return comparer;
        }

        private List<TokenSequenceMatcherPlus> BuildOptional(BuildContext buildContext, TokenSequenceMatcherPlus incomingResult)
        {
            // we're expecting to enter here with an optional start token
            // pull out the optional token(s)
            // brute force - take a copy of the TSV passed in and add the 
            // 'optional' results to it
            List<TokenSequenceMatcherPlus> result = new List<TokenSequenceMatcherPlus>() { incomingResult };

            TokenGroupType groupType;
            var firstToken = NextTokenGroup(buildContext, out groupType);
            if (groupType == TokenGroupType.Optional)
            {
                var optionalBuildContext = buildContext.CreateChildContext(firstToken);
                while (optionalBuildContext.HaveMoreTokens)
                {
                    var nextTokenGroup = NextTokenGroup(optionalBuildContext, out groupType);
                    var tempResult = new List<TokenSequenceMatcherPlus>();
                    foreach (var matcher in result)
                    {
                        tempResult.AddRange(BuildNextOptionalTokenGroup(optionalBuildContext, matcher, nextTokenGroup, groupType));
                    }
                    result = tempResult;
                }
            }
            else
            {
                throw new ArgumentException("PatternBuilder::BuildOptional called incorrectly");
            }

            return result;
        }
        private List<TokenSequenceMatcherPlus> BuildNextOptionalTokenGroup(BuildContext buildContext, 
                                                                           TokenSequenceMatcherPlus incomingResult, 
                                                                           ISequentialTokenPlus[] nextPattern,
                                                                           TokenGroupType groupType)
        {
            List<TokenSequenceMatcherPlus> result = new List<TokenSequenceMatcherPlus>();
            if (groupType == TokenGroupType.Literal || groupType == TokenGroupType.Comparer)
            {
                // we're expecting the next pattern to be a comparer or a literal
                foreach (var pat in nextPattern)
                {
                    // Plain tokens and literals inside brackets are appended as optional
                    // comparers, so they stay in one matcher instead of forking.
                    incomingResult = MergeSinglePatternTokenIntoPattern(buildContext, incomingResult, pat, (groupType == TokenGroupType.Literal) ? ComparerType.Literal : ComparerType.Comparer, (comparer) => comparer.Optional = true);
                }
                result.Clear();
                result.Add(incomingResult);
            }
            else if (groupType == TokenGroupType.Optional)
            {
                // not supported
                throw new ArgumentException("Nested optionals are not allowed in a pattern");
            }
            else    // group type clause
            {
                var clauseToken = nextPattern.FirstOrDefault();
                var clauseName = clauseToken != null ? clauseToken.Text : null;
                if (clauseName == null)
                {
                    throw new ArgumentException("Clause with no name in TSV");
                }
                // the challenge here is that we really are supporting 1 or 2 level optional - and even then only
                // in a very hacky kind of way... (1) scan the optional clause into a list of matchers
                // (2) if the list has 1 element with 1 comparer - convert that to an optional and we're done!
                // otherwise we need to do a tedious insert and no match possible operation
                var optionalMatchers = BuildClause(buildContext.CreateChildContext(nextPattern, incomingResult.Comparers.Count), clauseName, new TokenSequenceMatcherPlus());
                // A clause that reduces to one comparer is made optional on a fresh matcher copy,
                // leaving incomingResult itself unchanged.
                if (optionalMatchers.Count == 1 && optionalMatchers[0].Comparers.Count == 1)
                {
                    var cmp = optionalMatchers[0].Comparers[0]; 
                    cmp.Optional = true;
                    var newMatcher = new TokenSequenceMatcherPlus();
                    newMatcher.Comparers.AddRange(incomingResult.Comparers);
                    newMatcher.Comparers.Add(cmp);
                    result.Add(newMatcher);
                }
                else
                {
                    var mergedMatchers = MergeMatchersIntoMatcher(incomingResult, optionalMatchers, null);
                    result.AddRange(mergedMatchers);
                    // The incoming matcher is also kept on its own to represent the clause being
                    // absent, so this branch adds one alternative.
                    result.Add(incomingResult);
                }
            }
            return result;
        }

        private ISequentialTokenPlus[] NextTokenGroup(BuildContext buildContext, out TokenGroupType groupType)
        {
            // get the next group of tokens based on the pattern
            // if the first token is a start optional token, we're going to just slurp up the contents
            // so a clause of optional tokens is returned without the start and stop tokens, groupType is set accordingly
            // if the first token is a start literal token, then we're going to find the close literal and take it and hand back
            // if the first token is a start clause token, we take the next token - just the name of the token
            // otherwise, we have a group type of 'normal' and we just take a single node
            List<ISequentialTokenPlus> litStack = new List<ISequentialTokenPlus>();
            groupType = TokenGroupType.Comparer;

            var firstToken = buildContext.GetNextToken();
            if (firstToken != null)
            {
                if (firstToken.Text == ClauseIndicator)
                {
                    groupType = TokenGroupType.Clause;
                    if (buildContext.HaveMoreTokens)
                    {
                        firstToken = buildContext.GetNextToken();
                        if (firstToken != null)
                            litStack.Add(firstToken);
                    }
                    else
                    {
                        throw new ArgumentException("PatternBuilder - Invalid token sequence in TSV");
                    }    
                }
                else if (firstToken.Text == LiteralStartIndicator)
                {
                    groupType = TokenGroupType.Literal;
                    // Tokens are gathered up to the closing marker; reaching the end without it
                    // throws.
                    while (buildContext.HaveMoreTokens && firstToken != null && firstToken.Text != LiteralEndIndicator)
                    {
                        firstToken = buildContext.GetNextToken();
                        if (firstToken != null && firstToken.Text != LiteralEndIndicator)
                            litStack.Add(firstToken);
                    }
                    if (firstToken == null || firstToken.Text != LiteralEndIndicator)
                    {
                        // not valid
                        throw new ArgumentException("PatternBuilder - Invalid literal in pattern");
                    }
                }
                else if (firstToken.Text == NoTabBeforeIndicator)
                {
                    groupType = TokenGroupType.NoTabGroup;
                    string termToken = NoTabBeforeIndicator;
                    litStack = ExtractNextTokenGroup(buildContext, termToken);
                }
                else if (firstToken.Text == OptionalStartIndicator)
                {
                    litStack = ExtractNextTokenGroup(buildContext, OptionalEndIndicator);
                    groupType = TokenGroupType.Optional;
                }
                else
                {
                    // not literal or clause
                    litStack.Add(firstToken);
                    groupType = TokenGroupType.Comparer;
                }
            }

            return litStack.ToArray();
        }

        private List<ISequentialTokenPlus> ExtractNextTokenGroup(BuildContext buildContext, string endIndicator)
        {
            List<ISequentialTokenPlus> results = new List<ISequentialTokenPlus>();
            bool inLiteral = false;
            while (buildContext.HaveMoreTokens)
            {
                var next = buildContext.GetNextToken();
                if (next != null)
                {
                    // Inside a literal, the end marker is not honoured, so a literal may contain a
                    // closing bracket or backslash. Literal markers themselves are kept in the
                    // group for the later build to parse.
                    if (inLiteral == false && next.Text == LiteralStartIndicator)
                    {
                        inLiteral = true;
                    }
                    else if (inLiteral && next.Text == LiteralEndIndicator)
                    {
                        inLiteral = false;
                    }
                    else if (inLiteral == false && next.Text == endIndicator)
                    {
                        // The end marker is consumed but not returned; running out of tokens
                        // without it returns what was gathered with no error.
                        break;
                    }
                    results.Add(next);
                }
                else throw new ArgumentException("PatternBuilder - GetNextToken failed to get a token");
            }
            return results;
        }

        #endregion
    }
}
