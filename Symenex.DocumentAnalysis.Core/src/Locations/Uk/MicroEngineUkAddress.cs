/*
 * Micro engine for UK addresses. It supplies a UkAddressMatcher and the UkAddress group, stores
 * its results on the document and registers them with the response under text grouping. Think only
 * calls ProcessResponse.
 */
namespace Symenex.DocumentAnalysis.Core.Locations.Uk
{
	using System.Collections.Generic;

	using Symenex.DocumentAnalysis.Core.Common;
	using Symenex.DocumentAnalysis.Core.Common.Plus;
	using Symenex.NaturalLanguageProcessor;
	using Symenex.NaturalLanguageProcessor.Locations;
	using System.Linq.Expressions;


	/// <summary>Executable organizational unit.</summary>
	public class MicroEngineUkAddress : MicroEngineAddressBase
	{
		/// <summary>Gets the type of the micro engine.</summary>
		protected override EGroupName GroupName
		{
			get { return EGroupName.UkAddress; }
		}

		/// <summary>Gets the matcher to be used.</summary>
		protected override AddressMatcherBase GetMatcher()
		{
			return new UkAddressMatcher();
		}

		/// <summary>
		/// The results go on document.Matches.AddressesUk before registration. Member.GetName takes
		/// the name it registers from that property, so renaming the property changes the
		/// registered name.
		/// </summary>
		public override void Register( SoftResponse response, MicroEngineDocument<SequentialTokenPlus> document, List<TokenResult> tokenResults )
		{
			// set property
			document.Matches.AddressesUk = tokenResults;

			// set response
			response.Register( tokenResults, document.Id, GetMicroEngineType(), MicroEngineGroupNames.GroupsByGroup[ GroupName ].GroupNameId, Member.GetName( () => document.Matches.AddressesUk ), EResultGroupingType.Text );
		}

		public override void Think( SoftResponse response, PreferencesPlus preferences )
		{
			ProcessResponse( response, preferences );
		}
	}
}
