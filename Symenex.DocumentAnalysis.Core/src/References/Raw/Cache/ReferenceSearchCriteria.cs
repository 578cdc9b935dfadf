using System.Collections.Generic;

namespace Symenex.DocumentAnalysis.Core.References.Raw.Cache
{
  /// <summary>
  /// Holds the flags, keyword callback, type exclusions and depth cap that steer a reference
  /// search.
  /// </summary>
  public class ReferenceSearchCriteria
  {
    public delegate bool KeywordCriteriaMet(Reference referenceSource, Reference referenceTarget, string specifiedKeyword);

    public const int NoSearchDepthLimit = int.MaxValue;
    
    #region Properties

    public Reference.ComparisonResult CriteriaForMatch { get; set; }

    public Reference.ComparisonResult CriteriaToEndMatch { get; set; }

    /// <summary>
    /// If false (the usual) criteria to match is: CriteriaForMatch & ComparisonResult != ComparisonResult.None
    /// </summary>
    public bool CriteriaMustAllBeMetForMatch { get; set; }

    /// <summary>
    /// If false, does not include the node being searched in the result.
    /// </summary>
    public bool IncludeCurrentNodeInResult { get; set; }

    public KeywordCriteriaMet MeetsKeywordCriteria { get; set; }

    public string SpecifiedKeyword { get; set; }

    /// <summary>
    /// Created on first access, so callers never see null and GetCopy can always copy it.
    /// </summary>
    protected HashSet<Reference.ReferenceType> ReferenceTypeExclusions
    {
      get { return _referenceTypeExclusions ?? (_referenceTypeExclusions = new HashSet<Reference.ReferenceType>()); }
      set { _referenceTypeExclusions = value; }
    }
    HashSet<Reference.ReferenceType> _referenceTypeExclusions;
    
    protected HashSet<Reference.ReferenceType> ReferenceTypeSearchLimits
    {
      get { return _referenceTypeSearchLimits ?? (_referenceTypeSearchLimits = new HashSet<Reference.ReferenceType>()); }
      set { _referenceTypeSearchLimits = value; }
    }
    HashSet<Reference.ReferenceType> _referenceTypeSearchLimits;

    public int SearchDepthMaximum { get; set; }

    /// <summary>
    /// Marks criteria that search the parents of a context path reference.
    /// </summary>
    public bool SearchForContextPath { get; set; }
    #endregion

    #region Constructor

    /// <summary>
    /// The two critera sets should not be the same as you will only end up with two copies of the same match since everything that matched the first will be automatically matched by the second.
    /// </summary>
    public ReferenceSearchCriteria(Reference.ComparisonResult criteriaForMatch, Reference.ComparisonResult criteriaToEndMatch = Reference.ComparisonResult.None, bool includeCurrentNodeInResult = true, int searchDepthMaximum = NoSearchDepthLimit)
    {
      CriteriaForMatch = criteriaForMatch;

      CriteriaToEndMatch = criteriaToEndMatch;

      IncludeCurrentNodeInResult = includeCurrentNodeInResult;

      SearchDepthMaximum = searchDepthMaximum;
    }
    #endregion

    #region Methods
    /// <summary>
    /// MemberwiseClone shares the keyword delegate and strings, but both type sets are rebuilt so
    /// adding to a copy never changes the source.
    /// </summary>
    public ReferenceSearchCriteria GetCopy()
    {
      var copy = MemberwiseClone() as ReferenceSearchCriteria;
      if (copy != null)
      {
        copy.ReferenceTypeExclusions = new HashSet<Reference.ReferenceType>(ReferenceTypeExclusions);
        copy.ReferenceTypeSearchLimits = new HashSet<Reference.ReferenceType>(ReferenceTypeSearchLimits);
      }
      return copy;
    }

    /// <summary>
    /// With all-required set, every flag in CriteriaForMatch must be present; otherwise any one
    /// shared flag is enough. An all-zero CriteriaForMatch therefore matches everything in the
    /// first mode and nothing in the second.
    /// </summary>
    public bool MeetsSearchCriteria(Reference.ComparisonResult comparisonResult)
    {
      if (CriteriaMustAllBeMetForMatch)
      {
        return ((CriteriaForMatch & comparisonResult) == CriteriaForMatch);
      }
      return ((CriteriaForMatch & comparisonResult) != 0);
    }

    /// <summary>
    /// A null array is ignored and duplicates collapse in the set.
    /// </summary>
    public void AddReferenceTypeExclusions(params Reference.ReferenceType[] types)
    {
      if (types != null)
      {
        foreach (Reference.ReferenceType type in types)
        {
          ReferenceTypeExclusions.Add(type);
        }
      }
    }

    public bool IsReferenceTypeExcluded(Reference.ReferenceType type)
    {
      return ReferenceTypeExclusions.Contains(type);
    }

    public void AddReferenceTypeSearchLimits(params Reference.ReferenceType[] types)
    {
      if (types != null)
      {
        foreach (Reference.ReferenceType type in types)
        {
          ReferenceTypeSearchLimits.Add(type);
        }
      }
    }

    public bool IsReferenceTypeReferenceTypeSearchLimit(Reference.ReferenceType type)
    {
      return ReferenceTypeSearchLimits.Contains(type);
    }
    #endregion
  }
}
