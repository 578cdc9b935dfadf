/*
 * Turns cross-reference search results and the manager's reference maps into the lists of a
 * ReferenceTypedResults, and post-processes matched section references in a document.
 * ProcessReferences runs the main path: it clusters candidates, searches for targets, builds typed
 * section-reference parents through ProcessSearchRequestResults, then adds definitions, clauses,
 * broken references and external references in that order. Pre- and post-process methods set
 * result types, keyword substitutions and display text on document matches. The containing-path
 * and heading lookups resolve a token to its containing reference and walk that reference's
 * lineage, and containing paths can be cached on reference nodes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.DocumentAnalysis.Core.References.Raw;
using Symenex.DocumentAnalysis.Core.References.Raw.Cache;
using Symenex.DocumentAnalysis.Core.SectionHeadings;
using Symenex.DocumentAnalysis.Core.SectionHeadings.Cache;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
	/// <summary>
	/// ReferencesManager matches the references in a document and builds the typed reference results.
	/// </summary>
	public partial class ReferencesManager
	{
		/// <summary>
		/// Builds one parent node per outer entry of referencesById, with one child per non-null
		/// reference in that entry's inner map. The outer key is the reference passed as the
		/// parent's second argument, and it sets the parent's target type. An entry whose inner
		/// values are all null gets no parent, because the child list is then never created.
		/// </summary>
		protected void BuildSectionReferenceTypedResults( ReferencesCache<Reference> referencesById, 
																	ReferenceTypedResults referenceTypedResults,
																	RequestSource requestSource )
		{
			// If either argument is null, nothing is added and no error is raised.
			if( referencesById != null && referenceTypedResults != null )
			{
				foreach( var kvp in referencesById )
				{
					TokenResult tokenResultForMatch = null;
					Reference referenceById = null;
					// The key is also passed to the warning setter for every child, so all
					// children of one parent are checked against the same reference.
					referenceById = kvp.Key;
					var referencesNodeXref = kvp.Value;

					// This list is created lazily, so a null list after the inner loop is how the
					// code knows no child was made for this key.
					List<ITokenResult> matchedXrefsFound = null;

					foreach( var xrefKvp in referencesNodeXref )
					{
						// Get the match information.
						//
						if( xrefKvp.Value != null )
						{
							// Add the child node.
							//
							var typeSource = Reference.ReferenceType.SourceTyped;
							// Child type starts as SourceTyped and becomes
							// SourceTypedWithInvalidFieldCode when the matched reference reports
							// invalid field codes.
							if( xrefKvp.Value.HasInvalidFieldCodes( ) )
							{
								typeSource = Reference.ReferenceType.SourceTypedWithInvalidFieldCode;
							}

							// Children are created with the flag false and no second reference,
							// while the parent is created with the flag true and the key
							// reference, so the two node kinds differ only through these
							// arguments.
							var tokenResult = CreateTokenResult( xrefKvp.Value, null,
																	 MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferenceTypedResult].GroupNameId,
																	 false, 
																	 (int)typeSource,
																	 TokenResultSeverity.None );
							// Warnings are applied after creation with Warning severity, although
							// the child itself was created with severity None.
							SetSectionReferenceTypedTokenResultWarnings( tokenResult, requestSource, xrefKvp.Value, referenceById,
												 TokenResultSeverity.Warning );

							if( matchedXrefsFound == null )
							{
								matchedXrefsFound = new List<ITokenResult>( );
							}
                            matchedXrefsFound.Add( tokenResult );
						}
					}
				
					// Get the first reference found.
					//
					Reference firstReference = null;
					// The parent node takes its text from the first non-null entry in the inner map,
					// as the comment below says.
					if( referencesNodeXref != null && referencesNodeXref.Count > 0 )
					{
						// This scans the same non-null values the child loop used, so
						// firstReference is non-null whenever matchedXrefsFound is non-null, and
						// the parent's text comes from the first of them in the map's enumeration
						// order.
						firstReference = referencesNodeXref.Values.FirstOrDefault( r => r != null );
					}

					// Create the parent node for this Header.
					//
					if( matchedXrefsFound != null )
					{
						// The first matched XRef determines the text and some other attributes in the Parent node.
						//
						tokenResultForMatch = CreateTokenResult( firstReference,
																		 referenceById,
																		 MicroEngineGroupNames.GroupsByGroup[EGroupName.SectionReferenceTypedResult].GroupNameId, 
																		 true,
																		 (int)GetReferenceTargetType( referenceById ),
																		 TokenResultSeverity.Warning );
					
						// Add the child nodes to the header node.
						//
						if( tokenResultForMatch.Children == null )
						{
							// CreateTokenResult may or may not set Children, so the list is
							// created only when it is missing rather than replacing one.
							tokenResultForMatch.Children = new List<ITokenResult>( );
						}

						// Add the child nodes.
						//
						tokenResultForMatch.Children.AddRange( matchedXrefsFound );

						// Add the Cross Reference as Typed result.
						//
						referenceTypedResults.SectionReferencesTyped.Add( tokenResultForMatch );
					}
				}
			}
		}

		/// <summary>
		/// Description: Top level method to process matching results for search requests.
		/// </summary>
		/// <param name="crossReferenceSearchResults">The search results.</param>
		/// <param name="requestSource">The source of the request that results in this procesing.</param>
		public ReferenceTypedResults ProcessSearchRequestResults( ReferenceSearchResults crossReferenceSearchResults, 
																		RequestSource requestSource  )
		{
			// A non-null result is always returned, so a null input yields empty lists rather than
			// null.
			ReferenceTypedResults referenceTypedResults = new ReferenceTypedResults( );
				
			// The search results are first grouped by ProcessReferenceSearchResults, which can
			// also add to referenceTypedResults, and only then are the typed parents built from
			// that grouping.
			if( crossReferenceSearchResults != null )
			{
				// <Referenced by Number, XRef Header Found>
				//
				ReferencesCache<Reference> referencesById =
					ProcessReferenceSearchResults( crossReferenceSearchResults, referenceTypedResults, requestSource );
				
				// Build the typed section reference results.
				//
				BuildSectionReferenceTypedResults( referencesById, referenceTypedResults, requestSource );
			}

			return referenceTypedResults;
		}


		/// <summary>
		/// Returns null when the clause or its ClausesCleaned list is null. Otherwise it returns a
		/// list, possibly empty, with one result per non-null cleaned token list, all in the given
		/// group.
		/// </summary>
		protected List<TokenResult> CreateTokenResults( ReferenceClause referenceClause, string groupName )
		{
			List<TokenResult> results = null;

			if( referenceClause != null &&
				referenceClause.ClausesCleaned != null )
			{
				// Return results to the caller. 
				//
				results = new List<TokenResult>( );

				// For each cluster add TokenResult item.
				//
				foreach( var tokenList in referenceClause.ClausesCleaned )
				{
					if( tokenList != null )
					{
						// Each token list is copied into a new list for the result, and its text
						// is the tokens' combined text joined with a single space.
						results.Add( new TokenResult( new List<IToken>( tokenList ), 
																groupName,
																null, null )
						{
							Text = tokenList.GetCombinedText(" ")
						} );
					}
				}
			}

			return results;
		}


		/// <summary>
		/// Walks ReferenceToDefinitionClusterMap and emits each definition cluster once. A
		/// definition whose target was not found goes flat into a definitions list. A found one is
		/// placed as a child under a parent keyed by its target reference.
		/// crossReferenceSearchResults is read whenever a definition cluster yields tokens, so it
		/// must be non-null then.
		/// </summary>
		public int UpdateWithDefinitionReferences( ReferenceSearchResults crossReferenceSearchResults, 
													 ReferenceTypedResults referenceTypedResults, 
													 bool includeDefinitionClause ) 
		{
			if( referenceTypedResults != null )
			{
				// Several map entries can point to the same cluster, so this set keeps a cluster
				// from being emitted twice.
				HashSet<ReferenceDefinitionCluster> definitionClustersProcessed = new HashSet<ReferenceDefinitionCluster>( );

				// Typed and untyped definitions use separate caches, so definitions of both kinds
				// that reach the same target get two parents, one in each list.
				TokenResultCache<Reference> refsProcessedUntyped = new TokenResultCache<Reference>( );
				TokenResultCache<Reference> refsProcessedTyped = new TokenResultCache<Reference>( );

				// Process each cluster whether or not its actually a definition cluster.
				//
				foreach( var cluster in ReferenceToDefinitionClusterMap.Values )
				{
					// Only process definition clusters.
					//
					if( cluster is ReferenceDefinitionCluster definitionCluster &&
						!definitionClustersProcessed.Contains( definitionCluster ) )
					{
						definitionClustersProcessed.Add( definitionCluster );

						// Add the child node.
						//
						var referenceDefinition = definitionCluster.GetFirstNonSequencedReference( );
						if( referenceDefinition != null )
						{
							var tokens = definitionCluster.GetReferenceTokens( includeDefinitionClause );
							if( tokens != null )
							{
								// Defaults describe an untyped definition: group XrefDefinition,
								// severity None, type SourceAuto. Typed definitions override all
								// three.
								EGroupName esection = EGroupName.XrefDefinition;
								TokenResultSeverity severity = TokenResultSeverity.None;
								var typeSource = Reference.ReferenceType.SourceAuto;

								// For typed section reference definitions, add a node to typed result.
								//
								if( referenceDefinition.Typed )
								{
									esection = EGroupName.SectionReferenceDefinitionTypedResult;
									severity = TokenResultSeverity.Warning;
									typeSource = Reference.ReferenceType.SourceTyped;
									// The invalid-field-code check runs on the same tokens, with
									// the same includeDefinitionClause flag, that become the
									// node's tokens.
									if( Reference.HasInvalidFieldCodes(tokens, includeDefinitionClause) )
									{
										typeSource = Reference.ReferenceType.SourceTypedWithInvalidFieldCode;
									}
								}

								// This node is the definition itself. It becomes either a flat
								// entry or a child of a target parent below.
								var tokenResult = new TokenResult( new List<IToken>( tokens ),
																   MicroEngineGroupNames.GroupsByGroup[esection].GroupNameId,
																   null, null, severity )
								{
									Type = (int)typeSource,
								};

								// A missing search result and a result with TargetFound false are
								// handled the same way.
								var definitionSearchResult = crossReferenceSearchResults.GetSearchResult( referenceDefinition );
								if( definitionSearchResult == null ||
									!definitionSearchResult.TargetFound )
								{
									// Without a target there is no parent to group under, so the
									// node is added directly to the list that matches its typed
									// flag.
									if( referenceDefinition.Typed )
									{
										referenceTypedResults.SectionReferencesDefinitionsTyped.Add( tokenResult );
									}
									else
									{
										referenceTypedResults.SectionReferencesDefinitions.Add( tokenResult );
									}
								}
								else
								{
									// Check for an existing token parent node for this definition node.
									//
									var match = ReferenceTargetFound( definitionSearchResult );

									// match.Reference is the found target. The cache lookup
									// decides whether an earlier definition already created a
									// parent for this target.
									TokenResult matchResult = null;
									if( referenceDefinition.Typed )
									{
										matchResult = refsProcessedTyped.Get( match.Reference );
									}
									else
									{
										matchResult = refsProcessedUntyped.Get( match.Reference );
									}

									// No prior match found.
									//
									if( matchResult == null )
									{
										// Create a parent node for this Header.
										//
										matchResult = CreateTokenResult( referenceDefinition,
																				 match.Reference,
																				 MicroEngineGroupNames.GroupsByGroup[esection].GroupNameId, true,
																				 (int)GetReferenceTargetType( match.Reference ),
																				 severity );
										// The first definition that reaches a target creates and
										// registers the parent, and the parent's text comes from
										// that definition. Example: three untyped definitions
										// pointing to one target give one parent in
										// SectionReferencesDefinitions with three children, the
										// first definition included.
										if( referenceDefinition.Typed )
										{
											refsProcessedTyped.Add( match.Reference, matchResult );
											referenceTypedResults.SectionReferencesDefinitionsTyped.Add( matchResult );
										}
										else
										{
											refsProcessedUntyped.Add( match.Reference, matchResult );
											referenceTypedResults.SectionReferencesDefinitions.Add( matchResult );
										}
									}

									if( matchResult != null )
									{
										// Add the child node to the header node.
										//
										if( matchResult.Children == null )
										{
											// Each definition node, including the one that created
											// the parent, is appended as a child.
											matchResult.Children = new List<ITokenResult>( );
										}

										// Add the child node.
										//
										matchResult.Children.Add( tokenResult );
									}
								}
							}
						}
					}
				}

				// The count covers both definition lists, so entries added before this call are
				// counted too.
				return referenceTypedResults.SectionReferencesDefinitions.Count +
				referenceTypedResults.SectionReferencesDefinitionsTyped.Count;
			}

			return 0;
		}


		/// <summary>
		/// Adds one result per cleaned clause from every clause in ReferenceClauseMap, skipping
		/// clauses whose categories intersect Reference.ClauseSuppressionCategories. Returns the
		/// total ReferenceClauses count, earlier entries included.
		/// </summary>
		public int UpdateWithReferenceClauses( ReferenceTypedResults referenceTypedResults )
		{
			if( referenceTypedResults != null )
			{
				foreach( var valueByClauseStart in ReferenceClauseMap.Values )
				{
					foreach( var referenceClause in valueByClauseStart.Values )
					{
						// A suppressed clause contributes nothing, not even an empty entry.
						if( !referenceClause.HasCategory( Reference.ClauseSuppressionCategories ) )
						{
							// All clause results go into the AlternativeXrefTextTypedResult group.
							// A null return, from a clause without cleaned clauses, is skipped.
							var tokenResults = 
								CreateTokenResults( referenceClause, 
													    MicroEngineGroupNames.GroupsByGroup[EGroupName.AlternativeXrefTextTypedResult].GroupNameId );

							if( tokenResults != null )
							{
								// All clauses item to the list of clauses per reference.
								//
								referenceTypedResults.ReferenceClauses.AddRange( tokenResults );
							}
						}
					}
				}

				return referenceTypedResults.ReferenceClauses.Count;
			}

			return 0;
		}


		/// <summary>
		/// Adds one Error result for every broken reference in ReferenceBrokenMap, with no
		/// de-duplication, and returns the total BrokenReferences count.
		/// </summary>
		public int UpdateWithBrokenReferences( ReferenceTypedResults referenceTypedResults, RequestSource requestSource )
		{
			if( referenceTypedResults != null )
			{
				foreach( var valueByReferenceEndPosition in ReferenceBrokenMap.Values )
				{
					// The object initializer runs after the constructor, so Severity ends as Error
					// despite None being passed. The message is the web variant only for
					// RequestSource.Web.
					foreach( var referenceBroken in valueByReferenceEndPosition.Values )
					{
						// Add the child nodes.
						//
						var brokenRefTokenResult = new TokenResult( new List<IToken>(referenceBroken.Tokens),
																		    MicroEngineGroupNames.GroupsByGroup[EGroupName.BrokenCrossReferenceTypedResult].GroupNameId,
																		    null, null, TokenResultSeverity.None )
															{
																Severity = TokenResultSeverity.Error,
																Message = requestSource == RequestSource.Web
																					 ? Properties.Resources.ReferenceNotFoundWebMessage
																					 : Properties.Resources.ReferenceNotFoundMessage
															};
						// Each result holds a copy of the broken reference's token list.
						referenceTypedResults.BrokenReferences.Add( brokenRefTokenResult );
					}
				}

				return referenceTypedResults.BrokenReferences.Count;
			}
			return 0;
		}


		/// <summary>
		/// Adds external references from ReferenceExternalTokenMap, each external object at most
		/// once per call. When postProcessing is false, an external is skipped if any of its tokens
		/// belongs to a reference in ReferencesHierarchy or one of type SourceAuto or SourceTyped.
		/// When it is true, every external is added. Returns the total ExternalReferences count.
		/// </summary>
		public int UpdateWithExternalReferences( ReferenceTypedResults referenceTypedResults,
														 bool postProcessing = true )
		{
			if( referenceTypedResults != null )
			{
				// The map is keyed per token, so one external can appear as several values. This
				// set is local, so it only removes duplicates within a single call.
				HashSet<ReferenceExternal> referencesExternalProcessed
					= new HashSet<ReferenceExternal>( );
				foreach( var referenceExternal in ReferenceExternalTokenMap.Values )
				{
					// Is there an external parent for any of the children?
					//
					var excludeExternalBecauseEppMatch = true;
					// The flag starts true for each value and is only cleared in the check below,
					// so an already processed external is skipped before the flag is read.
					if( !referencesExternalProcessed.Contains( referenceExternal ) )
					{
						referencesExternalProcessed.Add( referenceExternal );

						// When postProcessing is true this check is skipped, so the flag stays
						// true and the external is always added.
						if( !postProcessing )
						{
							foreach( var token in referenceExternal.Tokens )
							{
								var reference = TokenReferenceMap.Get( token );
								if( reference != null )
								{
									// One qualifying token is enough to drop the whole external,
									// so the loop breaks at the first one.
									if( ReferencesHierarchy.HasReference( reference ) ||
										reference.Type == Reference.ReferenceType.SourceAuto ||
										reference.Type == Reference.ReferenceType.SourceTyped )
									{
										excludeExternalBecauseEppMatch = false;
										break;
									}
								}
							}
						}

						// The external is added only while excludeExternalBecauseEppMatch is still
						// true, meaning no token qualified.
						if( excludeExternalBecauseEppMatch )
						{
							// Add the child node.
							//
							var externalRefTokenResult
								= new TokenResult( new List<IToken>( referenceExternal.Tokens ),
															MicroEngineGroupNames.GroupsByGroup[EGroupName.ExternalCrossReferenceTR].GroupNameId );
							referenceTypedResults.ExternalReferences.Add( externalRefTokenResult );
						}
					}
				}

				// The count includes externals added by earlier calls on the same result object.
				return referenceTypedResults.ExternalReferences.Count;
			}
			return 0;
		}


		/// <summary>
		/// Returns tokens only for the request that ends a sequence, with a non-null reference and
		/// a non-empty SearchRequestSequence, and returns null in every other case. Earlier
		/// requests always give their plain Tokens, and only the ending request can give refined
		/// ones. Example: earlier requests with 2 and 1 tokens, ending with 2, give 5 tokens in
		/// that order.
		/// </summary>
		public List<ISequentialTokenPlus> GetReferenceSequenceTokens( ReferenceSearchRequest request, bool useRefinedTokens )
		{
			// The checks short-circuit left to right, so SearchRequestSequence is read only for a
			// non-null request that ends a sequence and has a reference.
			if( request != null &&
				request.IsSequenceEnd &&
				request.ReferenceToFind != null &&
				request.SearchRequestSequence.Count > 0 )
			{
				var sequenceTokens = new List<ISequentialTokenPlus>( );

				// Collect the tokens of the preceding requests in the sequence.
				//
				foreach( var sequenceRequest in request.SearchRequestSequence )
				{
					if( sequenceRequest != null &&
						sequenceRequest.ReferenceToFind != null )
					{
						sequenceTokens.AddRange( sequenceRequest.ReferenceToFind.Tokens );
					}
				}

				// Add the tokens of the request ending the sequence.
				//
				if( !useRefinedTokens )
				{
					// useRefinedTokens chooses between Tokens and TokensRefined for the ending
					// request only.
					sequenceTokens.AddRange( request.ReferenceToFind.Tokens );
				}
				else
				{
					sequenceTokens.AddRange( request.ReferenceToFind.TokensRefined );
				}

				// The list is new on each call, so callers can change it without affecting the
				// requests.
				return sequenceTokens;
			}

			return null;
		}


		/// <summary>
		/// A thin wrapper: a null token list from GetReferenceSequenceTokens gives null, and
		/// otherwise the whole sequence becomes one Reference.
		/// </summary>
		public Reference CreateReferenceSequenceContainerReference( ReferenceSearchRequest request, bool useRefinedTokens )
		{
			var sequenceTokens = GetReferenceSequenceTokens( request, useRefinedTokens );
			if( sequenceTokens != null )
			{
				// The trailing-punctuation setting comes from the manager's
				// ReferenceTrailingPunctuationIgnored member.
				return new Reference( sequenceTokens, ReferenceTrailingPunctuationIgnored );
			}

			return null;
		}


		/// <summary>
		/// Each Update call reads the result object filled by the step before it. Their returned
		/// counts are ignored here.
		/// </summary>
		public ReferenceTypedResults ProcessReferences( RequestSource requestSource )
		{
			// Group the cross reference candidates into clusters and search for their targets.
			//
			List<ReferenceCluster> referenceClusters = 
				GetReferencesAsClusters( GetCrossReferenceCandidates( ReferencesInDocument.References ), new TokenToReferenceMap( ) );
			// Candidates are clustered with a new, empty TokenToReferenceMap on every call, so no
			// token mapping from an earlier call is passed in.
			ReferenceSearchResults crossReferenceSearchResults = FindCrossReferences( referenceClusters );

			// This creates the result object that all later steps add to.
			ReferenceTypedResults referenceTypedResults = ProcessSearchRequestResults( crossReferenceSearchResults, requestSource );

			// Definitions are built without the definition clause (false).
			UpdateWithDefinitionReferences( crossReferenceSearchResults, referenceTypedResults, false );
			UpdateWithReferenceClauses( referenceTypedResults );
			UpdateWithBrokenReferences( referenceTypedResults, requestSource );
			// Passing false applies the pre-processing filter, which drops externals that overlap
			// known or auto/typed references. PostProcessReferences calls the same method again
			// with true.
			UpdateWithExternalReferences( referenceTypedResults, false );

			return referenceTypedResults;
		}


		/// <summary>
		/// Description: Updates the token result display text to match ntext variant in the document,
		///				 but also repairs mismatches between journal keyword and document keyword caps, and other 
		///			     journal vs document mismatches that would be too difficult to track by knowing preceding mandatory words.
		/// Severity: PostProcess.
		/// </summary>
		private void UpdateTokenResultDisplayText( List<TokenResult> tokenResults )
		{
			// Only results whose first text source is an anchor are rewritten. Both the head token
			// and the first token must map to references in TokenReferenceMap, or the result keeps
			// its text.
			if( tokenResults != null )
			{
				foreach( var tokenResult in tokenResults )
				{
					// The checks short-circuit, so TextSources[0] is only read when TextSources is
					// non-null.
					if( tokenResult != null &&
						tokenResult.TextSources != null && tokenResult.TextSources[0] != null && 
						tokenResult.TextSources[0].Anchor )
					{
						// Get the target definition.
						//
						var search = TokenReferenceMap.Get(tokenResult.HeadToken);
						if( search != null &&
							tokenResult.Tokens != null && tokenResult.Tokens.Count > 0 )
						{
							// Get the target first child.
							//
							var target = TokenReferenceMap.Get(tokenResult.Tokens[0]);
							// SetTokenResultDisplayText receives the head-token reference as
							// search and the first-token reference as target.
							if( target != null )
							{
								SetTokenResultDisplayText( tokenResult, search, target );
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills ReferenceContainingPath and its component list for one result. It returns false
		/// when the head token is not an ISequentialTokenPlus or, with caching, when there is no
		/// node for the token's position. Otherwise it computes the path, or copies it from a node
		/// already marked Initiated.
		/// </summary>
		public bool SetResultReferenceContainingPaths( TokenResult tokenResult, bool cacheResults )
		{
			// A null result also fails this pattern match, so null input returns false.
			if( !(tokenResult?.HeadToken is ISequentialTokenPlus token) )
			{
				return false;
			}

			// cacheNode stays null when caching is off, and that is what keeps the store step
			// below from running.
			var cacheNode = ( ReferenceNodePlus )null;
			if( cacheResults )
			{
				// Get the position and check the cache.
				//
				cacheNode = GetReferenceNodePosition( token );
				// With caching on, a token without a position node gets nothing computed at all.
				if( cacheNode == null )
				{
					return false;
				}
			}

			var found = false;
			// The path is computed when caching is off, or on the first call for a node. Later
			// calls for an Initiated node take the else branch.
			if( !cacheResults || !cacheNode.Initiated )
			{
				//Check the '/footnote', /endnote',...
				//
				switch( token.StoryType )
				{
					// Footnote and endnote paths come from the story type name plus the anchor id
					// of the paragraph's first token, for example components "Endnote" and the id.
					case EStoryType.Footnote:
					case EStoryType.Endnote:
						tokenResult.ReferenceContainingPath = $"{token.StoryType}";

						// The paragraph's first token carries the anchor, so the path depends on
						// the paragraph, not on where the reference sits in it.
						var firstIToken = RetrievedTokens.GetFirstTokenInSameParagraph( token );
						tokenResult.ReferenceContainingPathAsComponents = new List<string> { tokenResult.ReferenceContainingPath };

						if( firstIToken.Anchor != null )
						{
							// Now '/Endnote 25'...
							//
							tokenResult.ReferenceContainingPath = $"{tokenResult.ReferenceContainingPath} {firstIToken.Anchor.FootnoteEndnoteId}";

							// Keep the components always.
							//
							tokenResult.ReferenceContainingPathAsComponents.Add( firstIToken.Anchor.FootnoteEndnoteId );
						}					
						found = true;

						break;
					case EStoryType.Main:
					default:
						// Main and any other story types use the containing reference. If there is
						// none, found stays false and the path fields are left as they were.
						var containing = this.GetReferenceContaining( token );
						if( containing != null )
						{
							tokenResult.ReferenceContainingPath = 
								this.GetReferenceTargetDisplayText( containing, true, out var lineage, 
									IsInlineAndNotTreatedAsOutline );

							// Components are replaced only for a non-empty lineage, so with an
							// empty lineage the result keeps any components it already had, while
							// found is still true.
							if( lineage != null && lineage.Count > 0 )
							{
								// Keep the components always.
								//
								tokenResult.ReferenceContainingPathAsComponents = GetLineageAsComponentStrings( lineage, false );
							}
							found = true;
						}
						break;
				}

				// The node is stored and marked Initiated even when nothing was found, so later
				// cached calls copy those values and report true.
				if( cacheNode != null )
				{
					// Add to cache.
					//
					cacheNode.ReferenceContainingPath = tokenResult.ReferenceContainingPath;
					cacheNode.ReferenceContainingPathAsComponents = tokenResult.ReferenceContainingPathAsComponents;
					cacheNode.Initiated = true;
				}
			}
			else
			{
				// This branch is reached only when caching is on and the node is Initiated, so
				// this check always holds here.
				if( cacheNode.Initiated )
				{
					// Return from cache.
					//
					tokenResult.ReferenceContainingPath = cacheNode.ReferenceContainingPath;
					tokenResult.ReferenceContainingPathAsComponents = cacheNode.ReferenceContainingPathAsComponents;
					found = true;
				}
			}

			return found;
		}

		/// <summary>
		/// Sets containing paths on each result with a head token, and on up to
		/// numberOfChildResultsToInclude of its first children. Example: a limit of 2 with 5
		/// children covers children 0 and 1, and 0 or less covers none.
		/// </summary>
		public void SetReferenceContainingPaths( List<TokenResult> tokenResults, 
                                                    int numberOfChildResultsToInclude,
                                                    string resultDescriptor = null, 
                                                    bool useCache = false )
		{
			if( tokenResults != null && tokenResults.Count > 0 )
			{
				foreach( var tokenResult in tokenResults )
				{
					if( tokenResult != null &&
						tokenResult.HeadToken != null )
					{
						SetResultReferenceContainingPaths( tokenResult, useCache );

						// Set containing paths for child xrefs too.
						//
						if( tokenResult.Children != null && numberOfChildResultsToInclude > 0 )
						{
							// A child that is not a TokenResult is passed as null and returns
							// false at once.
							for( var i = 0; i < tokenResult.Children.Count && i < numberOfChildResultsToInclude; i++ )
							{
								var child = tokenResult.Children[i];
								SetResultReferenceContainingPaths( child as TokenResult, useCache );
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Resolves the token's containing reference, builds its lineage filtered by
		/// IsReferenceWithHeading, and returns the first entry, in GetLineage's order, whose
		/// description tokens contain any of headingStrings. Returns null if the token is not an
		/// ISequentialTokenPlus, has no containing reference, or nothing matches.
		/// </summary>
		public Reference GetReferenceHeadingWithAnyKeyword( ISequentialToken token, HashSet<string> headingStrings )
		{
			if( token != null && token is ISequentialTokenPlus seqToken )
			{
				var reference = GetReferenceContaining( seqToken );
				if( reference != null )
				{
					// Search for heading, not case sensitive.
					//
					var lineage = reference.Node.GetLineage( true,
																false,
																ReferencesHierarchy,
																null,
																IsReferenceWithHeading );
					// A null lineage and a lineage with no match both end with null.
					if( lineage != null )
					{
						foreach( var cursorReference in lineage )
						{
							// Entries without description tokens are skipped rather than treated
							// as non-matching headings.
							if( cursorReference?.Reference?.DescriptionTokens != null &&
								cursorReference.Reference.DescriptionTokens.HasAny( headingStrings ) )
							{
								return cursorReference.Reference;
							}
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Boolean form of GetReferenceHeadingWithAnyKeyword; true exactly when that method finds a
		/// heading.
		/// </summary>
		public bool IsUnderHeadingWithAnyKeyword( ISequentialToken token, HashSet<string> headingStrings )
		{
			if( token != null &&
				GetReferenceHeadingWithAnyKeyword( token, headingStrings ) != null )
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Same walk as GetReferenceHeadingWithAnyKeyword, but an entry matches only when its
		/// description tokens contain all of headingStrings.
		/// </summary>
		public Reference GetReferenceHeadingWithAllKeywords( ISequentialToken token, HashSet<string> headingStrings )
		{
			if( token != null &&
				token is ISequentialTokenPlus seqToken )
			{
				var reference = GetReferenceContaining( seqToken );
				if( reference != null )
				{
					// Search for heading, not case sensitive.
					//
					var lineage = reference.Node.GetLineage( 
                                                    true,
                                                    false,
                                                    ReferencesHierarchy,
                                                    null,
                                                    IsReferenceWithHeading );

					if( lineage != null )
					{
						// The first lineage entry with every keyword wins, even if a later entry
						// also has them.
						foreach( var cursorReference in lineage )
						{
							if( cursorReference?.Reference?.DescriptionTokens != null &&
								cursorReference.Reference.DescriptionTokens.HasAll( headingStrings ) )
							{
								return cursorReference.Reference;
							}
						}
					}
				}
			}

			return null;
		}


		public bool IsUnderHeadingWithAllKeywords( ISequentialToken token, HashSet<string> headingStrings )
		{
			if( token != null &&
				GetReferenceHeadingWithAllKeywords( token, headingStrings ) != null )
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Returns the description tokens, as a SectionHeading, of the first lineage entry that
		/// lists sectionCategory, passes the comparer style check and has a level specified for
		/// that category. Returns null otherwise, including for a null token, which fails the type
		/// pattern.
		/// </summary>
		public SectionHeading GetReferenceHeadingWithCategory( ISequentialToken token, string sectionCategory, 
														  SectionHeadingsComparer.ComparerStyle comparerStyle = 
														  SectionHeadingsComparer.ComparerStyle.Any )
		{
			if( token is ISequentialTokenPlus seqToken )
			{
				var containerReference = GetReferenceContaining( seqToken );
				if( containerReference != null )
				{
					var lineage = containerReference.Node.GetLineage( true,
																		   false,
																		   ReferencesHierarchy,
																		   null,
																		   IsReferenceWithHeading );

					if( lineage != null )
					{
						foreach( var cursorReference in lineage )
						{
							// Only consider categories enclosed with parentheses.
							//
							var categories = cursorReference?.Reference?.DescriptionTokens?.GetCategories( );
							// Contains checks for an exact category entry in the collection
							// GetCategories returns.
							if( categories != null && categories.Contains( sectionCategory ) )
							{
								// Check comparer style.
								//
								if( comparerStyle == SectionHeadingsComparer.ComparerStyle.Any ||
									cursorReference.Reference.DescriptionTokens.HasComparerStyle( sectionCategory, comparerStyle ) )
								{
									// Only match if the level is specified for the category, as in top level.
									//
									if( cursorReference.Reference.DescriptionTokens.HasComparerSpecifiedLevel( sectionCategory, true ) )
									{
										// Three conditions must all hold: the category is present,
										// the style is Any or HasComparerStyle accepts it, and
										// HasComparerSpecifiedLevel with true passes.
										return cursorReference.Reference.DescriptionTokens;
									}
								}
							}
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Matching uses OrdinalIgnoreCase whatever comparison is passed in. The lineage filter
		/// here is IsReferenceWithHeading, as in the keyword lookups.
		/// </summary>
		public Reference GetReferenceHeading( ISequentialToken token, string heading, 
                                                 StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase )
		{
			// A null or empty heading returns null at once, without resolving the containing
			// reference.
			if( token != null &&
				!string.IsNullOrEmpty( heading ) &&
				token is ISequentialTokenPlus seqToken )
			{
				var reference = GetReferenceContaining( seqToken );
				if( reference != null )
				{
					var lineage = reference.Node.GetLineage( true,
																false,
																ReferencesHierarchy,
																null,
																IsReferenceWithHeading );
					if( lineage != null )
					{
						foreach( var cursorReference in lineage )
						{
							// DescriptionTokens only has to be non-null. The match is on the whole
							// DescriptionText, so "definitions" matches "Definitions" but not
							// "General Definitions".
							if( cursorReference?.Reference?.DescriptionTokens != null &&
								String.Compare( cursorReference.Reference.DescriptionText, heading, StringComparison.OrdinalIgnoreCase ) == 0 )
							{
								return cursorReference.Reference;
							}
						}
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Boolean form of GetReferenceHeading, with the same guards repeated in front of it.
		/// </summary>
		public bool IsUnderHeading( ISequentialToken token, string heading, 
                                           StringComparison stringComparisonForKeyword = StringComparison.OrdinalIgnoreCase )
		{
			if( token != null &&
				!string.IsNullOrEmpty( heading ) &&
				GetReferenceHeading( token, heading, stringComparisonForKeyword ) != null )
			{
				return true;
			}

			return false;
		}


		/// <summary>
		/// Test prototype method to list reference heading for each token.
		/// </summary> 
		public void TestHeadings( List<TokenResult> tokenResults, string heading, string resultDescriptor = null )
		{
			// The lookup result is thrown away, so this method only performs the lookups.
			if( tokenResults != null && tokenResults.Count > 0 )
			{
				foreach( var tokenResult in tokenResults )
				{
					if( tokenResult != null &&
						tokenResult.HeadToken != null )
					{
						GetReferenceHeading( tokenResult.HeadToken, heading, StringComparison.OrdinalIgnoreCase );
					}
				}
			}
		}


		/// <summary>
		/// Description: Sets the internal Type property for each TokenResult with the reference type as flags.
		/// Severity: PostProcess. 
		/// </summary> 
		private void SetAutoReferenceTypes( List<TokenResult> tokenResults )
		{
			// Add the reference type.
			//
			if( tokenResults != null )
			{
				// Each result whose head token maps to a reference gets that reference's target
				// type. Unmapped results keep their current Type, while their children are still
				// set.
				foreach( var tokenResult in tokenResults )
				{
					if( tokenResult != null )
					{
						var reference = TokenReferenceMap.Get( tokenResult.HeadToken );
						if( reference != null )
						{
							// The type is the integer value of GetReferenceTargetType, the same
							// value used for parent nodes elsewhere in this class.
							tokenResult.Type = (int)GetReferenceTargetType( reference );
						}
						// Children are set whether or not the parent's head token mapped to a
						// reference.
						if( tokenResult.Children != null )
						{
							foreach( var child in tokenResult.Children )
							{
								if( child != null )
								{
									// Children are always type = 6.
									//
									child.Type = 6;
								}
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Collects keyword substitutions from anchor-sourced section references with children
		/// whose own reference needs no keyword and has none. Each untyped child reference that
		/// needs a keyword and has a conclusive number format adds its keyword and format, mapped
		/// to the parent reference's Keyword value.
		/// </summary>
		private ReferenceKeywordSubstitutes FindKeywordSubstitutionsFromAutoSectionReferences( List<TokenResult> tokenResults )
		{
			// Keyword keys are compared with OrdinalIgnoreCase, so "Section" and "SECTION" are the
			// same key.
			var keywordSubs = new ReferenceKeywordSubstitutes( StringComparer.OrdinalIgnoreCase );
			if( tokenResults != null )
			{
				foreach( var tokenResult in tokenResults )
				{
					// The null-conditional operators guard both tokenResult and its TextSources
					// list, like the explicit check in UpdateTokenResultDisplayText.
					if( tokenResult?.TextSources?[0] != null &&
						tokenResult.TextSources[0].Anchor &&
						tokenResult.Children != null )
					{
						// A head token missing from TokenReferenceMap gives null, and the
						// comparison with false below then fails, so the result is skipped.
						var reference = TokenReferenceMap.Get( tokenResult.HeadToken );
						// KeywordIsRequired == false is used so that a null reference skips the
						// block instead of throwing.
						if( reference?.KeywordIsRequired == false )
						{
							// Look for a keyword reference child that requires a keyword.
							// For example the 'Section' keyword requires the keyword when a reference
							// like this appears: 'see Section 170(c)(3)'.
							//
							foreach( ITokenResult child in tokenResult.Children )
							{
								var childReference = TokenReferenceMap.Get( child );
								// !reference.HasKeyword() depends only on the parent, so for a
								// parent that has a keyword no child adds anything.
								if( childReference != null &&
									!childReference.Typed &&
									childReference.KeywordIsRequired &&
									!childReference.Number.FormatInconclusive &&
									!reference.HasKeyword( ) )
								{
									// Children that pass are each added with their own keyword and
									// number format, so one parent can give several entries.
									keywordSubs.Add( childReference.Keyword, childReference.Number.Format, reference.Keyword );
								}
							}
						}
					}
				}
			}

			return keywordSubs;
		}


		public void PreProcessAutoReferences( MicroEngineDocument<SequentialTokenPlus> document, 
                                                        RequestSource requestSource )
		{
			// When the document has no section references, both substitution members keep their
			// earlier values.
			if( document != null )
			{
				// Check matches for null before accessing.
				//
				if( document.Matches?.SectionReferences?.Count > 0 )
				{
					// Set the internal reference typed property.
					//
					SetAutoReferenceTypes( document.Matches.SectionReferences );

					// Set auto/typed reference keyword subsitutuions, for keywords like 'Section','Reg', that are missing in part2 references.
					//
					AutoReferenceSourcesByKeyword = FindKeywordSubstitutionsFromAutoSectionReferences( document.Matches.SectionReferences );
					// The substitution table is built as a new instance from the auto-reference
					// map, with case-insensitive keys, right after that map is replaced.
					ReferenceKeywordSubstitutions =
						new ReferenceKeywordSubstitutes( AutoReferenceSourcesByKeyword, StringComparer.OrdinalIgnoreCase );
				}
			}
		}


		/// <summary>
		/// Unlike PreProcessAutoReferences, only result types are set here, and keyword
		/// substitutions are left unchanged.
		/// </summary>
		public void PreProcessOutOfDateReferences( MicroEngineDocument<SequentialTokenPlus> document, 
                                                            RequestSource requestSource )
		{
			if( document != null )
			{
				if( document.Matches?.SectionReferencesOutOfDate?.Count > 0 )
				{
					// Set the internal reference typed property.
					//
					SetAutoReferenceTypes( document.Matches.SectionReferencesOutOfDate );
				}
			}
		}


		/// <summary>
		/// Description: Sets the display text for each reference and reference child results.
		/// Severity:	PostProcess. 
		/// </summary>
		public void ProcessAutoReferences( MicroEngineDocument<SequentialTokenPlus> document, 
                                                RequestSource requestSource )
		{
			// Rewrites display text only when there is at least one section reference.
			// requestSource is not read here.
			if( document?.Matches?.SectionReferences != null &&
				document.Matches.SectionReferences.Count > 0 )
			{
				UpdateTokenResultDisplayText( document.Matches.SectionReferences );
			}
		}


		/// <summary>
		/// Description: Sets the display text for each reference and reference child results.
		/// Severity:	PostProcess. 
		/// </summary>
		public void ProcessOutOfDateReferences( MicroEngineDocument<SequentialTokenPlus> document, 
                                                        RequestSource requestSource )
		{
			// Does for out-of-date section references what ProcessAutoReferences does for current
			// ones.
			if( document?.Matches?.SectionReferencesOutOfDate != null &&
				document.Matches.SectionReferencesOutOfDate.Count > 0 )
			{
				UpdateTokenResultDisplayText( document.Matches.SectionReferencesOutOfDate );
			}
		}

		/// <summary>
		/// Finds external reference instances in the document's token list, loads their tokens as
		/// external references, then adds them with postProcessing true, so no overlap filtering is
		/// applied. Returns the same object that was passed in.
		/// </summary>
		public ReferenceTypedResults PostProcessReferences( MicroEngineDocument<SequentialTokenPlus> document,
															   RequestSource requestSource,
															   ReferenceTypedResults referenceTypedResults )
		{
			if( document != null && referenceTypedResults != null )
			{
				// If no instances are found, nothing is loaded or added.
				List<TokenResult> finalExtParentSectionXrefsResults = 
					MicroEngineReferences.GetExternalReferenceInstances(
                                                    document.TokenLinkedList );
				if( finalExtParentSectionXrefsResults != null )
				{
					List<List<ISequentialTokenPlus>> tokensFromResults = 
								 ReferencesMatcher.GetTokensFromResults( finalExtParentSectionXrefsResults );
					if( tokensFromResults != null )
					{
						// Get the reference index for external references in this reference document.
						//
						LoadReferenceExternal( tokensFromResults );
					}

					// This runs even when no tokens could be taken from the results, in which case
					// only externals already in the map are considered.
					UpdateWithExternalReferences( referenceTypedResults, true );
				}
			}
			// A null document or null referenceTypedResults returns the argument unchanged, which
			// may be null.
			return referenceTypedResults;
		}
	}
}
