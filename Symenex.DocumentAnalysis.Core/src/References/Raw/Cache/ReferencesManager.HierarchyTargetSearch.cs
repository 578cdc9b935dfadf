using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.Extensions;
using Symenex.NaturalLanguageProcessor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
    public partial class ReferencesManager
    {
		#region Reference Results Manipulation
		public int PostProcessSectionTypedResults(ReferenceTypedResults referenceTypedResults)
		{
			int postProcessedResultsRemoved = 0;

			if (referenceTypedResults != null)
			{
				List<TokenResult> sectionReferencesTyped = referenceTypedResults.SectionReferencesTyped;
				// Both loops run backwards so that RemoveAt does not shift items that have not
				// been visited yet.
				for (int index1 = sectionReferencesTyped.Count - 1; index1 >= 0; index1--)
				{
					TokenResult tokenResult = sectionReferencesTyped[index1];
					if ((tokenResult?.Children != null) && (tokenResult.Children.Count > 0))
					{
						for (int index2 = (tokenResult.Children.Count - 1); index2 >= 0; index2--)
						{
							ITokenResult child = tokenResult.Children[index2];
							// A child is judged only by the first token of its first text source.
							// Children lacking one are kept.
							if (child?.TextSources != null && child.TextSources.Count > 0 && child.TextSources[0] != null && child.TextSources[0].Tokens != null && child.TextSources[0].Tokens.Count > 0 && child.TextSources[0].Tokens[0] != null)
							{
								ISequentialToken refToken = child.TextSources[0].Tokens[0] as ISequentialToken;
								Reference reference = TokenReferenceMap.Get(refToken);
								if (reference != null && reference.Typed && reference.HasCategory("ReferenceExternal"))
								{
									tokenResult.Children.RemoveAt(index2);
									// A typed result is dropped once its last child is gone. This
									// happens only when index2 is 0, so the inner loop ends right
									// after and index1 is never removed twice.
									if (tokenResult.Children.Count == 0)
										sectionReferencesTyped.RemoveAt(index1);
									// The count is of children removed. Parent results dropped
									// along the way are not counted separately.
									postProcessedResultsRemoved++;
								}
							}
						}
					}
				}
			}

			return postProcessedResultsRemoved;
		}

		public int PostProcessSectionNotFoundResults(ReferenceTypedResults referenceTypedResults)
		{
			int postProcessedResultsRemoved = 0;

			if ((referenceTypedResults != null) && (referenceTypedResults.SectionReferencesNotFound != null))
			{
				for (int tokenResultIndex = (referenceTypedResults.SectionReferencesNotFound.Count - 1); tokenResultIndex >= 0; tokenResultIndex--)
				{
					TokenResult tokenResult = referenceTypedResults.SectionReferencesNotFound[tokenResultIndex];
					if ((tokenResult != null) && (tokenResult.Tokens != null) && (tokenResult.Tokens.Count > 0))
					{
						ISequentialToken token = tokenResult.Tokens[0];
						Reference reference = this.TokenReferenceMap.Get(token);
						// Only typed, external, manually marked not-found references are removed,
						// and never those carrying a section keyword.
						if ((reference != null) && reference.Typed && reference.HasCategory("ReferenceExternal") && reference.HasCategory("ReferenceNotFoundManual") && !reference.HasCategory("ReferenceSectionKeyword"))
						{
							referenceTypedResults.SectionReferencesNotFound.RemoveAt(tokenResultIndex);
							postProcessedResultsRemoved++;
						}
					}
				}
			}

			return postProcessedResultsRemoved;
		}

		public int PostProcessResults(ReferenceTypedResults referenceTypedResults)
		{
			int postProcessedResultsRemoved = 0;

			if (referenceTypedResults != null)
			{
				// Removals run before ApplyAboveBelowLogic so that removed results are not
				// positioned. The return value is the total removed by both passes.
				postProcessedResultsRemoved += PostProcessSectionTypedResults(referenceTypedResults);
				postProcessedResultsRemoved += PostProcessSectionNotFoundResults(referenceTypedResults);

				// Positions results "above" and "below" within their token arrays (with higher confidence levels at token arrays above the lower confidence levels)
				ApplyAboveBelowLogic(referenceTypedResults);
			}

			return postProcessedResultsRemoved;
		}

		/// <summary>
		/// Writes the number of items to be written as the first line of the file
		/// </summary>
		/// <param name="fileStream"></param>
		/// <param name="count"></param>
		public static void WriteCountToFile(FileStream fileStream, int count)
		{
			var countAsString = new StringBuilder();
			// The header reads, for example, "Number of items: 3" followed by a newline.
			countAsString.AppendFormat("Number of items: {0}", count);
			countAsString.Append(Environment.NewLine);
			// Encoding.GetBytes does not emit the byte order mark, so the true flag has no effect
			// on the bytes written here.
			Byte[] title = (new UTF8Encoding(true)).GetBytes(countAsString.ToString());
			fileStream.Write(title, 0, title.Length);
		}

		/// <summary>
		/// Creates a new TokenResult object off of the contents of the specified reference node
		/// </summary>
		/// <param name="referenceNode"></param>
		/// <param name="groupName"></param>
		/// <returns></returns>
		protected TokenResult CreateTokenResult(ReferenceNode referenceNode, string groupName, bool includeDescriptionInSource)
		{
			// Null is returned when the node, its reference or its tokens are null. Callers must
			// skip that node.
			TokenResult tokenResult = null;

			if ((referenceNode != null) && (referenceNode.Reference != null) && (referenceNode.Reference.Tokens != null))
			{
				// Add copy of tokens (List<IToken>)
				// NOTE: Adding them as IToken (instead of ITokenPlus) results in a compilation issue when casting the IToken array to a ITokenPlus until reboot...?
				var tokens = new List<IToken>(referenceNode.Reference.Tokens);
				List<ITokenResultPhrase> textSources;
				if (includeDescriptionInSource && (referenceNode.Reference != null) && (referenceNode.Reference.DescriptionTokens != null))
				{
					var descriptionTokens = new List<IToken>(referenceNode.Reference.DescriptionTokens);
					// NOTE: Tried combining Description tokens with the reference tokens in the same TokenResultPhrase but this results in the token results not highlighting
					textSources = new List<ITokenResultPhrase>() { new TokenResultPhrase() { Tokens = tokens }, new TokenResultPhrase() { Tokens = descriptionTokens } };
				}
				else
					textSources = new List<ITokenResultPhrase>() { new TokenResultPhrase() { Tokens = tokens } };
				tokenResult = new TokenResult(textSources, groupName)
				{
					Severity = TokenResultSeverity.Info,
					Text = referenceNode.Reference.Description,
					Message = referenceNode.Reference.DescriptionText,
					Type = (int)referenceNode.Reference.Type
				};
			}

			return tokenResult;
		}

		/// <summary>
		/// Uses the child references of the specified reference to add child TokenResult objects to the specified TokenResult object
		/// </summary>
		/// <param name="referenceNode"></param>
		/// <returns></returns>
		protected void GetChildrenAsTokenResult(ReferenceNode referenceNode, TokenResult tokenResult, string groupName, int currentDepth, int maximumDepth = Int16.MaxValue)
		{
			// The depth is checked before it is incremented. Starting at 0 with maximumDepth 0,
			// only the node's direct children are added; with 1, grandchildren are added too.
			if ((referenceNode != null) && (tokenResult != null) && (currentDepth <= maximumDepth))
			{
				// Move to the next depth 
				currentDepth++;

				// Get the node's child references
				foreach (Reference reference in referenceNode.GetChildren())
				{
					// Add children collection to reference result 
					if (tokenResult.Children == null)
						tokenResult.Children = new List<ITokenResult>();
					// Create reference results off the child reference
					TokenResult childTokenResult = CreateTokenResult(reference.Node, groupName, true);
					// A child with no token result is skipped along with its entire subtree.
					if (childTokenResult != null)
					{
						// Add the child reference
						tokenResult.Children.Add(childTokenResult);

						// Add any child reference results
						GetChildrenAsTokenResult(reference.Node, childTokenResult, groupName, currentDepth, maximumDepth);
					}
				}
			}
		}

		/// <summary>
		/// Returns a hierarchical structure of TokenResult objects based on the specified reference
		/// NOTE: This is currently to be used for debugging purposes only but could be expanded later
		/// </summary>
		/// <param name="reference"></param>
		/// <returns></returns>
		public TokenResult GetChildrenAsTokenResult(ReferenceNode referenceNode, string groupName, int maximumDepth = Int16.MaxValue)
		{
			if (referenceNode != null)
			{
				// Create initial node result from the reference result
				TokenResult result = CreateTokenResult(referenceNode, groupName, true);
				// Use the reference to add child reference results
				GetChildrenAsTokenResult(referenceNode, result, groupName, 0, maximumDepth);
				return result;
			}
			return null;
		}

		/// <summary>
		/// Retrieves all of the references as TokenResult objects (TokenResult objects of the entire reference hierarchy)
		/// NOTE: This is currently to be used for debugging purposes only but could be expanded later
		/// </summary>
		/// <returns></returns>
		public TokenResult GetHierarchyAsTokenResult()
		{
			// Builds the whole hierarchy from the root under the reference metadata hierarchy
			// group.
			return GetChildrenAsTokenResult(ReferencesHierarchy, MicroEngineGroupNames.GroupsByGroup[EGroupName.ReferenceMetadataHierarchy].GroupNameId);
		}

		/// <summary>
		/// Uses above and below terminology to position results within the zero-based 'results list' (with higher confidence levels at indexes above the lower confidence levels)
		/// </summary>
		/// <param name="typedReferenceResults"></param>
		private void ApplyAboveBelowLogic(ReferenceTypedResults typedReferenceResults)
		{
			typedReferenceResults.ReferenceClauses.ApplyAboveBelowLogic();
			typedReferenceResults.SectionReferences.ApplyAboveBelowLogic();
			// ApplyAboveBelowLogic is called on each result list directly, so each of these lists
			// must be non-null.
			typedReferenceResults.SectionReferencesNotFound.ApplyAboveBelowLogic();
			typedReferenceResults.SectionReferencesAmbiguous.ApplyAboveBelowLogic();
			typedReferenceResults.BrokenReferences.ApplyAboveBelowLogic();
			typedReferenceResults.SectionReferencesDefinitions.ApplyAboveBelowLogic();
			typedReferenceResults.SectionReferencesTyped.ApplyAboveBelowLogic();
		}
		#endregion

		#region Debugging Methods
		/// <summary>
		/// Writes the specified strings to the specified filename at the executing assembly's directory location
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="stringsToWrite"></param>		
		public static void WriteToFile(string filename, List<string> stringsToWrite)
		{
			if (stringsToWrite != null)
			{
				// Files go next to the executing assembly. The path is joined with a backslash and
				// File.Create overwrites any existing file of that name.
				string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

				using (FileStream writeFile = File.Create(String.Format("{0}\\{1}", directory, filename)))
				{
					// The header counts every entry, including null or empty strings that are
					// skipped below.
					WriteCountToFile(writeFile, stringsToWrite.Count);
					foreach (string stringToWrite in stringsToWrite)
					{
						if (!string.IsNullOrEmpty(stringToWrite))
						{
							// Strings are written back to back with no separator added. Any line
							// breaks must already be in the strings.
							Byte[] title = (new UTF8Encoding(true)).GetBytes(stringToWrite);
							writeFile.Write(title, 0, title.Length);
						}
					}
					writeFile.Flush();
				}
			}
		}

		/// <summary>
		/// Writes the specified data source to the specified filename at the executing assembly's directory location
		/// NOTE: The 'Reference.Description' property is currently being used to write the data source
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="referencesToWrite"></param>		
		public static void WriteToFile(string filename, List<Reference> referencesToWrite)
		{
			if (referencesToWrite != null)
			{
				string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string fullFilePath = String.Format("{0}\\{1}", directory, filename);

				// Determine the length of the longest description first in order to left justify the reference descriptions
				int longestDescriptionLength = 0;
				foreach (Reference reference in referencesToWrite)
				{
					if (!string.IsNullOrEmpty(reference.Description) && (reference.Description.Length > longestDescriptionLength))
						longestDescriptionLength = reference.Description.Length;
				}

				using (FileStream writeFile = File.Create(fullFilePath))
				{
					WriteCountToFile(writeFile, referencesToWrite.Count);
					foreach (Reference reference in referencesToWrite)
					{
						TokenGroup<ISequentialTokenPlus>.WriteDescriptionToFile(writeFile, reference, longestDescriptionLength);
					}
					writeFile.Flush();
				}
			}
		}

		/// <summary>
		/// Writes the specified data source to the specified filename at the executing assembly's directory location
		/// NOTE: The 'Reference.Description' property is currently being used to write the data source
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="referencesToWrite"></param>		
		public static void WriteToFile(string filename, List<TokenGroup<ISequentialTokenPlus>> tokenGroupsToWrite)
		{
			if (tokenGroupsToWrite != null)
			{
				string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string fullFilePath = String.Format("{0}\\{1}", directory, filename);

				// Determine the length of the longest description first in order to left justify the reference descriptions
				int longestDescriptionLength = 0;
				foreach (TokenGroup<ISequentialTokenPlus> tokenGroup in tokenGroupsToWrite)
				{
					if (!string.IsNullOrEmpty(tokenGroup.Description) && (tokenGroup.Description.Length > longestDescriptionLength))
						longestDescriptionLength = tokenGroup.Description.Length;
				}

				using (FileStream writeFile = File.Create(fullFilePath))
				{
					WriteCountToFile(writeFile, tokenGroupsToWrite.Count);
					foreach (TokenGroup<ISequentialTokenPlus> tokenGroup in tokenGroupsToWrite)
					{
						TokenGroup<ISequentialTokenPlus>.WriteDescriptionToFile(writeFile, tokenGroup, longestDescriptionLength);
					}
					writeFile.Flush();
				}
			}
		}

		/// <summary>
		/// Writes the specified references to the specified filename at the executing assembly's directory location
		/// NOTE: The 'Reference.Description' property is currently being used to write the data source
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="referencesToWrite"></param>		
		public static void WriteToFile(string filename, IList<ReferenceClause> referenceClauses)
		{
			if (referenceClauses != null)
			{
				string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string fullFilePath = String.Format("{0}\\{1}", directory, filename);

				// Determine the length of the longest description first in order to left justify the reference descriptions
				int longestDescriptionLength = 0;
				foreach (ReferenceClause referenceClause in referenceClauses)
				{
					if (!string.IsNullOrEmpty(referenceClause.Description) && (referenceClause.Description.Length > longestDescriptionLength))
						longestDescriptionLength = referenceClause.Description.Length;
				}

				using (FileStream writeFile = File.Create(fullFilePath))
				{
					WriteCountToFile(writeFile, referenceClauses.Count);
					// NOTE: The Tokens and DescriptionTokens are in the Description property for each reference clause
					foreach (ReferenceClause referenceClause in referenceClauses)
					{
						TokenGroup<ISequentialTokenPlus>.WriteDescriptionToFile(writeFile, referenceClause, longestDescriptionLength);
					}
					writeFile.Flush();
				}
			}
		}

		/// <summary>
		/// Writes the specified token clusters to the specified filename at the executing assembly's directory location
		/// NOTE: The 'ReferenceCluster.Description' property is currently being used to write the data source
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="referenceClusters"></param>		
		public static void WriteToFile(string filename, List<ReferenceCluster> referenceClusters)
		{
			if (referenceClusters != null && !string.IsNullOrEmpty(filename))
			{
				string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string fullFilePath = String.Format("{0}\\{1}", directory, filename);

				using (FileStream writeFile = File.Create(fullFilePath))
				{
					WriteCountToFile(writeFile, referenceClusters.Count);

					// Determine the length of the longest description first in order to left justify the reference descriptions
					int longestDescriptionLength = 0;
					foreach (ReferenceCluster referenceCluster in referenceClusters)
					{
						if (referenceCluster.Description.Length > longestDescriptionLength)
							longestDescriptionLength = referenceCluster.Description.Length;
					}

					foreach (ReferenceCluster referenceCluster in referenceClusters)
					{
						StringBuilder data = new StringBuilder();
						data.AppendFormat("{0} [{1}]", TokenHelper.GetCombinedText(referenceCluster.Tokens), referenceCluster.StoryLineNumber);
						// The padding makes up the difference from the longest description. For
						// example, a longest description of 10 and a current one of 4 gives 6
						// spaces before the tab.
						int numberOfSpacesToLeftJustifyDescription = longestDescriptionLength - referenceCluster.Description.Length;
						for (int spaceCount = 1; spaceCount <= numberOfSpacesToLeftJustifyDescription; spaceCount++)
							data.Append(" ");
						data.Append("\t");
						data.AppendFormat("=> {0}", TokenHelper.GetCombinedText(referenceCluster.DescriptionTokens));
						data.Append(Environment.NewLine);
						Byte[] title = (new UTF8Encoding(true)).GetBytes(data.ToString());
						writeFile.Write(title, 0, title.Length);
					}
					writeFile.Flush();
				}
			}
		}

		/// <summary>
		/// Writes the specified reference search results to the specified filename at the executing assembly's directory location
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="referenceSearchResults"></param>		
		public static void WriteToFile(string filename, ReferenceSearchResults referenceSearchResults, bool writeNotFoundOnly = false)
		{
			if (referenceSearchResults != null && !string.IsNullOrEmpty(filename))
			{
				string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string fullFilePath = String.Format("{0}\\{1}", directory, filename);

				using (FileStream writeFile = File.Create(fullFilePath))
				{
					// With writeNotFoundOnly the header shows SearchRequestsNotFound instead of
					// the total Count.
					int numberOfItemsToWrite = (!writeNotFoundOnly ? referenceSearchResults.Count : referenceSearchResults.SearchRequestsNotFound);
					WriteCountToFile(writeFile, numberOfItemsToWrite);

					// Determine the length of the longest description first in order to left justify the reference descriptions
					int longestDescriptionLength = 0;
					foreach (ReferenceSearchResult referenceSearchResult in referenceSearchResults)
					{
						if (referenceSearchResult.Cluster.Description.Length > longestDescriptionLength)
							longestDescriptionLength = referenceSearchResult.Cluster.Description.Length;
					}

					foreach (ReferenceSearchResult referenceSearchResult in referenceSearchResults)
					{
						if (!writeNotFoundOnly || referenceSearchResults.AllReferencesFound)
						{
							StringBuilder data = new StringBuilder();
							data.AppendFormat("{0} [{1}]", TokenHelper.GetCombinedText(referenceSearchResult.Cluster.Tokens), referenceSearchResult.Cluster.StoryLineNumber);
							int numberOfSpacesToLeftJustifyDescription = longestDescriptionLength - referenceSearchResult.Cluster.Description.Length;
							for (int spaceCount = 1; spaceCount <= numberOfSpacesToLeftJustifyDescription; spaceCount++)
								data.Append(" ");
							data.Append("\t");
							data.AppendFormat("=> {0}", TokenHelper.GetCombinedText(referenceSearchResult.Cluster.DescriptionTokens));
							data.Append(Environment.NewLine);
							// Each entry is followed by the result's own text and a blank line.
							data.Append(referenceSearchResult);
							data.Append(Environment.NewLine);
							data.Append(Environment.NewLine);
							Byte[] title = (new UTF8Encoding(true)).GetBytes(data.ToString());
							writeFile.Write(title, 0, title.Length);
						}
					}

					writeFile.Flush();
				}
			}
		}
		#endregion

		#region Reference Clause Searching
		/// <summary>
		/// Gets the first parent of the specified reference
		/// NOTE: This only works for compare only references and not inline reference types
		/// NOTE: Lower limit can be used to specify a limit of how high to search
		/// NOTE: The high and low limit are exclusive (if the low limit is found it will not be returned at the expense of prior 'closer' higher limits, ones that are closer to the reference being search for)
		/// </summary>
		/// <param name="referenceToFind"></param>
		/// <returns></returns>
		protected Reference GetNextParentLimit(Reference referenceToFind, ref int limitIndex)
		{
			Reference result = null;

			if (referenceToFind != null)
			{
				// Get references ordered by reference level (starting at the top of the list - ordered right to left)
				ReferenceNodes referenceNodes = referenceToFind.Node.GetLineage(false, true, ReferencesHierarchy);
				if (referenceNodes != null)
				{
					// If reset, get started where there is a limit
					if ((limitIndex < 0) || (limitIndex > referenceNodes.Count))
						limitIndex = referenceNodes.Count;

					for (int parentIndex = (limitIndex - 1); parentIndex >= 0 ; parentIndex--)
					{
						var referenceNode = referenceNodes[parentIndex];
						// Only nodes that have children and whose reference is still in the
						// hierarchy can bound a search. Leaf nodes are passed over.
						if ((referenceNode != null) && (referenceNode.ChildCount > 0) && (referenceNode.Reference != null) && ReferencesHierarchy.HasReference(referenceNode.Reference))
						{
							result = referenceNode.Reference;
							limitIndex = parentIndex;
							break;
						}
					}
				}
			}

			return result;
		}

		protected Reference GetPreviousReferenceInHierarchy(Reference reference)
		{
			Reference result = reference;

			if (reference != null)
			{
				// When the reference is the first in the document the loop does not run and the
				// reference itself is returned, not null.
				for (int referenceIndex = (ReferencesInDocument.GetIndex(reference) - 1); referenceIndex >= 0; referenceIndex--)
				{
					result = this.ReferencesInDocument.GetAt(referenceIndex);
					if (ReferencesHierarchy.HasReference(result))
					{
						break;
					}
				}
			}

			return result;
		}

		protected Reference GetNextReferenceInHierarchy(Reference reference)
		{
			Reference result = null;

			if (reference != null)
			{
				for (int referenceIndex = (ReferencesInDocument.GetIndex(reference) + 1); referenceIndex < ReferencesInDocument.Count; referenceIndex++)
				{
					result = this.ReferencesInDocument.GetAt(referenceIndex);
					if (ReferencesHierarchy.HasReference(result))
					{
						break;
					}
				}
			}

			return result;
		}

		protected References GetNextReferencesInHierarchy(Reference reference, int numberToGet)
		{
			References result = new References();
			Reference currentReference = reference;

			if (currentReference != null)
			{
				// Each step starts from the previous result, so the references come back in
				// document order. Fewer than numberToGet are returned when the document runs out,
				// and none when numberToGet is zero or less.
				for (int numberOfReferencesAdded = 1; numberOfReferencesAdded <= numberToGet; numberOfReferencesAdded++)
				{
					Reference nextReference = GetNextReferenceInHierarchy(currentReference);
					if (nextReference == null)
						break;
					else
						result.Add(nextReference);
					currentReference = nextReference;
				}
			}

			// An empty collection, never null, is returned when the reference is null or nothing
			// follows it.
			return result;
		}

		protected Reference GetLowerReferenceLimit(Reference upperReferenceLimit, bool includeLowerLimit = false)
		{
			Reference result = null;

			if (upperReferenceLimit != null)
			{
				// The lower limit is the last hierarchy reference before the next sibling of the
				// node found by the lineage walk, which is the end of the upper limit's scope.
				// Null is returned when there is no next sibling or when includeLowerLimit is
				// true, and a null lower limit leaves the range open below.
				Reference lowerReferenceLimit = ReferenceNode.TraverseLineageUntil(upperReferenceLimit, IsYoungestChild);
				if (lowerReferenceLimit != null)
				{
					ReferenceNode nextSiblingNode = lowerReferenceLimit.Node.GetSibling(1);
					if ((nextSiblingNode != null) && !includeLowerLimit)
					{
						result = ReferenceNode.GetReference(nextSiblingNode);
						result = GetPreviousReferenceInHierarchy(result);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Populates the upper and lower reference limits based off of the specified reference and parameters
		/// </summary>
		/// <param name="referencesToSearch"></param>
		/// <param name="referenceToFind"></param>
		/// <param name="searchRange"></param>
		/// <param name="referenceLimitAbove"></param>
		/// <param name="referenceLimitBelow"></param>
		/// <returns></returns>
		public bool GetAboveAndBelowReferenceLimits(References referencesToSearch, Reference referenceToFind, ReferenceNavigation.Distance distance, ReferenceNavigation.Direction direction, ref Reference referenceLimit, ref int referenceLimitIndex, ref Reference referenceLimitAbove, ref Reference referenceLimitBelow)
		{
			// The return value is true when the limits could NOT be found. Callers treat true as
			// "do not search".
			bool limitsNotFound = false;

			if ((referencesToSearch != null) && (referenceToFind != null))
			{
				// Ensure that inline references that are inside of a term could potentially still search a ClauseReference (like a broken reference found within a definition)
				Reference parentReferenceIfInTermDefinition = GetParentIfInTermDefinition(referenceToFind);
				// A reference inside a term definition always searches at the term's scope, so
				// Paragraph distance is promoted to TermDefinition. A TermDefinition search for a
				// reference that is not inside a term has no scope, so it is reported as not
				// found.
				if (parentReferenceIfInTermDefinition == null)
				{
					if (distance == ReferenceNavigation.Distance.TermDefinition)
						limitsNotFound = true;
				}
				else 
				{
					if (distance == ReferenceNavigation.Distance.Paragraph)
						distance = ReferenceNavigation.Distance.TermDefinition;
				}

				switch (distance)
				{
					case ReferenceNavigation.Distance.Page:
						// No limits
						break;
					case ReferenceNavigation.Distance.TermDefinition:
						{
							// Only search a ClauseReference at the current scope level (this is used to ensure that a reference within a term always has its "parentReference")
							// NOTE: This prevents any land mines (unintended results)
							referenceLimitAbove = parentReferenceIfInTermDefinition;
							if (referenceLimitAbove != null)
							{
								// First search in the current paragraph immediately below the term
								referenceLimitBelow = GetLastReferenceTargetInParagraph(referenceToFind);
							}
						}
						break;
					case ReferenceNavigation.Distance.Sentence:
						{
							// First search in the current paragraph with no bounds (instead of searching on a single sentence basis for the time being)
							var references = GetReferenceTargetsInParagraph(referenceToFind, ReferenceNavigation.Direction.None);
							if ((references == null) || (references.Count == 0))
							{
								limitsNotFound = true;
								break;
							}
							referenceLimitAbove = references[0];
							referenceLimitBelow = references[references.Count - 1];
						}
						break;
					// Every distance other than Page, TermDefinition and Sentence lands here.
					// referenceLimit and referenceLimitIndex are written back so the caller can
					// call again and widen the search one parent level at a time.
					default:
						{
							// Initial bounds will be the parent reference
							referenceLimitAbove = GetNextParentLimit(referenceToFind, ref referenceLimitIndex); 
							referenceLimit = referenceLimitAbove;
							if (referenceLimitAbove != null)
							{
								// Unless the parent reference has children, the lower limit will be the reference above the referenceToFind
								referenceLimitBelow = GetLowerReferenceLimit(referenceLimitAbove);
							}
						}
						break;
				}
			}

			return limitsNotFound;
		}

		private bool MeetsSubstitutionCriteria(Reference referenceSource, Reference referenceTarget)
		{
			// Don't inherit inline definition types
			if ((referenceSource != null) && (referenceTarget != null) && !referenceTarget.Inline)
				return true;

			return false;
		}

		/// <summary>
        /// Returns true if the reference keywords match up
		/// Optional: Keyword parameter can be used to specify the keyword to use regardless of what is specified within the target
		///           This is for "section 3.1 (b)" where 'b' is an "item" reference type that inherits the "section" keyword
        /// </summary>
        /// <param name="referenceSource"></param>
        /// <param name="referenceTarget"></param>
        /// <returns></returns>
        public bool MeetsKeywordOrSubstitutionCriteria(Reference referenceSource, Reference referenceTarget, string specifiedKeyword = null)
        {
            bool result = false;

			if ((referenceSource != null) && (referenceTarget != null))
            {
				result = Reference.MeetsKeywordRequirements(referenceSource, referenceTarget, specifiedKeyword);
                // Substitution is tried only after a direct keyword match fails, when
                // substitutions exist and the target is not inline.
                if (!result && (ReferenceKeywordSubstitutions != null) && (ReferenceKeywordSubstitutions.Count > 0) && MeetsSubstitutionCriteria(referenceSource, referenceTarget))
                {
					// NOTE: Target 'Item' types will inherit a keyword of 'section' (as a 'TargetWithKeyword') when its KeywordInherited was specified as 'Section' but has an explicit Keyword of it's own - like 'sect.'
					string targetKeyword = referenceTarget.Keyword;
					// An inherited keyword takes precedence over the target's own keyword. For
					// example, an item with its own keyword "sect." that inherits "section" is
					// compared as "section".
					if (!string.IsNullOrEmpty(referenceTarget.KeywordInherited))
						targetKeyword = referenceTarget.KeywordInherited;
                    result = ReferenceKeywordSubstitutions.IsSubstitute(referenceSource.Keyword, specifiedKeyword, referenceSource.Number.Format, targetKeyword);
                }
            }            
            return result;
        }

		/// <summary>
		/// Populates the 'referenceLimit', 'referenceLimitIndex', 'referenceLimitAbove', and 'referenceLimitBelow' references based off of
		/// the specified search criteria.  Returns all of the references that have the potential to match
		/// </summary>
		/// <param name="referencesToSearch"></param>
		/// <param name="referenceToFind"></param>
		/// <param name="searchRange"></param>
		/// <param name="referenceLimit"></param>
		/// <param name="referenceLimitAbove"></param>
		/// <param name="referenceLimitBelow"></param>
		public References FindReferenceTargetsWithinRange(References referencesToSearch, Reference referenceToFind, ReferenceNavigation.Distance distance, ReferenceNavigation.Direction direction, ref Reference referenceLimit, ref int referenceLimitIndex)
		{
			References referenceTargets = null;

			if ((referencesToSearch != null) && (referenceToFind != null))
			{
				// Note - currently being passed as essentially the "range" in which we would look for a reference target below
				Reference referenceLimitAbove = null;
				Reference referenceLimitBelow = null;

				// If valid, populate the 'referenceLimitAbove' and 'referenceLimitBelow' references with the specified parameters
				bool limitsNotFound = false;
				// Lists retrieved by keyword with no direction skip the limit calculation
				// entirely, so both limits stay null and the whole list is returned with
				// FullRangeUsed set.
				if (!referencesToSearch.RetrievedUsingKeywords || (direction != ReferenceNavigation.Direction.None))
					limitsNotFound = GetAboveAndBelowReferenceLimits(referencesToSearch, referenceToFind, distance, direction, ref referenceLimit, ref referenceLimitIndex, ref referenceLimitAbove, ref referenceLimitBelow);

				// Direction is applied after the limits are computed and replaces one side with
				// the reference being resolved. Above keeps targets up to and including it, Below
				// keeps targets from it onward, and the other limit is left as computed.
				switch (direction)
				{
					case ReferenceNavigation.Direction.Above:
						referenceLimitBelow = referenceToFind;
						break;
					case ReferenceNavigation.Direction.Below:
						referenceLimitAbove = referenceToFind;
						break;
				}

				// Exclude references retrieved by keywords where the specified distance is searching below
				if (!limitsNotFound)
				{
					referenceTargets = new References();
					if ((referenceLimitAbove == null) && (referenceLimitBelow == null))
					{
						referenceTargets.AddRange(referencesToSearch);
						referenceTargets.FullRangeUsed = true;
					}
					else
					{
						foreach (Reference reference in referencesToSearch)
						{
							// The range test compares Ids and is inclusive at both ends, so the
							// limit references themselves are kept. The loop stops at the first
							// reference past the lower limit, which relies on referencesToSearch
							// being in ascending Id order; an out-of-order entry after that point
							// would never be looked at.
							bool meetsLowerLimit = ((referenceLimitBelow == null) || (reference.Id <= referenceLimitBelow.Id));
							bool meetsUpperLimit = ((referenceLimitAbove == null) || (referenceLimitAbove.Id <= reference.Id));
							if (meetsLowerLimit && meetsUpperLimit)
								referenceTargets.Add(reference);
							else if (!meetsLowerLimit)
								break;
						}
					}
				}
			}

			return referenceTargets;
		}

		/// <summary>
		/// Searches for the specified reference below the specified parent node (or the entire reference hierarchy when no parent node is specified)
		/// </summary>
		/// <param name="parentNode"></param>
		/// <param name="reference"></param>
		/// <param name="requireFormatMatch"></param>
		/// <returns></returns>
		public ReferenceSearchResult FindReferenceTargetFromParent(ReferenceNode parentNode, Reference reference, bool requireFormatMatch)
		{
			if (reference != null)
			{
				// A null parent searches the whole hierarchy. The node searched from is then
				// recorded as the starting point of the result.
				ReferenceNode nodeToSearch = parentNode ?? ReferencesHierarchy;
				ReferenceSearchCriteria referenceSearchCriteria = MatchingFormatAndNumberParent;
				if (!requireFormatMatch)
					referenceSearchCriteria = MatchingNumberParent;
				referenceSearchCriteria.MeetsKeywordCriteria = MeetsKeywordOrSubstitutionCriteria;

				ReferenceSearchResult referenceSearchResult = nodeToSearch.FindReference(reference, ref referenceSearchCriteria);
				if (referenceSearchResult != null)
					referenceSearchResult.SetSearchResultReferenceSearchStartingPoint(nodeToSearch.Reference);
				return referenceSearchResult;
			}

			return null;
		}

		public ReferenceSearchResult FindReferenceTargetFromParent(ReferenceNode parentNode, Reference reference)
		{
			// A format match is required exactly when a target format exists for the reference.
			return FindReferenceTargetFromParent(parentNode, reference, TargetFormatExists(reference));
		}


		private ReferenceSearchCriteria GetContextPathSearchCriteria(Reference contextPathReference, int contextPathReferenceIndex, ReferenceSearchCriteria defaultSearchCriteria)
		{
			ReferenceSearchCriteria result = defaultSearchCriteria;
			if (contextPathReference != null)
			{
				// Check that the default search criteria for format matching matches the format of the current context path node (if not only reference number searching will be done)
				bool formatMatch = TargetFormatExists(contextPathReference);
				if (!formatMatch)
				{
					result = MatchingNumber;
				}
				// The first entry is searched with the default criteria, or MatchingNumber when
				// its format has no target. Later entries use the context-path criteria together
				// with the keyword and substitution check.
				if (contextPathReferenceIndex > 0)
				{			
					result = MatchingFormatAndNumberContextPath;
					if (!formatMatch)
						result = MatchingNumberContextPath;
					result.MeetsKeywordCriteria = MeetsKeywordOrSubstitutionCriteria;
				}
			}
			return result;
		}

		/// <summary>
		/// This is used when a specific context path is specified.  Descendant navigation from a "context path" and search for and return a single exact match.  
		/// NOTE: This is required to avoid jumping over a reference keyword match within a hierarchical level where a character match is found but found at a lower level (such as in a footer - like '142-A' is an exact match within a footer but for '142-1004-A' - where '1004' is a section header with a '142' keyword - there would be no keyword match)
		/// </summary>
		/// <param name="parentReferenceToSearch"></param>
		/// <param name="referenceToFind"></param>
		/// <param name="specifiedKeyword"></param>
		/// <param name="requireFormatMatch"></param>
		/// <returns></returns>
		public ReferenceSearchResult FindReferenceTargetFromContextPath(References contextPath, Reference reference, string specifiedKeyword, bool requireFormatMatch, bool ignoreMaximumSearchDepth)
		{
			ReferenceSearchResult requestedReferenceSearchResult = null;

			if ((contextPath != null) && (contextPath.Count > 0) && (reference != null))
			{
				// Check for next parent based off of explicit context path
				ReferenceNode specifiedParentNodeToSearch = ReferencesHierarchy;
				// Each context path entry is looked up under the node matched by the previous
				// entry, starting from the whole hierarchy. For example, for "402-A" the "402"
				// entry is found first and "A" is then searched only beneath it.
				for (int contextPathIndex = 0; contextPathIndex < contextPath.Count; contextPathIndex++)
				{
					var contextReference = contextPath[contextPathIndex];
					if (specifiedParentNodeToSearch == null)
						break;

					var contextSearchCriteria = GetContextPathSearchCriteria(contextReference, contextPathIndex, MatchingFormatAndNumber);

					ReferenceSearchResult contextReferenceSearchResult = specifiedParentNodeToSearch.FindReference(contextReference, ref contextSearchCriteria);
					if ((contextReferenceSearchResult != null) && contextReferenceSearchResult.TargetFound)
					{
						// Check for a child reference that matches the format of the specified reference (reference within specified context)
						specifiedParentNodeToSearch = contextReferenceSearchResult.FirstResultReference.Node;
					}
					else
					{
						specifiedParentNodeToSearch = null;

						// If the section keyword reference isn't found within its ParagraphReference search for it from the beginning of the document by searching the metadata reference hierarchy
						if (contextPathIndex == 0)
						{
							ReferenceSearchResult sectionReferenceFoundInParagraphSearchResult = FindReferenceInParagraph(contextReference);
							if ((sectionReferenceFoundInParagraphSearchResult != null) && (sectionReferenceFoundInParagraphSearchResult.TargetFound))
							{
								specifiedParentNodeToSearch = sectionReferenceFoundInParagraphSearchResult.ReferenceTarget.Node;
							}
						}
					}

					// Exit loop if the context path is broken (don't search from higher levels - return no results so follow-up searches can be done)
					if (specifiedParentNodeToSearch == null)
						break;
				}

				// Find a specific reference to reference from the parent node
				if (specifiedParentNodeToSearch != null)
				{
					ReferenceSearchCriteria referenceSearchCriteria = MatchingFormatAndNumberContextPath;
					if (!requireFormatMatch)
						referenceSearchCriteria = MatchingNumberContextPath;
					referenceSearchCriteria.MeetsKeywordCriteria = MeetsKeywordOrSubstitutionCriteria;

					// Clone search criteria when modifying some properties
					bool clonedSearchCriteria = false;

					// Use the specified keyword for the search
					if (!string.IsNullOrEmpty(specifiedKeyword))
					{
						referenceSearchCriteria = referenceSearchCriteria.GetCopy();
						referenceSearchCriteria.SpecifiedKeyword = specifiedKeyword;
						clonedSearchCriteria = true;
					}

					// Reset maximum search depth to infinity?
					if (ignoreMaximumSearchDepth)
					{
						// Clone the search criteria
						if (!clonedSearchCriteria)
							referenceSearchCriteria = referenceSearchCriteria.GetCopy();

						// int.MaxValue removes the depth cap for this search only.
						referenceSearchCriteria.SearchDepthMaximum = int.MaxValue;
					}

					return specifiedParentNodeToSearch.FindReference(reference, ref referenceSearchCriteria);
				}
			}
			// This is reached only when the path is empty, the reference is null, or the path
			// could not be followed. In every such case the result is null.
			return requestedReferenceSearchResult;
		}

		/// <summary>
		/// This is used when a specific context path is specified but where the sequence start reference may reside at a higher reference level than the reference first reference in the sequence
		/// For "section 402-A and 100-Z" where "100-Z" will have a resolved sequence start reference target of "402-A" (and a sequence reference target of "100"), searching only from the "402-A" parent context path would result in failure since "100" would be the immediate sibling of "402" - which would not be "found" in the tree due to its keyword "section" not being resolved
		/// NOTE: "requireFormatMatch" in the absence of a "FormatExclusive" reference number format will be excluded in most cases and the search will be limited to number keywords - this is used for when a simple number reference ("section 3.4 and 5") is included in a "context path" group such as for subscribers ("B-"), conditions ("1-"), or facets ("3.").
		/// </summary>
		/// <param name="referenceToFind"></param>
		/// <param name="isSequenceStart"></param>
		/// <param name="specifiedKeyword"></param>
		/// <returns></returns>
		public ReferenceSearchResult FindReferenceTargetFromContextPath(References contextPath, Reference reference, bool isSequenceStart, string specifiedKeyword, bool ignoreMaximumSearchDepth = false)
		{
			// In the absence of a sequence start and the absence of a "FormatExclusive" format exclude a format match requirement so that a potentially "non-compliant" reference won't be missed
			// NOTE: This isn't an exclusive or particularly even valid reference since this is being used to find any "section ' followed by a '(a)' but a section number, if formatted as 'inconclusive', won't work
			//		 Currently though the only inconclusive example is based of of numeric formatting (Ex: 3.0 vs 3.1) so the result will only return a "warning" - but this assumption may change in the future
			// NOTE: This is for "numeric"/"number only" section references so a metadata reference that provides "2" (Ex: "2 Reports") won't be excluded (Ex: "section 2" and "a 2" where the latter is excluded)
			bool requireFormatMatch = !isSequenceStart;
			if (requireFormatMatch)
				requireFormatMatch = TargetFormatExists(reference);

			return FindReferenceTargetFromContextPath(contextPath, reference, specifiedKeyword, requireFormatMatch, ignoreMaximumSearchDepth);
		}

		/// <summary>
		/// Searches in successive parent levels for an ambiguous search result
		/// NOTE: Separated this out into its own method so that the caller has the options of overriding this method if desired (such as skipping a level or doing a specialized search at a specific level)
		/// NOTE: This is mainly used to find 'markers' and 'labels' (Ex: body/bd in a Minnesota statute document) from the label search method - where a search is done through a references labels
		/// </summary>
		/// <param name="referenceSearchResults"></param>
		/// <param name="referenceToFind"></param>
		public ReferenceSearchResult FindReferenceTargetFromAmbiguousSearchResult(ReferenceSearchResults referenceSearchResults, Reference referenceToFind, bool requireFormatMatch)
		{
			if ((referenceSearchResults != null) && (referenceToFind != null))
			{
				// Only the last search result is looked at, and only if it is ambiguous. Otherwise
				// null is returned.
				ReferenceSearchResult referenceSearchResult = GetLastSearchResult(referenceSearchResults);
				if ((referenceSearchResult != null) && referenceSearchResult.ResultAmbiguous)
				{
					// Search for the requested reference within each ambiguous result's sub hierarchy (it will also excludes the 'Marker' reference type where a label has the same format)
					ReferenceSearchResult combinedReferenceSearchResult = null;
					foreach (var item in referenceSearchResult)
					{
						if (item?.ReferenceTarget != null)
						{
							ReferenceSearchResult subReferenceSearchResult = FindReferenceTargetFromParent(item.ReferenceTarget.Node, referenceToFind, requireFormatMatch);
							if (subReferenceSearchResult != null)
							{
								// Due to the fact that all results can be markers or labels (such as 'hw' within Minnesota statutes) let's check to see if there was no match and if so create a fake item to trace the results that weren't a match (not sure if this is the best way to handle this - maybe in the future the 'SearchCriteria' property could be used instead...)
								if (subReferenceSearchResult.Count == 0)
								{
									ReferenceComparisonResult subReferenceSearchItem = new ReferenceComparisonResult(Reference.ComparisonResult.None, referenceToFind, null);
									subReferenceSearchItem.ReferenceSearchStartingPoint = item.ReferenceTarget;
									subReferenceSearchResult.Add(subReferenceSearchItem);
								}

								// The first non-null sub-result becomes the container, and later
								// sub-results are added into it. The return value is null when
								// every ambiguous item lacks a target.
								if (combinedReferenceSearchResult == null)
									combinedReferenceSearchResult = subReferenceSearchResult;
								else
									combinedReferenceSearchResult.Add(subReferenceSearchResult);
							}
						}
					}
					return combinedReferenceSearchResult;
				}
			}

			return null;
		}

		
		/// <summary>
		/// After determining the parent's limit (within the entire hierarchy), this will further limit the search to references above and below this parent
		/// </summary>
		/// <param name="referencesToSearch"></param>
		/// <param name="parentReferenceToSearch"></param>
		/// <param name="referenceToFind"></param>
		/// <param name="specifiedKeyword"></param>
		/// <param name="searchRange"></param>
		/// <returns></returns>
		public ReferenceSearchResult FindReferenceTarget(References referencesToSearch, Reference referenceToFind, string specifiedKeyword, ReferenceSearchCriteria searchCriteria)
		{
			// The search result to be returned
			ReferenceSearchResult referenceSearchResult = new ReferenceSearchResult(referenceToFind);
			// The result is always a new non-null object, even when the inputs are null. In that
			// case it is empty, with SearchCriteria set to whatever was passed.
			referenceSearchResult.SearchCriteria = searchCriteria;

			if ((referencesToSearch != null) && (referenceToFind != null) && (searchCriteria != null))
			{
				#region Reference Target Search
				foreach (Reference referenceToSearch in referencesToSearch)
				{
					if (referenceToSearch != null)
					{
						// Determine if the target reference type (inherited) is excluded and therefore bypass the search for this reference
						if (searchCriteria.IsReferenceTypeExcluded(referenceToSearch.TypeInherited))
							continue;

						// Is the target reference type a search limit?
						if (searchCriteria.IsReferenceTypeReferenceTypeSearchLimit(referenceToSearch.Type))
							break;

						// With no keyword check configured, every reference counts as a keyword
						// match.
						bool foundReferenceKeywordMatch = true;
						if (searchCriteria.MeetsKeywordCriteria != null)
							foundReferenceKeywordMatch = searchCriteria.MeetsKeywordCriteria(referenceToFind, referenceToSearch, specifiedKeyword);

						if (foundReferenceKeywordMatch)
						{
							// Compare references and set keyword match result flag
							Reference.ComparisonResult comparisonResult = referenceToSearch.CompareTo(referenceToFind);
							// KeywordMatch is added to the comparison flags only after the keyword
							// check has passed, so MeetsSearchCriteria and CriteriaToEndMatch can
							// test for it.
							comparisonResult |= Reference.ComparisonResult.KeywordMatch;

							// Add the result to the collection of results only if it matches the search criteria
							if (searchCriteria.MeetsSearchCriteria(comparisonResult))
							{
								// Track the reference search result
								ReferenceComparisonResult comparisonResultItem = new ReferenceComparisonResult(comparisonResult, referenceToFind, referenceToSearch);
								referenceSearchResult.Add(comparisonResultItem);
								
								// Exit when a result is found that when a certain type of result is met (no further searches will be attempted)
								if (comparisonResultItem.MatchesResult(searchCriteria.CriteriaToEndMatch))
								{
									referenceSearchResult.SearchCriteriaToEndMatchMet = true;
									break;
								}
							}
						}
					}
				}
				#endregion
			}

            return referenceSearchResult;
		}

        /// <summary>
        /// After determining the parent's limit (within the entire hierarchy), this will further limit the search to references above and below this parent
        /// </summary>
        /// <param name="referencesToSearch"></param>
        /// <param name="parentReferenceToSearch"></param>
        /// <param name="referenceToFind"></param>
        /// <param name="specifiedKeyword"></param>
        /// <param name="searchRange"></param>
        /// <returns></returns>
        public ReferenceSearchResult FindReferenceTarget(References referencesToSearch, Reference referenceToFind, string specifiedKeyword, bool requireFormatMatch)
        {
			// The search result to be returned
			ReferenceSearchResult referenceSearchResult = new ReferenceSearchResult(referenceToFind);
            
            if ((referencesToSearch != null) && (referenceToFind != null))
            {
                ReferenceSearchCriteria referenceSearchCriteria = MatchingFormatAndNumber;
                if (!requireFormatMatch)
                    referenceSearchCriteria = MatchingNumber;
                referenceSearchCriteria.MeetsKeywordCriteria = MeetsKeywordOrSubstitutionCriteria;
                return FindReferenceTarget(referencesToSearch, referenceToFind, specifiedKeyword, referenceSearchCriteria);
            }
            
            // When either input is null the result is an empty, non-null search result with no
            // criteria attached.
            return referenceSearchResult;
        }

		/// <summary>
		/// After determining the parent's limit (within the entire hierarchy), this will further limit the search to references above and below this parent
		/// NOTE: The specified reference will be excluded from the above and below search (if it is defined within the scope of the parent reference limit)
		/// </summary>
		/// <param name="referencesToSearch"></param>
		/// <param name="parentReferenceToSearch"></param>
		/// <param name="referenceToFind"></param>
		/// <param name="specifiedKeyword"></param>
		/// <param name="searchRange"></param>
		/// <returns></returns>
		public ReferenceSearchResult FindReferenceTarget(References referencesToSearch, Reference referenceToFind, string specifiedKeyword)
		{
			bool requireFormatMatch = TargetFormatExists(referenceToFind);
			// A reference without a target format still requires a format match when it has
			// enclosing decorations and its number format is conclusive.
			if (!requireFormatMatch && referenceToFind.HasEnclosingDecorations() && !referenceToFind.Number.FormatInconclusive)
				requireFormatMatch = true;
			return FindReferenceTarget(referencesToSearch, referenceToFind, specifiedKeyword, requireFormatMatch);
		}
		#endregion
	}
}
