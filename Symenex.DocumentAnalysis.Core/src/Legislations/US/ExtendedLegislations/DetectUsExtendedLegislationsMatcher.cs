/*
 * Supplies the US settings for the shared extended-legislation matcher: its own lock object, the
 * Legislation category for matches and the US legislation group id. All matching logic is
 * inherited from the base class.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.Core.Common;
using Symenex.NaturalLanguageProcessor;
using static Symenex.NaturalLanguageProcessor.TokenCategory;

namespace Symenex.DocumentAnalysis.Core.Legislations.US.ExtendedLegislations
{
	//Detects UnitedStates legislations which are in the extended format 
	//(official-name, shortened name, page number, section number)
	internal class DetectUsExtendedLegislationsMatcher : DetectExtendedLegislationsMatcherBase
	{
		/// <summary>
		/// Static, so every instance of this matcher returns the same lock.
		/// </summary>
		private static readonly object Lock = new object();
		private static readonly HashSet<string> MatchCategories = new HashSet<string> { Legislation };
		private static readonly string GrpName = MicroEngineGroupNames.GroupsByGroup[EGroupName.LegislationUs].GroupNameId;

		protected override object LockingObject { get { return Lock; } }
		protected override HashSet<string> MatcherCategories { get { return MatchCategories; } }
		protected override string GroupNameId { get { return GrpName; } }
	}
}
