using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Symenex.DocumentAnalysis.Core.Common.DataContracts;
using Symenex.DocumentAnalysis.Core.Common.Plus;
using Symenex.NaturalLanguageProcessor;

namespace Symenex.DocumentAnalysis.Core.Common
{
	/// <summary>
	/// A microengine result from a given microengine.
	/// </summary>
	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
	public class MicroEngineResult
	{
		/// <summary>
		/// Respones SortOrder.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int Order { get; set; }

		/// <summary>
		/// Response Title
		/// </summary>
		[DataMember]
		public string Title { get; set; }

		/// <summary>
		/// Embedded MicroEngineResults.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public List<MicroEngineResult> Children;

		/// <summary>
		/// Response Message
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string Message { get; set; }

		/// <summary>
		/// Temporary Marking to Identify Rule:
		/// </summary>
		[IgnoreDataMember]
		public string Pattern { get; set; }

		/// <summary>
		/// Temporary Marking to Identify Rule:
		/// </summary>
		[IgnoreDataMember]
		public string PatternHitPath { get; set; }

		/// <summary>
		/// Gets or sets the microengine result message title.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string MessageTitle { get; set; }

		/// <summary>
		/// Name of the group that rules belong to (used to override group name)
		/// </summary>
		[DataMember(EmitDefaultValue = false, Name = "Group")]
		public string GroupName { get; set; }

		/// <summary>
		/// The group the response should be associated to
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public string GroupId { get; set; }

		/// <summary>
		/// Name of the engine generating this result
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public string EngineName { get; set; }

		/// <summary>
		/// Gets or sets the result severity.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public Severity Severity { get; set; }

		/// <summary>
		/// Url for help file topic.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public string HelpUrl { get; set; }

		/// <summary>
		/// Source of the match (the reference token).  This may be a list if the result consists of more than one source,
		/// such as Signature Reinforcement Phrases, that have "some of these" and "a number of these" logic.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public List<MicroEnginePhrase> Sources { get; set; }

		/// <summary>
		/// Used to define a series of phrases that must be IN ADDITION TO the source for this result.  This is useful to define
		/// phrases that enhance the confidence level of the result, such as Reinforcement Rules for Signature processing.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public List<MicroEnginePhrase> Highlights { get; set; }

		/// <summary>
		/// Gets or sets related phrase that are informationally relational that can be displayed in a separate dialog window.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public List<MicroEnginePhrase> Related { get; set; }

		/// <summary>
		/// Possible Fixes or Suggestions
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public List<string> Suggestions { get; set; }

		/// <summary>
		/// List of other topics or results. Some IDs will be old rule IDs, new rule IDs, microengine topics, etc.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public List<string> SeeAlso { get; set; }

		/// <summary>
		/// Indicates if this is a risk.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public bool IsRisk { get; set; }

		/// <summary>
		/// Relative path from the workspace's [/Client/Rules] folder.
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public string ReferenceContainingPath { get; set; }

		/// <summary>
		/// List version of the rule path (typically used for TreeViews).
		/// </summary>
		[DataMember(EmitDefaultValue=false)]
		public List<string> ReferenceContainingPathAsComponents { get; set; }

		/// <summary>
		/// Indicates if the Title and Message are in wordml.
		/// That is, the titleand message strings contain embedded markups
		/// formatted for processing on the client.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool TitleIsWordML { get; set; }

		/// <summary>
		/// Gets or sets the microengine result type. For TOA, this is the Action.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int Type { get; set; }

		/// <summary>
		/// Gets or sets the citation lookups.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public List<CitationLookup> CitationLookups { get; set; }

		/// <summary>
		/// Gets or sets the table of authorities microengine result category [1 thru 23].
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int TableOfAuthoritiesCategory { get; set; }

		/// <summary>
		/// Gets or sets the TA code short form for TOA.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string TaCodeShortForm { get; set; }

		/// <summary>
		/// Gets or sets a list of replacements
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public List<string> Replacements { get; set; }
	}

	/// <summary>
	/// Represents a phrase with source mark information.
	/// </summary>
	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
	public class MicroEnginePhrase
	{
		/// <summary>
		/// Token IDs that represent the phrase.
		/// </summary>
		[DataMember]
		public List<ITokenId> TokenIds { get; set; }

		/// <summary>
		/// Token ID for marked token in the phrase.  This is a specific token within
		/// the phrase for display.  If this is not filled in, then mark should be
		/// stuffed with NAVIGATION_DEFAULT.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public ITokenId MarkTokenId { get; set; }


		/// <summary>
		/// Diagnostic messages for believability degradation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string DiagnosticMessage { get; set; }

		/// <summary>
		/// Confidence level percentage out of 100.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int Confidence { get; set; }

		/// <summary>
		/// Indicates if the phrase is a rule anchor.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool Anchor { get; set; }

		/// <summary>
		/// If result token are multitoken, this stores  the number of tokens (sometimes required by microengines).
		/// Warning! Older microengines lay dormant in this property.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int MultiTokenLength { get; set; }

		/// <summary>
		/// TOA Microengine Only.
		/// Gets or sets the index value of the mapped TOA Authority (category) for correct entry highlight color.
		/// </summary>
		[DataMember(EmitDefaultValue = true)]
		public int MappedTypeIndex { get; set; }

		/// <summary>
		/// TOA Microengine Only.
		/// Gets or sets the sequence instance number for correct entry highlight color.
		/// </summary>
		[DataMember(EmitDefaultValue = true)]
		public int MappedInstanceNumber { get; set; }
		
		/// <summary>
		/// TOA Microengine Only.
		/// Gets or sets the microengine result match type text value.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string TextValue { get; set; }

		/// <summary>
		/// TOA Microengine Only.
		/// Gets or sets the microengine result action flags.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int Type { get; set; }

		/// <summary>
		/// TOA Microengine Only.
		/// Gets or sets a dictionary of markups and their replacement strings (Full -> Short Form).
		/// Key		Description		Value
		///	=====	==============	==============================================
		///	0		MatchType       [0-4 and 99 for long form when using va (Vacate)]
		///	1		TA Mark Number 	[All, id_grp, grp, Mark XX, Nm (0 thru 9), Yr (0 thru 9)]
		///	2		Long Form Text	[Original or Replaced and possible Long Form]
		///	3		Entry Sa for Annex E rule  	[Corrected Entry Sa Text]
		///	4		Entry Sa for Annex H rule  	[Corrected Entry Sa Text]
		///	5		TOA Rule Type  	[Annex A, Annex B, etc.]  	<used to be g0 and g1>
		///	6		TOA Rule Number 	[Rule XX-10]				<used to be g2 and g3>  (sortOrder)
		///	7		TOA Category 		[i, j and k]				<default is i>  (sortOrder)
		///	8		Annex K Substitute Name (or formal name)
		///	9		Conditional Replacement Value    [Used when creating XML tags for conditionals]
		///	10		Rank
		///	
		///	Examples:
		///	"0" = matchType   "3" = TOA Rule
		///	"1" = Location    "4" = TOA Rule Number
		///	"2" = Id
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public Dictionary<int, string> FixMarkups { get; set; }

		/// <summary>
		/// TOA Microengine Only.
		/// Gets or sets the string value of the mapped authority.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string MappedType { get; set; }


		/// <summary>
		/// Gets or sets a list of TableKeys. This is only used for results from the TOC microengine.
		/// Provided key dictionary will be null for results where has no candidates.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public List<TableKey> TableMap { get; set; }

		/// <summary>
		/// Sources can span more than one document, although in some cases, such as TOA, this is only a convenience and can be ignored
		/// if not practical.
		/// </summary>
		[DataMember(EmitDefaultValue=true)]
		public int DocumentId { get; set; }

		/// <summary>
		/// Gets or sets a boolean indicates if search in map should be performed with caseInvariant option.
		/// This is need only for TOC uses.
		/// </summary>
		[DataMember(EmitDefaultValue = true)]
		public bool MapCaseInvariant { get; set; }

		/// <summary>
		/// TOC Data Only. 
		/// Gets or sets mapped type identifier (category)
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string TypeIdentifier { get; set; }
	}

	/// <summary>
	/// Represents a message from the microengine.
	/// </summary>
	[DataContract(Namespace = "http://www.symenex.com/2015/shared")]
	public class MicroEngineMessage
	{
		/// <summary>
		/// Gets or sets the name of the engine that generated the message.
		/// </summary>
		[DataMember]
		public string EngineName { get; set; }

		/// <summary>
		/// Gets or sets the severity of the message.
		/// </summary>
		[DataMember]
		public Severity Severity { get; set; }

		/// <summary>
		/// Gets or sets the message text.
		/// </summary>
		[DataMember]
		public string Message { get; set; }
	}
}
