/*
 * Groups several QualityCheckItemViewModels under one list entry, filled through Add after
 * construction. When the fix tool is created for the abbreviation-collision group and items exist,
 * they are sorted by title and then by fix rank and handed to a collision panel. Each change event
 * from that panel makes the chosen item current, copies its fixed state and raises OnFixed when
 * fixed. FixText always mirrors the current item's text, with one text swapped through a lookup
 * table, and it is refreshed whenever the selected source changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AddIn.UI.LiveLink;
using Symenex.DocumentAnalysis.AddIn.UI.Properties;
using Symenex.DocumentAnalysis.AddIn.UI.Services;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.Core.Common;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
	public class QualityCheckItemCompositeViewModel : ItemViewModel
	{
		/// <summary>
		/// Null until the collision panel is created, and UpdateFixText then yields an empty
		/// FixText.
		/// </summary>
		private ItemViewModel _currentItemViewModel;

		protected ICollection<QualityCheckItemViewModel> Items;

		public QualityCheckItemCompositeViewModel(
			AbbreviationsResultsViewModel parent,
			Result apiResult,
			IAnalysisContextWordUi analysisContext,
			string caption,
			IData data,
			IBookmarker bookmarker,
			MicroEngineGroup category,
			ILiveLinkService liveLink,
			ItemSourceList sourceList = null)
			: base(parent, apiResult, analysisContext, parent.Dashboard, caption, data, bookmarker, category, liveLink, sourceList)
		{
			// Adding an item that is already present has no effect under the item type's equality.
			Items = new HashSet<QualityCheckItemViewModel>();

			SelectedSourceChanged += OnSourceSelectedChanged;
		}

		protected override ItemSourceList CreateSourceList()
		{
			return new AbbreviationItemSourceList(this, ApiResult);
		}

		protected override IFixTool CreateFixTool()
		{
			IFixTool fixTool;
			// Items must be populated through Add before the fix tool is created. Otherwise the
			// base fix tool is used even for the collision group.
			if (GroupNameId == MicroEngineGroupNames.GroupsByGroup[EGroupName.AbbreviationCollision].GroupNameId && Items.Any())
			{
				// Ties in title are broken by fix rank. For example, an AddToLoa item (10) and an
				// ExpandAbbreviation item (0) with the same title put the expansion first, and it
				// becomes the initial current item.
				var combinedItems = Items.OrderBy(x => x.TitleForSorting).ThenBy(OrderByFix).ToList();

				var collisionPanel = new FixAbbreviationCollisionPanelViewModel(combinedItems);
				collisionPanel.OnViewModelChanged += OnComponentViewModelChanged;
				_currentItemViewModel = combinedItems.First();
				UpdateFixText();
				fixTool = collisionPanel;
			}
			else
			{
				fixTool = base.CreateFixTool();
			}

			return fixTool;
		}

		public void Add(QualityCheckItemViewModel item)
		{
			Items.Add(item);
		}

		protected void OnComponentViewModelChanged(object sender, EventArgs e)
		{
			// Event args of any other type are ignored, leaving the current item and FixText
			// unchanged.
			if (e is ItemChangedEventArgs newItemEvent)
			{
				_currentItemViewModel = newItemEvent.NewItem;

				IsFixed = _currentItemViewModel.IsFixed;
				UpdateFixText();
				if (IsFixed)
				{
					OnFixed();
				}
			}
		}

		protected void OnSourceSelectedChanged(object sender, EventArgs e)
		{
			UpdateFixText();
		}

		/// <summary>
		/// Keys are resource texts, so the swap applies only when the current item's FixText equals
		/// that exact string.
		/// </summary>
		private readonly Dictionary<string, string> FixTextConversions = new Dictionary<string, string> {
			{ Resources.FixTextUseInlineDefinition, Resources.FixTextInconsistentUseInlineDefinition }
		};

		private void UpdateFixText()
		{
			if (_currentItemViewModel == null)
			{
				FixText = "";
				return;
			}

			if (FixTextConversions.TryGetValue(_currentItemViewModel.FixText, out string fixText))
			{
				FixText = fixText;
			}
			else
			{
				FixText = _currentItemViewModel.FixText;
			}
		}

		/// <summary>
		/// Order by type of fix: 'Expand/Define' > 'AddToLOA' > 'AbbreviateExpandedForm' > first found 
		/// </summary>
		private int OrderByFix(QualityCheckItemViewModel item)
		{
			// The gaps between ranks leave room for other fix types. Unlisted types share 100 and
			// keep their relative order, because OrderBy is stable.
			switch (item.FixType)
			{
				case FixType.ExpandAbbreviation:
				case FixType.UseInlineDefinition:
					return 0;
				case FixType.AddToLoa:
					return 10;
				case FixType.AbbreviateExpandedForm:
					return 20;
				default:
					return 100;
			}
		}
	}
}
