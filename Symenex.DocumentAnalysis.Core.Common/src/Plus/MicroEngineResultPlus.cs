/*
 * Turns natural-language token results into serializable micro-engine results, and works out GUI
 * states (hidden, flagged, read, ignore-always) from the bookmarks on tokens. GetMicroEngineResult
 * and GetMicroEnginePhrase copy token-result data into result and phrase objects.
 * GetMicroEngineResultSorterKey builds a pipe-delimited key from the same token data.
 * GetGuiStateParent scans a parent token's bookmarks against the group ids listed for a localized
 * group name and records each match in a GuiStateForInstances. GetGuiStateChild then matches a
 * child token's bookmarks against those recorded instances, so the parent scan has to run first.
 * GetCopy clones a result with a new severity and, optionally, a new engine name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common.Plus
{
    /// <summary>
    /// Adds a GUI state, the engine name a renamed copy came from, a group id and a first-child
    /// reference path to MicroEngineResult. Because of EmitDefaultValue = false, each of these
    /// members is left out of the serialized form while it holds its default (null or None).
    /// </summary>
    [DataContract(Namespace = "http://www.docreview.example/2015/shared")]
    public class MicroEngineResultPlus : MicroEngineResult
    {
        #region Serialized Data

        /// <summary>
        /// Combined display state for the result. It is set from the guiState argument in
        /// GetMicroEngineResult and carried over unchanged by GetCopy.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public EGuiState GuiState { get; set; }

        /// <summary>
        /// Filled only by GetCopy, and only when the copy gets a different engine name.
        /// Generator.GetReportDataRows falls back to it when the current engine name has no report
        /// group.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public String BaseEngineName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public String GroupNameId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ReferenceContainingPathFirstChild { get; set; }

        #endregion

        #region Get Data

        /// <summary>
        /// Joins group name, message, message title, token text, severity, GUI state, first token
        /// id and a document id, each followed by '|', into one string. Null texts become empty
        /// fields and enums are written by name. For example, group "G", a null message, title "T",
        /// text "abc", severity Error, state None and the default id give "G||T|abc|Error|None|0|"
        /// followed by the document id.
        /// </summary>
        public static String GetMicroEngineResultSorterKey(ITokenResult tokenResult, String tokenText, EGuiState guiState, int firstTokenId = 0)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(tokenResult.GroupName ?? string.Empty);
            stringBuilder.Append('|');
            stringBuilder.Append(tokenResult.Message ?? string.Empty);
            stringBuilder.Append('|');
            stringBuilder.Append(tokenResult.MessageTitle ?? string.Empty);
            stringBuilder.Append('|');
            stringBuilder.Append(tokenText ?? string.Empty);
            stringBuilder.Append('|');
            stringBuilder.Append(tokenResult.Severity);
            stringBuilder.Append('|');
            stringBuilder.Append(guiState);
            stringBuilder.Append('|');
            stringBuilder.Append(firstTokenId);
            stringBuilder.Append('|');

            // The document id comes from the first token of the first text source. Any null or
            // empty link in that chain writes 0 instead, so the key always has the same number of
            // fields.
            if (tokenResult.TextSources != null && tokenResult.TextSources.Count > 0 && tokenResult.TextSources[0].Tokens != null && tokenResult.TextSources[0].Tokens.Count > 0)
            {
                stringBuilder.Append(tokenResult.TextSources[0].Tokens[0].DocumentId);
            }
            else
            {
                stringBuilder.Append(0);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds a phrase from a token-result phrase. Only tokens that are ISequentialTokenPlus
        /// contribute ids. Later tokens overwrite the mark and the diagnostic message set by
        /// earlier ones.
        /// </summary>
        public static MicroEnginePhrase GetMicroEnginePhrase(ITokenResultPhrase tokenResultPhrase)
        {
            var microEnginePhrase = new MicroEnginePhrase
            {
                TokenIds = new List<ITokenId>(),
                DiagnosticMessage = tokenResultPhrase.DiagnosticMessage,
                Anchor = tokenResultPhrase.Anchor,
            };

            // Populate TokenIds
            for (int i = 0; i < tokenResultPhrase.Tokens.Count; i++)
            {
                // Tokens of other types are skipped silently. If none match, TokenIds stays empty
                // and MarkTokenId stays unset unless Mark is given.
                var serverToken = tokenResultPhrase.Tokens[i] as ISequentialTokenPlus;
                if (serverToken != null)
                {
                    var tokenId = new TokenId(serverToken.Id, serverToken.DocumentId);
                    microEnginePhrase.TokenIds.Add(tokenId);
                    // Each added token replaces the mark, so without an explicit Mark the phrase
                    // is marked at its last sequential token.
                    microEnginePhrase.MarkTokenId = tokenId;
                    if (serverToken.Tag != null)
                    {
                        // A token's Tag overrides the phrase's own diagnostic message. When
                        // several tokens carry tags, the last one wins.
                        microEnginePhrase.DiagnosticMessage = serverToken.Tag.ToString();
                    }

                    // Fix markups are copied only when at least one sequential token is present,
                    // because this sits inside the per-token branch.
                    if (tokenResultPhrase.FixMarkups != null)
                    {
                        microEnginePhrase.FixMarkups = tokenResultPhrase.FixMarkups;
                    }
                }
            }

            // An explicit Mark takes priority over the last-token mark chosen in the loop.
            if (tokenResultPhrase.Mark != null)
            {
                microEnginePhrase.MarkTokenId = new TokenId(tokenResultPhrase.Mark.Id, tokenResultPhrase.Mark.DocumentId);
            }

            return microEnginePhrase;
        }

        /// <summary>
        /// Builds a result from a token result. The token's own engine name wins over
        /// microEngineType, the groupName argument wins over the token's group name, and
        /// resultTitle wins over the token text. An empty string counts as missing for the first
        /// two, but only null counts as missing for the title.
        /// </summary>
        public static MicroEngineResultPlus GetMicroEngineResult(string microEngineType, string groupName, ITokenResult tokenResult, EGuiState guiState, string resultTitle = null)
        {
            var microEngineResult = new MicroEngineResultPlus
            {
                EngineName = string.IsNullOrEmpty(tokenResult.EngineName) ? microEngineType : tokenResult.EngineName,
                GroupName = string.IsNullOrEmpty(groupName) ? tokenResult.GroupName : groupName,
                GroupNameId = tokenResult.GroupNameId,
                Title = resultTitle ?? tokenResult.Text,
                Message = tokenResult.Message,
                MessageTitle = tokenResult.MessageTitle,
                Sources = new List<MicroEnginePhrase>(),

                GuiState = guiState,
                ReferenceContainingPath = tokenResult.ReferenceContainingPath,
                ReferenceContainingPathAsComponents = tokenResult.ReferenceContainingPathAsComponents,
                TitleIsWordML = tokenResult.TextIsWordML,
                Type = tokenResult.Type,
                CitationLookups = tokenResult.CitationLookups,
                TableOfAuthoritiesCategory = tokenResult.TableOfAuthoritiesCategory,
                TaCodeShortForm = tokenResult.TaCodeShortForm,
                Replacements = tokenResult.Replacements,
                Pattern = tokenResult.Pattern,
                PatternHitPath = tokenResult.PatternHitPath
            };

            // Maps each token severity to the Severity of the same name. A value not listed here
            // leaves Severity at its default.
            switch (tokenResult.Severity)
            {
                case TokenResultSeverity.Diagnostic:
                    microEngineResult.Severity = Severity.Diagnostic;
                    break;
                case TokenResultSeverity.Error:
                    microEngineResult.Severity = Severity.Error;
                    break;
                case TokenResultSeverity.Info:
                    microEngineResult.Severity = Severity.Info;
                    break;
                case TokenResultSeverity.Success:
                    microEngineResult.Severity = Severity.Success;
                    break;
                case TokenResultSeverity.Warning:
                    microEngineResult.Severity = Severity.Warning;
                    break;
                case TokenResultSeverity.None:
                    microEngineResult.Severity = Severity.None;
                    break;
            }
            return microEngineResult;
	    }

        /// <summary>
        /// Collects GUI-state instances from a parent token's bookmarks for every group id
        /// registered under the localized group name. The result is empty, never null, when nothing
        /// can be matched.
        /// </summary>
        public static GuiStateForInstances GetGuiStateParent(ISequentialTokenPlus token, string group, string microEngineType, Dictionary<String, List<MicroEngineGroupName>> groupsByLocalizedGroupName, Boolean mainDocumentOnly)
        {
            // Scan bookmarks to assemble EGuiState(s) based on what bookmarks are there inside the token.
            var guiStateForInstances = new GuiStateForInstances();
            // Returns no instances for a null token, a token with no bookmarks, or a token outside
            // document 0 when mainDocumentOnly is set.
            if (token == null || (mainDocumentOnly && token.DocumentId != 0) || token.Bookmarks == null || token.Bookmarks.Count <= 0)
            {
                return guiStateForInstances;
            }

            List<MicroEngineGroupName> groupNames;
            // A group name that is not a key in the dictionary yields no instances rather than an
            // exception.
            if (!groupsByLocalizedGroupName.TryGetValue(group, out groupNames))
            {
                return guiStateForInstances;
            }
            var groupIdIndex = "@@@" ;
            // Each bookmark is tested once for each group id in the list, so a single bookmark can
            // add instances for several group ids.
            foreach (var mdi in groupNames)
            {
                groupIdIndex = mdi.GroupId;

                for (int iBookmark = 0; iBookmark < token.Bookmarks.Values.Count; iBookmark++)
                {
                    var bookmark = token.Bookmarks.Values.ToList()[iBookmark];
                    // The four prefixes are tried in order, and only the first one that matches
                    // adds an instance. For group id "7", a bookmark named "_Flag7…" adds a
                    // Flagged instance labelled "Flag", using the bookmark's GroupId.
                    if (bookmark.FunctionalName.StartsWith(String.Format("_Hide{0}", groupIdIndex)))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.Hidden, "Hide", groupIdIndex));
                    }
                    else if (bookmark.FunctionalName.StartsWith(String.Format("_Flag{0}", groupIdIndex)))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.Flagged, "Flag", groupIdIndex));
                    }
                    else if (bookmark.FunctionalName.StartsWith(String.Format("_Read{0}", groupIdIndex)))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.Read, "Read", groupIdIndex));
                    }
                    else if (bookmark.FunctionalName.StartsWith(String.Format("_HidA{0}", groupIdIndex)))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.IgnoreAlways, "HidA", groupIdIndex));
                    }
                }
            }

            return guiStateForInstances;
        }


        /// <summary>
        /// Same scan as the overload above, but a bookmark counts only if CheckIfCouldBeEqual also
        /// matches its name against tokenText. This keeps states from being picked up by bookmarks
        /// made for different text.
        /// </summary>
        public static GuiStateForInstances GetGuiStateParent(ISequentialTokenPlus token, string groupName, string microEngineType, Dictionary<String, List<MicroEngineGroupName>> groupsByLocalizedGroupName, string tokenText, bool mainDocumentOnly)
        {
            // Scan bookmarks to assemble EGuiState(s) based on what bookmarks are there inside the token.
            var guiStateForInstances = new GuiStateForInstances();
            if (token == null || (mainDocumentOnly && token.DocumentId != 0) || token.Bookmarks == null || token.Bookmarks.Count <= 0)
            {
                return guiStateForInstances;
            }

            List<MicroEngineGroupName> groupNames;
            if (!groupsByLocalizedGroupName.TryGetValue(groupName, out groupNames))
            {
                return guiStateForInstances;
            }
            var groupIdIndex  = "@@@";

            foreach (var mdi in groupNames)
            {
                groupIdIndex = mdi.GroupId;

                for (int iBookmark = 0; iBookmark < token.Bookmarks.Values.Count; iBookmark++)
                {
                    var bookmark = token.Bookmarks.Values.ToList()[iBookmark];
                    // When the prefix matches but the text check fails, the later prefix tests are
                    // still tried. They cannot match the same name, so the bookmark adds nothing.
                    if (bookmark.FunctionalName.StartsWith(String.Format("_Hide{0}", groupIdIndex)) && CheckIfCouldBeEqual(bookmark, tokenText))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.Hidden, "Hide", groupIdIndex));
                    }
                    else if (bookmark.FunctionalName.StartsWith(String.Format("_Flag{0}", groupIdIndex)) && CheckIfCouldBeEqual(bookmark, tokenText))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.Flagged, "Flag", groupIdIndex));
                    }
                    else if (bookmark.FunctionalName.StartsWith(String.Format("_Read{0}", groupIdIndex)) && CheckIfCouldBeEqual(bookmark, tokenText))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.Read, "Read", groupIdIndex));
                    }
                    else if (bookmark.FunctionalName.StartsWith(String.Format("_HidA{0}", groupIdIndex)) && CheckIfCouldBeEqual(bookmark, tokenText))
                    {
                        guiStateForInstances.AddInstance(new GuiStateForInstance(bookmark.GroupId, EGuiState.IgnoreAlways, "HidA", groupIdIndex));
                    }
                }
            }

            return guiStateForInstances;
        }

        /// <summary>
        /// Compares the bookmark name from offset 12 onward with a name generated from a fixed
        /// prefix plus the token text, read from offset 14 onward.
        /// </summary>
        private static bool CheckIfCouldBeEqual(Bookmark bookmark, String tokenText)
        {
            // Compare the text part of the bookmark name with the one generated from the token text
            try
            {
                const Int32 iSubstring = 12;
                // A name shorter than 12 characters makes Substring throw. That exception, and any
                // other raised here, is caught below and treated as no match.
                var hexCandidates = bookmark.FunctionalName.Substring(iSubstring);
                var realCandidates = BookmarkName.GenerateFromString("_Read000000000" + tokenText).ToString().Substring(14);
                return hexCandidates == realCandidates;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Combines the states of all the child token's bookmarks that match an instance recorded
        /// by GetGuiStateParent. A null token or a token without bookmarks gives None.
        /// </summary>
        public static EGuiState GetGuiStateChild(ISequentialTokenPlus token, GuiStateForInstances guiStateForInstances)
        {
            // Scan bookmarks to assemble EGuiState(s) based on what bookmarks are there inside the child token that might not be present in another like instance of the same issue.
            if (token == null || token.Bookmarks == null || token.Bookmarks.Count <= 0)
            {
                return EGuiState.None;
            }

            var eGuiState = EGuiState.None;

            for (int iBookmark = 0; iBookmark < token.Bookmarks.Values.Count; iBookmark++)
            {
                var bookmark = token.Bookmarks.Values.ToList()[iBookmark];
                // States are OR-combined. For example, one bookmark matching a Hidden instance and
                // another matching a Flagged instance give Hidden | Flagged.
                eGuiState |= guiStateForInstances.GetBookmarkGuiState(bookmark);
            }

            return eGuiState;
        }
        #endregion
        #region Misc

        /// <summary>
        /// Returns null when the input is not a MicroEngineResultPlus. Otherwise it builds a new
        /// object that takes the listed property values from the source, with Severity taken from
        /// the argument.
        /// </summary>
        public static MicroEngineResultPlus GetCopy(MicroEngineResult microEngineResult, Severity severity, string engineName)
        {
            var microEngineResultPlus = microEngineResult as MicroEngineResultPlus;

            if (microEngineResultPlus == null) return null;

            var copy = new MicroEngineResultPlus
            {
                GuiState = microEngineResultPlus.GuiState,
                GroupName = microEngineResultPlus.GroupName,
                GroupNameId = microEngineResultPlus.GroupNameId,
                HelpUrl = microEngineResultPlus.HelpUrl,
                Highlights = microEngineResultPlus.Highlights,
                Message = microEngineResultPlus.Message,
                MessageTitle = microEngineResultPlus.MessageTitle,
                Order = microEngineResultPlus.Order,
                Related = microEngineResultPlus.Related,
                Children = microEngineResultPlus.Children,
                SeeAlso = microEngineResultPlus.SeeAlso,
                Severity = severity,
                Sources = microEngineResultPlus.Sources,
                Suggestions = microEngineResultPlus.Suggestions,
                Title = microEngineResultPlus.Title,
                ReferenceContainingPathAsComponents = microEngineResultPlus.ReferenceContainingPathAsComponents,
                ReferenceContainingPath = microEngineResultPlus.ReferenceContainingPath,
                TitleIsWordML = microEngineResultPlus.TitleIsWordML,
                Type = microEngineResultPlus.Type,
                CitationLookups = microEngineResultPlus.CitationLookups,
                TableOfAuthoritiesCategory = microEngineResultPlus.TableOfAuthoritiesCategory,
                TaCodeShortForm = microEngineResultPlus.TaCodeShortForm,
                Replacements = microEngineResultPlus.Replacements,
                Pattern = microEngineResultPlus.Pattern,
                PatternHitPath = microEngineResultPlus.PatternHitPath,
            };

            // Renaming happens only for a non-null, different name. Copying a result named "A"
            // with engineName "B" gives EngineName "B" and BaseEngineName "A". Passing null or "A"
            // keeps "A" and leaves BaseEngineName unset.
            if (engineName != null && engineName != microEngineResultPlus.EngineName)
            {
                copy.BaseEngineName = microEngineResult.EngineName;
                copy.EngineName = engineName;
            }
            else
            {
                copy.EngineName = microEngineResult.EngineName;
            }

            return copy;
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            // Drops as many leading characters as "MicroEngine" has, so EngineName must be at
            // least that long or Substring throws.
            stringBuilder.AppendFormat("{0} ", EngineName.Substring("MicroEngine".Length));
            stringBuilder.AppendFormat("GN:{0} ", GroupName);
            stringBuilder.AppendFormat("GNI:{0} ", GroupNameId);
            stringBuilder.AppendFormat("GS:{0} ", GuiState);
            return stringBuilder.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Holds the GUI-state instances found on a parent token and answers two questions: their
    /// combined state, and which instance a given bookmark belongs to.
    /// </summary>
    public class GuiStateForInstances
    {
        /// <summary>
        /// Instances are kept in a set, so adding an instance the set already considers equal has
        /// no effect.
        /// </summary>
        public HashSet<GuiStateForInstance> Instances = new HashSet<GuiStateForInstance>();
        /// <summary>
        /// OR of every instance's state, recomputed on each read. An empty set gives None.
        /// </summary>
        public EGuiState GuiState
        {
            get
            {
                var eGuiState = EGuiState.None;
                foreach (var instance in Instances)
                {
                    eGuiState |= instance.GuiState;
                }
                return eGuiState;
            }
        }

        public void AddInstance(GuiStateForInstance guiStateForInstance)
        {
            Instances.Add(guiStateForInstance);
        }

        /// <summary>
        /// Returns the state of the first instance, in set enumeration order, whose name prefix
        /// starts the bookmark's name. Gives None for a null bookmark or when no instance matches.
        /// </summary>
        public EGuiState GetBookmarkGuiState(Bookmark bookmark)
        {
            if (bookmark == null)
            {
                return EGuiState.None;
            }

            foreach (var instance in Instances)
            {
                var bookmarkGroupId = instance.BookmarkGroupId;
                var guiStateAbbr = instance.GuiStateAbbr;
                var groupId = instance.GroupId;

                // The prefix is "_" + abbreviation + GroupId + BookmarkGroupId. For abbreviation
                // "Hide", GroupId "7" and BookmarkGroupId "3", it matches names starting
                // "_Hide73".
                if (bookmark.FunctionalName.StartsWith(String.Format("_{0}{1}{2}", guiStateAbbr, groupId, bookmarkGroupId)))
                {
                    return instance.GuiState;
                }
            }
            return EGuiState.None;
        }
    }
}
