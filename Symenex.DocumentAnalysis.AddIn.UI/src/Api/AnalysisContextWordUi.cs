/*
 * Wraps an analysis response for the add-in's UI. The constructor indexes the response once. Each
 * tile gets a feature entry, and each result is filed under every tile whose groups share its
 * engine and group name, with the group name as the category. Feature and category lookups read
 * that index. Item view models are created on first request per feature and result pair, then
 * cached, so repeated requests return the same instance and its current state. The references tree
 * and the multi-fix group names are also built on first access and kept.
 */
using System;
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AddIn.UI.Mappers;
using Symenex.DocumentAnalysis.AddIn.UI.ViewModels;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.Core.Common;
using DocumentPoint = Symenex.DocumentAnalysis.AnalysisClient.DocumentPoint;
using Range = Microsoft.Office.Interop.Word.Range;
using Result = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Result;

namespace Symenex.DocumentAnalysis.AddIn.UI.Api
{
  public class AnalysisContextWordUi : AnalysisContextWord, IAnalysisContextWordUi
  {
    /// <summary>
    /// Results whose GroupNameId is in this set get an AuthorityItemViewModel; all others get a
    /// plain ItemViewModel.
    /// </summary>
    private readonly HashSet<string> _authorityGroupNameIds;
    /// <summary>
    /// Keyed by feature name and result together, so one result shown under two features gets two
    /// separate view models.
    /// </summary>
    private readonly Dictionary<Tuple<string, Result>, ItemViewModel> _resultToItem;
    /// <summary>
    /// Maps feature id to group name to results, in the order of Response.Lists.
    /// </summary>
    private Dictionary<string, Dictionary<string, List<Result>>> _featureToResults;
    private IEnumerable<MicroEngineTile> _features;
    private List<ReferenceTreeViewItem> _referencesTree;
    private HashSet<string> _multiFixGroups;

    public AnalysisContextWordUi(AnalysisResponse apiResponse, DocumentNavigation navigation, int rawXmlSize)
      : base(apiResponse, navigation, rawXmlSize)
    {
      _authorityGroupNameIds = new HashSet<string>
      {
        "CitationReferencesUs",
        "CitationReferencesAus",
        "CitationReferencesCa",
        "CitationReferencesNz",
        "CitationReferencesUk",
        "CitationReferencesUsFederal",
        "CitationReferencesUsState",
        "LegislationReferencesUs",
        "LegislationReferencesUk",
        "LegislationReferencesCa",
        "LegislationReferencesAus",
        "LegislationReferencesNz",
        "TaCodeReferences",
        "TaCodeLegislation"
      };
      _resultToItem = new Dictionary<Tuple<string, Result>, ItemViewModel>();
      // Fills _features and _featureToResults, which every feature and category lookup below
      // depends on.
      ExtractDataFromResults();
    }

    public List<ReferenceTreeViewItem> ReferencesTree
    {
      get
      {
        // Mapped on first access only; the cached tree is returned afterwards.
        if (_referencesTree == null)
        {
          var mapper = new ApiResultToReferenceTreeViewItemMapper();
          _referencesTree = mapper.Map(DocumentReferencesHierarchy);
        }
        return _referencesTree;
      }
    }

    public List<Result> ApiResultsForCategory(string feature, string category)
    {
      // Throws KeyNotFoundException when the feature or the category is absent; HaveCategory
      // checks both.
      return _featureToResults[feature][category];
    }

    public ItemViewModel ItemForApiResult(Result apiResult, IResultItemContainer container, DashboardViewModelBase dashboard, MicroEngineGroup group, string featureName)
    {
      var key = new Tuple<string, Result>(featureName, apiResult);
      ItemViewModel item;
      if (!_resultToItem.TryGetValue(key, out item))
      {
        item = CreateItem(apiResult, container, dashboard, group, featureName);
        _resultToItem[key] = item;
      }
      return item;
    }

    protected virtual ItemViewModel CreateItem(Result apiResult, IResultItemContainer container, DashboardViewModelBase dashboard, MicroEngineGroup group, string featureName)
    {
      // For example, a result with GroupNameId "CitationReferencesUk" becomes an
      // AuthorityItemViewModel. The dashboard supplies the data, bookmarker and live link for
      // either kind.
      if (_authorityGroupNameIds.Contains(apiResult.GroupNameId))
        return AuthorityItemViewModel.Create(apiResult, this, container, dashboard, featureName, dashboard.Data, dashboard.Bookmarker, group, dashboard.LiveLink);

      return ItemViewModel.Create(apiResult, this, container, dashboard, featureName, dashboard.Data, dashboard.Bookmarker, group, dashboard.LiveLink);
    }

    public void GetResultState(string featureName, Result apiResult, out EGuiState guiState, out Severity severity)
    {
      var key = new Tuple<string, Result>(featureName, apiResult);
      ItemViewModel item;
      // A result that already has a view model reports that item's state. A result never turned
      // into an item falls back to the values in the response.
      if (_resultToItem.TryGetValue(key, out item))
      {
        guiState = item.GetGuiState();
        severity = item.Severity;
        return;
      }

      guiState = apiResult.GuiState;
      severity = apiResult.Severity;
    }

    public bool HaveFeature(string featureId)
    {
      return _featureToResults.ContainsKey(featureId);
    }

    public bool HaveCategory(string featureId, string categoryName)
    {
      Dictionary<string, List<Result>> categories;
      return _featureToResults.TryGetValue(featureId, out categories) && categories.ContainsKey(categoryName);
    }

    public IEnumerable<string> CategoriesForFeature(string featureId)
    {
      Dictionary<string, List<Result>> categories;
      // An unknown feature yields an empty key sequence instead of throwing.
      if (!_featureToResults.TryGetValue(featureId, out categories))
        categories = new Dictionary<string, List<Result>>();

      return categories.Keys;
    }

    public IEnumerable<MicroEngineTile> Features => _features;

    public HashSet<string> MultiFixGroups
    {
      get
      {
        if (_multiFixGroups == null)
        {
          var groups = new List<EGroupName>
          {
            EGroupName.AbbreviationsDefinedMultipleTimes,
            EGroupName.AbbreviationsUnused,
            EGroupName.AbbreviationsUsedBeforeDefined,
            EGroupName.AbbreviationsInconsistent,
            EGroupName.AbbreviationsUndefined,
            EGroupName.DefinedTermsUsedBeforeDefined,
            EGroupName.InconsistentSpelling,
            EGroupName.DoubleSpaces,
            EGroupName.DefinedTermsInconsistent,
            EGroupName.DefinedTermsUndefined,
            EGroupName.DefinedTermsUnused,
            EGroupName.DefinedTermsDefinedMultipleTimes,
            EGroupName.InconsistentQuotes,
            EGroupName.InconsistentCapitalization,
            EGroupName.InconsistentHyphenation
          };
          // Enum values with no entry in EGroupNameToGroupName are dropped, so the set can hold
          // fewer than the fifteen listed.
          _multiFixGroups = GetGroupNamesByGroupEnum(groups);
        }
        return _multiFixGroups;
      }
    }

    private void ExtractDataFromResults()
    {
      var featureIdsByGroup = new Dictionary<string, List<string>>();
      _featureToResults = new Dictionary<string, Dictionary<string, List<Result>>>();
      _features = Response.Tiles;

      foreach (var feature in _features)
      {
        foreach (var engineGroup in feature.Groups)
        {
          // Engine and group are joined into one key, e.g. engine "E" and group "G" give "E|G". A
          // group listed by several tiles collects each tile's id.
          var groupKey = engineGroup.EngineName + "|" + engineGroup.GroupName;
          List<string> featureIds;
          if (!featureIdsByGroup.TryGetValue(groupKey, out featureIds))
          {
            featureIds = new List<string>();
            featureIdsByGroup[groupKey] = featureIds;
          }
          featureIds.Add(feature.Id);
        }
        // Every tile gets an entry even if no result matches it, so HaveFeature is true for such
        // tiles and CategoriesForFeature returns nothing.
        _featureToResults[feature.Id] = new Dictionary<string, List<Result>>();
      }

      foreach (var apiResult in Response.Lists)
      {
        List<string> featureIds;
        // Results whose engine and group pair belongs to no tile are left out of the index.
        if (!featureIdsByGroup.TryGetValue(apiResult.EngineName + "|" + apiResult.GroupName, out featureIds))
          continue;

        foreach (var featureId in featureIds)
        {
          var categories = _featureToResults[featureId];
          List<Result> results;
          // Categories are keyed by group name alone. Results from two engines with the same group
          // name under one feature share a category list.
          if (categories.TryGetValue(apiResult.GroupName, out results))
            results.Add(apiResult);
          else
            categories[apiResult.GroupName] = new List<Result> { apiResult };
        }
      }
    }

    private HashSet<string> GetGroupNamesByGroupEnum(List<EGroupName> enums)
    {
      var groupNames = new HashSet<string>();
      foreach (var groupEnum in enums)
      {
        string groupName;
        if (EGroupNameToGroupName.TryGetValue(groupEnum, out groupName))
          groupNames.Add(groupName);
      }
      return groupNames;
    }

    /// <summary>
    /// These explicit interface members forward to the base class's Navigation and CreateRange.
    /// </summary>
    DocumentNavigation IAnalysisContextWordUi.Navigation => base.Navigation;

    Range IAnalysisContextWordUi.CreateRange(DocumentPoint startPoint, DocumentPoint endPoint)
    {
      return base.CreateRange(startPoint, endPoint);
    }
  }
}
