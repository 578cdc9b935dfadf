/*
 * Builds a source view model for an abbreviation result. The group id, title and GUI state come
 * from the API result, and the reference type comes from the source; all are passed to
 * SourceViewModel. The abbreviation type and fix markups are read from ApiSource on each access.
 */
using System.Collections.Generic;
using Symenex.DocumentAnalysis.AddIn.UI.Api;
using Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response;
using Symenex.DocumentAnalysis.AnalysisClient.Word.Navigation;
using Symenex.DocumentAnalysis.Core.Common;
using Token = Symenex.DocumentAnalysis.AnalysisClient.Data.Analysis.Response.Token;

namespace Symenex.DocumentAnalysis.AddIn.UI.ViewModels
{
  public class AbbreviationSourceViewModel : SourceViewModel
  {
    public AbbreviationSourceViewModel(Dictionary<int, Token> allDocumentTokens, DocumentNavigation navigation, Source source, Result apiResult, IBookmarker bookmarker, bool isDoubleHighlight)
      : base(allDocumentTokens, navigation, source, apiResult.GroupId, apiResult.Title, apiResult.GuiState, source.GetReferenceType(), bookmarker, isDoubleHighlight)
    {  }

    public AbbreviationResultType AbbreviationType => ApiSource.GetAbbreviationType();

    public Dictionary<int, string> FixMarkups => ApiSource.FixMarkups;  
    
  }
}
