/*
 * Builds the master-list settings for one micro engine from its preference records, and maps rule
 * enums to the quality-check enums used when definitions are loaded. The constructor fetches the
 * engine's preference list. The MasterLists getter converts that list once and caches it in
 * _masterLists, so later reads return the same collection. Conversion keeps the first master list
 * seen for each Id and groups abbreviation records by the master-list Id they carry. It then
 * attaches each group to its master list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.Core.Abbreviations.QualityCheck;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.Core.Abbreviations.MasterList
{
	/// <summary>
	/// Data Agent class to manage MasterList instances after they are instantiated.
	/// </summary>
	internal class MasterListDataStoreAgent : IMasterListDataStoreAgent
	{
		/// <summary>
		/// Stays null until MasterLists is first read; after that it holds a non-null collection,
		/// because GetMasterLists falls back to an empty list.
		/// </summary>
		private ICollection<MasterListSetting> _masterLists = null;

		internal MasterListDataStoreAgent(PreferencesPlus preferences, string microEngineName)
		{
			// With null preferences this property stays null, and MasterLists then yields an empty
			// list.
			MasterListPreferences = preferences?.GetMicroEnginePreferences(microEngineName);
		}

		public ICollection<MasterListSetting> MasterLists => _masterLists ?? (_masterLists = GetMasterLists());

		private List<PreferenceData> MasterListPreferences { get; }

		private ICollection<MasterListSetting> GetMasterLists()
		{
			List<MasterListSetting> masterLists = null;
			try
			{
				masterLists = ConvertMasterListPreferences(MasterListPreferences);

			}
            catch (Exception)
            {
            }
            // Both an exception thrown during conversion and a null preference list end in an
            // empty list rather than null.
            return masterLists ?? new List<MasterListSetting>();
		}

		private List<MasterListSetting> ConvertMasterListPreferences(ICollection<PreferenceData> masterListPreferences)
		{
			List<MasterListSetting> masterLists = null;
			if (masterListPreferences != null)
			{
				// Keyed by master-list Id; a later MasterList record whose Id is already present
				// is ignored, so the first one wins.
				var masterListsMap = new Dictionary<int, MasterListSetting>();
				// Abbreviation records are grouped by MasterListId; a group whose Id matches no
				// master list is never attached and drops out of the result.
				var abbreviationMap = new Dictionary<int, List<MasterListValueSetting>>();
				foreach (var preferenceData in masterListPreferences)
				{
					var DataType = preferenceData.EngineDataType;
					switch (DataType)
					{
						case EPreferenceDataType.MasterList:
							var masterList = (Symenex.DocumentAnalysis.Core.Common.MasterList)preferenceData;
							if (masterList != null && !masterListsMap.ContainsKey(masterList.Id))
							{
								var setting = (MasterListSetting)masterList;
								if (setting != null)
								{
									masterListsMap.Add(masterList.Id, setting);
								}
							}
							break;
						case EPreferenceDataType.MasterListAbbr:
							var abbreviation = (MasterListAbbreviation)preferenceData;
							if (abbreviation != null)
							{
								var masterListItem = (MasterListValueSetting)abbreviation;
								if (masterListItem != null)
								{
									List<MasterListValueSetting> listItems;
									if (!abbreviationMap.TryGetValue(masterListItem.MasterListId, out listItems))
									{
										listItems = new List<MasterListValueSetting>();
										abbreviationMap.Add(masterListItem.MasterListId, listItems);
									}
									listItems.Add(masterListItem);
								}
							}
							break;
					}
				}
				// Attaching after the loop lets abbreviation records appear before or after their
				// master list in the input.
				foreach (var pair in masterListsMap)
				{
					List<MasterListValueSetting> abbreviations;
					if (abbreviationMap.TryGetValue(pair.Key, out abbreviations))
					{
						pair.Value.Abbreviations = abbreviations;
					}
				}
				masterLists = masterListsMap.Values.ToList();
			}
			return masterLists;
		}

		#region Convert from WebService Enum to QualityCheck Enum

		/// <summary>
		/// Maps the LOA rule, e.g. QualityCheckRuleDependent becomes InstanceCountDependent; any
		/// value outside the three handled cases throws NotSupportedException.
		/// </summary>
		internal static AbbreviationLoaInclusion ConvertToQualityCheckEnum(ELoaRule instanceLoaInclusion)
		{
			switch (instanceLoaInclusion)
			{
				case ELoaRule.QualityCheckRuleDependent:
					return AbbreviationLoaInclusion.InstanceCountDependent;
				case ELoaRule.AlwaysExclude:
					return AbbreviationLoaInclusion.AlwaysExclude;
				case ELoaRule.AlwaysInclude:
					return AbbreviationLoaInclusion.AlwaysInclude;
				default:
					throw new NotSupportedException(); 
			}
		}

		/// <summary>
		/// Rule-dependent expansion maps to Variable, since the form then varies by quality-check
		/// rule; unhandled values throw NotSupportedException.
		/// </summary>
		internal static AbbreviationInstanceForm ConvertToQualityCheckEnum(EExpandRule instanceForm)
		{
			switch (instanceForm)
			{
				case EExpandRule.QualityCheckRuleDependent:
					return AbbreviationInstanceForm.Variable;
				case EExpandRule.AlwaysAbbreviate:
					return AbbreviationInstanceForm.AlwaysAbbreviate;
				case EExpandRule.AlwaysExpand:
					return AbbreviationInstanceForm.AlwaysExpand;
				default:
					throw new NotSupportedException();

			}
		}

		#endregion Convert from WebService Enum to QualityCheck Enum

	}
}
